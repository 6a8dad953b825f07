/*
 * Script step that turns Chris into a floating balloon tethered to a fixed point and advances
 * immediately. start forces the floating and airborne state, releases any hang, suspension,
 * knockback or animation override, and sets the game data's float ability to MUST_FLOAT. It then
 * builds a tether with no anchor object.
 */
using System.Xml;
using UnityEngine;

public class TransformChrisIntoBalloonModel : ScriptModel {
    public Vector2 tetherPoint;

    public TransformChrisIntoBalloonModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
        tetherPoint.x = Util.ParseFloat(elem.GetAttribute("tetherX"));
        tetherPoint.y = Util.ParseFloat(elem.GetAttribute("tetherY"));
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("transformChrisIntoBalloon");
        writer.WriteAttributeString("tetherX", tetherPoint.x.ToString());
        writer.WriteAttributeString("tetherY", tetherPoint.y.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        // Unlike InflateChrisModel, the state is set directly, so no balloon is counted and
        // Inflate is not called.
        level.chris.FloatState = ChrisModel.FloatStateEnum.FLOATING;
        level.chris.InAir = true;
        level.chris.StopHanging();
        level.chris.velocity = new Vector2(0, 0);
        level.chris.KnockedBack = false;
        level.chris.suspended = false;
        level.chris.chrisView.overrideAnimation = false;
        level.gm.gameData.floatAbility = GameData.FloatAbilitiesEnum.MUST_FLOAT;

        // tetheredAllowDamage is not set here, so it keeps whatever value an earlier tether step
        // left.
        level.chris.tethered = true;
        var tetherColor = new Color(0.2f, 0.2f, 0.2f);
        tetherColor *= level.chrisAmbientLightColor;

        TetherUtil.InitializeTether(
             tetherColor,
             level.chris.chrisView.chrisPrefab.gameObject,
             new Vector2(0, 0.4f),
             null,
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
