/*
 * Script step that makes a monster play "Turn Left" or "Turn Right" depending on which side of it
 * level.chris stands, then advances without waiting for the animation.
 */
using System.Xml;
using UnityEngine;

public class TurnMonsterTowardChrisModel : ScriptModel
{
	public string id;

	public TurnMonsterTowardChrisModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}
		
	public override void fromXML(XmlElement elem)
	{
		id = elem.GetAttribute("id");
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("turnMonsterTowardChris");
		writer.WriteAttributeString ("id", id);
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		MonsterModel monster = level.monsterMap[id];
		// Only x positions are compared; when they are equal, the monster turns right.
		if (level.chris.position.x < monster.position.x) {
			monster.PlayAnimation ("Turn Left");
		} else {
			monster.PlayAnimation ("Turn Right");
		}

		nextScriptable.nextScript (this);
	}

	public override void onFrame(LevelModel level)
	{
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
