/*
 * Saves each GameData into one of three slots as an XML string inside a small fixed binary frame,
 * and builds ready-made starting GameData for new games, shortcuts and test runs. SaveGame stamps
 * the slot, level, start position and accumulated play time onto the object, serializes it with
 * SaveToXml and writes it through WriteSaveString. LoadGame reverses this with ReadSaveString and
 * ReadFromXml and turns any failure into null. The static saveGame array caches what LoadGames
 * found, and timeOfLastSave is shared by all slots to measure play time between saves. The
 * CreateNew methods form chains, each starting from another preset and overriding fields, global
 * flags and world map entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class SaveLoadManager {

	/// <summary>
	/// Cache of the three slots, indexed by slot number 0 to 2. LoadGames fills it, a null entry
	/// means no readable save, and DeleteGame reads it. SaveGame does not update it.
	/// </summary>
	public static GameData[] saveGame = new GameData[3];

	/// <summary>
	/// Wall-clock time of the most recent completed write, shared across every slot. It is null
	/// until the first save of the session, so that save adds no play time.
	/// </summary>
	public static DateTime? timeOfLastSave = null;
	/// <summary>
	/// Part of every save file name, so files written under a different value are neither found nor
	/// overwritten.
	/// </summary>
	public const string FILE_VERSION = "v2";

	/// <summary>
	/// Overwrites the slot's file with gameData. The object is changed in place before writing, so
	/// the caller's instance keeps the new slot, level, start position and play time afterwards.
	/// Example: if the previous save, to any slot, was at 10:00 and this one is at 10:30, 30
	/// minutes are added to playTime.
	/// </summary>
	public static void SaveGame(GameData gameData, int slot, string levelName, string levelDisplayName, float chrisStartX, float chrisStartY, bool chrisStartDir, ChrisModel.FloatStateEnum chrisStartFloatState) {
		DateTime now = System.DateTime.Now;

		TimeSpan playTimeSinceLastSave = new TimeSpan(0);
		if (timeOfLastSave != null) {
			playTimeSinceLastSave = now - (DateTime)timeOfLastSave;
		}

		gameData.currentLevel = levelName;
		gameData.currentLevelDisplayName = levelDisplayName;
		gameData.slotNumber = slot;
		gameData.playTime += playTimeSinceLastSave;
		gameData.chrisStartX = chrisStartX;
		gameData.chrisStartY = chrisStartY;
		gameData.chrisStartDir = chrisStartDir;
		gameData.chrisStartFloatState = chrisStartFloatState;

		// Serialization runs before the file is opened, so an exception from SaveToXml leaves the
		// existing file as it was.
		string gameDataStr = gameData.SaveToXml();

		// For slot 1 this gives persistentDataPath + "/save1v2.aoc". LoadGame builds the same
		// name, so the two must change together.
		string fileName = Application.persistentDataPath + "/save" + slot + FILE_VERSION + ".aoc";

		using (System.IO.FileStream file = System.IO.File.Create(fileName))
		using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file)) {
			WriteSaveString(writer, gameDataStr);
		}

		// Set only after the file has been written and closed.
		timeOfLastSave = now;
	}

	//Save files keep the binary layout of a single serialized string, so existing saves still load.
	static void WriteSaveString(System.IO.BinaryWriter writer, string data) {
		// Full layout: byte 0, four Int32 values (16 bytes, since BinaryWriter writes each Int32
		// as four bytes), byte 6, one Int32, the string with BinaryWriter's 7-bit length prefix
		// and UTF-8 bytes, then byte 11. ReadSaveString depends on this exact header size.
		writer.Write((byte)0);	// header record
		writer.Write(1);
		writer.Write(-1);
		writer.Write(1);
		writer.Write(0);
		writer.Write((byte)6);	// string record
		writer.Write(1);
		// A null is written as an empty string, so the frame is always complete.
		writer.Write(data ?? string.Empty);
		writer.Write((byte)11);	// end record
	}

	/// <summary>
	/// Mirrors WriteSaveString. It checks the two record-type bytes, skips the 16-byte header body
	/// and the Int32 after the string marker without checking their values, and returns the string.
	/// Any other leading byte throws FormatException, and a truncated file makes a later read
	/// throw. LoadGame turns both cases into null. The trailing end byte is never read.
	/// </summary>
	static string ReadSaveString(System.IO.BinaryReader reader) {
		if (reader.ReadByte() != 0) {
			throw new FormatException();
		}
		reader.ReadBytes(16);
		if (reader.ReadByte() != 6) {
			throw new FormatException();
		}
		reader.ReadInt32();
		return reader.ReadString();
	}

	/// <summary>
	/// Does not remove the file. It flags the cached GameData as deleted and rewrites it placed on
	/// the world map with a zero start position, facing flag true and FLOATING state. Nothing
	/// happens for a slot whose cache entry is null, for example before LoadGames has run or when
	/// the file was unreadable. A slot outside 0 to 2 throws IndexOutOfRangeException. The cache
	/// entry still points to the flagged object afterwards.
	/// </summary>
	public static void DeleteGame(int slot) {
		GameData gd = saveGame[slot];
		if (gd != null) {
			gd.deleted = true;
			SaveGame(gd, slot, "WORLDMAP", "World Map", 0, 0, true, ChrisModel.FloatStateEnum.FLOATING);
		}
	}

	/// <summary>
	/// Replaces all three cache entries, so a slot whose file is gone or unreadable is reset to
	/// null.
	/// </summary>
	public static void LoadGames() {
		saveGame[0] = LoadGame(0);
		saveGame[1] = LoadGame(1);
		saveGame[2] = LoadGame(2);
	}

	/// <summary>
	/// Returns a new GameData built from the slot's file. It returns null when the file is missing,
	/// or when opening, reading the frame or parsing the XML throws for any reason. Neither the
	/// cache nor timeOfLastSave is touched.
	/// </summary>
	public static GameData LoadGame(int slot) {
		string fileName = Application.persistentDataPath + "/save" + slot + FILE_VERSION + ".aoc";
		if (System.IO.File.Exists(fileName)) {

			try {
				string data;
				using (System.IO.FileStream file = System.IO.File.Open(fileName, System.IO.FileMode.Open))
				using (System.IO.BinaryReader reader = new System.IO.BinaryReader(file)) {
					data = ReadSaveString(reader);
				}

				GameData gameData = new GameData();
				gameData.ReadFromXml(data);
				// The slot number comes from the argument rather than the stored data, so a file
				// renamed to another slot loads as that slot.
				gameData.slotNumber = slot;

				return gameData;
			}

			catch (Exception) {
				//save game was probably not valid
				return null;
			}
		}
		else {
			return null;
		}
	}

	/// <summary>
	/// Base preset for a new story game: three health, no balloons, cookies or magic, the fist as
	/// the action, every listed upgrade off and an empty global flag dictionary. Fields not
	/// assigned here keep whatever GameData's constructor gives them. Every other preset starts
	/// from this one, directly or through a chain.
	/// </summary>
	public static GameData CreateNewNormalGameData() {
		GameData gameData = new GameData();

		gameData.health = 3;
		gameData.maxHealth = 3;
		gameData.balloons = 0;
		gameData.maxBalloons = 0;
		gameData.provisionalCookies = 0;
		gameData.cookies = 0;
		gameData.mp = 0;
		gameData.maxMp = 0;
		gameData.showBalloonCount = false;
		gameData.showMagicMeter = false;
		gameData.currentAction = GameData.ActionEnum.FIST;
		gameData.knowsFireball = false;
		gameData.knowsCrystal = false;
		gameData.knowsThunder = false;
		gameData.knowsDefense = false;
		gameData.floatAbility = GameData.FloatAbilitiesEnum.NO_FLOAT;
		gameData.worldMapX = -4.83f;
		gameData.worldMapY = 2.87f;
		// Each call creates a new dictionary, so presets built by separate calls never share
		// flags. Later presets add to it with the indexer, which overwrites a key that is already
		// set instead of throwing.
		gameData.global = new Dictionary<string, string>();
		gameData.chrisOutfit = GameData.ChrisOutfitEnum.BLUE;
		gameData.floatState = ChrisModel.FloatStateEnum.NORMAL;
		gameData.upgradeUnpoppable = false;
		gameData.upgradeBreathForce = false;
		gameData.upgradeChargeMagic = false;
		gameData.upgradeFloatFall = false;
		gameData.upgradeSuperBounce = false;
		gameData.upgradePropulsionKick = false;
		gameData.upgradeSonicBurstPunch = false;
		gameData.upgradeDrawMagic = false;
		gameData.upgradeTuffStuff = false;
		gameData.upgradeTufferStuff = false;
		gameData.upgradeAirbagFist = false;
		gameData.upgradeSword = false;
		gameData.upgradeStaticCling = false;
		gameData.upgradeMasterSword = false;
		gameData.gameMode = GameData.GameModeEnum.Story_Mode;
		gameData.difficulty = GameData.DifficultyEnum.Recommended;

		return gameData;
	}

	/// <summary>
	/// On top of the base preset, adds one balloon, 180 cookies, punching, the cookie and balloon
	/// counters, float switching and the airbag fist upgrade, and marks the main street intro as
	/// seen. The flag can be set because the base preset created the dictionary.
	/// </summary>
	public static GameData CreateNewQuickStartGameData() {
		GameData gameData = CreateNewNormalGameData();
		gameData.balloons = 1;
		gameData.maxBalloons = 1;
		gameData.cookies = 180;
		gameData.knowsPunch = true;
		gameData.showCookiesCount = true;
		gameData.showBalloonCount = true;
		gameData.floatAbility = GameData.FloatAbilitiesEnum.CAN_SWITCH;
		gameData.upgradeAirbagFist = true;
		gameData.global["SawMainStreetIntro1"] = "true";
		return gameData;
	}

	/// <summary>
	/// Chain: base, quick start, then this. Adds 50 of 50 magic points, fireball and crystal, five
	/// upgrades and a block of story flags. It then clears the icons of eight locations and marks
	/// Egypt with "!" and as available.
	/// </summary>
	public static GameData CreateNewPreEgyptGameData() {
		GameData gameData = CreateNewQuickStartGameData();

		gameData.showMagicMeter = true;
		gameData.mp = 50;
		gameData.maxMp = 50;
		gameData.knowsFireball = true;
		gameData.knowsCrystal = true;

		gameData.upgradeUnpoppable = true;
		gameData.upgradeFloatFall = true;
		gameData.upgradeSuperBounce = true;
		gameData.upgradePropulsionKick = true;
		gameData.upgradeSword = true;

		// The quick start preset already set this key, so assigning it again changes nothing.
		gameData.global["SawMainStreetIntro1"] = "true";
		gameData.global["DefeatedMayanIdol"] = "true";
		gameData.global["SwitchSpellsAllowed"] = "true";
		gameData.global["KingdomOfLostBalloonsSawTailorWarning"] = "true";
		gameData.global["MayanTempleLaunchedBoss"] = "true";
		gameData.global["GotGuillermoPart1"] = "true";
		gameData.global["GotGuillermoPart2"] = "true";
		gameData.global["GotGuillermoPart3"] = "true";
		gameData.global["GotGuillermoPart4"] = "true";
		gameData.global["GuillermoPartsFound"] = "4";
		gameData.global["LosAngelesFreewaySmogMonsterFled"] = "true";
		gameData.global["DefeatedWoe"] = "true";
		gameData.global["DefeatedBuzzkill"] = "true";
		gameData.global["TransylvaniaSawWoeIntro"] = "true";
		gameData.global["DefeatedSmogMonster"] = "true";
		gameData.global["DefeatedYuki"] = "true";
		gameData.global["DefeatedLargeUrchin"] = "true";
		gameData.global["DefeatedIceCreature"] = "true";
		gameData.global["DefeatedElDoctorPinguino"] = "true";
		gameData.global["FloatToWorldMapCount"] = "0";
		gameData.global["LevelsBeaten"] = "8";
		gameData.global["TetheredPuppy3"] = "false";
		gameData.global["TetheredPuppy1"] = "false";
		gameData.global["TetheredPuppy2"] = "false";
		gameData.global["HeardTailorIntro"] = "true";
		gameData.global["VisitedKingdomOfLostBalloonsTailor"] = "true";
		gameData.global["HeardBakerIntro"] = "true";
		gameData.global["AllKidsRescued"] = "true";
		gameData.global["LearnedFloatFallFromHelio"] = "true";
		gameData.global["Act2TalkedToHelio1"] = "true";
		gameData.global["SawSelqetIntro"] = "true";
		gameData.global["FightingBoss"] = "false";
		gameData.global["MetBlue32"] = "true";
		gameData.global["SeenGreatBarrierReefIntro"] = "true";
		gameData.global["Underwater2TalkedToBlue32_1"] = "true";
		gameData.global["Underwater6TalkedToBlue32_1"] = "true";
		gameData.global["Underwater7TalkedToBlue32_1"] = "true";
		gameData.global["LearnedDrawMagic"] = "true";
		gameData.global["GreatBarrierReefTalkedToUte"] = "true";
		gameData.global["JapanSawCastleExterior1Intro"] = "true";
		gameData.global["JapanSawCastleEntry1Intro"] = "true";
		gameData.global["JapanSawShadowStalkerIntro"] = "true";
		gameData.global["JapanSawCastleDarkPassageIntro"] = "true";
		gameData.global["CastleArmoryTalkedToSensei1"] = "true";
		gameData.global["CastleArmoryTalkedToSensei2"] = "true";
		gameData.global["DojoPhase"] = "10";
		gameData.global["CastleDojoTalkedToSensei1"] = "true";
		gameData.global["CastleDojoTalkedToSensei2"] = "true";
		gameData.global["CastleDojoLearnedBlock"] = "true";
		gameData.global["CastleDojoSawSwordCat"] = "true";
		gameData.global["CastleDojoTalkedToSensei3"] = "true";

		// Each call resets the location's availability to its WorldMapModel default and clears its
		// icon.
		SetWorldMapIcon(gameData, "Mexico", null);
		SetWorldMapIcon(gameData, "Transylvania", null);
		SetWorldMapIcon(gameData, "Malaysia", null);
		SetWorldMapIcon(gameData, "Siberia", null);
		SetWorldMapIcon(gameData, "Japan", null);
		SetWorldMapIcon(gameData, "Great Barrier Reef", null);
		SetWorldMapIcon(gameData, "Chile", null);
		SetWorldMapIcon(gameData, "Los Angeles", null);

		SetWorldMapIcon(gameData, "Egypt", "!");
		// This must come after SetWorldMapIcon, which replaces the entry and would reset
		// availability to the default.
		gameData.worldMapLocations["Egypt"].available = true;

		return gameData;
	}

	/// <summary>
	/// Extends the pre-Egypt preset with two more upgrades and further story flags, then rebuilds
	/// five world map entries. Because SetWorldMapIcon replaces the whole entry, each location's
	/// availability is set again right after its icon, including Egypt, which the previous preset
	/// had already made available.
	/// </summary>
	public static GameData CreateNewPreVortexGameData() {
		GameData gameData = CreateNewPreEgyptGameData();

		gameData.upgradeBreathForce = true;
		gameData.upgradeSonicBurstPunch = true;
		gameData.global["Pyramid2WentRightFirst"] = "true";
		gameData.global["SeenCheckpointExplanation"] = "true";
		gameData.global["SawSelqetIntro"] = "true";
		gameData.global["DefeatedSelqet"] = "true";
		gameData.global["SawSelqetScene2"] = "true";
		gameData.global["Act2TalkedToHelio2"] = "true";
		gameData.global["ChileVolcano1SawScene1"] = "true";
		gameData.global["Act2MetPinguinoAndYukiInChile"] = "true";
		gameData.global["StiltVillage4SawRadiationIntro"] = "true";
		gameData.global["Act2MetBuzzkill"] = "true";
		gameData.global["Act2MetYukiAndPinguinoInMexico"] = "true";
		gameData.global["Act2BeatYuki"] = "true";
		gameData.global["Act2BeatPinguino"] = "true";
		gameData.global["Act2SawYukiPinguinoBattleIntro"] = "true";
		gameData.global["Act2GotOrbFragment"] = "true";
		gameData.global["Act2HadDaveDiscussion"] = "true";
		gameData.global["Act2AcceptedFinalQuest"] = "true";
		gameData.global["Act2RedBalloonsAttacked"] = "true";
		gameData.global["CastleBackRoomVisitedBackDoor1"] = "true";
		gameData.global["BackDoor9VisitedBackDoor10"] = "true";
		gameData.global["Scene6_Alabama_OriginalColor"] = "2";
		gameData.global["Act2StillTalkingToAerial"] = "true";
		gameData.global["Act2TalkedToAerial"] = "true";
		gameData.global["Act2LearnedSonicBurstPunch"] = "true";
		gameData.global["LibrarySawBookMessage"] = "true";
		gameData.global["Act2LeftOccupiedKingdom"] = "true";

		SetWorldMapIcon(gameData, "Egypt", null);
		gameData.worldMapLocations["Egypt"].available = true;
		// The Vortex gets the "vortex" icon. Transylvania and the Kingdom of Lost Balloons are
		// made unavailable, overriding their defaults.
		SetWorldMapIcon(gameData, "The Vortex", "vortex");
		gameData.worldMapLocations["The Vortex"].available = true;
		SetWorldMapIcon(gameData, "Occupied Kingdom of Lost Balloons", null);
		gameData.worldMapLocations["Occupied Kingdom of Lost Balloons"].available = true;
		SetWorldMapIcon(gameData, "Transylvania", null);
		gameData.worldMapLocations["Transylvania"].available = false;
		SetWorldMapIcon(gameData, "Kingdom of Lost Balloons", null);
		gameData.worldMapLocations["Kingdom of Lost Balloons"].available = false;

		return gameData;
	}

	/// <summary>
	/// Builds on the pre-Vortex preset. It turns credits on, sets the final story flags and
	/// rearranges the map: The Vortex and the occupied kingdom become unavailable, while the ruins,
	/// the Kingdom of Lost Balloons and Alabama (marked "!") become available.
	/// </summary>
	public static GameData CreateNewEndGameData() {
		GameData gameData = CreateNewPreVortexGameData();

		gameData.creditsOn = true;
		gameData.global["ToyChest2SawIntro"] = "true";
		gameData.global["ToyChest3SawIntro"] = "true";
		gameData.global["ToyChest5_SawLargeUrchinIntro"] = "true";
		gameData.global["ToyChest6_SawWoeIntro"] = "true";
		gameData.global["ToyChest11SawWoeIntro"] = "true";
		gameData.global["ToyChest12_SawIntro"] = "true";
		gameData.global["ToyChest15_SawIntro"] = "true";
		gameData.global["ToyChest26_SawCountJuniorIntro"] = "true";
		gameData.global["BeatGame"] = "true";
		gameData.global["RestoredThroneRoomSawIntro"] = "true";
		gameData.global["StartedCredits"] = "true";

		SetWorldMapIcon(gameData, "Egypt", null);
		gameData.worldMapLocations["Egypt"].available = true;
		SetWorldMapIcon(gameData, "The Vortex", "vortex");
		gameData.worldMapLocations["The Vortex"].available = false;
		SetWorldMapIcon(gameData, "Occupied Kingdom of Lost Balloons", null);
		gameData.worldMapLocations["Occupied Kingdom of Lost Balloons"].available = false;
		SetWorldMapIcon(gameData, "Transylvania Ruins", null);
		gameData.worldMapLocations["Transylvania Ruins"].available = true;
		SetWorldMapIcon(gameData, "Kingdom of Lost Balloons", null);
		gameData.worldMapLocations["Kingdom of Lost Balloons"].available = true;
		SetWorldMapIcon(gameData, "Alabama", "!");
		gameData.worldMapLocations["Alabama"].available = true;

		return gameData;
	}

	/// <summary>
	/// Replaces gameData's entry for locName with a new one seeded from WorldMapModel's defaults,
	/// then overwrites its icon with the argument. The default icon therefore never survives, and
	/// null leaves no icon. Availability stays at the default until the caller changes it. locName
	/// must be a key of WorldMapModel.worldMapLocations.
	/// </summary>
	static void SetWorldMapIcon(GameData gameData, string locName, string icon) {
		WorldMapModel.WorldMapLocationData locData = WorldMapModel.worldMapLocations[locName];
		gameData.worldMapLocations[locName] = new GameData.WorldLocationData() {available=locData.defaultAvailable, icon=locData.defaultIcon, name = locName};
		gameData.worldMapLocations[locName].icon = icon;
	}

	/// <summary>
	/// Starting from quick start, adds 50 magic points with fireball selected, the green outfit,
	/// the unpoppable upgrade, armor level 1 and the flags for the finished Mexico stage, and
	/// clears Mexico's map icon.
	/// </summary>
	public static GameData CreateNewQuickStartGameDataAfterMexico() {
		GameData gameData = CreateNewQuickStartGameData();
		gameData.mp = 50;
		gameData.maxMp = 50;
		gameData.showMagicMeter = true;
		gameData.currentAction = GameData.ActionEnum.FIREBALL;
		gameData.knowsFireball = true;
		gameData.chrisOutfit = GameData.ChrisOutfitEnum.GREEN;
		gameData.upgradeUnpoppable = true;

		SetWorldMapIcon(gameData, "Mexico", null);
		gameData.global["DefeatedMayanIdol"] = "true";
		gameData.global["SwitchSpellsAllowed"] = "true";
		gameData.global["KingdomOfLostBalloonsSawTailorWarning"] = "true";
		gameData.global["armorLevel"] = "1";
		gameData.global["MayanTempleLaunchedBoss"] = "true";
		// Assigned last, so 1000 replaces the 180 set by the quick start preset.
		gameData.cookies = 1000;

		return gameData;
	}

	/// <summary>
	/// Returns the post-Mexico preset changed to the blue outfit, six health, no balloons and 100
	/// cookies, with three health and two helium upgrades recorded and a fixed world map position.
	/// It differs from CreateNewPlaythroughDemoGameData only in worldMapX and worldMapY.
	/// </summary>
	public static GameData CreateNewMAGfestDemoGameData() {
		GameData gameData = CreateNewQuickStartGameDataAfterMexico();
		gameData.chrisOutfit = GameData.ChrisOutfitEnum.BLUE;
		gameData.health = 6;
		// Copies the 6 just set, cast to int, so maximum health equals current health.
		gameData.maxHealth = (int)gameData.health;
		gameData.balloons = 0;
		gameData.maxBalloons = 0;
		gameData.cookies = 100;
		gameData.global["healthUpgrades"] = "3";
		gameData.global["heliumUpgrades"] = "2";
		gameData.worldMapX = -4.95f;
		gameData.worldMapY = 0.35f;
		return gameData;
	}

	/// <summary>
	/// Same as the previous demo preset except for the world map position: -3.95 by 0.6 instead of
	/// -4.95 by 0.35.
	/// </summary>
	public static GameData CreateNewPlaythroughDemoGameData() {
		GameData gameData = CreateNewQuickStartGameDataAfterMexico();
		gameData.chrisOutfit = GameData.ChrisOutfitEnum.BLUE;
		gameData.health = 6;
		gameData.maxHealth = (int)gameData.health;
		gameData.balloons = 0;
		gameData.maxBalloons = 0;
		gameData.cookies = 100;
		gameData.global["healthUpgrades"] = "3";
		gameData.global["heliumUpgrades"] = "2";
		gameData.worldMapX = -3.95f;
		gameData.worldMapY = 0.6f;
		return gameData;
	}

	/// <summary>
	/// Built from quick start rather than the post-Mexico chain. It gives three balloons, 999
	/// cookies, 50 magic points, all four spells and every upgrade except TufferStuff and
	/// StaticCling, which stay off from the base preset.
	/// </summary>
	public static GameData CreateNewTestModeGameData() {
		GameData gameData = CreateNewQuickStartGameData();
		gameData.balloons = 3;
		gameData.maxBalloons = 3;
		gameData.cookies = 999;
		gameData.mp = 50;
		gameData.maxMp = 50;
		gameData.showMagicMeter = true;
		gameData.currentAction = GameData.ActionEnum.FIREBALL;
		gameData.knowsFireball = true;
		gameData.knowsCrystal = true;
		gameData.knowsThunder = true;
		gameData.knowsDefense = true;
		gameData.floatAbility = GameData.FloatAbilitiesEnum.CAN_SWITCH;
		gameData.chrisOutfit = GameData.ChrisOutfitEnum.BLUE;
		gameData.upgradeUnpoppable = true;
		gameData.upgradeBreathForce = true;
		gameData.upgradeChargeMagic = true;
		gameData.upgradeFloatFall = true;

		gameData.upgradeSuperBounce = true;
		gameData.upgradePropulsionKick = true;
		gameData.upgradeSonicBurstPunch = true;
		gameData.upgradeDrawMagic = true;
		gameData.upgradeTuffStuff = true;
		gameData.upgradeAirbagFist = true;
		gameData.upgradeSword = true;
		gameData.upgradeMasterSword = true;
		gameData.global["SwitchSpellsAllowed"] = "true";
		gameData.gameMode = GameData.GameModeEnum.Story_Mode;
		gameData.difficulty = GameData.DifficultyEnum.Recommended;

		return gameData;
	}

	/// <summary>
	/// The test preset plus four flags for intros seen and bosses defeated.
	/// </summary>
	public static GameData CreateNewSpecialTestModeGameDataClub() {
		GameData gameData = CreateNewTestModeGameData();

		gameData.global["SawMainStreetIntro1"] = "true";
		gameData.global["DefeatedMayanIdol"] = "true";
		gameData.global["DefeatedWoe"] = "true";
		gameData.global["DefeatedBuzzkill"] = "true";

		return gameData;
	}

	/// <summary>
	/// Post-Mexico preset plus propulsion kick, three collected part flags with the part count set
	/// to "3", and spell switching.
	/// </summary>
	public static GameData CreateNewSpecialTestModeGameDataWoe() {
		GameData gameData = CreateNewQuickStartGameDataAfterMexico();
		gameData.upgradePropulsionKick = true;
		gameData.global["GotGuillermoPart1"] = "true";
		gameData.global["GotGuillermoPart2"] = "true";
		gameData.global["GotGuillermoPart3"] = "true";
		gameData.global["GuillermoPartsFound"] = "3";
		gameData.global["SwitchSpellsAllowed"] = "true";

		return gameData;
	}

	/// <summary>
	/// Like the previous preset, but with super bounce instead of propulsion kick, and the main
	/// street intro marked as seen.
	/// </summary>
	public static GameData CreateNewSpecialTestModeGameData() {
		GameData gameData = CreateNewQuickStartGameDataAfterMexico();
		gameData.upgradeSuperBounce = true;
		gameData.global["SawMainStreetIntro1"] = "true";
		gameData.global["GotGuillermoPart1"] = "true";
		gameData.global["GotGuillermoPart2"] = "true";
		gameData.global["GotGuillermoPart3"] = "true";
		gameData.global["GuillermoPartsFound"] = "3";
		gameData.global["SwitchSpellsAllowed"] = "true";
		return gameData;
	}

	/// <summary>
	/// Post-Mexico preset with only health raised to 4 and balloons raised to 2.
	/// </summary>
	public static GameData CreateNewSiberiaTestModeGameData() {
		GameData gameData = CreateNewQuickStartGameDataAfterMexico();
		gameData.health = 4;
		gameData.maxHealth = 4;
		gameData.balloons = 2;
		gameData.maxBalloons = 2;
		return gameData;
	}

	/// <summary>
	/// Post-Mexico preset plus three movement upgrades, crystal, the cookie cap
	/// GameData.MAX_COOKIES, three of four parts and the blue outfit.
	/// </summary>
	public static GameData CreateNewAlanTestModeGameData() {
		GameData gameData = CreateNewQuickStartGameDataAfterMexico();
		gameData.upgradeSuperBounce = true;
		gameData.upgradePropulsionKick = true;
		gameData.upgradeFloatFall = true;
		gameData.cookies = GameData.MAX_COOKIES;
		gameData.knowsCrystal = true;

		gameData.global["SawMainStreetIntro1"] = "true";
		gameData.global["GotGuillermoPart1"] = "true";
		gameData.global["GotGuillermoPart2"] = "true";
		gameData.global["GotGuillermoPart3"] = "true";
		gameData.global["GuillermoPartsFound"] = "3";
		gameData.global["SwitchSpellsAllowed"] = "true";
		gameData.chrisOutfit = GameData.ChrisOutfitEnum.BLUE;

		return gameData;
	}

	/// <summary>
	/// Post-Mexico preset advanced further: red outfit, 6 health, 3 balloons, armor level 3, all
	/// four parts, several bosses defeated, puppies rescued, and the Transylvania and Malaysia
	/// icons cleared.
	/// </summary>
	public static GameData CreateNewAdamTestModeGameData() {
		GameData gameData = CreateNewQuickStartGameDataAfterMexico();
		gameData.upgradePropulsionKick = true;
		// Replaces the 1000 cookies set by the post-Mexico preset.
		gameData.cookies = 0;
		gameData.chrisOutfit = GameData.ChrisOutfitEnum.RED;
		gameData.health = 6;
		gameData.maxHealth = 6;
		gameData.balloons = 3;
		gameData.maxBalloons = 3;
		gameData.upgradeTuffStuff = true;
		gameData.global["heliumUpgrades"] = "2";
		gameData.global["healthUpgrades"] = "3";

		gameData.global["SawMainStreetIntro1"] = "true";
		gameData.global["GotGuillermoPart1"] = "true";
		gameData.global["GotGuillermoPart2"] = "true";
		gameData.global["GotGuillermoPart3"] = "true";
		gameData.global["GotGuillermoPart4"] = "true";
		gameData.global["GuillermoPartsFound"] = "4";
		gameData.global["SwitchSpellsAllowed"] = "true";
		gameData.global["DefeatedMayanIdol"] = "true";
		gameData.global["DefeatedWoe"] = "true";
		gameData.global["DefeatedBuzzkill"] = "true";
		gameData.global["TransylvaniaSawWoeIntro"] = "true";
		SetWorldMapIcon(gameData, "Transylvania", null);
		SetWorldMapIcon(gameData, "Malaysia", null);
		gameData.global["armorLevel"] = "3";
		gameData.global["RescuedPuppy1"] = "true";
		gameData.global["RescuedPuppy2"] = "true";
		gameData.global["RescuedPuppy3"] = "true";
		gameData.global["TalkedToYellowBalloon1"] = "true";
		gameData.global["TalkedToYellowBalloon2"] = "true";
		gameData.global["KingdomOfLostBalloonsSawTailorWarning"] = "true";
		gameData.global["GotSkyBookL"] = "true";
		gameData.global["GotSkyBookP1"] = "true";
		gameData.global["GotFlagRomania"] = "true";
		gameData.global["HeardKidIntro"] = "true";

		return gameData;
	}

	/// <summary>
	/// Close to the preceding preset, but with the blue outfit, 5 health, armor level 1, crystal
	/// and charged magic, a different set of bosses defeated, and the Transylvania, Los Angeles and
	/// Siberia icons cleared.
	/// </summary>
	public static GameData CreateNewRobertoTestModeGameData() {
		GameData gameData = CreateNewQuickStartGameDataAfterMexico();
		gameData.upgradePropulsionKick = true;
		gameData.upgradeFloatFall = true;
		gameData.upgradeSuperBounce = true;
		gameData.cookies = 0;
		gameData.chrisOutfit = GameData.ChrisOutfitEnum.BLUE;
		gameData.health = 5;
		gameData.maxHealth = 5;
		gameData.balloons = 3;
		gameData.maxBalloons = 3;
		gameData.upgradeTuffStuff = true;
		gameData.knowsCrystal = true;
		gameData.upgradeChargeMagic = true;
		gameData.global["heliumUpgrades"] = "2";
		gameData.global["healthUpgrades"] = "2";

		gameData.global["SawMainStreetIntro1"] = "true";
		gameData.global["GotGuillermoPart1"] = "true";
		gameData.global["GotGuillermoPart2"] = "true";
		gameData.global["GotGuillermoPart3"] = "true";
		gameData.global["GotGuillermoPart4"] = "true";
		gameData.global["GuillermoPartsFound"] = "4";
		gameData.global["SwitchSpellsAllowed"] = "true";
		gameData.global["DefeatedMayanIdol"] = "true";
		gameData.global["DefeatedWoe"] = "true";
		gameData.global["DefeatedSmogMonster"] = "true";
		gameData.global["DefeatedIceCreature"] = "true";
		gameData.global["TransylvaniaSawWoeIntro"] = "true";
		SetWorldMapIcon(gameData, "Transylvania", null);
		SetWorldMapIcon(gameData, "Los Angeles", null);
		SetWorldMapIcon(gameData, "Siberia", null);
		gameData.global["armorLevel"] = "1";
		gameData.global["KingdomOfLostBalloonsSawTailorWarning"] = "true";
		gameData.global["GotSkyBookP1"] = "true";
		gameData.global["GotFlagRomania"] = "true";
		gameData.global["HeardKidIntro"] = "true";

		return gameData;
	}
}
