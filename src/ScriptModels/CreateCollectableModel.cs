/*
 * Adds one collectable of the given type at x, y to the level when the script runs, gives it a
 * view, and continues to the next script.
 */
using System.Xml;

public class CreateCollectableModel : ScriptModel
{
    public string type;
    public float x;
    public float y;

    public CreateCollectableModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        type = elem.GetAttribute("type");
        x = Util.ParseFloat(elem.GetAttribute("x"));
        y = Util.ParseFloat(elem.GetAttribute("y"));
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("createCollectable");
        writer.WriteAttributeString("type", type);
        writer.WriteAttributeString("x", x.ToString());
        writer.WriteAttributeString("y", y.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        // The position goes through setX and setY, and the view below is built from the model's
        // resulting x and y rather than from the raw attributes.
        CollectableModel collectableModel = new CollectableModel(level.gm, type);
        collectableModel.setX(x);
        collectableModel.setY(y);
        level.collectables.Add(collectableModel);
        // The model is already in level.collectables before its view is created and attached.
        CollectableView view = new CollectableView(collectableModel, collectableModel.x, collectableModel.y);
        collectableModel.view = view;

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
