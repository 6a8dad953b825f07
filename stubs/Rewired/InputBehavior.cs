// Stand-in for Rewired's InputBehavior (per-player button settings, saved and loaded as XML).
using System.Globalization;
using System.Xml;

namespace Rewired
{
    public class InputBehavior
    {
        public int id { get; }
        public string name { get; set; }
        public float buttonDeadZone { get; set; } = 0.5f;
        public float buttonDoublePressSpeed { get; set; } = 0.3f;

        public InputBehavior(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public string ToXmlString()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("InputBehavior");
            root.SetAttribute("id", id.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("name", name);
            root.SetAttribute("buttonDeadZone", buttonDeadZone.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("buttonDoublePressSpeed", buttonDoublePressSpeed.ToString(CultureInfo.InvariantCulture));
            doc.AppendChild(root);
            return doc.OuterXml;
        }

        public bool ImportXmlString(string xmlString)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(xmlString);
            }
            catch (XmlException)
            {
                return false;
            }
            XmlElement root = doc.DocumentElement;
            if (root.Name != "InputBehavior")
            {
                return false;
            }
            if (root.HasAttribute("name"))
            {
                name = root.GetAttribute("name");
            }
            float value;
            if (float.TryParse(root.GetAttribute("buttonDeadZone"), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                buttonDeadZone = value;
            }
            if (float.TryParse(root.GetAttribute("buttonDoublePressSpeed"), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                buttonDoublePressSpeed = value;
            }
            return true;
        }
    }
}
