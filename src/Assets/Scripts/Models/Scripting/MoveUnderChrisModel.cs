/*
 * Instantly places a monster 3 units below the bottom of level.chris's hitbox, centred on it
 * horizontally. It then refreshes the monster's view and proceeds to the next step in the same
 * call.
 */
using System.Xml;
using UnityEngine;

public class MoveUnderChrisModel : ScriptModel
{
	string id;

	public MoveUnderChrisModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem)
	{
		id = elem.GetAttribute("id");
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("moveUnderChris");
		writer.WriteAttributeString ("id", id);
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		MonsterModel monster = level.monsterMap[id];
		level.swallowPunchOnScript = true;

		Rect chrisHitbox = level.chris.GetHitbox(false);
		// yMin is the hitbox's lowest y, so a hitbox spanning y 5 to 7 puts the monster at y 2.
		Vector2 targetLocation = new Vector2 (chrisHitbox.center.x, chrisHitbox.yMin - 3);

		monster.position = targetLocation;
		monster.prePosition = targetLocation;
		monster.view.Update ();

		nextScriptable.nextScript (this);
	}

	public override void onFrame(LevelModel level)
	{
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
