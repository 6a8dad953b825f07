/*
 * Script step that ties Chris to a monster with a visible tether and advances immediately. fromXML
 * reads the anchor point, the monster's id in the level's monster map and an optional allowDamage
 * flag. start marks Chris as tethered, builds the tether between Chris's game object and the
 * monster's, and stores the result in Chris's tetherInfo, which UntetherChrisModel later removes.
 */
using System;
using System.Xml;
using UnityEngine;

public class TetherChrisToModel : ScriptModel {
    public Vector2 tetherPoint;
    public string id;
    public bool allowDamage;

    public TetherChrisToModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
        tetherPoint.x = Util.ParseFloat(elem.GetAttribute("tetherX"));
        tetherPoint.y = Util.ParseFloat(elem.GetAttribute("tetherY"));
        id = elem.GetAttribute("id");
        if (elem.HasAttribute("allowDamage")) {
            allowDamage = Convert.ToBoolean(elem.GetAttribute("allowDamage"));
        }
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("tetherChrisTo");
        writer.WriteAttributeString("tetherX", tetherPoint.x.ToString());
        writer.WriteAttributeString("tetherY", tetherPoint.y.ToString());
        writer.WriteAttributeString("id", id);
        if (allowDamage) {
            writer.WriteAttributeString("allowDamage", "true");
        }
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        level.chris.tethered = true;
        // Always assigned, so a tether without the attribute resets any earlier allowDamage to
        // false.
        level.chris.tetheredAllowDamage = allowDamage;
        // Dark grey multiplied component-wise by the ambient light colour, so the tether takes on
        // the level's lighting.
        var tetherColor = new Color(0.2f, 0.2f, 0.2f);
        tetherColor *= level.chrisAmbientLightColor;

        // The monster must already be registered under id, for example by a step that spawns and
        // names monsters.
        var monster = level.monsterMap[id];

        TetherUtil.InitializeTether(
             tetherColor,
             level.chris.chrisView.chrisPrefab.gameObject,
             new Vector2(0, 0.4f),
             monster.view.monsterPrefab.gameObject,
             tetherPoint,
             2.1f,
             0.75f,
             level.chris.chrisView.feetAudioSource,
             out level.chris.tetherInfo,
             level.underwater);

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) {}

    public override void onKey(string key, LevelModel level) {}

}
