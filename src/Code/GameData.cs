/*
 * Holds one save slot's progress and turns it to and from an XML string: stats, learned moves,
 * upgrades, level and map position, free-form string flags and per-level found-cookie ids.
 * SaveToXml writes every scalar field as an attribute on a single gameData root. It then adds
 * child elements for the cookie lists, the global flags and each map location, and the nested
 * WorldLocationData writes and reads its own part. ReadFromXml reverses this and still loads older
 * strings by defaulting, keeping or migrating fields whose attributes are absent or renamed. The
 * Knows* queries, the completion score and the mode and difficulty helpers all read the same
 * public fields, with each ability gated on the current float ability.
 */
using System.Collections.Generic;
using System.Text;
using System;
using System.Xml;

/// <summary>
/// Every field is public and set directly by callers; ReadFromXml overwrites them in place on an
/// existing instance rather than building a new one.
/// </summary>
public class GameData {
    /// <summary>
    /// Enum values are saved by name with ToString and read back with Enum.Parse, which matches on
    /// names, so renaming or removing a member stops older saves that use it from loading; this
    /// holds for every enum stored in the XML.
    /// </summary>
    public enum ActionEnum {
        FIST,
        FIREBALL,
        CRYSTAL,
        DEFENSE,
        THUNDER,
        SWORD
    }
    public float health;
    public int maxHealth;
    public int balloons;
    public int maxBalloons;
    public int mp;
    public int maxMp;
    public const int MAX_COOKIES = 1999;
    /// <summary>
    /// Keyed by level; each list is saved as one comma-joined attribute, so ids 3, 7 and 12 become
    /// "3,7,12".
    /// </summary>
    public Dictionary<string, List<int>> cookiesFound = new Dictionary<string, List<int>>(); //the ids of cookies found in each level
    public Dictionary<string, List<int>> provisionalCookiesFound = new Dictionary<string, List<int>>(); //the ids of cookies found in each level for provisional save
    public bool showCookiesCount;
    public bool showBalloonCount;
    public bool showMagicMeter;
    public int cookies;
    public int provisionalCookies;
    public ActionEnum currentAction;
    public int deathCount;
    /// <summary>
    /// Unlike the other knows fields it has no gated Knows method here, and ReadFromXml sets it to
    /// true when the attribute is absent.
    /// </summary>
    public bool knowsPunch;
    public bool knowsFireball;
    public bool knowsCrystal;
    public bool knowsThunder;
    public bool knowsDefense;
    public string currentLevel;  //filename of the level the player is on now
    public string currentLevelDisplayName;  // displayed name of that level (ex: 'Forest')
    public GameModeEnum gameMode;
    public DifficultyEnum difficulty;
    public bool unlocksBlocked;
    public bool defenseActive;
    public TimeSpan playTime;
    public float chrisStartX;  // where chris starts the level
    public float chrisStartY;
    public bool chrisStartDir;
    public ChrisModel.FloatStateEnum chrisStartFloatState;
    /// <summary>
    /// Free-form string flags; IsFlagSet treats only the exact value "true" as set, and an
    /// "armorLevel" entry drives the pre-1.1 armor mapping at the end of ReadFromXml.
    /// </summary>
    public Dictionary<string, string> global = new Dictionary<string, string>();
    public int slotNumber;
    public FloatAbilitiesEnum floatAbility;
    public float worldMapX;  // where chris is on the map
    public float worldMapY;
    public ChrisOutfitEnum chrisOutfit;
    public ChrisModel.FloatStateEnum floatState;
    public bool creditsOn;  // are we on the credits part of the screen
    /// <summary>
    /// Keyed by the key attribute of each worldMapLocationElement; each value is rebuilt from its
    /// nested WorldLocationData element on load.
    /// </summary>
    public Dictionary<string, WorldLocationData> worldMapLocations = new Dictionary<string, WorldLocationData>();
    public int currentCredit;  // which credit are we on?
    /// <summary>
    /// These are raw ownership flags: the Knows* methods report them only under a float ability
    /// that allows them. SaveToXml stores the raw values, so changing floatAbility hides upgrades
    /// without erasing them.
    /// </summary>
    public bool upgradeBreathForce;
    public bool upgradeUnpoppable;
    public bool upgradeChargeMagic;
    public bool upgradeFloatFall;
    public bool upgradeSuperBounce;
    public bool upgradePropulsionKick;
    public bool upgradeSonicBurstPunch;
    public bool upgradeDrawMagic;
    public bool upgradeTuffStuff;
    public bool upgradeTufferStuff;
    public bool upgradeStaticCling;
    public bool upgradeAirbagFist;
    public bool upgradeSword;
    public bool upgradeMagicCompass;
    public bool upgradeMasterSword;
    /// <summary>
    /// Saved and loaded like any other field; ReadFromXml leaves it unchanged when the attribute is
    /// absent.
    /// </summary>
    public bool deleted;  // is this slot currently deleted and unused?
    public enum ChrisOutfitEnum {
        BLUE,
        GREEN,
        GOLD,
        RED,
        RETRO
    }
    public enum DifficultyEnum {
        Ridiculously_Easy,
        Easier_Than_Recommended,
        Recommended,
        Hard_For_No_Reason
    }
    /// <summary>
    /// NO_FLOAT and TOTAL_BALLOON make every gated Knows* method return false; MUST_FLOAT and
    /// CAN_SWITCH leave the answer to the stored flag.
    /// </summary>
    public enum FloatAbilitiesEnum {
        NO_FLOAT,
        MUST_FLOAT,
        CAN_SWITCH,
        TOTAL_BALLOON
    }
    public enum GameModeEnum {
        Story_Mode,
        Demo_Mode,
        Mean_Mode,
        Dev_Commentary
    }

