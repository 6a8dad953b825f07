/*
 * Holds audio, video and language settings plus one Rewired player's input behaviors and
 * controller maps, and moves them between fields, XML and a settings file. LoadSettingsData picks
 * a file, unwraps its binary record with ReadSettingsString and passes the XML to ReadFromXml.
 * SaveSettingsData runs SaveToXml and wraps the text with WriteSettingsString. Any failure while
 * loading gives default settings. Apply pushes vsync, bloom and the mute flags into the game and
 * does not touch the volume fields.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;
using Rewired;

using System.Text;
using System.Collections.Generic;
using System;


public class SettingsData {
  /// <summary>
  /// Files whose version attribute is below this value are ignored by ReadFromXml, so every field
  /// keeps its default.
  /// </summary>
  const float CURRENT_VERSION = 1.1f;
  public float musicVolume=.6f;
  public float ambienceVolume=.6f;
  public bool musicMute = false;
  public bool ambienceMute = false;
  public int vsync = -1;
  public bool bloomOn = true;
  public float fxVolume = .6f;
  /// <summary>
  /// Stays null unless set or read from a file; a null code is left out of the XML entirely.
  /// </summary>
  public string languageCode;

  /// <summary>
  /// Rewired player whose input behaviors and controller maps are saved and restored with the other
  /// settings.
  /// </summary>
  Player player;
    
  public SettingsData(Player player) {
    this.player = player;
  }

  /// <summary>
  /// Builds one settingsData element with every setting as an attribute and a playerData child
  /// holding the input data, then returns the XML text.
  /// </summary>
  public string SaveToXml() {
    StringBuilder sb = new StringBuilder();
    
    using (XmlWriter writer = XmlWriter.Create(sb)) {
    writer.WriteStartDocument();
    writer.WriteStartElement("settingsData", null);
    writer.WriteAttributeString("version", CURRENT_VERSION.ToString());
    writer.WriteAttributeString("musicVolume", musicVolume.ToString());
    writer.WriteAttributeString("ambienceVolume", ambienceVolume.ToString());
    writer.WriteAttributeString("fxVolume", fxVolume.ToString());
    writer.WriteAttributeString("musicMute", musicMute.ToString());
    writer.WriteAttributeString("ambienceMute", ambienceMute.ToString());
    writer.WriteAttributeString("vsync", vsync.ToString());
    writer.WriteAttributeString("bloomOn", bloomOn.ToString());

    if (languageCode != null)
      writer.WriteAttributeString("languageCode", languageCode.ToString());

    writer.WriteStartElement("playerData", null);
    // Each input behavior and each controller map becomes one child element whose text is the XML
    // string Rewired produces for it.
    PlayerSaveData psd = player.GetSaveData(true);
    foreach (var b in psd.inputBehaviors) {
        writer.WriteStartElement("behavior", null);
        writer.WriteAttributeString("id", b.id.ToString());
        writer.WriteString(b.ToXmlString());
        writer.WriteEndElement();
    }
    foreach (var map in psd.AllControllerMapSaveData) {
        writer.WriteStartElement("saveData", null);
        writer.WriteAttributeString("categoryId", map.categoryId.ToString());
        writer.WriteAttributeString("layoutId", map.layoutId.ToString());
        writer.WriteAttributeString("controllerHardwareIdentifier", map.controllerHardwareIdentifier);
        // Only joystick maps get a hardwareGuid attribute; ReadFromXml needs it before it will
        // restore any joystick map.
        if (map.mapType == typeof(JoystickMap)) {
            writer.WriteAttributeString("hardwareGuid", ((JoystickMapSaveData)map).joystickHardwareTypeGuid.ToString());
        }
        writer.WriteString(map.map.ToXmlString());
        writer.WriteEndElement();
    }
    writer.WriteEndElement();

    writer.WriteEndElement();
    writer.WriteEndDocument();
    }
    return sb.ToString();
  }

  /// <summary>
  /// Parses the XML, returns early on an old version, copies attributes into fields, then restores
  /// behaviors and controller maps.
  /// </summary>
  public void ReadFromXml(String xmlString) {
    XmlDocument xdoc = new XmlDocument();
    // With XmlResolver set to null, no external resources are resolved while the document is
    // parsed.
    xdoc.XmlResolver = null;
    xdoc.LoadXml(xmlString);
    XmlElement settingsDataElement = xdoc.DocumentElement;

    // A file without a version attribute counts as version 1, which is below CURRENT_VERSION, so
    // it is skipped entirely.
    float version = 1;
    if (settingsDataElement.HasAttribute("version")) {
      version = Util.ParseFloat(settingsDataElement.Attributes["version"].Value);
    }
    if (version < CURRENT_VERSION) {
      return;
    }

    // These attributes are required; a missing one throws, and LoadSettingsData then discards this
    // object and returns defaults.
    musicVolume =           Util.ParseFloat(settingsDataElement.Attributes["musicVolume"].Value);
    ambienceVolume =        Util.ParseFloat(settingsDataElement.Attributes["ambienceVolume"].Value);
    fxVolume =              Util.ParseFloat(settingsDataElement.Attributes["fxVolume"].Value);
    // The mute flags are optional and keep their defaults when absent.
    if (settingsDataElement.HasAttribute("musicMute"))
      musicMute =             bool.Parse(settingsDataElement.Attributes["musicMute"].Value);
    if (settingsDataElement.HasAttribute("ambienceMute"))
      ambienceMute =          bool.Parse(settingsDataElement.Attributes["ambienceMute"].Value);
    
    vsync =                 int.Parse(settingsDataElement.Attributes["vsync"].Value);
    bloomOn =               bool.Parse(settingsDataElement.Attributes["bloomOn"].Value);

    if (settingsDataElement.HasAttribute("languageCode"))
      languageCode = settingsDataElement.Attributes["languageCode"].Value;
    
    // Behaviors currently registered for this player; stored entries are matched against them by
    // id.
    IList<InputBehavior> behaviors = ReInput.mapping.GetInputBehaviors(player.id);
    XmlElement playerDataElement = settingsDataElement["playerData"];
    if (playerDataElement != null) {
      foreach (XmlElement behaviorElement in playerDataElement.GetElementsByTagName("behavior")) {
        int id = int.Parse(behaviorElement.Attributes["id"].Value);
        string xml = behaviorElement.InnerText;
        // Empty behavior text is skipped; otherwise every behavior with a matching id imports it,
        // and ids with no match are dropped.
        if (xml != string.Empty) {
          for (int j = 0; j < behaviors.Count; j++) {
            if (behaviors[j].id == id) {
              behaviors[j].ImportXmlString(xml);
            }
          }
        }
      }

      // Each saved map is tried against every joystick first and then against the keyboard.
      foreach (XmlElement mapElement in playerDataElement.GetElementsByTagName("saveData")) {
        int categoryId = int.Parse(mapElement.Attributes["categoryId"].Value);
        int layoutId = int.Parse(mapElement.Attributes["layoutId"].Value);
        string controllerHardwareIdentifier = mapElement.Attributes["controllerHardwareIdentifier"].Value;
        string hardwareGuid = null;
        if (mapElement.HasAttribute("hardwareGuid")) {
          hardwareGuid = mapElement.Attributes["hardwareGuid"].Value;
        }
        string xml = mapElement.InnerText;
        if (xml != string.Empty) {
          
          // A joystick receives the map only when the layout exists for joysticks, the entry has a
          // hardwareGuid, and both the hardware type guid and hardware identifier match.
          foreach (var controller in player.controllers.Joysticks) {
            if (ReInput.mapping.GetLayout(ControllerType.Joystick, layoutId) == null)
              continue;
            if (hardwareGuid == null)
              continue;
            if (hardwareGuid != controller.hardwareTypeGuid.ToString())
              continue;
            if (controller.hardwareIdentifier != controllerHardwareIdentifier)
              continue;
            // AddMapsFromXml takes a list of strings, so the single XML string is wrapped in a
            // one-element list.
            List<string> list = new List<string>();
            list.Add(xml);
            IList<string> mapXml;
            mapXml = list;
            player.controllers.maps.AddMapsFromXml(ControllerType.Joystick, controller.id, mapXml);
          }

          //MUST load keyboard after joysticks because if we have a keyboard both joystick and keyboard maps are identical.
          if (ReInput.mapping.GetLayout(ControllerType.Keyboard, layoutId) == null)
            continue;
          // These continue statements belong to the outer loop and skip to the next saveData
          // element; the keyboard is matched by hardware identifier alone and loaded as controller
          // 0.
          if (controllerHardwareIdentifier != ReInput.controllers.Keyboard.hardwareIdentifier)
            continue;
          List<string> keyboardMaps = new List<string>();
          keyboardMaps.Add(xml);
          IList<string> keyboardMapXml;
          keyboardMapXml = keyboardMaps;
          player.controllers.maps.AddMapsFromXml(ControllerType.Keyboard, 0, keyboardMapXml);
          
        }
      }

    } //end if playerDataElement != null
  }

  /// <summary>
  /// Reads the record: a zero byte, 16 skipped bytes, a byte that must be 6, a skipped 32-bit int,
  /// then a length-prefixed UTF-8 string; any other leading or marker byte throws IOException.
  /// </summary>
  static string ReadSettingsString(Stream stream) {
    BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
    if (reader.ReadByte() != 0)
      throw new IOException("Unexpected settings file header.");
    reader.ReadBytes(16);
    if (reader.ReadByte() != 6)
      throw new IOException("Unexpected settings file record.");
    reader.ReadInt32();
    return reader.ReadString();
  }

  /// <summary>
  /// Writes the layout ReadSettingsString expects: a zero byte, four 32-bit ints filling the 16
  /// skipped bytes, byte 6, one int, the length-prefixed string, then a trailing byte 11 that the
  /// reader does not read.
  /// </summary>
  static void WriteSettingsString(Stream stream, string dataString) {
    BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
    writer.Write((byte)0);
    writer.Write(1);
    writer.Write(-1);
    writer.Write(1);
    writer.Write(0);
    writer.Write((byte)6);
    writer.Write(1);
    writer.Write(dataString);
    writer.Write((byte)11);
    // Flush pushes the writer's output into the stream before the caller closes the file.
    writer.Flush();
  }

  /// <summary>
  /// Tries settings.dat, then settings.aocs, then settings.aoc in the persistent data folder and
  /// loads the first one found; having no file or any exception while reading or parsing yields
  /// default settings.
  /// </summary>
  public static SettingsData LoadSettingsData(Player player) {
    String path;
    path = Application.persistentDataPath + "/settings.dat";
    if (!File.Exists(path)) {
      path = Application.persistentDataPath + "/settings.aocs";
    }
    if (!File.Exists(path)) {
      path = Application.persistentDataPath + "/settings.aoc";
    }
    if (File.Exists(path)) {
      try {
        FileStream file = File.Open(path, FileMode.Open);
        string dataString = ReadSettingsString(file);
        file.Close();
        SettingsData settingsData = new SettingsData(player);
        settingsData.ReadFromXml(dataString);
        return settingsData;
      }
      catch {
        return new SettingsData(player);
      }
    }
    else {
      return new SettingsData(player);
    }
  }

  /// <summary>
  /// Writes to settings.dat, replacing any existing file; the other two names are only read by
  /// LoadSettingsData.
  /// </summary>
  public static void SaveSettingsData(SettingsData settingsData) {
    String dataString = settingsData.SaveToXml();
    string path = Application.persistentDataPath + "/settings.dat";
    FileStream file = File.Create(path);
    WriteSettingsString(file, dataString);
    file.Close();
  }

  /// <summary>
  /// Applies vsync, bloom and both mute flags; volumes and language are left to other code.
  /// </summary>
  public void Apply(GameMaster gm) {
    QualitySettings.vSyncCount = vsync;
    gm.bloomEffect.enabled = bloomOn;
    gm.soundManager.SetAmbienceMuted(ambienceMute);
    gm.soundManager.SetMusicMuted(musicMute);
  }
}
