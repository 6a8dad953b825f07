/*
 * Drives the world map, where a marker steered by analog input wraps horizontally and is clamped
 * vertically. The marker can enter any unlocked location whose dot it is near. A static table
 * gives each location's level file, dot, start point and defaults. Per-save records in game data
 * are created from those defaults when first needed. FixedUpdate has three exclusive modes:
 * feeding an open yes/no checkpoint query, waiting for the fade-out before loading the chosen
 * level, or moving the marker and scanning for a nearby location.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapModel {

	/// <summary>
	/// Sets the scan order, and each name must be a key in worldMapLocations. When several
	/// available dots are within reach, the last one in this list wins.
	/// </summary>
	public List<string> worldMapNames = new List<string>() { "Alabama", "Transylvania", "Kingdom of Lost Balloons",
		"Mexico", "Siberia", "Los Angeles", "Malaysia", "Japan", "Chile", "Great Barrier Reef", "Egypt", "Occupied Kingdom of Lost Balloons",
		"The Vortex", "Restored Kingdom of Lost Balloons", "Transylvania Ruins" };

	public const float CHRIS_MAX_FLOAT_SPEED = 1.1f;

	/// <summary>
	/// Constructor arguments, in order: name, level file, dot x and y in map pixels, level start x
	/// and y, start facing right, wipe flag, available by default, default icon, compass x and y,
	/// and compass fields.
	/// </summary>
	public static Dictionary<string, WorldMapLocationData> worldMapLocations = new Dictionary<string, WorldMapLocationData> () {
		{ "Alabama", new WorldMapLocationData ("Alabama", "Game1/NormalMode/Alabama/Alabama1", 305, 415, 2f, 1f, true, true, false, "!", 0f, 0f, new string[]{}) },
		{ "Kingdom of Lost Balloons", new WorldMapLocationData ("Kingdom of Lost Balloons", "Game1/NormalMode/KingdomOfLostBalloons/MainStreet", 317, 163, 21.125f, 1f, false, true, true, null, 546f, -81f, new string[]{ "GotSkyBookL" } ) },
		{ "Mexico", new WorldMapLocationData ("Mexico", "Game1/NormalMode/Mexico/Jungle1", 323, 532, 2f, 1f, true, true, true, "fire", 328f, -92f, new string[]{ "GotFlagMexico" } ) },
		{ "Malaysia", new WorldMapLocationData ("Malaysia", "Game1/NormalMode/Malaysia/StiltVillage1", 1265, 645, 5f, 1f, true, false, true, "help", -152f, 142f, new string[]{ "GotFlagMalaysia", "LearnedStaticCling", "GotSkyBookJ" } ) },
		{ "Transylvania", new WorldMapLocationData ("Transylvania", "Game1/NormalMode/Transylvania/Transylvania1", 857f, 394f, 2f, 1f, true, true, true, "help", 468f, -91f, new string[]{ "GotSkyBookP1", "GotFlagRomania" } ) },
		{ "Los Angeles", new WorldMapLocationData ("Los Angeles", "Game1/NormalMode/LosAngeles/Freeway", 154, 408, 5f, 1f, true, true, true, "help", 450f, 106f, new string[]{ "GotFlagUSA", "GotSkyBookM", "WonRaceWithRacerBalloon" } ) },
		{ "Siberia", new WorldMapLocationData ("Siberia", "Game1/NormalMode/Siberia/Railway", 1250, 264, 8f, 1f, true, true, true, "ice", 296f, -61f, new string[]{ "GotFlagRussia" } ) },
		{ "Chile", new WorldMapLocationData ("Chile", "Game1/NormalMode/Chile/Volcano1", 427, 808, 45f, 1f, true, true, true, "help", 316f, 142f, new string[]{ "GotFlagChile", "GotSkyBookP2", "LearnedChargeMagic" } ) },
		{ "Japan", new WorldMapLocationData ("Japan", "Game1/NormalMode/Japan/CastleExterior1", 1406, 472, 3f, 1f, true, false, true, "help", -197f, 147f, new string[]{ "GotFlagJapan", "GotSkyBookS" } ) },
		{ "Great Barrier Reef", new WorldMapLocationData ("Great Barrier Reef", "Game1/NormalMode/GreatBarrierReef/AustralianCoast", 1486, 734, 3f, 1f, true, false, true, "help", -107f, 144f, new string[]{ "GotSkyBookU", "LearnedDrawMagic", "GotFlagAustralia" } ) },
		{ "Egypt", new WorldMapLocationData ("Egypt", "Game1/NormalMode/Egypt/Desert1", 842, 514, 5f, 1f, true, false, false, "!", -184f, -91f, new string[]{ "GotSkyBookW" } ) },
		{ "Occupied Kingdom of Lost Balloons", new WorldMapLocationData ("Occupied Kingdom of Lost Balloons", "Game1/NormalMode/KingdomOfLostBalloons/Occupied/MainStreet", 317, 163, 21.125f, 1f, false, true, false, null, 0f, 0f, new string[]{} ) },
		{ "The Vortex", new WorldMapLocationData ("The Vortex", "Game1/NormalMode/TheVortex/Transylvania1", 857f, 394f, 2f, 1f, true, true, false, "vortex", 0f, 0f, new string[]{} ) },
		{ "Restored Kingdom of Lost Balloons", new WorldMapLocationData ("Restored Kingdom of Lost Balloons", "Game1/NormalMode/KingdomOfLostBalloons/Restored/MainStreet", 317, 163, 21.125f, 1f, false, true, false, null, 546f, -81f, new string[]{ "GotSkyBookL" } ) },
		{ "Transylvania Ruins", new WorldMapLocationData ("Transylvania Ruins", "Game1/NormalMode/TransylvaniaRuins/Transylvania1", 857f, 394f, 2f, 1f, true, true, false, null, 468f, -91f, new string[]{ "GotSkyBookP1", "GotFlagRomania" } ) }
	};

	public GameMaster gm;
	public WorldMapView view;
	public WorldMapChrisModel chris;

	/// <summary>
	/// Both are set by the proximity scan each step and are null when nothing is near. StartLevel
	/// and the fade-out branch read them.
	/// </summary>
	public GameData.WorldLocationData GameDataCloseLocation;
	public WorldMapLocationData CloseLocationData;

	/// <summary>
	/// Counts down in framerateControl units. Confirm input is ignored until the timer is exactly
	/// 0, which the clamp guarantees.
	/// </summary>
	public float InitialWaitTimer;

	public bool WaitingForFadeOut;

	public WorldMapYesNoQueryModel query;
	/// <summary>
	/// Set by the checkpoint query and kept afterwards. It only matters when the chosen location
	/// has a checkpoint file.
	/// </summary>
	public bool ResumeFromCheckpoint;

	public WorldMapModel (GameMaster gm) {
		this.gm = gm;
		view = new WorldMapView (this);
		InitialWaitTimer = 3f;
	}

	public void Draw() {
		// Recreated on each Draw from the saved map position, so the marker reappears where it was
		// when a level was entered.
		chris = new WorldMapChrisModel (this, gm.gameData.worldMapX, gm.gameData.worldMapY);
		view.Draw();
	}

	public void Undraw() {
		view.Undraw();
	}

	public void Update () {
		view.Update();
	}

	private float GetMaxFloatSpeed()
    {
		return CHRIS_MAX_FLOAT_SPEED;
    }

	public void FixedUpdate () {
		// While a query is open it receives all input, and the timer, the marker and the fade
		// check all pause.
		if (query != null) {
			query.FixedUpdate ();
			return;
		}
		// This is the ratio of frame time to the fixed step. It is 1 when the two match, and at
		// that ratio the 3 starting wait units last three calls.
		float framerateControl = Time.deltaTime/Time.fixedDeltaTime;
		InitialWaitTimer -= framerateControl;
		if (InitialWaitTimer < 0f) {
			InitialWaitTimer = 0f;
		}

		chris.StorePreviousPosition ();
	
		if (WaitingForFadeOut) {
			if (gm.faderController.IsFaded ()) {
				//Store current map position
				gm.gameData.worldMapX = gm.worldMap.chris.position.x;
				gm.gameData.worldMapY = gm.worldMap.chris.position.y;
				//Prepare for start level
				string filename = CloseLocationData.filename;
				float startX = CloseLocationData.chrisStartX;
				float startY = CloseLocationData.chrisStartY;
				bool facingRight = CloseLocationData.chrisStartFacingRight;
				// When both flags hold, the MeanMode rewrite runs first and leaves no NormalMode
				// for the commentary rewrite.
				if (gm.gameData.IsMeanMode ()) {
					filename = filename.Replace ("NormalMode", "MeanMode");
				}
				if (gm.gameData.IsDevCommentary ()) {
					filename = filename.Replace ("NormalMode", "DevCommentary");
				}
				// A checkpoint replaces the file, position and facing outright, so the mode
				// rewrites above do not apply to it.
				if (GameDataCloseLocation.checkpointFilename != null && ResumeFromCheckpoint)
				{
					filename = GameDataCloseLocation.checkpointFilename;
					startX = GameDataCloseLocation.checkpointStartX;
					startY = GameDataCloseLocation.checkpointStartY;
					facingRight = GameDataCloseLocation.checkpointStartFacingRight;
				}
				ChrisModel.FloatStateEnum floatState = ChrisModel.FloatStateEnum.NORMAL;
				// Forced floating starts the level 6 units lower; for example, a start y of 1
				// becomes -5.
				if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.MUST_FLOAT) {
					floatState = ChrisModel.FloatStateEnum.FLOATING;
					startY -= 6f;
				}
				if (gm.gameData.creditsOn) {
					gm.gameData.currentCredit += 1;
				}
				// Wraps the credit index to 0 once it reaches the credit count, whether or not
				// credits are on.
				if (gm.gameData.currentCredit >= CreditsModule.credits.Count){
					gm.gameData.currentCredit = 0;
				}
				gm.StartLevel (filename, true, true, false, startX, startY, facingRight, floatState);
			}
		} else {
			//Chris Position Control
			float h = gm.player.GetAxisRaw("Move Horizontal");
			float v = gm.player.GetAxisRaw("Move Vertical");
			// Input only adds speed while that axis is below the cap in the pushed direction, and
			// the other axis adds a cross term carrying this axis's sign. At ratio 1, h = 1 with v
			// = 0 adds 0.04 per step, and a full diagonal adds 0.06.
			if (chris.velocity.x > -GetMaxFloatSpeed() && h < 0 || chris.velocity.x < GetMaxFloatSpeed() && h > 0) {
					chris.velocity.x += h * framerateControl * 0.04f + Math.Abs(v * framerateControl * 0.02f) * Math.Sign(h);
			}
			// A small overshoot such as 1.15 drops to 0.65 and is set back to 1.1. Larger speeds
			// lose 0.5 per step until they reach the cap.
			if (chris.velocity.x > GetMaxFloatSpeed()) {
				chris.velocity.x -= 0.5f * framerateControl;
				if (chris.velocity.x < GetMaxFloatSpeed()) { chris.velocity.x = GetMaxFloatSpeed(); }
			}
			if (chris.velocity.x < -GetMaxFloatSpeed()) {
				chris.velocity.x += 0.5f * framerateControl;
				if (chris.velocity.x > -GetMaxFloatSpeed()) { chris.velocity.x = -GetMaxFloatSpeed(); }
			}

			if (chris.velocity.y > -GetMaxFloatSpeed() && v < 0 || chris.velocity.y < GetMaxFloatSpeed() && v > 0) {
					chris.velocity.y += v * framerateControl * 0.04f + Math.Abs(h * framerateControl * 0.02f) * Math.Sign(v);
			}
			if (chris.velocity.y > GetMaxFloatSpeed()) {
				chris.velocity.y -= 0.5f * framerateControl;
				if (chris.velocity.y < GetMaxFloatSpeed()) { chris.velocity.y = GetMaxFloatSpeed(); }
			}
			if (chris.velocity.y < -GetMaxFloatSpeed()) {
				chris.velocity.y += 0.5f * framerateControl;
				if (chris.velocity.y > -GetMaxFloatSpeed()) { chris.velocity.y = -GetMaxFloatSpeed(); }
			}
			// With no horizontal input, drag removes 0.02 per step at ratio 1. Anything within
			// ±0.02 snaps to zero rather than flipping sign.
			if (h == 0) {
				float drag = 0.02f;
				if (chris.velocity.x > drag * 1) {
					chris.velocity.x -= drag * framerateControl;
				} else if (chris.velocity.x < -drag * 1) {
					chris.velocity.x += drag * framerateControl;
				} else {
					chris.velocity.x = 0;
				}
			}
			if (v == 0) {
				float drag = 0.02f;
				if (chris.velocity.y > drag * 1) {
					chris.velocity.y -= drag * framerateControl;
				} else if (chris.velocity.y < -drag * 1) {
					chris.velocity.y += drag * framerateControl;
				} else {
					chris.velocity.y = 0;
				}
			}

			chris.FixedUpdateMovement();
			// The wrap carries the overshoot across, so x = -8.3 becomes 8.1 - 0.1 = 8.0. Copying
			// the new x into prePosition keeps the previous position from spanning the whole map.
			if (chris.position.x < -8.2f) {
				chris.position.x = 8.1f - (-8.2f - chris.position.x);
				chris.prePosition.x = chris.position.x;
			}
			// Vertical edges clamp rather than wrap.
			if (chris.position.y < -4.4f) {
				chris.position.y = -4.4f;
			}
			if (chris.position.x > 8.2f) {
				chris.position.x = -8.1f + (chris.position.x - 8.2f);
				chris.prePosition.x = chris.position.x;
			}
			if (chris.position.y > 4.4f) {
				chris.position.y = 4.4f;
			}

			// Cleared first so that a location out of reach this step is no longer offered.
			CloseLocationData = null;
			GameDataCloseLocation = null;
			for (int i = 0; i < worldMapNames.Count; i++) {
				string name = worldMapNames[i];
				WorldMapLocationData data = worldMapLocations [name];
				// A save without a record for this name gets one built from the location's default
				// availability and icon.
				if (!gm.gameData.worldMapLocations.ContainsKey(name)) {
					gm.gameData.worldMapLocations[name] = new GameData.WorldLocationData() {
						available = data.defaultAvailable,
						icon = data.defaultIcon,
						name = name,
					};
				}

				if (gm.gameData.worldMapLocations [name].available) {
					Vector2 dotPosition;
					// Dots are in map pixels with a top-left origin. Dividing by 100 and shifting
					// gives world units, so Alabama's 305, 415 becomes -4.95, 0.35.
					dotPosition.x = data.dotX / 100 - 8;
					dotPosition.y = -data.dotY / 100 + 4.5f;
					Vector2 chrisPosition = (Vector2)gm.worldMap.chris.position;
					if (Vector2.Distance (dotPosition, chrisPosition) < 0.5f) {
						CloseLocationData = data;
						GameDataCloseLocation = gm.gameData.worldMapLocations [name];
					}
				}
			}
			// Punch, Jump and Confirm all enter, but only with a near location and an expired wait
			// timer.
			if (CloseLocationData != null && InitialWaitTimer == 0) {
				if (gm.player.GetButtonDown ("Punch") || gm.player.GetButtonDown ("Jump") || gm.player.GetButtonDown("Confirm")) {
					// With a checkpoint on record the player is asked first. Yes resumes from the
					// checkpoint and No uses the normal start, and both end in StartLevel.
					if (GameDataCloseLocation.checkpointFilename != null)
					{
						gm.soundManager.PlayGlobalSound (gm.soundManager.confirmSound, 1f, 1f);
						query = new WorldMapYesNoQueryModel(gm, Util.Localize("RESUME.FROM.CHECKPOINT"), () => ResumeCheckpoint(), () => ResetCheckpoint());
					}
					else
					{
						StartLevel();
					}
					
				}
			}
		}
	}


	/// <summary>
	/// Needs GameDataCloseLocation to be set, which the scan ensures and an open query leaves
	/// untouched. Raising WaitingForFadeOut hands control to the fade-out branch, which loads the
	/// level once the fader is done. The vortex keeps its ambience and song playing.
	/// </summary>
	public void StartLevel()
    {
		chris.velocity = new Vector2(0, 0);
		WaitingForFadeOut = true;
		gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f);
		gm.faderController.StartFadeOut();
		if (GameDataCloseLocation.icon != "vortex")
        {
			gm.soundManager.FadeOutAmbience();
			gm.soundManager.FadeOutSong();
		}
	}

	public void ResumeCheckpoint()
    {
		ResumeFromCheckpoint = true;
		query = null;
		StartLevel();
	}

	public void ResetCheckpoint()
    {
		ResumeFromCheckpoint = false;
		query = null;
		StartLevel();
	}

	/// <summary>
	/// Returns true when any existing save record is available and shows the vortex icon. Names
	/// without a record are skipped rather than defaulted.
	/// </summary>
	public bool IsVortexActive()
    {
		for (int i = 0; i < worldMapNames.Count; i++)
		{
			string name = worldMapNames[i];
			if (gm.gameData.worldMapLocations.ContainsKey(name))
			{
				var data = gm.gameData.worldMapLocations[name];
				if (data.available && data.icon == "vortex")
                {
					return true;
                }
			}
		}
		return false;
    }

	/// <summary>
	/// Holds the static description of a location, while per-save availability, icon and checkpoint
	/// live in GameData.WorldLocationData.
	/// </summary>
	public class WorldMapLocationData {
		public string name;
		public string filename;
		public float dotX;
		public float dotY;
		public float chrisStartX;
		public float chrisStartY;
		public bool chrisStartFacingRight;
		public bool wipeRight;

		public bool defaultAvailable;
		public string defaultIcon;
		public float compassX;
		public float compassY;
		public string[] compassFields;

		public WorldMapLocationData (
			string name, string filename, float dotX, float dotY, float chrisStartX, float chrisStartY, bool chrisStartFacingRight, bool wipeRight,
			bool defaultAvailable, string defaultIcon, float compassX, float compassY, string[] compassFields
		) {
			this.name = name;
			this.filename = filename;
			this.dotX = dotX;
			this.dotY = dotY;
			this.chrisStartX = chrisStartX;
			this.chrisStartY = chrisStartY;
			this.chrisStartFacingRight = chrisStartFacingRight;
			this.wipeRight = wipeRight;

			this.defaultAvailable = defaultAvailable;
			this.defaultIcon = defaultIcon;
			this.compassX = compassX;
			this.compassY = compassY;
			this.compassFields = compassFields;
		}

	}
}
