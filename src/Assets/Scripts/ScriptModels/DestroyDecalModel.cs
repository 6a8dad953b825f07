/*
 * Removes the decoration that sits exactly at the x and y attributes, rebuilds the decoration
 * drawing around the change and continues to the next script.
 */
using System.Xml;

public class DestroyDecalModel : ScriptModel
{
    float x;
    float y;

    public DestroyDecalModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        x = Util.ParseFloat(elem.GetAttribute("x"));
        y = Util.ParseFloat(elem.GetAttribute("y"));
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("destroyDecal");
        writer.WriteAttributeString("x", x.ToString());
        writer.WriteAttributeString("y", y.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        // Decorations are undrawn before the list changes and drawn again afterwards, so the view
        // is rebuilt from the updated list.
        level.view.UndrawDecorations();
        for (int i = 0; i < level.decorations.Count; i++)
        {
            DecorationModel decorationModel = level.decorations[i];
            // This is exact float equality, so only a decoration whose coordinates match the
            // parsed values exactly is removed. The break stops after the first match, and when
            // nothing matches the list is left unchanged.
            if (decorationModel.x == x && decorationModel.y == y)
            {
                level.decorations.Remove(decorationModel);
                break;
            }
        }
        level.view.DrawDecorations();

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
