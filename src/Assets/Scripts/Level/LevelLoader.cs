/*
 * Builds a playable level model from a parsed XML level document, turning the root element's
 * attributes into level-wide settings and each child element into tiles, backdrops, monsters,
 * collectables, decorations and scripted hotspots. LoadLevel is the entry point: it sets up the
 * level, its tile grid and its empty lists first, then walks the root's children in document order
 * and sends each one to a branch chosen by element name. Monster and script elements go through
 * the two static factories, getMonsterModel and getScriptModel, which map a name string to a new
 * model instance. The script factory only builds an empty model, and LoadLevel then fills it from
 * the element with fromXML. Element and attribute names are compared case-sensitively throughout.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Stateless loader: LoadLevel reads only its parameters and the document, so one instance can load
/// any number of levels.
/// </summary>
public class LevelLoader
{
    /// <summary>
    /// Nothing to set up, because the loader keeps no fields.
    /// </summary>
    public LevelLoader()
    {
    }

    /// <summary>
    /// Returns a new LevelModel built from xmldoc. The start location, facing and float state come
    /// from the caller unless the document overrides them. Attributes read through Convert,
    /// Boolean.Parse or Enum.Parse throw on missing or malformed text, so a bad document fails
    /// partway with an exception and returns no level. Optional attributes are guarded by
    /// HasAttribute and keep the model's prior or stated default when absent.
    /// </summary>
    public LevelModel LoadLevel(GameMaster gm, XmlDocument xmldoc,
                                bool useDefaultStartLocation, float startX, float startY, bool startFacingRight, ChrisModel.FloatStateEnum initialFloatState,
                                string levelName)
    {
        XmlElement root = xmldoc.DocumentElement;
        // When useDefaultStartLocation is true, the caller's startX, startY and startFacingRight
        // are replaced by the root's startX/startY and a right-facing start. For example, root
        // startX="3.5" startY="12" gives a level that starts Chris at (3.5, 12) facing right,
        // whatever was passed in.
        if (useDefaultStartLocation)
        {
            startX = Util.ParseFloat(root.GetAttribute("startX"));
            startY = Util.ParseFloat(root.GetAttribute("startY"));
            startFacingRight = true;
        }
        // The model is built with the final start values, so the overrides above must be applied
        // before this line.
        LevelModel ret = new LevelModel(gm, startX, startY, startFacingRight);
        ret.levelName = levelName;
        ret.displayName = root.GetAttribute("name");
        ret.spriteSet = root.GetAttribute("spriteSet");
        // The start position and facing are also stored on the level, as well as passed to the
        // constructor.
        ret.chrisStartX = startX;
        ret.chrisStartY = startY;
        ret.chrisStartFacingRight = startFacingRight;
        // The grid size comes from the root's width and height, which are required:
        // Convert.ToInt32 throws on a missing or non-integer value. The two float arguments are
        // fixed here and not read from the document.
        ret.tiles = new TilesModel(Convert.ToInt32(root.GetAttribute("width")), Convert.ToInt32(root.GetAttribute("height")),
                                   1.15f, 1f);
        // Only the exact lowercase string "true" enables this, and the same holds for wind and
        // reverb below. Any other value, including "True" or a missing attribute, leaves the flag
        // false.
        ret.floatToWorldMap = root.GetAttribute("floatToWorldMap") == "true";

        // XmlElement.GetAttribute returns an empty string rather than null for a missing
        // attribute, so the outcome depends only on the equality test with "true".
        if (root.GetAttribute("wind") != null && root.GetAttribute("wind") == "true")
        {
            ret.wind = true;
        } else {
            ret.wind = false;
        }

        if (root.GetAttribute("reverb") != null && root.GetAttribute("reverb") == "true")
        {
            ret.reverbOn = true;
        } else {
            ret.reverbOn = false;
        }

        // Defaults to 0.55 when the root has no bloomThreshold.
        if (root.HasAttribute("bloomThreshold"))
        {
            ret.bloomThreshold = Util.ParseFloat(root.GetAttribute("bloomThreshold"));
        } else {
            ret.bloomThreshold = 0.55f;
        }

        // The mere presence of startFloating forces the FLOATING state, whatever its value, so
        // startFloating="false" still makes Chris float. Without it, the caller's
        // initialFloatState is used.
        if (root.HasAttribute("startFloating"))
        {
            ret.chris.FloatState = ChrisModel.FloatStateEnum.FLOATING;
        } else {
            ret.chris.FloatState = initialFloatState;
        }

        // Camera offsets are set only when present; otherwise the view keeps whatever values it
        // already had.
        if (root.HasAttribute("xCameraOffset"))
        {
            ret.view.xCameraOffset = Util.ParseFloat(root.GetAttribute("xCameraOffset"));
        }

        if (root.HasAttribute("yCameraOffset"))
        {
            ret.view.yCameraOffset = Util.ParseFloat(root.GetAttribute("yCameraOffset"));
        }

        // This has to come after the TilesModel assignment above, because it writes into that
        // object.
        if (root.HasAttribute("flatPlatformHeight"))
        {
            ret.tiles.flatPlatformHeight = Util.ParseFloat(root.GetAttribute("flatPlatformHeight"));
        }

        // Boolean.Parse accepts "true" or "false" in any letter case and throws FormatException on
        // anything else. The same rule applies to dark, underwater, allowZeroDifficultyDeath and
        // slowFade below.
        if (root.HasAttribute("antimagic"))
        {
            ret.antimagic = Boolean.Parse(root.GetAttribute("antimagic"));
        }

        if (root.HasAttribute("dark"))
        {
            ret.dark = Boolean.Parse(root.GetAttribute("dark"));
        }

        if (root.HasAttribute("underwater"))
        {
            ret.underwater = Boolean.Parse(root.GetAttribute("underwater"));
        }
        
        // hintText is copied verbatim; when the attribute is absent, the model's field is left
        // untouched.
        if (root.HasAttribute("hintText"))
        {
            ret.hintText = root.GetAttribute("hintText");
        }
        
        if (root.HasAttribute("allowZeroDifficultyDeath"))
        {
            ret.allowZeroDifficultyDeath = Boolean.Parse(root.GetAttribute("allowZeroDifficultyDeath"));
        }        
        
        if (root.HasAttribute("slowFade"))
        {
            ret.slowFade = Boolean.Parse(root.GetAttribute("slowFade"));
        }

        // Copies the camera's y offset after the optional yCameraOffset has been applied, so the
        // default records the level's own value rather than an earlier one.
        ret.view.defaultYCameraOffset = ret.view.yCameraOffset;

        // Zero difficulty mode turns wind off even when the document enables it. This runs after
        // the wind attribute is read so that it wins. A null gameData skips the override.
        if (gm.gameData != null && gm.gameData.IsZeroDifficultyMode())
        {
            ret.wind = false;
        }

        // The return value of TryParseHtmlString is ignored, so a missing or unparsable colour
        // string produces no error and the loading continues.
        ColorUtility.TryParseHtmlString(root.GetAttribute("shadowAmbientColor"), out ret.shadowAmbientLightColor);
        ColorUtility.TryParseHtmlString(root.GetAttribute("chrisAmbientColor"), out ret.chrisAmbientLightColor);
        // Color is a struct, so the saved fields get independent copies of the parsed colours, and
        // later changes to the live colours do not affect them.
        ret.savedChrisAmbientLightColor = ret.chrisAmbientLightColor;
        ret.savedShadowAmbientLightColor = ret.shadowAmbientLightColor;
        
        // These four lists start empty for every load. Monsters and the monster map are used below
        // but are not created here, so they must already exist on the new LevelModel.
        ret.backdrops = new List<BackdropModel>();
        ret.collectables = new List<CollectableModel>();
        ret.decorations = new List<DecorationModel>();
        ret.hotspots = new List<HotspotModel>();
        
        // Children are handled in document order, and element names that match no branch are
        // ignored. Order matters where a later element overwrites an earlier one, as with repeated
        // script blocks or monster ids.
        foreach (XmlNode node in root.ChildNodes)
        {
            // Every tile needs integer x and y attributes, because Convert.ToInt32 throws
            // otherwise. The tile name string is passed through unchanged.
            if (node.Name == "tile")
            {
                XmlElement elem = (XmlElement)node;
                int x = Convert.ToInt32(elem.GetAttribute("x"));
                int y = Convert.ToInt32(elem.GetAttribute("y"));
                string tile = elem.GetAttribute("tile");
                // Boolean tile flags are compared after ToLower, so "TRUE" and "True" also count.
                // A missing attribute yields an empty string and reads as false.
                bool obstacle = elem.GetAttribute("obstacle").ToLower() == "true";
                bool trap = elem.GetAttribute("trap").ToLower() == "true";
                bool flatPlatform = false;
                bool shortPlatform = false;

                if (elem.HasAttribute("flatPlatform"))
                {
                    flatPlatform = elem.GetAttribute("flatPlatform").ToLower() == "true";
                }

                if (elem.HasAttribute("shortPlatform"))
                {
                    shortPlatform = elem.GetAttribute("shortPlatform").ToLower() == "true";
                }

                // A tile marked zeroDifficulty="true" is skipped unless the game is in zero
                // difficulty mode. If gameData is null, the tile is kept. For example, with normal
                // difficulty active, such a tile never reaches setTile and that cell stays as it
                // was.
                if (elem.HasAttribute("zeroDifficulty"))
                {
                    bool zeroDifficultyOptIn = elem.GetAttribute("zeroDifficulty").ToLower() == "true";
                    
                    if (zeroDifficultyOptIn && (ret.gm.gameData != null && !ret.gm.gameData.IsZeroDifficultyMode()))
                    {
                        continue;
                    }
                }

                // Writes the cell at (x, y) in the grid created above; a second tile element with
                // the same coordinates is passed to setTile again.
                ret.tiles.setTile(x, y, tile, obstacle, trap, flatPlatform, shortPlatform);
            }
            else if (node.Name == "backdrop")
            {
                // movementRate, y and filename are read without a HasAttribute check, so every
                // backdrop element is expected to carry them.
                XmlElement elem = (XmlElement)node;
                BackdropModel backdrop = new BackdropModel();
                backdrop.movementRate = Util.ParseFloat(elem.GetAttribute("movementRate"));                
                backdrop.y = Util.ParseFloat(elem.GetAttribute("y"));
                backdrop.filename = elem.GetAttribute("filename");
                // Backdrops repeat by default. Only norepeat="true", in any letter case, turns
                // repeating off, and any other norepeat value leaves it on.
                backdrop.repeat = true;

                if (elem.HasAttribute("norepeat"))
                {
                    backdrop.repeat = elem.GetAttribute("norepeat").ToLower() != "true";                    
                }

                // Defaults to 0.25 unless yRatio is given.
                backdrop.yRatio = 0.25f;

                if (elem.HasAttribute("yRatio"))
                {
                    backdrop.yRatio = Util.ParseFloat(elem.GetAttribute("yRatio"));
                }

                // Defaults to -1 unless yMovementRate is given; the value is stored as is and not
                // interpreted here.
                backdrop.yMovementRate = -1f;

                if (elem.HasAttribute("yMovementRate"))
                {
                    backdrop.yMovementRate = Util.ParseFloat(elem.GetAttribute("yMovementRate"));
                }

                // scrollOffset always starts at 0, and scrollspeed stays 0 unless the attribute is
                // present.
                backdrop.scrollspeed = 0f;
                backdrop.scrollOffset = 0f;

                if (elem.HasAttribute("scrollspeed"))
                {
                    backdrop.scrollspeed = Util.ParseFloat(elem.GetAttribute("scrollspeed"));
                }
                
                // tint stays null when absent, so code that reads it can tell a missing tint apart
                // from any tint string.
                backdrop.tint = null;

                if (elem.HasAttribute("tint"))
                {
                    backdrop.tint = elem.GetAttribute("tint");
                }

                // isLightning, repeatY and isForeground are assigned only when present, and
                // otherwise keep whatever BackdropModel gives them.
                if (elem.HasAttribute("isLightning"))
                {
                    backdrop.isLightning = elem.GetAttribute("isLightning").ToLower() == "true";
                }

                if (elem.HasAttribute("repeatY"))
                {
                    backdrop.repeatY = elem.GetAttribute("repeatY").ToLower() == "true";
                }

                if (elem.HasAttribute("isForeground"))
                {
                    backdrop.isForeground = elem.GetAttribute("isForeground").ToLower() == "true";
                }
                
                // Backdrops keep their document order in the list.
                ret.backdrops.Add(backdrop);
            }
            else if (node.Name == "monster")
            {
                XmlElement elem = (XmlElement)node;
                // x and y give the monster's start position in floats, unlike the integer tile
                // coordinates.
                float monsterStartX = Util.ParseFloat(elem.GetAttribute("x"));
                float monsterStartY = Util.ParseFloat(elem.GetAttribute("y"));
                // tag stays null when absent. Several monster types in getMonsterModel pass a null
                // tag to Enum.Parse, which throws ArgumentNullException, so for those types the
                // tag is required.
                string tag = null;

                if (elem.HasAttribute("tag"))
                {
                    tag = elem.GetAttribute("tag");
                }

                // getMonsterModel returns null and logs a message for a type string it does not
                // recognise.
                MonsterModel monster = getMonsterModel(elem.GetAttribute("type"), ret, monsterStartX, monsterStartY, tag);
                
                // Monsters with an id are also put in monsterMap under that id. A second monster
                // with the same id replaces the first in the map, while both stay in the monsters
                // list.
                if (elem.HasAttribute("id")) 
                {
                    monster.id = elem.GetAttribute("id");
                    ret.monsterMap[monster.id] = monster;            
                } 
                
                ret.monsters.Add(monster);
            }
            else if (node.Name == "collectable")
            {
                XmlElement elem = (XmlElement)node;
                // The collectable's type string goes straight to its constructor; x and y are set
                // afterwards through the setters.
                CollectableModel collectable = new CollectableModel(gm, elem.GetAttribute("type"));
                collectable.setX(Util.ParseFloat(elem.GetAttribute("x")));
                collectable.setY(Util.ParseFloat(elem.GetAttribute("y")));

                // Crystal collectables are dropped from the level unless LEVEL_BUILDER_MODE is on.
                // In builder mode they are added like any other type.
                if ("crystal" == collectable.type && !gm.LEVEL_BUILDER_MODE)
                {
                }
                else 
                {
                    ret.collectables.Add(collectable);
                }
                                
            }
            else if (node.Name == "decoration")
            {
                XmlElement elem = (XmlElement)node;
                // The decoration gets a reference to the level being built.
                DecorationModel decoration = new DecorationModel(ret);
                decoration.setX(Util.ParseFloat(elem.GetAttribute("x")));
                decoration.setY(Util.ParseFloat(elem.GetAttribute("y")));
                // animationFramesToChange has no HasAttribute guard. Each comma-separated piece
                // must parse as a 16-bit integer, or Convert.ToInt16 throws FormatException or
                // OverflowException. For example, "4,6,8" yields the list [4, 6, 8].
                string animationFramesToChange = elem.GetAttribute("animationFramesToChange");
                
                decoration.animationFramesToChange = new List<int>();
                
                foreach (string frameString in animationFramesToChange.Split(new char[] { ',' } )) 
                {
                    decoration.animationFramesToChange.Add((int)Convert.ToInt16(frameString));
                }
                
                // Decorations with more than one entry get a random starting sprite and frame. The
                // integer overload of Random.Range excludes its upper bound, so with [4, 6, 8]
                // currentSprite is 0 or 1. If it is 1, currentFrame falls in 0 to 5, because entry
                // 1 is 6. With only one entry, both fields keep their defaults.
                if (decoration.animationFramesToChange.Count > 1)
                {
                    decoration.currentSprite = UnityEngine.Random.Range(0, decoration.animationFramesToChange.Count-1);
                    decoration.currentFrame = UnityEngine.Random.Range(0, decoration.animationFramesToChange[decoration.currentSprite]);
                }
                
                // sortingLayer is copied without a check, while sortingOrder falls back to 0 when
                // absent.
                decoration.sortingLayer = elem.GetAttribute("sortingLayer");
                
                if (elem.HasAttribute("sortingOrder")) 
                {
                    decoration.sortingOrder = Convert.ToInt32(elem.GetAttribute("sortingOrder"));
                } else {
                    decoration.sortingOrder = 0;
                }
                
                // Frame filenames are split on commas with no trimming. For example, "a.png,b.png"
                // gives two names, and a space after a comma stays part of the next name.
                string filenames = elem.GetAttribute("frames");
                decoration.filenames = new List<string>();
               
                foreach (string name in filenames.Split(new char[] { ',' } )) 
                {
                    decoration.filenames.Add(name);
                }

                // lightColor is parsed only when lightRange is present, so a lightColor without
                // lightRange is ignored.
                if (elem.HasAttribute("lightRange"))
                {
                    decoration.lightRange = Util.ParseFloat(elem.GetAttribute("lightRange"));
                    ColorUtility.TryParseHtmlString(elem.GetAttribute("lightColor"), out decoration.lightColor);
                }
                
                if (elem.HasAttribute("movementRate"))
                {
                    decoration.movementRate = Util.ParseFloat(elem.GetAttribute("movementRate"));
                }
                
                // Convert.ToBoolean on a string accepts "true" or "false" in any letter case and
                // throws FormatException otherwise.
                if (elem.HasAttribute("flipX"))
                {
                    decoration.flipX = Convert.ToBoolean(elem.GetAttribute("flipX"));
                }

                if (elem.HasAttribute("lightFilename"))
                {
                    decoration.lightFilename = elem.GetAttribute("lightFilename");
                }

                if (elem.HasAttribute("lightMinAlpha"))
                {
                    decoration.lightMinAlpha = Util.ParseFloat(elem.GetAttribute("lightMinAlpha"));
                }

                // Presence alone turns flickering on; the attribute's value is never read.
                if (elem.HasAttribute("flickers"))
                {
                    decoration.flickers = true;
                }

                ret.decorations.Add(decoration);
            }
            else if (node.Name == "tree")
            {
                // A tree element is expanded by DecorationModel.CreateTree into several
                // decorations, which go into the same list as plain decorations. The height
                // attribute must be an integer.
                XmlElement elem = (XmlElement)node;
                float x = Util.ParseFloat(elem.GetAttribute("x"));
                float y = Util.ParseFloat(elem.GetAttribute("y"));
                int treeHeight = Convert.ToInt32(elem.GetAttribute("height"));

                List<DecorationModel> tree = DecorationModel.CreateTree(ret, x, y, treeHeight);
                ret.decorations.AddRange(tree);
            }
            else if (node.Name == "column")
            {
                // Column elements work like trees, but flipX is required here, because
                // Convert.ToBoolean throws on the empty string returned for a missing attribute.
                XmlElement elem = (XmlElement)node;
                float x = Util.ParseFloat(elem.GetAttribute("x"));
                float y = Util.ParseFloat(elem.GetAttribute("y"));
                bool flipX = Convert.ToBoolean(elem.GetAttribute("flipX"));

                List<DecorationModel> column = DecorationModel.CreateColumn(ret, x, y, flipX);
                ret.decorations.AddRange(column);
            } 
            else if (node.Name == "hotspot" || node.Name == "script" || node.Name == "onVictory" || node.Name == "onDeath"
                     || node.Name == "onFinalDeath" || node.Name == "customScript1" || node.Name == "customScript2")
            {
                // All seven block kinds share this parsing. Each child element becomes one script
                // model, in document order.
                List<ScriptModel> scripts = new List<ScriptModel>();
                
                foreach (XmlNode scriptNode in node.ChildNodes)
                {
                    // Text, whitespace and comment nodes between script elements are skipped, and
                    // only elements are passed on.
                    if ( !(scriptNode is XmlElement) )
                        continue;
                    
                    // The level being built is passed as the NextScriptable for every script.
                    // Unknown element names return null, and those children are left out of the
                    // list.
                    ScriptModel script = getScriptModel((XmlElement)scriptNode, ret);
                    
                    if (script != null)
                    {
                        // The factory returns a model that has not read anything yet, so fromXML
                        // has to be called here to load the element's attributes and content.
                        script.fromXML((XmlElement)scriptNode);
                        scripts.Add(script);
                    }
                }

                if (node.Name == "hotspot")
                {
                    XmlElement elem = (XmlElement)node;
                    // A hotspot's trigger area comes from its x, y, width and height attributes,
                    // which are read without HasAttribute checks.
                    float x = Util.ParseFloat(elem.GetAttribute("x"));
                    float y = Util.ParseFloat(elem.GetAttribute("y"));
                    float width = Util.ParseFloat(elem.GetAttribute("width"));
                    float height = Util.ParseFloat(elem.GetAttribute("height"));
                    Rect bounding = new Rect(x, y, width, height);
                    bool onPunch = false;
                    
                    // onPunch and seeOnce default to false and use Convert.ToBoolean, so only
                    // "true" or "false" in any letter case is accepted.
                    if (elem.HasAttribute("onPunch"))
                    {
                        onPunch = Convert.ToBoolean(elem.GetAttribute("onPunch"));
                    }
                    
                    bool seeOnce = false;
                
                    if (elem.HasAttribute("seeOnce")) 
                    {
                        seeOnce = Convert.ToBoolean(elem.GetAttribute("seeOnce"));
                    }
                    
                    // Hotspots are appended in the order they appear, so a level can hold any
                    // number of them.
                    HotspotModel hotspot = new HotspotModel(scripts, bounding, seeOnce, onPunch);
                    ret.hotspots.Add(hotspot);
                } 
                else if (node.Name == "script")
                {
                    // Named script blocks are wrapped in a HotspotModel with a zero-size
                    // rectangle, seeOnce true and onPunch false. A second block with the same name
                    // replaces the first, because each is a plain assignment. The same holds for
                    // the onVictory, onDeath, onFinalDeath and custom blocks below.
                    HotspotModel script = new HotspotModel(scripts, new Rect(0f, 0f, 0f, 0f), true, false);
                    ret.mainScript = script;
                }
                else if (node.Name == "onVictory")
                {
                    HotspotModel script = new HotspotModel(scripts, new Rect(0f, 0f, 0f, 0f), true, false);
                    ret.onVictoryScript = script;
                }
                else if (node.Name == "onDeath")
                {
                    HotspotModel script = new HotspotModel(scripts, new Rect(0f, 0f, 0f, 0f), true, false);
                    ret.onDeathScript = script;
                }
                else if (node.Name == "onFinalDeath")
                {
                    HotspotModel script = new HotspotModel(scripts, new Rect(0f, 0f, 0f, 0f), true, false);
                    ret.onFinalDeathScript = script;
                }
                else if (node.Name == "customScript1")
                {
                    HotspotModel script = new HotspotModel(scripts, new Rect(0f, 0f, 0f, 0f), true, false);
                    ret.customScript1 = script;
                }
                else if (node.Name == "customScript2")
                {
                    HotspotModel script = new HotspotModel(scripts, new Rect(0f, 0f, 0f, 0f), true, false);
                    ret.customScript2 = script;
                }
                
            }
        }
        
        // Any element kinds that do not appear in the document leave their lists empty and their
        // script fields unset.
        return ret;
    }

    /// <summary>
    /// Maps a monster type string to a new model placed at (startX, startY) in the given level, and
    /// returns null with a log message for an unknown type. tag is used per type in one of three
    /// ways: ignored, passed through as is, parsed as an enum name (exact and case-sensitive,
    /// throwing on a null or unknown name), or turned into a boolean by string comparison.
    /// </summary>
    public static MonsterModel getMonsterModel(string type, LevelModel level, float startX, float startY, string tag)
    {
        if (type == "spider")
        {
            return new SpiderModel(level, startX, startY);
        }
        else if (type == "bat")
        {
            return new BatModel(level, startX, startY);
        }
        else if (type == "portal")
        {
            // The two portal types build the same model and differ only in the boolean flag, true
            // for "portal" and false for "teal_portal". The candelabra pair below works the same
            // way.
            return new PortalModel(level, startX, startY, true);
        }
        else if (type == "teal_portal")
        {
            return new PortalModel(level, startX, startY, false);
        }
        else if (type == "skull_pillar")
        {
            return new SkullPillarModel(level, startX, startY, tag);
        }
        else if (type == "count_junior")
        {
            return new CountJuniorModel(level, startX, startY);
        }
        else if (type == "woe")
        {
            return new WoeModel(level, startX, startY);
        }
        else if (type == "purple_spell")
        {
            return new PurpleSpellModel(level, startX, startY);
        }
        else if (type == "candelabra")
        {
            return new CandelabraModel(level, startX, startY, true);
        }
        else if (type == "candelabra_nonenemy")
        {
            return new CandelabraModel(level, startX, startY, false);
        }
        else if (type == "pokerbill")
        {
            return new PokerbillModel(level, startX, startY, tag);
        }
        else if (type == "normal_balloon")
        {
            // The tag must be the exact name of a NormalBalloonTypes member. The same rule holds
            // for the kid, balloon_villager, random_object, turbine, gas_tank, elevator,
            // gas_receptacle and memory_character types.
            return new NormalBalloonModel(level, startX, startY, (NormalBalloonModel.NormalBalloonTypes)Enum.Parse(typeof(NormalBalloonModel.NormalBalloonTypes), tag));
        }
        else if (type == "kid")
        {
            return new KidModel(level, startX, startY, (KidModel.KidNames)Enum.Parse(typeof(KidModel.KidNames), tag));
        }
        else if (type == "smog_monster")
        {
            return new SmogMonsterModel(level, startX, startY);
        }
        else if (type == "el_doctor_pinguino")
        {
            return new ElDoctorPinguinoModel(level, startX, startY);
        }
        else if (type == "buzzkill")
        {
            return new BuzzkillModel(level, startX, startY);
        }
        else if (type == "yuki")
        {
            return new YukiModel(level, startX, startY);
        }
        else if (type == "large_urchin")
        {
            return new LargeUrchinModel(level, startX, startY);
        }
        else if (type == "red_balloon")
        {
            return new RedBalloonModel(level, startX, startY);
        }
        else if (type == "red_balloon_knight")
        {
            return new RedBalloonKnightModel(level, startX, startY);
        }
        else if (type == "balloon_villager")
        {
            return new BalloonVillagerModel(level, startX, startY, (BalloonVillagerModel.VillagerNames)Enum.Parse(typeof(BalloonVillagerModel.VillagerNames), tag));
        }
        else if (type == "balloon_puppy")
        {
            return new BalloonPuppyModel(level, startX, startY);
        }
        else if (type == "tree_frog")
        {
            return new TreeFrogModel(level, startX, startY);
        }
        else if (type == "spear_trap")
        {
            return new SpearTrapModel(level, startX, startY);
        }
        else if (type == "mayan_spitting_face")
        {
            return new MayanSpittingFaceModel(level, startX, startY);
        }
        else if (type == "boulder")
        {
            // The flag is true only for the tag "wait"; a null or other tag gives false.
            return new BoulderModel(level, startX, startY, tag != null && tag == "wait");
        }
        else if (type == "mayan_idol")
        {
            return new MayanIdolModel(level, startX, startY);
        }
        else if (type == "mosquito")
        {
            return new MosquitoModel(level, startX, startY, tag);
        }
        else if (type == "flying_fish")
        {
            return new FlyingFishModel(level, startX, startY);
        }
        else if (type == "flying_fish_generator")
        {
            return new FlyingFishGeneratorModel(level, startX, startY);
        }
        else if (type == "world_map")
        {
            return new WorldMapMonsterModel(level, startX, startY);
        }
        else if (type == "world_map_pin")
        {
            return new WorldMapPinMonsterModel(level, startX, startY);
        }
        else if (type == "bouncing_ball")
        {
            return new BouncingBallModel(level, startX, startY);
        }
        else if (type == "random_object")
        {
            return new RandomObjectModel(level, startX, startY, (RandomObjectModel.ObjectTypes)Enum.Parse(typeof(RandomObjectModel.ObjectTypes), tag));
        }
        else if (type == "tailpipe_smog")
        {
            // Here the test is inverted: every tag except "hide" gives true, and that includes a
            // missing (null) tag.
            return new TailpipeSmogModel(level, startX, startY, tag != "hide");
        }
        else if (type == "slime")
        {
            // The slime flag is set only by the tag "jump". In the same way, the world_map_arrow,
            // sandstorm_generator and mummy flags below are set only by their single matching tag.
            return new SlimeModel(level, startX, startY, tag == "jump");
        }
        else if (type == "smokestack")
        {
            return new SmokestackModel(level, startX, startY);
        }
        else if (type == "turbine")
        {
            return new TurbineModel(level, startX, startY, (TurbineModel.Directions)Enum.Parse(typeof(TurbineModel.Directions), tag));
        }
        else if (type == "powerboard_generator")
        {
            return new PowerboardGeneratorModel(level, startX, startY);
        }
        else if (type == "snowman")
        {
            return new SnowmanModel(level, startX, startY);
        }
        else if (type == "ice_creature")
        {
            return new IceCreatureModel(level, startX, startY);
        }
        else if (type == "penguin_gunner_generator")
        {
            return new PenguinGunnerGeneratorModel(level, startX, startY);
        }
        else if (type == "turret")
        {
            return new TurretModel(level, startX, startY);
        }
        else if (type == "penguin_grenadier")
        {
            return new PenguinGrenadierModel(level, startX, startY);
        }
        else if (type == "fire_rain_generator")
        {
            return new FireRainGeneratorModel(level, startX, startY);
        }
        else if (type == "penguin_slider")
        {
            return new PenguinSliderModel(level, startX, startY);
        }
        else if (type == "gas_tank")
        {
            return new GasTankModel(level, startX, startY, (GasTankModel.Colors)Enum.Parse(typeof(GasTankModel.Colors), tag));
        }
        else if (type == "elevator")
        {
            return new ElevatorModel(level, startX, startY, (ElevatorModel.Directions)Enum.Parse(typeof(ElevatorModel.Directions), tag));
        }
        else if (type == "gas_receptacle")
        {
            return new GasReceptacleModel(level, startX, startY, (GasReceptacleModel.Colors)Enum.Parse(typeof(GasReceptacleModel.Colors), tag));
        }
        else if (type == "ninja_cat_star")
        {
            // The tag holds both direction and colour. "left", "yellow_left" and "black_left" make
            // it face left. A yellow_ or black_ prefix picks that colour, and any other tag, null
            // included, gives GRAY facing right. For example, "black_right" gives BLACK and left =
            // false. The raw tag is passed on as well.
            bool left = false;
            NinjaCatStarModel.Colors color = NinjaCatStarModel.Colors.GRAY;
            
            if (tag == "left" || tag == "yellow_left" || tag == "black_left")
                left = true;
            
            if (tag == "yellow_left" || tag == "yellow_right")
                color = NinjaCatStarModel.Colors.YELLOW;
                        
            if (tag == "black_left" || tag == "black_right")
                color = NinjaCatStarModel.Colors.BLACK;            
            
            return new NinjaCatStarModel(level, startX, startY, left, color, tag);
        }
        else if (type == "ninja_cat_sword")
        {
            // Only the exact tag "left" makes the sword face left; everything else, null included,
            // gives false.
            bool left = false;
            
            if (tag == "left")
                left = true;
            
            return new NinjaCatSwordModel(level, startX, startY, left, tag);
        }
        else if (type == "world_map_arrow")
        {
            return new WorldMapArrowMonsterModel(level, startX, startY, tag == "static");
        }
        else if (type == "memory_character")
        {
            return new MemoryCharacterModel(level, startX, startY, (MemoryCharacterModel.ObjectTypes)Enum.Parse(typeof(MemoryCharacterModel.ObjectTypes), tag));
        }
        else if (type == "blue_32")
        {
            return new Blue32Model(level, startX, startY);
        }
        else if (type == "jellyfish")
        {
            return new JellyfishModel(level, startX, startY);
        }
        else if (type == "lancet_fish")
        {
            return new LancetFishModel(level, startX, startY, tag);
        }
        else if (type == "small_urchin")
        {
            return new SmallUrchinModel(level, startX, startY, tag);
        }
        else if (type == "crab")
        {
            return new CrabModel(level, startX, startY, tag);
        }
        else if (type == "sea_cucumber")
        {
            return new SeaCucumberModel(level, startX, startY, tag);
        }
        else if (type == "laser")
        {
            return new LaserModel(level, startX, startY, tag);
        }
        else if (type == "sandstorm_generator")
        {
            return new SandstormGeneratorModel(level, startX, startY, tag == "throw_crap");
        }
        else if (type == "mummy")
        {
            return new MummyModel(level, startX, startY, tag == "left");
        }
        else if (type == "spike_wall")
        {
            return new SpikeWallModel(level, startX, startY);
        }
        else if (type == "selqet")
        {
            return new SelqetModel(level, startX, startY);
        }
        else if (type == "susan")
        {
            return new SusanModel(level, startX, startY);
        }
        else if (type == "boulder_generator")
        {
            return new BoulderGeneratorModel(level, startX, startY);
        }
        else if (type == "count_junior_boss")
        {
            return new CountJuniorBossModel(level, startX, startY);
        }
        else if (type == "blue_fire")
        {
            return new BlueFireModel(level, startX, startY);
        }
        else if (type == "collectable_generator")
        {
            return new CollectableGeneratorModel(level, startX, startY);
        }
        else if (type == "end_title_card")
        {
            return new EndTitleCardModel(level, startX, startY);
        }
        else if (type == "demo_reel")
        {
            // "demo_reel" and "demo_thanks" both build a DemoReelModel with the same arguments, so
            // nothing here tells them apart.
            return new DemoReelModel(level, startX, startY);
        }
        else if (type == "demo_thanks")
        {
            return new DemoReelModel(level, startX, startY);
        }
        else if (type == "lich")
        {
            return new LichModel(level, startX, startY);
        }        

        // Reached only when no branch above matched. Callers get null and have to handle it.
        Debug.Log("Don't recognize " + type);
        return null;
    }

    /// <summary>
    /// Maps a script element's name to a new, empty script model chained to nextScriptable. The
    /// element's attributes and children are not read here, so the caller has to call fromXML on
    /// the result, as LoadLevel does. An unrecognised name is logged and returns null. Every model
    /// receives the same nextScriptable and nothing else.
    /// </summary>
    public static ScriptModel getScriptModel(XmlElement elem, NextScriptable nextScriptable)
    {
        // Names are matched exactly and case-sensitively, so "StartLevel" falls through to the
        // null return.
        if (elem.Name == "startLevel")
        {
            return new StartLevelModel(nextScriptable);
        }
        else if (elem.Name == "restartLevel")
        {
            return new RestartLevelModel(nextScriptable);
        }
        else if (elem.Name == "startWorldMap")
        {
            return new StartWorldMapModel(nextScriptable);
        }
        else if (elem.Name == "startMusic")
        {
            return new StartMusicModel(nextScriptable);
        }
        else if (elem.Name == "fadeInMusic")
        {
            return new FadeInMusicModel(nextScriptable);
        }
        else if (elem.Name == "startAmbience")
        {
            return new StartAmbienceModel(nextScriptable);
        }
        else if (elem.Name == "startSoundEffect")
        {
            return new StartSoundEffectModel(nextScriptable);
        }
        else if (elem.Name == "stopMusic")
        {
            return new StopMusicModel(nextScriptable);
        }
        else if (elem.Name == "stopAmbience")
        {
            return new StopAmbienceModel(nextScriptable);
        }
        else if (elem.Name == "fadeOutMusic")
        {
            return new FadeOutMusicModel(nextScriptable);
        }
        else if (elem.Name == "fadeOutAmbience")
        {
            return new FadeOutAmbienceModel(nextScriptable);
        }
        else if (elem.Name == "setChrisMode")
        {
            return new SetChrisModeModel(nextScriptable);
        }
        else if (elem.Name == "message")
        {
            return new MessageModel(nextScriptable);
        }
        else if (elem.Name == "if")
        {
            return new IfModel(nextScriptable);
        }
        else if (elem.Name == "query")
        {
            return new QueryModel(nextScriptable);
        }
        else if (elem.Name == "simultaneous")
        {
            return new SimultaneousModel(nextScriptable);
        }
        else if (elem.Name == "letChrisFall")
        {
            return new LetChrisFallModel(nextScriptable);
        }
        else if (elem.Name == "setFlag")
        {
            return new SetFlagModel(nextScriptable);
        }
        else if (elem.Name == "unsetFlag")
        {
            return new UnsetFlagModel(nextScriptable);
        }
        else if (elem.Name == "setInstructionText")
        {
            return new SetInstructionTextModel(nextScriptable);
        }
        else if (elem.Name == "setLocationNameText")
        {
            return new SetLocationNameTextModel(nextScriptable);
        }
        else if (elem.Name == "addMaxBalloons")
        {
            return new AddMaxBalloonsModel(nextScriptable);
        }
        else if (elem.Name == "addMaxHealth")
        {
            return new AddMaxHealthModel(nextScriptable);
        }
        else if (elem.Name == "addMaxMagic")
        {
            return new AddMaxMagicModel(nextScriptable);
        }
        else if (elem.Name == "addCookies")
        {
            return new AddCookiesModel(nextScriptable);
        }
        else if (elem.Name == "learnSpell")
        {
            return new LearnSpellModel(nextScriptable);
        }
        else if (elem.Name == "unlearnSpell")
        {
            return new UnlearnSpellModel(nextScriptable);
        }
        else if (elem.Name == "learnUpgrade")
        {
            return new LearnUpgradeModel(nextScriptable);
        }
        else if (elem.Name == "endGame")
        {
            return new EndGameModel(nextScriptable);
        }
        else if (elem.Name == "startChrisOnGround")
        {
            return new StartChrisOnGroundModel(nextScriptable);
        }
        else if (elem.Name == "walkChris")
        {
            return new WalkChrisModel(nextScriptable);
        }
        else if (elem.Name == "warpChris")
        {
            return new WarpChrisModel(nextScriptable);
        }
        else if (elem.Name == "warpMonster")
        {
            return new WarpMonsterModel(nextScriptable);
        }
        else if (elem.Name == "hideChris")
        {
            return new HideChrisModel(nextScriptable);
        }
        else if (elem.Name == "createMonster")
        {
            return new CreateMonsterModel(nextScriptable);
        }
        else if (elem.Name == "playMonsterAnimation")
        {
            return new PlayMonsterAnimationModel(nextScriptable);
        }
        else if (elem.Name == "setMonsterVelocity")
        {
            return new SetMonsterVelocityModel(nextScriptable);
        }
        else if (elem.Name == "setMonsterPosition")
        {
            return new SetMonsterPositionModel(nextScriptable);
        }
        else if (elem.Name == "removeMonster")
        {
            return new RemoveMonsterModel(nextScriptable);
        }
        else if (elem.Name == "setChrisX")
        {
            return new SetChrisXModel(nextScriptable);
        }
        else if (elem.Name == "wait")
        {
            return new WaitModel(nextScriptable);
        }
        else if (elem.Name == "allowAnimationsDuringMessages")
        {
            return new AllowAnimationsDuringMessagesModel(nextScriptable);
        }
        else if (elem.Name == "showBossHealthBar")
        {
            return new ShowBossHealthBarModel(nextScriptable);
        }
        else if (elem.Name == "hideBossHealthBar")
        {
            return new HideBossHealthBarModel(nextScriptable);
        } 
        else if (elem.Name == "magicallyImprisonChris")
        {
            return new MagicallyImprisonChrisModel(nextScriptable);
        } 
        else if (elem.Name == "hoverChrisTo")
        {
            return new HoverChrisToModel(nextScriptable);
        } 
        else if (elem.Name == "hoverChris")
        {
            return new HoverChrisModel(nextScriptable);
        }
        else if (elem.Name == "turnMonsterTowardChris")
        {
            return new TurnMonsterTowardChrisModel(nextScriptable);
        }
        else if (elem.Name == "shootCountJrSpellAt")
        {
            return new ShootCountJrSpellAtModel(nextScriptable);
        }
        else if (elem.Name == "startTransformation")
        {
            return new StartTransformationModel(nextScriptable);
        }
        else if (elem.Name == "transformChrisIntoBalloon")
        {
            return new TransformChrisIntoBalloonModel(nextScriptable);
        }
        else if (elem.Name == "startExplosion")
        {
            return new StartExplosionModel(nextScriptable);
        }
        else if (elem.Name == "untetherChris")
        {
            return new UntetherChrisModel(nextScriptable);
        }
        else if (elem.Name == "tetherChrisTo")
        {
            return new TetherChrisToModel(nextScriptable);
        }
        else if (elem.Name == "tetherMonsterTo")
        {
            return new TetherMonsterToModel(nextScriptable);
        }
        else if (elem.Name == "untetherMonster")
        {
            return new UntetherMonsterModel(nextScriptable);
        }
        else if (elem.Name == "activateTileColliders")
        {
            return new ActivateTileCollidersModel(nextScriptable);
        }
        else if (elem.Name == "fadeIn")
        {
            return new FadeInModel(nextScriptable);
        }
        else if (elem.Name == "fadeOut")
        {
            return new FadeOutModel(nextScriptable);
        }
        else if (elem.Name == "deflateChris")
        {
            return new DeflateChrisModel(nextScriptable);
        }
        else if (elem.Name == "inflateChris")
        {
            return new InflateChrisModel(nextScriptable);
        }
        else if (elem.Name == "setCounter")
        {
            return new SetCounterModel(nextScriptable);
        }
        else if (elem.Name == "subFromCounter")
        {
            return new SubFromCounterModel(nextScriptable);
        }
        else if (elem.Name == "setShirtColor")
        {
            return new SetShirtColorModel(nextScriptable);
        }
        else if (elem.Name == "launchLibraryMenu")
        {
            return new LaunchLibraryMenuModel(nextScriptable);
        }
        else if (elem.Name == "launchMusicianMenu")
        {
            return new LaunchMusicianMenuModel(nextScriptable);
        }
        else if (elem.Name == "faceChris")
        {
            return new FaceChrisModel(nextScriptable);
        }
        else if (elem.Name == "glowChris")
        {
            return new GlowChrisModel(nextScriptable);
        }
        else if (elem.Name == "moveToChris")
        {
            return new MoveToChrisModel(nextScriptable);
        }
        else if (elem.Name == "allowFloatToWorldMap")
        {
            return new AllowFloatToWorldMapModel(nextScriptable);
        }
        else if (elem.Name == "setWorldMapLocation")
        {
            return new SetWorldMapLocationModel(nextScriptable);
        }
        else if (elem.Name == "setWorldMapAvailable")
        {
            return new SetWorldMapAvailableModel(nextScriptable);
        }
        else if (elem.Name == "restoreChris")
        {
            return new RestoreChrisModel(nextScriptable);
        }
        else if (elem.Name == "runScript")
        {
            return new RunScriptModel(nextScriptable);
        }
        else if (elem.Name == "setWorldMapIcon")
        {
            return new SetWorldMapIconModel(nextScriptable);
        }
        else if (elem.Name == "moveToTarget")
        {
            return new MoveToTargetModel(nextScriptable);
        }
        else if (elem.Name == "faceChrisToward")
        {
            return new FaceChrisTowardModel(nextScriptable);
        }      
        else if (elem.Name == "moveOutOfCamera")
        {
            return new MoveOutOfCameraModel(nextScriptable);
        }
        else if (elem.Name == "moveIntoCamera")
        {
            return new MoveIntoCameraModel(nextScriptable);
        }
        else if (elem.Name == "lockSpells")
        {
            return new LockSpellsModel(nextScriptable);
        }
        else if (elem.Name == "turnOffLights")
        {
            return new TurnOffLightsModel(nextScriptable);
        }
        else if (elem.Name == "setTileObstacle")
        {
            return new SetTileObstacleModel(nextScriptable);
        }
        else if (elem.Name == "activateScriptAfterChrisHangs")
        {
            return new ActivateScriptAfterChrisHangsModel(nextScriptable);
        }
        else if (elem.Name == "destroyTile")
        {
            return new DestroyTileModel(nextScriptable);
        }
        else if (elem.Name == "pass")
        {
            return new PassModel(nextScriptable);
        }
        else if (elem.Name == "playChrisAnimation")
        {
            return new PlayChrisAnimationModel(nextScriptable);
        }
        else if (elem.Name == "setCheckpoint")
        {
            return new SetCheckpointModel(nextScriptable);
        }
        else if (elem.Name == "clearCheckpoint")
        {
            return new ClearCheckpointModel(nextScriptable);
        }
        else if (elem.Name == "moveUnderChris")
        {
            return new MoveUnderChrisModel(nextScriptable);
        }
        else if (elem.Name == "fadeGreen")
        {
            return new FadeGreenModel(nextScriptable);
        }
        else if (elem.Name == "setHintText")
        {
            return new SetHintTextModel(nextScriptable);
        }
        else if (elem.Name == "showMenuAnimation")
        {
            return new ShowMenuAnimationModel(nextScriptable);
        }
        else if (elem.Name == "playGeographyTrivia")
        {
            return new PlayGeographyTriviaModel(nextScriptable);
        }
        else if (elem.Name == "countJuniorCurseLevel")
        {
            return new CountJuniorCurseLevelModel(nextScriptable);
        }
        else if (elem.Name == "clearCollectables")
        {
            return new ClearCollectablesModel(nextScriptable);
        }
        else if (elem.Name == "lockCameraTo")
        {
            return new LockCameraToModel(nextScriptable);
        }
        else if (elem.Name == "hideHUD")
        {
            return new HideHUDModel(nextScriptable);
        }
        else if (elem.Name == "createCollectable")
        {
            return new CreateCollectableModel(nextScriptable);
        }
        else if (elem.Name == "sonicBurstPunchChris")
        {
            return new SonicBurstPunchChrisModel(nextScriptable);
        }
        else if (elem.Name == "launchBookMenu")
        {
            return new LaunchBookMenuModel(nextScriptable);
        }
        else if (elem.Name == "shakeCamera")
        {
            return new ShakeCameraModel(nextScriptable);
        }
        else if (elem.Name == "freezeAnimations")
        {
            return new FreezeAnimationsModel(nextScriptable);
        }
        else if (elem.Name == "setChrisVelocity")
        {
            return new SetChrisVelocityModel(nextScriptable);
        }
        else if (elem.Name == "startCredits")
        {
            return new StartCreditsModel(nextScriptable);
        }
        else if (elem.Name == "unlock")
        {
            return new UnlockModel(nextScriptable);
        }
        else if (elem.Name == "showEndTitleCard")
        {
            return new ShowEndTitleCardModel(nextScriptable);
        }
        else if (elem.Name == "showDemoReel")
        {
            return new ShowDemoReelModel(nextScriptable);
        }        
        else if (elem.Name == "launchSlotMachine")
        {
            return new LaunchSlotMachineModel(nextScriptable);
        }   
        else if (elem.Name == "destroyDecal")
        {
            return new DestroyDecalModel(nextScriptable);
        }
        else if (elem.Name == "showMagicCompass")
        {
            return new ShowMagicCompassModel(nextScriptable);
        }
        else if (elem.Name == "earnAchievement")
        {
            return new EarnAchievementModel(nextScriptable);
        }

        // Logs the unrecognised element name; LoadLevel then leaves that element out of its script
        // list.
        Debug.Log("Don't recognize " + elem.Name);
        return null;
    }

}
