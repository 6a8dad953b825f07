/*
 * Removes every collectable from the level: the view's UndrawCollectables runs first, then the
 * list is emptied, and control moves to the next script.
 */
using System.Xml;

public class ClearCollectablesModel : ScriptModel
{
    public ClearCollectablesModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("clearCollectables");
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        level.view.UndrawCollectables();
        level.collectables.Clear();

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
