/*
 * Turns the level view's tile collision physics on or off according to the boolean "value"
 * attribute. It then hands control to the next script at once, so the step finishes inside start
 * and leaves onFrame and onKey empty.
 */
using System.Xml;

public class ActivateTileCollidersModel : ScriptModel
{
    public bool value;

    public ActivateTileCollidersModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        // A missing or non-boolean attribute makes bool.Parse throw, so "value" is required.
        value = bool.Parse(elem.GetAttribute("value"));
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("activateTileColliders");
        writer.WriteAttributeString("value", value.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        if (value)
        {
            level.view.ActivateCollisionPhysics();
        }
        else
        {
            level.view.DeactivateCollisionPhysics();
        }

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
