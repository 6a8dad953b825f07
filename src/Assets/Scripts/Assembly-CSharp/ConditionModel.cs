using System.Xml;

public interface ConditionModel {

  bool check(LevelModel level);

  void fromXML(XmlElement elem);

  void toXML(XmlWriter writer);
}
