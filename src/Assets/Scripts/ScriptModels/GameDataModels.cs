/*
 * Defines instant script steps. Each one reads a single XML element and writes back the same
 * element and attribute names. In start, each step changes the shared state reached through
 * level.gm.gameData or level, then hands control on at once through
 * nextScriptable.nextScript(this). Because every step continues inside start, onFrame and onKey
 * stay empty and each step finishes within one call. The steps add cookies, balloons, health and
 * magic, clear a world map checkpoint, teach spells or upgrades, and lock spells. Only the cookie
 * step talks to the Galaxy stats service.
 */
using System;
using System.Xml;
using UnityEngine;
using Galaxy.Api;

/// <summary>
/// Adds count cookies, clamps the total to GameData.MAX_COOKIES, and asks for an achievement once
/// the cap is reached.
/// </summary>
public class AddCookiesModel : ScriptModel {
    public int count;

    public AddCookiesModel(NextScriptable nextScriptable) : base(nextScriptable) { }

    public override void fromXML(XmlElement elem) {
        // count must parse as an integer, because Convert.ToInt32 throws on other text; a negative
        // value takes cookies away.
        count = Convert.ToInt32(elem.GetAttribute("count"));
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("addCookies");
        writer.WriteAttributeString("count", count.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        level.gm.gameData.cookies += count;
        // Makes the cookie counter visible from the first gain on.
        level.gm.gameData.showCookiesCount = true;

        // The clamp runs after the addition, so any overshoot is cut back: with a cap of 100, 95
        // cookies plus a count of 10 gives 105, which is stored as 100. The achievement is
        // requested every time this step ends at or above the cap, not only the first time.
        if (level.gm.gameData.cookies >= GameData.MAX_COOKIES) {
            level.gm.gameData.cookies = GameData.MAX_COOKIES;
            // Skipped when Galaxy is not initialized, so the cookie count still updates without
            // the service.
            if (GogGalaxyManager.IsInitialized()) {
                try {
                    Galaxy.Api.GalaxyInstance.Stats().SetAchievement("ACH_COOKIE_COLLECTOR");
                    // Stores the stats so that the achievement set just above reaches the service.
                    GalaxyInstance.Stats().StoreStatsAndAchievements();
                } catch (GalaxyInstance.Error error) {
                    // A Galaxy error is only logged, and the script still continues below.
                    Debug.LogWarning(@"Achievement failed for reason " + error);
                }
            }
        }

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) { }

    public override void onKey(string key, LevelModel level) { }
}

/// <summary>
/// Raises both current and maximum balloons by count, so the gap between them stays the same: 2 of
/// 3 with a count of 1 becomes 3 of 4, and the balloon counter is made visible.
/// </summary>
public class AddMaxBalloonsModel : ScriptModel {
    public int count;

    public AddMaxBalloonsModel(NextScriptable nextScriptable) : base(nextScriptable) { }

    public override void fromXML(XmlElement elem) {
        count = Convert.ToInt32(elem.GetAttribute("count"));
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("addMaxBalloons");
        writer.WriteAttributeString("count", count.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        level.gm.gameData.balloons += count;
        level.gm.gameData.maxBalloons += count;
        level.gm.gameData.showBalloonCount = true;
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) { }

    public override void onKey(string key, LevelModel level) { }
}

/// <summary>
/// Follows the same pattern as the balloon step for health and maxHealth, but sets no visibility
/// flag.
/// </summary>
public class AddMaxHealthModel : ScriptModel {
    public int count;

    public AddMaxHealthModel(NextScriptable nextScriptable) : base(nextScriptable) { }

    public override void fromXML(XmlElement elem) {
        count = Convert.ToInt32(elem.GetAttribute("count"));
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("addMaxHealth");
        writer.WriteAttributeString("count", count.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        level.gm.gameData.health += count;
        level.gm.gameData.maxHealth += count;
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) { }

    public override void onKey(string key, LevelModel level) { }
}

/// <summary>
/// Follows the same pattern for mp and maxMp, also without a visibility flag.
/// </summary>
public class AddMaxMagicModel : ScriptModel {
    public int count;

    public AddMaxMagicModel(NextScriptable nextScriptable) : base(nextScriptable) { }

    public override void fromXML(XmlElement elem) {
        count = Convert.ToInt32(elem.GetAttribute("count"));
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("addMaxMagic");
        writer.WriteAttributeString("count", count.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        level.gm.gameData.mp += count;
        level.gm.gameData.maxMp += count;
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) { }

    public override void onKey(string key, LevelModel level) { }
}

public class ClearCheckpointModel : ScriptModel {
    public string locationName;
    public ClearCheckpointModel(NextScriptable nextScriptable) : base(nextScriptable) { }

