/*
 * Script step that removes the monster with the given id from the level and then advances
 * immediately.
 */
using System.Xml;

public class RemoveMonsterModel : ScriptModel
{
	public string id;

	public RemoveMonsterModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem)
	{
		id = elem.GetAttribute("id");
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("removeMonster");
		writer.WriteAttributeString ("id", id);
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		MonsterModel monster = level.monsterMap[id];
		level.RemoveMonster(monster);
		// Cleanup runs right after the removal, before the next step is started in this same call.
		level.CleanRemovedMonsters();

		nextScriptable.nextScript (this);
	}

	public override void onFrame(LevelModel level)
	{
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