    /// <summary>
    /// Returns the stored flag only while floatAbility is MUST_FLOAT or CAN_SWITCH, so
    /// knowsFireball true with TOTAL_BALLOON gives false. Every Knows* method below repeats this
    /// same gate over its own field.
    /// </summary>
    public bool KnowsFireball() {
        if (knowsFireball && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsCrystal() {
        if (knowsCrystal && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsThunder() {
        if (knowsThunder && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsDefense() {
        if (knowsDefense && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same gate over an upgrade flag; GetCompletionPercentage scores the gated result, so an
    /// upgrade's points drop out while the gate is closed.
    /// </summary>
    public bool KnowsBreathForce() {
        if (upgradeBreathForce && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsUnpoppable() {
        if (upgradeUnpoppable && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsChargeMagic() {
        if (upgradeChargeMagic && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsFloatFall() {
        if (upgradeFloatFall && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsSuperBounce() {
        if (upgradeSuperBounce && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsPropulsionKick() {
        if (upgradePropulsionKick && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsSonicBurstPunch() {
        if (upgradeSonicBurstPunch && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsDrawMagic() {
        if (upgradeDrawMagic && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsTuffStuff() {
        if (upgradeTuffStuff && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// GetCompletionPercentage checks this before KnowsTuffStuff, so holding both tiers counts once
    /// at the higher value.
    /// </summary>
    public bool KnowsTufferStuff() {
        if (upgradeTufferStuff && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsStaticCling() {
        if (upgradeStaticCling && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsAirbagFist() {
        if (upgradeAirbagFist && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsSword() {
        if (upgradeSword && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsMagicCompass() {
        if (upgradeMagicCompass && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    public bool KnowsMasterSword() {
        if (upgradeMasterSword && floatAbility != FloatAbilitiesEnum.NO_FLOAT && floatAbility != FloatAbilitiesEnum.TOTAL_BALLOON) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds the XML in memory and returns it as text; storing it is left to the caller.
    /// ReadFromXml must accept whatever this writes, so any attribute added here needs a matching
    /// read there. If older strings lack the attribute, that read needs a HasAttribute guard.
    /// </summary>
    public string SaveToXml() {
        StringBuilder builder = new StringBuilder();

        // The builder is read only after the using block ends, because disposing the writer
        // flushes the closing tags and any buffered output into it.
        using (XmlWriter writer = XmlWriter.Create(builder)) {
            writer.WriteStartDocument();
            writer.WriteStartElement("gameData");
            // ReadFromXml compares this number against 1.1 to decide whether to map the global
            // "armorLevel" entry onto the tuff upgrades; strings without it count as 1.0.
            writer.WriteAttributeString("version", "1.1");
            writer.WriteAttributeString("health", health.ToString());
            writer.WriteAttributeString("maxHealth", maxHealth.ToString());
            writer.WriteAttributeString("balloons", balloons.ToString());
            writer.WriteAttributeString("maxBalloons", maxBalloons.ToString());
            writer.WriteAttributeString("mp", mp.ToString());
            writer.WriteAttributeString("maxMp", maxMp.ToString());
            writer.WriteAttributeString("showCookiesCount", showCookiesCount.ToString());
            writer.WriteAttributeString("showBalloonCount", showBalloonCount.ToString());
            writer.WriteAttributeString("showMagicMeter", showMagicMeter.ToString());
            writer.WriteAttributeString("cookies", cookies.ToString());
            writer.WriteAttributeString("provisionalCookies", provisionalCookies.ToString());
            writer.WriteAttributeString("currentAction", currentAction.ToString());
            writer.WriteAttributeString("deathCount", deathCount.ToString());
            writer.WriteAttributeString("knowsPunch", knowsPunch.ToString());
            writer.WriteAttributeString("knowsFireball", knowsFireball.ToString());
            writer.WriteAttributeString("knowsCrystal", knowsCrystal.ToString());
            writer.WriteAttributeString("knowsThunder", knowsThunder.ToString());
            writer.WriteAttributeString("knowsDefense", knowsDefense.ToString());
            writer.WriteAttributeString("currentLevel", currentLevel.ToString());
            writer.WriteAttributeString("currentLevelDisplayName", currentLevelDisplayName.ToString());
            writer.WriteAttributeString("gameMode", gameMode.ToString());
            writer.WriteAttributeString("difficulty", difficulty.ToString());
            writer.WriteAttributeString("unlocksBlocked", unlocksBlocked.ToString());
            writer.WriteAttributeString("defenseActive", defenseActive.ToString());
            // The default TimeSpan.ToString form written here is one that TimeSpan.Parse in
            // ReadFromXml reads back.
            writer.WriteAttributeString("playTime", playTime.ToString());
            writer.WriteAttributeString("chrisStartX", chrisStartX.ToString());
            writer.WriteAttributeString("chrisStartY", chrisStartY.ToString());
            writer.WriteAttributeString("chrisStartDir", chrisStartDir.ToString());
            writer.WriteAttributeString("chrisStartFloatState", chrisStartFloatState.ToString());
            writer.WriteAttributeString("slotNumber", slotNumber.ToString());
            writer.WriteAttributeString("floatAbility", floatAbility.ToString());
            writer.WriteAttributeString("worldMapX", worldMapX.ToString());
            writer.WriteAttributeString("worldMapY", worldMapY.ToString());
            writer.WriteAttributeString("chrisOutfit", chrisOutfit.ToString());
            writer.WriteAttributeString("floatState", floatState.ToString());
            writer.WriteAttributeString("creditsOn", creditsOn.ToString());
            writer.WriteAttributeString("currentCredit", currentCredit.ToString());
            writer.WriteAttributeString("upgradeBreathForce", upgradeBreathForce.ToString());
            writer.WriteAttributeString("upgradeUnpoppable", upgradeUnpoppable.ToString());
            writer.WriteAttributeString("upgradeChargeMagic", upgradeChargeMagic.ToString());
            writer.WriteAttributeString("upgradeFloatFall", upgradeFloatFall.ToString());
            writer.WriteAttributeString("upgradeSuperBounce", upgradeSuperBounce.ToString());
            writer.WriteAttributeString("upgradePropulsionKick", upgradePropulsionKick.ToString());
            writer.WriteAttributeString("upgradeSonicBurstPunch", upgradeSonicBurstPunch.ToString());
            writer.WriteAttributeString("upgradeDrawMagic", upgradeDrawMagic.ToString());
            writer.WriteAttributeString("upgradeTuffStuff", upgradeTuffStuff.ToString());
            writer.WriteAttributeString("upgradeTufferStuff", upgradeTufferStuff.ToString());
            writer.WriteAttributeString("upgradeAirbagFist", upgradeAirbagFist.ToString());
            writer.WriteAttributeString("upgradeSword", upgradeSword.ToString());
            writer.WriteAttributeString("upgradeStaticCling", upgradeStaticCling.ToString());
            writer.WriteAttributeString("upgradeMagicCompass", upgradeMagicCompass.ToString());
            writer.WriteAttributeString("upgradeMasterSword", upgradeMasterSword.ToString());
            writer.WriteAttributeString("deleted", deleted.ToString());

            // Each level becomes its own child element whose value joins the ids with commas and
            // no trailing comma, so [3, 7, 12] gives "3,7,12". ReadFromXml splits on the same
            // comma.
            foreach (KeyValuePair<string, List<int>> levelWithCookiesFound in cookiesFound) {
                writer.WriteStartElement("cookiesFoundElement");
                writer.WriteAttributeString("key", levelWithCookiesFound.Key);
                string value = string.Empty;
                for (int i = 0; i < levelWithCookiesFound.Value.Count; i++) {
                    value += levelWithCookiesFound.Value[i].ToString();
                    if (i < levelWithCookiesFound.Value.Count - 1) { //if not the last one
                        value += ",";
                    }
                }
                writer.WriteAttributeString("value", value);
                writer.WriteEndElement();
            }

            // Keys and values are written as they are, so IsFlagSet sees the same "true" strings
            // after a round trip.
            foreach (KeyValuePair<string, string> globalElement in global) {
                writer.WriteStartElement("globalElement");
                writer.WriteAttributeString("key", globalElement.Key);
                writer.WriteAttributeString("value", globalElement.Value);
                writer.WriteEndElement();
            }

            foreach (KeyValuePair<string, WorldLocationData> worldMapLocation in worldMapLocations) {
                writer.WriteStartElement("worldMapLocationElement");
                writer.WriteAttributeString("key", worldMapLocation.Key);
                // WorldLocationData writes its own nested element inside this one, and ReadFromXml
                // later finds it by that element's name.
                worldMapLocation.Value.SaveToXml(writer);
                writer.WriteEndElement();
            }

            // All root attributes are written before any child element, since XmlWriter accepts
            // attributes on an element only before its content starts.
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        return builder.ToString();
    }

    /// <summary>
    /// Overwrites this instance's fields from a string made by SaveToXml. Attributes read without a
    /// HasAttribute check are required: a missing one makes the attribute lookup yield null, and
    /// reading stops with an exception after the earlier fields have already been changed. Guarded
    /// attributes that are absent either get an explicit default or keep the value this instance
    /// already had.
    /// </summary>
    public void ReadFromXml(string xmlString) {
        XmlDocument xmlDocument = new XmlDocument();
        // With no resolver, external resources such as DTDs referenced by the document are not
        // fetched while loading.
        xmlDocument.XmlResolver = null;
        xmlDocument.LoadXml(xmlString);

        XmlElement gameDataElement = xmlDocument.DocumentElement;
        // Strings written without a version attribute are treated as 1.0, which enables the
        // armorLevel mapping after the collections are rebuilt.
        float version = 1.0f;
        if (gameDataElement.HasAttribute("version")) {
            version = Util.ParseFloat(gameDataElement.Attributes["version"].Value);
        }
        health = Util.ParseFloat(gameDataElement.Attributes["health"].Value);
        maxHealth = int.Parse(gameDataElement.Attributes["maxHealth"].Value);
        balloons = int.Parse(gameDataElement.Attributes["balloons"].Value);
        maxBalloons = int.Parse(gameDataElement.Attributes["maxBalloons"].Value);
        mp = int.Parse(gameDataElement.Attributes["mp"].Value);
        maxMp = int.Parse(gameDataElement.Attributes["maxMp"].Value);
        if (gameDataElement.HasAttribute("showCookiesCount")) {
            showCookiesCount = bool.Parse(gameDataElement.Attributes["showCookiesCount"].Value);
        }
        else {
            // A missing showCookiesCount makes the cookie count visible rather than hidden.
            showCookiesCount = true;
        }
        showBalloonCount = bool.Parse(gameDataElement.Attributes["showBalloonCount"].Value);
        showMagicMeter = bool.Parse(gameDataElement.Attributes["showMagicMeter"].Value);
        cookies = int.Parse(gameDataElement.Attributes["cookies"].Value);
        provisionalCookies = int.Parse(gameDataElement.Attributes["provisionalCookies"].Value);
        currentAction = (ActionEnum)Enum.Parse(typeof(ActionEnum), gameDataElement.Attributes["currentAction"].Value);
        deathCount = int.Parse(gameDataElement.Attributes["deathCount"].Value);
        if (gameDataElement.HasAttribute("knowsPunch")) {
            knowsPunch = bool.Parse(gameDataElement.Attributes["knowsPunch"].Value);
        }
        else {  // this was added later, so on older files, set it to true
            knowsPunch = true;
        }
        knowsFireball = bool.Parse(gameDataElement.Attributes["knowsFireball"].Value);
        knowsCrystal = bool.Parse(gameDataElement.Attributes["knowsCrystal"].Value);
        knowsThunder = bool.Parse(gameDataElement.Attributes["knowsThunder"].Value);
        knowsDefense = bool.Parse(gameDataElement.Attributes["knowsDefense"].Value);
        currentLevel = gameDataElement.Attributes["currentLevel"].Value;
        currentLevelDisplayName = gameDataElement.Attributes["currentLevelDisplayName"].Value;

        // Strings holding the obsolete gameType attribute always load as Story_Mode. "Zero
        // Difficulty Mode" gives Ridiculously_Easy and any other value gives Recommended, and the
        // gameMode and difficulty attributes are then not read at all.
        if (gameDataElement.HasAttribute("gameType")) {  // obsolete gameType
            string obsoleteGameType = gameDataElement.Attributes["gameType"].Value;
            if (obsoleteGameType == "Zero Difficulty Mode") {
                difficulty = DifficultyEnum.Ridiculously_Easy;
            } else {
                difficulty = DifficultyEnum.Recommended;
            }
            gameMode = GameModeEnum.Story_Mode;
        }
        else {
            gameMode = (GameModeEnum)Enum.Parse(typeof(GameModeEnum), gameDataElement.Attributes["gameMode"].Value);
            difficulty = (DifficultyEnum)Enum.Parse(typeof(DifficultyEnum), gameDataElement.Attributes["difficulty"].Value);
        }

        if (gameDataElement.HasAttribute("unlocksBlocked")) {
            unlocksBlocked = bool.Parse(gameDataElement.Attributes["unlocksBlocked"].Value);
        }
        else {  // this was added later, so on older files, set it accordingly
            // This default depends on difficulty, so it must stay after the block that sets it. An
            // older Easier_Than_Recommended save loads with unlocksBlocked true, a Recommended one
            // with false.
            unlocksBlocked = difficulty == DifficultyEnum.Easier_Than_Recommended || difficulty == DifficultyEnum.Ridiculously_Easy;
        }
        // With no else branch, an absent defenseActive keeps this instance's prior value;
        // creditsOn, currentCredit and the later guarded upgrade reads behave the same way.
        if (gameDataElement.HasAttribute("defenseActive")) {  // this was added later
            defenseActive = bool.Parse(gameDataElement.Attributes["defenseActive"].Value);
        }
        // playTime is required and must be in a form TimeSpan.Parse accepts, such as the one
        // SaveToXml writes.
        playTime = TimeSpan.Parse(gameDataElement.Attributes["playTime"].Value);
        chrisStartX = Util.ParseFloat(gameDataElement.Attributes["chrisStartX"].Value);
        chrisStartY = Util.ParseFloat(gameDataElement.Attributes["chrisStartY"].Value);
        chrisStartDir = bool.Parse(gameDataElement.Attributes["chrisStartDir"].Value);
        chrisStartFloatState = (ChrisModel.FloatStateEnum)Enum.Parse(typeof(ChrisModel.FloatStateEnum), gameDataElement.Attributes["chrisStartFloatState"].Value);
        slotNumber = int.Parse(gameDataElement.Attributes["slotNumber"].Value);
        floatAbility = (FloatAbilitiesEnum)Enum.Parse(typeof(FloatAbilitiesEnum), gameDataElement.Attributes["floatAbility"].Value);
        worldMapX = Util.ParseFloat(gameDataElement.Attributes["worldMapX"].Value);
        worldMapY = Util.ParseFloat(gameDataElement.Attributes["worldMapY"].Value);
        chrisOutfit = (ChrisOutfitEnum)Enum.Parse(typeof(ChrisOutfitEnum), gameDataElement.Attributes["chrisOutfit"].Value);
        floatState = (ChrisModel.FloatStateEnum)Enum.Parse(typeof(ChrisModel.FloatStateEnum), gameDataElement.Attributes["floatState"].Value);
        if (gameDataElement.HasAttribute("creditsOn")) {
            creditsOn = bool.Parse(gameDataElement.Attributes["creditsOn"].Value);
        }
        if (gameDataElement.HasAttribute("currentCredit")) {
            currentCredit = int.Parse(gameDataElement.Attributes["currentCredit"].Value);
        }
        // These upgrade attributes are required, unlike the guarded ones that follow.
        upgradeBreathForce = bool.Parse(gameDataElement.Attributes["upgradeBreathForce"].Value);
        upgradeUnpoppable = bool.Parse(gameDataElement.Attributes["upgradeUnpoppable"].Value);
        upgradeChargeMagic = bool.Parse(gameDataElement.Attributes["upgradeChargeMagic"].Value);
        upgradeFloatFall = bool.Parse(gameDataElement.Attributes["upgradeFloatFall"].Value);
        upgradeSuperBounce = bool.Parse(gameDataElement.Attributes["upgradeSuperBounce"].Value);
        upgradePropulsionKick = bool.Parse(gameDataElement.Attributes["upgradePropulsionKick"].Value);
        upgradeSonicBurstPunch = bool.Parse(gameDataElement.Attributes["upgradeSonicBurstPunch"].Value);
        if (gameDataElement.HasAttribute("upgradeDrawMagic")) {  // this was added later, so on older files, this will be false
            upgradeDrawMagic = bool.Parse(gameDataElement.Attributes["upgradeDrawMagic"].Value);
        }
        upgradeTuffStuff = bool.Parse(gameDataElement.Attributes["upgradeTuffStuff"].Value);
        upgradeAirbagFist = bool.Parse(gameDataElement.Attributes["upgradeAirbagFist"].Value);
        if (gameDataElement.HasAttribute("upgradeSword")) {  // this was added later, so on older files, this will be false
            upgradeSword = bool.Parse(gameDataElement.Attributes["upgradeSword"].Value);
        }
        if (gameDataElement.HasAttribute("upgradeTufferStuff")) {  // don't throw error if this doesn't exist
            upgradeTufferStuff = bool.Parse(gameDataElement.Attributes["upgradeTufferStuff"].Value);
        }
        if (gameDataElement.HasAttribute("upgradeStaticCling")) {  // don't throw error if this doesn't exist
            upgradeStaticCling = bool.Parse(gameDataElement.Attributes["upgradeStaticCling"].Value);
        }
        // geography fact is changed to magic compass, so still load it if it has the old name
        if (gameDataElement.HasAttribute("upgradeGeographyMaster")) {  // don't throw error if this doesn't exist
            // The old attribute name is read first, so if both names are present the
            // upgradeMagicCompass read below runs second and its value wins.
            upgradeMagicCompass = bool.Parse(gameDataElement.Attributes["upgradeGeographyMaster"].Value);
        }
        if (gameDataElement.HasAttribute("upgradeMagicCompass")) {  // don't throw error if this doesn't exist
            upgradeMagicCompass = bool.Parse(gameDataElement.Attributes["upgradeMagicCompass"].Value);
        }
        if (gameDataElement.HasAttribute("upgradeMasterSword")) {  // don't throw error if this doesn't exist
            upgradeMasterSword = bool.Parse(gameDataElement.Attributes["upgradeMasterSword"].Value);
        }
        if (gameDataElement.HasAttribute("deleted")) {  // don't throw error if this doesn't exist
            deleted = bool.Parse(gameDataElement.Attributes["deleted"].Value);
        }

        // The three collections are replaced rather than merged, so entries from before the call
        // are dropped; a repeated key in the string keeps its last value.
        cookiesFound = new Dictionary<string, List<int>>();
        // GetElementsByTagName searches all descendants of the root, and the three element names
        // used here differ from the nested WorldLocationData name, so the searches never pick up
        // each other's elements.
        XmlNodeList cookie_elements = gameDataElement.GetElementsByTagName("cookiesFoundElement");
        foreach (XmlNode cookie_element in cookie_elements) {
            string key = cookie_element.Attributes["key"].Value;
            string value = cookie_element.Attributes["value"].Value;
            List<int> list_value = new List<int>();
            // Each comma-separated piece must parse as an int, mirroring the join in SaveToXml.
            foreach (string num in value.Split(',')) {
                int id = int.Parse(num);
                list_value.Add(id);
            }
            cookiesFound[key] = list_value;
        }

        global = new Dictionary<string, string>();
        XmlNodeList global_elements = gameDataElement.GetElementsByTagName("globalElement");
        foreach (XmlNode global_element in global_elements) {
            string key = global_element.Attributes["key"].Value;
            string value = global_element.Attributes["value"].Value;
            global[key] = value;
        }

        worldMapLocations = new Dictionary<string, WorldLocationData>();
        XmlNodeList worldMapLocation_elements = gameDataElement.GetElementsByTagName("worldMapLocationElement");
        foreach (XmlNode world_map_location_element in worldMapLocation_elements) {
            string key = world_map_location_element.Attributes["key"].Value;
            WorldLocationData data = new WorldLocationData();
            // The indexer returns the first child element named WorldLocationData, which is the
            // one SaveToXml nests inside each location element.
            data.ReadFromXml(world_map_location_element["WorldLocationData"]);
            worldMapLocations[key] = data;
        }

        //put old tuff stuff in correct upgrade
        if (version < 1.1f) {
            // Runs last because it reads global, which is rebuilt above. A pre-1.1 save with
            // armorLevel "2" gets upgradeTuffStuff, "3" gets upgradeTufferStuff, and any other
            // value changes neither.
            if (global.ContainsKey("armorLevel") && global["armorLevel"] == "2") {
                upgradeTuffStuff = true;
            }
            else if (global.ContainsKey("armorLevel") && global["armorLevel"] == "3") {
                upgradeTufferStuff = true;
            }
        }
    }

    /// <summary>
    /// Missing keys and any value other than the exact lowercase string "true" count as unset, so
    /// "True", the form bool.ToString produces, returns false.
    /// </summary>
    public bool IsFlagSet(string name) {
        if (global.ContainsKey(name)) {
            if (global[name] == "true") {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True on the lowest difficulty, in Dev_Commentary mode, or whenever
    /// GameMaster.Instance.INVULNERABLE is set, whatever the saved difficulty.
    /// </summary>
    public bool IsZeroDifficultyMode() {
        return difficulty == DifficultyEnum.Ridiculously_Easy || gameMode == GameModeEnum.Dev_Commentary || GameMaster.Instance.INVULNERABLE;
    }

    public bool IsMeanMode() {
        return gameMode == GameModeEnum.Mean_Mode;
    }

    public bool IsDevCommentary() {
        return gameMode == GameModeEnum.Dev_Commentary;
    }

    /// <summary>
    /// Returns a raw point total, not a ratio. It gives 2 points for each of the 17 global flags
    /// checked through IsFlagSet and 2 for each of 17 gated abilities. Armor adds up to 4, and max
    /// health, max magic and max balloons add more. Abilities count through the Knows* gate, so the
    /// same data scores lower while floatAbility is NO_FLOAT or TOTAL_BALLOON.
    /// </summary>
    public int GetCompletionPercentage() {
        int totalPoints = 0;
        if (IsFlagSet("GotFlagMalaysia")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotFlagRussia")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotFlagRomania")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotFlagUSA")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotFlagMexico")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotFlagChile")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotFlagAustralia")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotFlagJapan")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotSkyBookJ")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotSkyBookL")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotSkyBookM")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotSkyBookP1")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotSkyBookP2")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotSkyBookS")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotSkyBookU")) {
            totalPoints += 2;
        }
        if (IsFlagSet("GotSkyBookW")) {
            totalPoints += 2;
        }
        // From here the abilities score through their gated Knows* methods, not the raw fields.
        if (KnowsAirbagFist()) {
            totalPoints += 2;
        }
        if (KnowsFireball()) {
            totalPoints += 2;
        }
        if (KnowsCrystal()) {
            totalPoints += 2;
        }
        if (KnowsDefense()) {
            totalPoints += 2;
        }
        if (KnowsThunder()) {
            totalPoints += 2;
        }
        if (KnowsSword()) {
            totalPoints += 2;
        }
        if (KnowsMasterSword()) {
            totalPoints += 2;
        }
        if (KnowsBreathForce()) {
            totalPoints += 2;
        }
        if (KnowsChargeMagic()) {
            totalPoints += 2;
        }
        if (KnowsDrawMagic()) {
            totalPoints += 2;
        }
        if (KnowsFloatFall()) {
            totalPoints += 2;
        }
        if (KnowsMagicCompass()) {
            totalPoints += 2;
        }
        if (KnowsPropulsionKick()) {
            totalPoints += 2;
        }
        if (KnowsSonicBurstPunch()) {
            totalPoints += 2;
        }
        if (KnowsStaticCling()) {
            totalPoints += 2;
        }
        if (KnowsSuperBounce()) {
            totalPoints += 2;
        }
        if (KnowsUnpoppable()) {
            totalPoints += 2;
        }
        // Tuffer is checked first so the two tiers never add up: both flags give 4, only TuffStuff
        // gives 2, neither gives 0.
        if (KnowsTufferStuff()) {
            totalPoints += 4;
        }
        else if (KnowsTuffStuff()) {
            totalPoints += 2;
        }
        // Gives 2 points per max-health point above 3, so maxHealth 5 adds (5 - 3) * 2 = 4, while
        // 3 or less adds nothing.
        if (maxHealth > 3) {
            totalPoints += (maxHealth - 3) * 2;
        }
        // Only the exact values 60 and 70 score, giving 2 or 4; any other maxMp, such as 65 or 80,
        // adds nothing.
        if (maxMp == 60) {
            totalPoints += 2;
        }
        if (maxMp == 70) {
            totalPoints += 4;
        }
        // Gives 2 points per balloon above 1, so maxBalloons 3 adds (3 - 1) * 2 = 4.
        if (maxBalloons > 1) {
            totalPoints += (maxBalloons - 1) * 2;
        }
        if (IsFlagSet("GotCirrusClubMembershipCard")) {
            totalPoints += 2;
        }

        return totalPoints;
    }

    /// <summary>
    /// Maps difficulty to a localized title; Recommended falls to the final branch along with any
    /// value outside the four named members.
    /// </summary>
    public string GetDifficultyString() {
        if (difficulty == DifficultyEnum.Easier_Than_Recommended) {
            return Util.Localize("DIFFICULTY.EASIERTHANRECOMMENDED.TITLEONLY");
        }
        else if (difficulty == DifficultyEnum.Hard_For_No_Reason) {
            return Util.Localize("DIFFICULTY.HARDFORNOREASON.TITLEONLY");
        }
        else if (difficulty == DifficultyEnum.Ridiculously_Easy) {
            return Util.Localize("DIFFICULTY.RIDICULOUSLYEASY.TITLEONLY");
        }
        else { //recommended
            return Util.Localize("DIFFICULTY.RECOMMENDED.TITLEONLY");
        }
    }

    /// <summary>
    /// Demo_Mode has no title of its own and shows the story mode title, as does Story_Mode.
    /// </summary>
    public string GetGameModeString() {
        if (gameMode == GameModeEnum.Dev_Commentary) {
            return Util.Localize("GAMETYPE.DEVELOPERCOMMENTARY.TITLEONLY");
        }
        else if (gameMode == GameModeEnum.Mean_Mode) {
            return Util.Localize("GAMETYPE.MEANMODE.TITLEONLY");
        }
        else { //Story_Mode or Demo_mode
            return Util.Localize("GAMETYPE.STORYMODE.TITLEONLY");
        }
    }

    /// <summary>
    /// Holds one map location's state, written as a nested element inside worldMapLocationElement;
    /// the checkpoint fields matter only while checkpointFilename is set.
    /// </summary>
    public class WorldLocationData {
        public string name;
        public bool available;
        public string icon;
        public string checkpointFilename;
        public float checkpointStartX;
        public float checkpointStartY;
        public bool checkpointStartFacingRight;

        /// <summary>
        /// icon and the four checkpoint attributes are written only when set, which is why
        /// ReadFromXml checks for them before reading.
        /// </summary>
        public void SaveToXml(XmlWriter writer) {
            writer.WriteStartElement("WorldLocationData");
            writer.WriteAttributeString("name", name);
            writer.WriteAttributeString("available", available.ToString());
            if (icon != null) {
                writer.WriteAttributeString("icon", icon);
            }
            // A non-null checkpointFilename decides whether the coordinates are saved, so after
            // ClearCheckpoint the old coordinates stay in memory but are left out of the next
            // save.
            if (checkpointFilename != null) {
                writer.WriteAttributeString("checkpointFilename", checkpointFilename);
                writer.WriteAttributeString("checkpointStartX", checkpointStartX.ToString());
                writer.WriteAttributeString("checkpointStartY", checkpointStartY.ToString());
                writer.WriteAttributeString("checkpointStartFacingRight", checkpointStartFacingRight.ToString());
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// name is required. Absent icon and checkpoint attributes leave those fields untouched,
        /// which on the new instance GameData.ReadFromXml creates means null and zero.
        /// </summary>
        public void ReadFromXml(XmlElement xmlElement) {
            name = xmlElement.Attributes["name"].Value;
            if (xmlElement.HasAttribute("available")) {
                available = bool.Parse(xmlElement.Attributes["available"].Value);
            }
            else {  // was added later, so default to true
                available = true;
            }
            if (xmlElement.HasAttribute("icon")) {
                icon = xmlElement.Attributes["icon"].Value;
            }
            // Coordinates and facing are read only together with the filename, matching the
            // all-or-none way SaveToXml writes them; once the filename is present, all three are
            // required.
            if (xmlElement.HasAttribute("checkpointFilename")) {
                checkpointFilename = xmlElement.Attributes["checkpointFilename"].Value;
                checkpointStartX = Util.ParseFloat(xmlElement.Attributes["checkpointStartX"].Value);
                checkpointStartY = Util.ParseFloat(xmlElement.Attributes["checkpointStartY"].Value);
                checkpointStartFacingRight = bool.Parse(xmlElement.Attributes["checkpointStartFacingRight"].Value);
            }
        }

        /// <summary>
        /// Only the filename is cleared; both SaveToXml and ReadFromXml treat a null filename as no
        /// checkpoint at all.
        /// </summary>
        public void ClearCheckpoint() {
            checkpointFilename = null;
        }
    }
}
