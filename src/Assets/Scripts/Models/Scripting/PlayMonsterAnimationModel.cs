/*
 * Script step that looks up a monster by id, starts the named animation on it, and advances to the
 * next step without waiting for the animation to finish.
 */
using System.Xml;

public class PlayMonsterAnimationModel : ScriptModel
{
	public string id;
	public string name;

	public PlayMonsterAnimationModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem)
	{
		id = elem.GetAttribute("id");
		name = elem.GetAttribute("name");
	}

	public override void toXML(XmlWriter writer)
	{
		// Writes the same element and attribute names that fromXML reads, so a step saved here
		// loads back unchanged.
		writer.WriteStartElement ("playMonsterAnimation");
		writer.WriteAttributeString ("id", id);
		writer.WriteAttributeString ("name", name);
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		MonsterModel monster = level.monsterMap[id];
		monster.PlayAnimation(name);

		nextScriptable.nextScript (this);
	}

	public override void onFrame(LevelModel level)
	{
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
