/*
 * Script step that releases a monster's tether through TetherUtil.RemoveTether, clears its
 * tetherInfo and stops it, then advances immediately.
 */
using System.Xml;
using UnityEngine;

public class UntetherMonsterModel : ScriptModel
{
	public string id;

	public UntetherMonsterModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem)
	{
		id = elem.GetAttribute("id");
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("untetherMonster");
		writer.WriteAttributeString ("id", id);
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		MonsterModel monster = level.monsterMap[id];

		TetherUtil.RemoveTether(monster.tetherInfo);
		monster.tetherInfo = null;
		// Velocity is zeroed so the monster does not keep moving with whatever velocity it had
		// while tethered.
		monster.velocity = new Vector2 (0, 0);

		nextScriptable.nextScript (this);
	}

	public override void onFrame(LevelModel level)
	{
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
