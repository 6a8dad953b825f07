/*
 * Script step that overwrites a monster's velocity with fixed x and y components from XML and
 * advances at once. The motion itself is left to whatever updates the monster on each frame.
 */
using System.Xml;

public class SetMonsterVelocityModel : ScriptModel
{
	public string id;
	public float x;
	public float y;

	public SetMonsterVelocityModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem)
	{
		id = elem.GetAttribute("id");
		x = Util.ParseFloat(elem.GetAttribute("x"));
		y = Util.ParseFloat(elem.GetAttribute("y"));
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("setMonsterVelocity");
		writer.WriteAttributeString ("id", id);
		writer.WriteAttributeString ("x", x.ToString());
		writer.WriteAttributeString ("y", y.ToString());
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		MonsterModel monster = level.monsterMap[id];
		// Both components are replaced, so a step with x 0 and y 0 stops the monster.
		monster.velocity.x = x;
		monster.velocity.y = y;

		nextScriptable.nextScript (this);
	}

	public override void onFrame(LevelModel level)
	{
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
