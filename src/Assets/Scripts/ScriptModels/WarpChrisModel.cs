/*
 * Script step that animates Chris being sucked into, or coming out of, a portal monster using a
 * warp shader. start looks up the portal by id and picks the direction: out starts unsqueezed at
 * 1.0, while in places Chris below the portal, fully squeezed at 0.1. onFrame pulls Chris toward
 * the portal if needed, moves warpFactor by 1.5 per second, plays the portal sound once and feeds
 * the shader. It advances when warpFactor reaches its end value.
 */
using System;
using System.Xml;
using UnityEngine;

public class WarpChrisModel : ScriptModel {
    public string portalId;

    /// <summary>
    /// Copied once in start, so a portal that moves during the warp is not followed.
    /// </summary>
    Vector3 portalPosition;
    float warpFactor;
    bool warpIn;
    bool playedWarpSound;

    public WarpChrisModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
        portalId = elem.GetAttribute("id");
        if (elem.HasAttribute("in")) {
            warpIn = true;
        }
      
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("warpChris");
        writer.WriteAttributeString("id", portalId);
        if (warpIn) {
            writer.WriteAttributeString("in", "true");
        }
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        level.swallowPunchOnScript = true;
        var portal = level.monsterMap[portalId];
        portalPosition = portal.position;
        if (warpIn) {
            warpFactor = 0.1f;
            // Chris appears 2.5 units below the portal centre, and the view is refreshed at once
            // so the first frame shows him there.
            level.chris.position = new Vector3(portalPosition.x, portalPosition.y - 2.5f, 0);
            level.chris.prePosition = level.chris.position;
            level.chris.chrisView.UpdateChrisView();
        } else {
            warpFactor = 1.0f;
        }
        playedWarpSound = false;
    }
    public override void onFrame(LevelModel level) {
        level.chris.chrisView.overrideAnimation = true;
        level.chris.hidden = false;
        level.chris.chrisView.spriteRenderer.sprite = level.chris.chrisView.GetChrisSprites().chrisWarp[0];

        Bounds chrisBounds = level.chris.chrisView.spriteRenderer.bounds;
        if (!warpIn) {
            if (!chrisBounds.Contains(portalPosition)) {
                var d = portalPosition - level.chris.position;
                // Each frame covers 1.5 × deltaTime of the remaining gap, so Chris slows as he
                // nears the portal: at 60 fps he closes 2.5% of the gap per frame.
                level.chris.position += d * Time.deltaTime * 1.5f;
            } else {
                // Starting from 1.0, this reaches the 0.1 cutoff after 0.6 seconds of frames in
                // which the sprite covers the portal.
                warpFactor -= Time.deltaTime * 1.5f;
                if (!playedWarpSound) {
                    playedWarpSound = true;
                    var portal = level.monsterMap[portalId];
                    SoundManager.PlaySound(level.gm.soundManager.portalSuckSound, portal.view.audioSource2, 0.6f, 0.6f, 1, 1, true, portalPosition);
                }
            }
        } else {
            // Clamped at 1.0, so from 0.1 the warp-in takes about 0.6 seconds.
            warpFactor += Time.deltaTime * 1.5f;
            if (warpFactor > 1.0f) {
                warpFactor = 1.0f;
            }
            if (!playedWarpSound) {
                playedWarpSound = true;
                var portal = level.monsterMap[portalId];
                SoundManager.PlaySound(level.gm.soundManager.portalUnsuckSound, portal.view.audioSource2, 0.6f, 0.6f, 1, 1, true, portalPosition);
            }
        }
        // The warp material is set every frame. Warping out leaves it in place when the step ends,
        // while warping in restores the lit material.
        level.chris.chrisView.spriteRenderer.material = level.gm.spriteManager.materials.litWarp;
        level.chris.chrisView.spriteRenderer.material.SetFloat("_ScrunchPower", warpFactor);
        level.chris.chrisView.spriteRenderer.material.SetFloat("_ScrunchDistance", 1.25f);

        // The portal position as a fraction of the sprite bounds taken before this frame's move:
        // bounds min (2, 1) and size (1, 2) with the portal at (2.5, 2) give a warp centre of
        // (0.5, 0.5).
        float percentX = (portalPosition.x - chrisBounds.min.x) / chrisBounds.size.x;
        float percentY = (portalPosition.y - chrisBounds.min.y) / chrisBounds.size.y;
        level.chris.chrisView.spriteRenderer.material.SetVector("_WarpCenter", new Vector4(percentX, percentY, 0, 0));
        if (!warpIn) {
            if (warpFactor <= 0.1f) {
                nextScriptable.nextScript(this);
            }
        } else {
            if (warpFactor >= 1.0f) {
                level.chris.chrisView.overrideAnimation = false;
                level.chris.chrisView.spriteRenderer.material = level.gm.spriteManager.materials.lit;

                nextScriptable.nextScript(this);
            }
        }
    }
    public override void onKey(string key, LevelModel level) {}
}