    public override void fromXML(XmlElement elem) {
        this.locationName = elem.GetAttribute("locationName");
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("clearCheckpoint");
        writer.WriteAttributeString("locationName", locationName);
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        // An unknown location name is skipped without error, and the script still continues.
        if (level.gm.gameData.worldMapLocations.ContainsKey(locationName)) {
            level.gm.gameData.worldMapLocations[locationName].ClearCheckpoint();
        }
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) { }

    public override void onKey(string key, LevelModel level) { }
}

public class LearnSpellModel : ScriptModel {
    public string spell;

    public LearnSpellModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
        spell = elem.GetAttribute("spell");
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("learnSpell");
        writer.WriteAttributeString("spell", spell);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Names must match exactly and are case sensitive; each known spell sets its knows flag and
    /// also becomes the current action.
    /// </summary>
    public override void start(LevelModel level) {
        if (spell == "fireball") {
            level.gm.gameData.knowsFireball = true;
            level.gm.gameData.currentAction = GameData.ActionEnum.FIREBALL;
        } else if (spell == "crystal") {
             level.gm.gameData.knowsCrystal = true;
             level.gm.gameData.currentAction = GameData.ActionEnum.CRYSTAL;
        } else if (spell == "defense") {
            level.gm.gameData.knowsDefense = true;
            level.gm.gameData.currentAction = GameData.ActionEnum.DEFENSE;
        } else if (spell == "thunder") {
            level.gm.gameData.knowsThunder = true;
            level.gm.gameData.currentAction = GameData.ActionEnum.THUNDER;
        } else if (spell == "punch") {
            level.gm.gameData.knowsPunch = true;
            level.gm.gameData.currentAction = GameData.ActionEnum.FIST;
        }

        // Any name other than punch, including one not matched above, shows the magic meter and
        // refills mp.
        if (spell != "punch") {
            level.gm.gameData.showMagicMeter = true;

            // A first spell with maxMp still at 0 gets a pool of 50; later spells keep the
            // existing maximum, so maxMp 80 with mp 20 ends at mp 80.
            if (level.gm.gameData.maxMp == 0) {
                level.gm.gameData.maxMp = 50;
            }
            level.gm.gameData.mp = level.gm.gameData.maxMp;
        }

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) { }

    public override void onKey(string key, LevelModel level) {}

}
public class LearnUpgradeModel : ScriptModel {
    public string name;

    public LearnUpgradeModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
        name = elem.GetAttribute("name");
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("learnUpgrade");
        writer.WriteAttributeString("name", name);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Names must match exactly and are case sensitive; an unmatched name changes nothing, but the
    /// script still continues.
    /// </summary>
    public override void start(LevelModel level) {
        if (name == "floatfall") {
            level.gm.gameData.upgradeFloatFall = true;
        } else if (name == "propulsionkick") {
            level.gm.gameData.upgradePropulsionKick = true;
        } else if (name == "superbounce") {
            level.gm.gameData.upgradeSuperBounce = true;
        } else if (name == "sonicburstpunch") {
            level.gm.gameData.upgradeSonicBurstPunch = true;
        } else if (name == "chargemagic") {
            level.gm.gameData.upgradeChargeMagic = true;
        } else if (name == "unpoppable") {
            level.gm.gameData.upgradeUnpoppable = true;
        } else if (name == "drawmagic") {
            level.gm.gameData.upgradeDrawMagic = true;
        } else if (name == "tuffstuff") {
            level.gm.gameData.upgradeTuffStuff = true;
        } else if (name == "airbagfist") {
            level.gm.gameData.upgradeAirbagFist = true;
        } else if (name == "sword") {
            // Only the two sword upgrades also switch the current action.
            level.gm.gameData.upgradeSword = true;
            level.gm.gameData.currentAction = GameData.ActionEnum.SWORD;
        } else if (name == "tufferstuff") {
            level.gm.gameData.upgradeTufferStuff = true;
        } else if (name == "staticcling") {
            level.gm.gameData.upgradeStaticCling = true;
        } else if (name == "magiccompass") {
            level.gm.gameData.upgradeMagicCompass = true;
        } else if (name == "breathforce") {
            level.gm.gameData.upgradeBreathForce = true;
        } else if (name == "mastersword") {
            level.gm.gameData.upgradeMasterSword = true;
            level.gm.gameData.currentAction = GameData.ActionEnum.SWORD;
        }

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) { }

    public override void onKey(string key, LevelModel level) { }
}

public class LockSpellsModel : ScriptModel {
    public LockSpellsModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {}

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("lockSpells");
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {

        // Sets a flag on the level, not on game data; this step never clears it.
        level.lockSpell = true;
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) {}

    public override void onKey(string key, LevelModel level) {}
}
