/*
 * Holds the runtime state of one level and advances it one fixed step at a time. FixedUpdate picks
 * one of three paths each tick: an open level menu takes over entirely, otherwise free play runs
 * (player, hotspot triggers, spells, monsters, collisions, particles, deferred removals), or,
 * while a hotspot's script list is active, the current script runs and the per-script counters
 * decide what else may move. A script list is entered through a Start method or a hotspot overlap
 * and left when nextScript runs past its end, which clears currentHotspot. Spells, particles and
 * monsters that leave are gathered in side lists and removed only after the loops over the live
 * lists finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelModel : NextScriptable {

	public GameMaster gm;
	public LevelSpriteManager spriteManager;
	public string levelName;
	public string displayName;
	public string spriteSet;
	public bool floatToWorldMap;
	public bool wind;
	public bool reverbOn;
	public bool antimagic;
	public bool dark;
	public bool lockSpell;
	public bool underwater;
	public string hintText;
	public bool allowZeroDifficultyDeath;
	public bool hideHUD;
	public bool slowFade;


	public List<MonsterModel> monsters = new List<MonsterModel>();
	public Dictionary<string, MonsterModel> monsterMap = new Dictionary<string, MonsterModel>();

	public float chrisStartX;
	public float chrisStartY;
	public bool chrisStartFacingRight;
	public Color shadowAmbientLightColor;
	public Color chrisAmbientLightColor;
	public Color savedShadowAmbientLightColor;
	public Color savedChrisAmbientLightColor;
	public float bloomThreshold;

	public ChrisModel chris;
	public TilesModel tiles;

	public List<BackdropModel> backdrops;

    public List<CollectableModel> collectables;

    public List<DecorationModel> decorations;

    public List<HotspotModel> hotspots;

	/// <summary>
	/// A non-null currentHotspot means a script list is running, and FixedUpdate then takes the
	/// script path instead of free play; currentScript indexes into currentHotspot.scripts.
	/// </summary>
	public HotspotModel currentHotspot;
	public int currentScript;
	public HotspotModel mainScript;
	public HotspotModel onVictoryScript;
	public HotspotModel onDeathScript;
	public HotspotModel onFinalDeathScript;
	public HotspotModel customScript1;
	public HotspotModel customScript2;

	public MessageModel currentMessage;
	public bool swallowPunchOnScript;
	/// <summary>
	/// Set by the Start methods so that the first script's start runs at the top of the next
	/// FixedUpdate rather than inside the caller.
	/// </summary>
	public bool runInitScript;
	public bool animationsFrozen;
	public bool allowChrisAnimationsDuringMessages;
	public bool allowMonsterAnimationsDuringMessages;
	/// <summary>
	/// This class only reads these three counters: while one is positive during a script, monsters
	/// and spells move (64), spells may damage monsters (65) or the player is updated (66).
	/// </summary>
	public int moveMonstersDuringScriptCounter;
	public int damageMonstersDuringScriptCounter;
	public int moveChrisDuringScriptCounter;

	/// <summary>
	/// Cleared before each movement pass and read by MoveMonsters, which tests every active monster
	/// against these rectangles.
	/// </summary>
	public List<Pow> pows = new List<Pow>();

	public MenuModel levelMenu;

	public string instructionMessage;
	public string instructionMessageEndCommand;
	/// <summary>
	/// -1 means no timed message; CheckInstructionAndLocationText counts it down in seconds and
	/// restores -1 when it expires.
	/// </summary>
	public float instructionMessageDuration = -1;
	public float instructionMessageWait;

	public string locationNameMessage;
	public float locationNameMessageDuration = -1;

	public MonsterModel bossHealthBarTarget;

	public Component cameraTarget;
	public float magicCompassCounter;

	public List<ParticleModel> particles = new List<ParticleModel>();
	public List<SpellModel> spells = new List<SpellModel>();
	public List<MonsterModel> monstersToRemove = new List<MonsterModel>();
	/// <summary>
	/// Reusable scratch lists; each removal pass clears them first, so no entry carries over
	/// between ticks.
	/// </summary>
	private List<ParticleModel> particlesToRemove = new List<ParticleModel>();
	private List<SpellModel> spellsToRemove = new List<SpellModel>();

	public LevelView view;

	/// <summary>
	/// Counts fixed steps, not seconds: each free-play tick adds deltaTime / fixedDeltaTime, so
	/// 0.02 / 0.02 adds exactly 1.
	/// </summary>
	public float globalFrame;

	public bool fadingOut = false;

	/// <summary>
	/// Only the player model and view are built here; tiles, hotspots and the script fields must be
	/// assigned before FixedUpdate, which uses tiles and hotspots without null checks.
	/// </summary>
	public LevelModel(GameMaster gm, float startX, float startY, bool startFacingRight) {
		this.gm = gm;
		this.chris = new ChrisModel(gm, startX, startY, startFacingRight);
		this.view = new LevelView(gm, this);
	}

	public void StartMainScript() {
		if (!slowFade) {
			gm.faderController.StartFadeIn();
		}
		else {
			gm.faderController.StartSlowFadeIn();
		}

		// One MoveMonsters pass with controls blocked activates monsters already inside the camera
		// before the main script's first frame.
		if (mainScript != null && gm != null) {
			MoveMonsters(true);
			currentHotspot = mainScript;
			currentScript = 0;
			runInitScript = true;
		}
	}

	/// <summary>
	/// The death scripts start regardless of the player's death state, whereas the victory and
	/// custom scripts return early unless the player is ALIVE.
	/// </summary>
	public void StartOnDeathScript() {
		if (onDeathScript != null) {
			currentHotspot = onDeathScript;
			currentScript = 0;
			runInitScript = true;
		}
	}

	public void StartOnFinalDeathScript() {
		if (onFinalDeathScript != null) {
			currentHotspot = onFinalDeathScript;
			currentScript = 0;
			runInitScript = true;
		}
	}

	public void StartVictoryScript() {
		if (chris.DeathState != ChrisModel.DeathStateEnum.ALIVE) {
			return;
		}
		
		if (onVictoryScript != null) {
			currentHotspot = onVictoryScript;
			currentScript = 0;
			runInitScript = true;
		}
	}

	public void StartCustomScript1() {
		if (chris.DeathState != ChrisModel.DeathStateEnum.ALIVE) {
			return;
		}
		
		if (customScript1 != null) {
			currentHotspot = customScript1;
			currentScript = 0;
			runInitScript = true;
		}
	}

	public void StartCustomScript2() {
		if (chris.DeathState != ChrisModel.DeathStateEnum.ALIVE) {
			return;
		}

		if (customScript2 != null) {
			currentHotspot = customScript2;
			currentScript = 0;
			runInitScript = true;
		}
	}

	public void Draw() {
		view.DrawLevel();
	}

	public void Undraw() {
		view.UndrawLevel();
	}

	public void Update() {
		view.Update();
	}

	public void FixedUpdate() {
		// The deferred first script starts here, before anything moves; this assumes the chosen
		// hotspot has at least one script.
		if (runInitScript) {
			runInitScript = false;
			currentHotspot.scripts[0].start(this);
		}

		// While a level menu is open, no level object moves and no script advances.
		if (levelMenu != null) {
			levelMenu.FixedUpdate();
		}
		else {
			// Previous positions are recorded for every entity before anything moves this tick.
			StorePreviousPositions();
			if (currentHotspot == null) {
				// In builder mode the free-play path does nothing, so the level stays frozen
				// unless a script is running.
				if (!gm.LEVEL_BUILDER_MODE) {
					float timeAdjust = Time.deltaTime / Time.fixedDeltaTime;
					globalFrame += timeAdjust;
					// This counter is static, so it is shared by every collectable rather than
					// stored per level.
					if (CollectableModel.CookieCrunchCounter > 0) {
						CollectableModel.CookieCrunchCounter -= timeAdjust;
					}

					//Message and location
					CheckInstructionAndLocationText();

					//Pows
					pows.Clear();

					//Chris
					chris.FixedUpdateChris(false, 0);
					// StopLevel ends the tick right after the player update, so no hotspot, spell,
					// monster or particle step runs.
					if (chris.StopLevel) {
						return;
					}

					//Hotspot check, if script has started return early
					CheckHotspots();
					if (currentHotspot != null) {
						return;
					}

					//Spells & particles
					MoveSpells();

					//Monsters
					MoveMonsters(false);

					//Spell collisions
					CheckSpellCollisions(true);

					//Particles
					MoveParticles(false);

					// Queued monsters are dropped only here, so a monster removed while a script
					// runs stays in the list until free play resumes.
					CleanRemovedMonsters();
				}
			}
			else {
				// Script path: message timers keep counting, and everything else moves only if the
				// counters allow it.
				CheckInstructionAndLocationText();

				//Script
				ScriptModel scriptModel = currentHotspot.scripts[currentScript];

				//Pows
				if (moveMonstersDuringScriptCounter > 0) {
					// Pows are consumed only by MoveMonsters, so they are cleared only when
					// monsters will move this tick.
					pows.Clear();
				}

				//Chris
				if (moveChrisDuringScriptCounter > 0) {
					chris.FixedUpdateChris(true, 0);
				}

				//Spells & particles
				if (moveMonstersDuringScriptCounter > 0) {
					MoveSpells();

					//Move monsters
					MoveMonsters(true);

					//Spell collisions
					CheckSpellCollisions(damageMonstersDuringScriptCounter > 0);

					//Particles
					MoveParticles(false);
				}
				else {
					// With monsters frozen, only the "Air Puff" and "Grass" particles animate.
					MoveParticles(true);
				}

				// When only the player may move, the spells and particles that follow the player
				// (Defense spells, velocity-locked particles) still update so they stay attached.
				if (moveChrisDuringScriptCounter > 0 && moveMonstersDuringScriptCounter == 0) {
					MoveChrisCenteredSpells();
					MoveChrisCenteredParticles();
				}

				scriptModel.onFrame(this);

				//Key input
				if (gm.player.GetButtonDown("Jump") || gm.player.GetButtonDown("Punch")) {
					scriptModel.onKey("", this);
				}
			}
		}
	}

	private void StorePreviousPositions() {
		chris.StorePreviousPosition();

		for (int i = 0; i < monsters.Count; i++) {
			MonsterModel monster = monsters[i];
			monster.StorePreviousPosition();
		}

		for (int i = 0; i < spells.Count; i++) {
			SpellModel spell = spells[i];
			spell.StorePreviousPosition();
		}

		for (int i = 0; i < particles.Count; i++) {
			ParticleModel particle = particles[i];
			particle.StorePreviousPosition();
		}
	}

	/// <summary>
	/// Hotspots trigger only while the player is ALIVE and OverInflateTimer is not positive. The
	/// first unplayed, overlapping, non-punch hotspot starts at once, without the runInitScript
	/// deferral, and the loop stops. A hotspot that is played, not seeOnce and no longer overlapped
	/// is re-armed, so a repeatable trigger fires again after the player leaves and re-enters it.
	/// Hotspots after the one that fired are not re-armed on that tick.
	/// </summary>
	public void CheckHotspots() {
		//Hotspot check before movement
		Rect chrisHitbox = chris.GetHitbox(false);
		if (chris.DeathState == ChrisModel.DeathStateEnum.ALIVE && chris.OverInflateTimer <= 0) {
			for (int i = 0; i < hotspots.Count; i++) {
				HotspotModel hotspot = hotspots[i];
				if (currentHotspot == null && !hotspot.played && chrisHitbox.Overlaps(hotspot.rect) && !hotspot.onPunch) {
					currentHotspot = hotspot;
					currentScript = 0;
					hotspot.played = true;
					hotspot.scripts[0].start(this);
					break;
				}
				else if (hotspot.played && !hotspot.seeOnce && !chrisHitbox.Overlaps(hotspot.rect)) {
					hotspot.played = false;
				}
			}
		}
	}

	/// <summary>
	/// Starts the next script in the list, or clears currentHotspot once the last one finishes. For
	/// example, with 3 scripts and currentScript 2, the list ends and the next FixedUpdate returns
	/// to free play.
	/// </summary>
	public void nextScript(ScriptModel caller) {
		if (currentScript < currentHotspot.scripts.Count - 1) {
			currentScript += 1;
			currentHotspot.scripts[currentScript].start(this);
		}
		else {
			currentHotspot = null;
		}
	}

	/// <summary>
	/// Cycles through FIST, FIREBALL, CRYSTAL, DEFENSE, THUNDER, SWORD and wraps around, recursing
	/// past any spell not yet known. FIST needs no knowledge check, so the recursion always stops
	/// there at the latest. For example, moving right from FIST while knowing only Crystal goes
	/// FIST, then FIREBALL (unknown, recurse), then CRYSTAL, where it stops.
	/// </summary>
	public void CycleSpells(bool right) {
		if (lockSpell) {
			return;
		}

		if (right) {
			if (gm.gameData.currentAction == GameData.ActionEnum.FIST) {
				gm.gameData.currentAction = GameData.ActionEnum.FIREBALL;
				if (!gm.gameData.KnowsFireball()) {
					CycleSpells(right);
				}
			}
			else if (gm.gameData.currentAction == GameData.ActionEnum.FIREBALL) {
				gm.gameData.currentAction = GameData.ActionEnum.CRYSTAL;
				if (!gm.gameData.KnowsCrystal()) {
					CycleSpells(right);
				}
			}
			else if (gm.gameData.currentAction == GameData.ActionEnum.CRYSTAL) {
				gm.gameData.currentAction = GameData.ActionEnum.DEFENSE;
				if (!gm.gameData.KnowsDefense()) {
					CycleSpells(right);
				}
			}
			else if (gm.gameData.currentAction == GameData.ActionEnum.DEFENSE) {
				gm.gameData.currentAction = GameData.ActionEnum.THUNDER;
				if (!gm.gameData.KnowsThunder()) {
					CycleSpells(right);
				}
			}
			else if (gm.gameData.currentAction == GameData.ActionEnum.THUNDER) {
				gm.gameData.currentAction = GameData.ActionEnum.SWORD;
				if (!gm.gameData.KnowsSword()) {
					CycleSpells(right);
				}
			}
			else {
				gm.gameData.currentAction = GameData.ActionEnum.FIST;
			}
		}
		else {
			if (gm.gameData.currentAction == GameData.ActionEnum.FIST) {
				gm.gameData.currentAction = GameData.ActionEnum.SWORD;
				if (!gm.gameData.KnowsSword()) {
					CycleSpells(right);
				}
			}
			else if (gm.gameData.currentAction == GameData.ActionEnum.FIREBALL) {
				gm.gameData.currentAction = GameData.ActionEnum.FIST;
			}
			else if (gm.gameData.currentAction == GameData.ActionEnum.CRYSTAL) {
				gm.gameData.currentAction = GameData.ActionEnum.FIREBALL;
				if (!gm.gameData.KnowsFireball()) {
					CycleSpells(right);
				}
			}
			else if (gm.gameData.currentAction == GameData.ActionEnum.DEFENSE) {
				gm.gameData.currentAction = GameData.ActionEnum.CRYSTAL;
				if (!gm.gameData.KnowsCrystal()) {
					CycleSpells(right);
				}
			}
			else if (gm.gameData.currentAction == GameData.ActionEnum.THUNDER) {
				gm.gameData.currentAction = GameData.ActionEnum.DEFENSE;
				if (!gm.gameData.KnowsDefense()) {
					CycleSpells(right);
				}
			}
			else {
				gm.gameData.currentAction = GameData.ActionEnum.THUNDER;
				if (!gm.gameData.KnowsThunder()) {
					CycleSpells(right);
				}
			}
		}
	}

	/// <summary>
	/// Only advances spells; culling and removal happen in CheckSpellCollisions.
	/// </summary>
	public void MoveSpells() {
		for (int i = 0; i < spells.Count; i++) {
			SpellModel spell = spells[i];

			spell.FixedUpdate();
		}
	}

	public void MoveChrisCenteredSpells() {
		for (int i = 0; i < spells.Count; i++) {
			SpellModel spell = spells[i];

			// Only spells of type "Defense" move when the player moves alone during a script.
			if (spell.type != "Defense") {
				continue;
			}

			spell.FixedUpdate();
		}
	}

	public void CheckSpellCollisions(bool collideWithMonsters) {
		spellsToRemove.Clear();
		for (int i = 0; i < spells.Count; i++) {
			SpellModel spell = spells[i];

			// Spells that are beyond the camera margin of 4 or already gone are queued and get no
			// collision tests.
			if (!IsInCamera(spell, 4) || spell.IsGone()) {
				spellsToRemove.Add(spell);
				continue;
			}

			Rect hitbox = spell.GetHitbox();
			// A hitbox with zero width means the spell cannot collide this tick.
			if (hitbox.width <= 0) {
				continue;
			}

			if (!spell.PiercesBackdrop()) {
				Rect backdropHitbox = new Rect(0, 0, 0, 0);
				Vector3 hitboxOffset = spell.position;

				//Backdrops first vertically then horizontally, prevents some corner collisions
				if (spell.velocity.y < 0 && tiles.getObstacle(hitbox.x, hitbox.y, false, false, false)) {
					backdropHitbox = tiles.getTileHitbox(hitbox.x, hitbox.y);
					if (backdropHitbox.width != 0 && spell.velocity.y < 0) {
						hitboxOffset.y += Math.Abs(backdropHitbox.yMax - hitbox.y) + .02f;
					}
				}
				else if (spell.velocity.y > 0 && tiles.getObstacle(hitbox.x, hitbox.yMax, false, false, false)) {
					backdropHitbox = tiles.getTileHitbox(hitbox.x, hitbox.yMax);
					if (backdropHitbox.width != 0 && spell.velocity.y > 0) {
						hitboxOffset.y -= Math.Abs(backdropHitbox.y - hitbox.yMax) + .02f;
					}
				}
				else if (spell.velocity.y < 0 && tiles.getObstacle(hitbox.xMax, hitbox.y, false, false, false)) {
					backdropHitbox = tiles.getTileHitbox(hitbox.xMax, hitbox.y);
					if (backdropHitbox.width != 0 && spell.velocity.y < 0) {
						hitboxOffset.y += Math.Abs(backdropHitbox.yMax - hitbox.y) + .02f;
					}
				}
				else if (spell.velocity.y > 0 && tiles.getObstacle(hitbox.xMax, hitbox.yMax, false, false, false)) {
					backdropHitbox = tiles.getTileHitbox(hitbox.xMax, hitbox.yMax);
					if (backdropHitbox.width != 0 && spell.velocity.y > 0) {
						hitboxOffset.y -= Math.Abs(backdropHitbox.y - hitbox.yMax) + .02f;
					}
				}
				spell.position = hitboxOffset;
				// The hitbox is recomputed after the vertical push, so the horizontal test works
				// from the corrected position.
				hitbox = spell.GetHitbox();

				// Same corner order for the horizontal axis, with the push taken against the x
				// velocity.
				if (spell.velocity.x < 0 && tiles.getObstacle(hitbox.x, hitbox.y, false, false, false)) {
					backdropHitbox = tiles.getTileHitbox(hitbox.x, hitbox.y);
					if (backdropHitbox.width != 0 && spell.velocity.x < 0) {
						hitboxOffset.x += Math.Abs(backdropHitbox.xMax - hitbox.x) + .02f;
					}
				}
				else if (spell.velocity.x < 0 && tiles.getObstacle(hitbox.x, hitbox.yMax, false, false, false)) {
					backdropHitbox = tiles.getTileHitbox(hitbox.x, hitbox.yMax);
					if (backdropHitbox.width != 0 && spell.velocity.x < 0) {
						hitboxOffset.x += Math.Abs(backdropHitbox.xMax - hitbox.x) + .02f;
					}
				}
				else if (spell.velocity.x > 0 && tiles.getObstacle(hitbox.xMax, hitbox.y, false, false, false)) {
					backdropHitbox = tiles.getTileHitbox(hitbox.xMax, hitbox.y);
					if (backdropHitbox.width != 0 && spell.velocity.x > 0) {
						hitboxOffset.x -= Math.Abs(backdropHitbox.x - hitbox.xMax) + .02f;
					}
				}
				else if (spell.velocity.x > 0 && tiles.getObstacle(hitbox.xMax, hitbox.yMax, false, false, false)) {
					backdropHitbox = tiles.getTileHitbox(hitbox.xMax, hitbox.yMax);
					if (backdropHitbox.width != 0 && spell.velocity.x > 0) {
						hitboxOffset.x -= Math.Abs(backdropHitbox.x - hitbox.xMax) + .02f;
					}
				}
				spell.position = hitboxOffset;

				// backdropHitbox keeps the last tile found on either axis, and one Collide call
				// reports it.
				if (backdropHitbox.width != 0) {
					spell.Collide(backdropHitbox, false);
					if (spell.IsGone()) {
						spellsToRemove.Add(spell);
					}
				}
			}

			//Monsters
			if (!spell.IsGone() && collideWithMonsters) {
				for (int j = 0; j < monsters.Count; j++) {
					MonsterModel monster = monsters[j];
					if (monster.BlocksSpells() && monster.IsActive() && !monstersToRemove.Contains(monster)) {
						Rect monsterHitbox = monster.GetHitbox();
						bool collision = hitbox.Overlaps(monsterHitbox);

						if (!collision && monster.CheckMonsterPowsAsHitbox()) {
							List<Rect> monsterPows = monster.GetMonsterPows();
							if (monsterPows != null) {
								for (int k = 0; k < monsterPows.Count; k++) {
									if (hitbox.Overlaps(monsterPows[k])) {
										collision = true;
										break;
									}
								}
							}
						}

						if (collision) {
							spell.Collide(monsterHitbox, true);
							if (spell.IsGone()) {
								spellsToRemove.Add(spell);
							}
						}
					}
				}
			}
		}

		// Removal waits until after the loop so the index-based iteration over spells is not
		// disturbed.
		for (int i = 0; i < spellsToRemove.Count; i++) {
			SpellModel spellToRemove = spellsToRemove[i];
			view.UndrawSpell(spellToRemove);
			spells.Remove(spellToRemove);
		}
	}

	/// <summary>
	/// An active monster moves and is deactivated once it is beyond a margin of 8; an inactive one
	/// is reactivated only within margin 0. That gap keeps a monster near the edge from toggling
	/// every tick. A freshly activated monster first moves on the next call.
	/// </summary>
	public void MoveMonsters(bool blockControls) {
		for (int i = 0; i < monsters.Count; i++) {
			MonsterModel monster = monsters[i];

			if (monster.IsActive()) {
				monster.Move(blockControls);

				if (!IsInCamera(monster, 8)) {
					monster.Deactivate();
				}
			}
			else if (IsInCamera(monster, 0)){
				monster.Activate();
			}
		}

		//Chris pow check - only the first pow hitting a monster is applied per fixed update
		if (chris.DeathState == ChrisModel.DeathStateEnum.ALIVE) {
			Rect chrisHitbox = chris.GetHitbox(false);

			for (int i = 0; i < monsters.Count; i++) {
				MonsterModel monster = monsters[i];

				if (!monster.IsActive() || monster.IsDead()) {
					continue;
				}

				Rect monsterHitbox = monster.GetHitbox();

				List<Rect> monsterPows = monster.GetMonsterPows();

				// The first pow that overlaps the body, or any of the monster's pow rectangles,
				// deals damage. Immune monsters still receive Damage but get no impact particle.
				for (int j = 0; j < pows.Count; j++) {
					Pow pow = pows[j];

					bool monsterHit = monsterHitbox.Overlaps(pow.rect);
					Rect impactRect = monsterHitbox;
					
					if (!monsterHit && monster.CheckMonsterPowsAsHitbox() && monsterPows != null) {
						for (int k = 0; k < monsterPows.Count; k++) {
							if (monsterPows[k].Overlaps(pow.rect)) {
								monsterHit = true;
								impactRect = monsterPows[k];
								break;
							}
						}
					}

					if (monsterHit) {
						if (!monster.IsImmuneToHits(pow)) {
							CreateImpactParticle(pow, impactRect);
						}
						monster.Damage(pow);
						break;
					}
				}

				// Any nonzero blink timer counts as invulnerable.
				bool chrisInvuln = chris.BlinkingInvulnerableTimer != 0 ? true : false;
				// Some monsters hurt through invulnerability, except in zero-difficulty mode.
				bool ignoreChrisInvuln = monster.IgnoresChrisInvulnerability() && !gm.gameData.IsZeroDifficultyMode();
				// OnDamageChris fires only when the hit can land: the player is not invulnerable,
				// or the monster ignores invulnerability.
				if (monster.IsActive() && monster.CanHurtChris() && !monster.IsDead() && monsterHitbox.Overlaps(chrisHitbox)) {
					chris.DamageChris(monster.velocity.x, monster.GetSharpness(), monster.GetDamageToChrisLevel(), false, monster, ignoreChrisInvuln);
					if (ignoreChrisInvuln || !chrisInvuln) {
						monster.OnDamageChris();
					}
				}

				// Each of the monster's own pow rectangles that overlaps the player calls
				// DamageChris, so several overlapping rectangles mean several calls in one tick.
				if (monsterPows != null && monster.IsActive() && monster.CanHurtChris() && !monster.IsDead()) {
					for (int j = 0; j < monsterPows.Count; j++) {
						if (monsterPows[j].Overlaps(chrisHitbox)) {
							chris.DamageChris(monster.velocity.x, monster.GetSharpness(), monster.GetDamageToChrisLevel(), ignoreChrisInvuln, monster, ignoreChrisInvuln);
							if (ignoreChrisInvuln || !chrisInvuln) {
								monster.OnDamageChris();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// With dustOnly set, skipped particles are neither advanced nor culled. A particle is removed
	/// once it is beyond camera margin 8 or its frame exceeds timeToLive; -1 means it has no
	/// lifetime limit. For example, timeToLive 12 keeps it until frame exceeds 12.
	/// </summary>
	public void MoveParticles(bool dustOnly) {
		particlesToRemove.Clear();
		for (int i = 0; i < particles.Count; i++) {
			ParticleModel particle = particles[i];

			if (dustOnly && particle.type != "Air Puff" && particle.type != "Grass") {
				continue;
			}
			particle.FixedUpdate();

			if (!IsInCamera(particle, 8)) {
				particlesToRemove.Add(particle);
			}
			else if (particle.timeToLive != -1 && particle.frame > particle.timeToLive) {
				particlesToRemove.Add(particle);
			}
		}

		for (int i = 0; i < particlesToRemove.Count; i++) {
			ParticleModel particleToRemove = particlesToRemove[i];
			view.UndrawParticle(particleToRemove);
			particles.Remove(particleToRemove);
		}
	}

	/// <summary>
	/// Only particles locked to the player's velocity are advanced and culled here.
	/// </summary>
	public void MoveChrisCenteredParticles() {
		particlesToRemove.Clear();
		for (int i = 0; i < particles.Count; i++) {
			ParticleModel particle = particles[i];

			if (!particle.lockVelocityToChris) {
				continue;
			}
			particle.FixedUpdate();

			if (!IsInCamera(particle, 8)) {
				particlesToRemove.Add(particle);
			}
			else if (particle.timeToLive != -1 && particle.frame > particle.timeToLive) {
				particlesToRemove.Add(particle);
			}
		}

		for (int i = 0; i < particlesToRemove.Count; i++) {
			ParticleModel particleToRemove = particlesToRemove[i];
			view.UndrawParticle(particleToRemove);
			particles.Remove(particleToRemove);
		}
	}

	//Inexact but fast
	public bool IsInCamera(MovingModel monster, float extra = 0) {
		Rect cameraRect = gm.GetCameraRect();
		Vector2 activationOffset = monster.GetActiveAtLongRangeDistance();
		if (activationOffset.x > 0 || activationOffset.y > 0) {
			return monster.position.x >= cameraRect.x - (2f + activationOffset.x + extra) && monster.position.x <= cameraRect.x + cameraRect.width + (2f + activationOffset.x + extra)
				&& monster.position.y >= cameraRect.y - (4f + activationOffset.y + extra) && monster.position.y <= cameraRect.y + cameraRect.height + (4f + activationOffset.y + extra);
		}
		else {
			return monster.position.x >= cameraRect.x - (2f + extra) && monster.position.x <= cameraRect.x + cameraRect.width + (2f + extra)
				&& monster.position.y >= cameraRect.y - (4f + extra) && monster.position.y <= cameraRect.y + cameraRect.height + (4f + extra);
		}
	}

	/// <summary>
	/// Uses one margin on all four sides and adds no built-in padding. A call with a single float
	/// resolves to this overload, because the other would need default values.
	/// </summary>
	public bool IsInCameraStrict(MovingModel monster, float extra) {
		Rect cameraRect = gm.GetCameraRect();
		return monster.position.x >= cameraRect.x - extra && monster.position.x <= cameraRect.x + cameraRect.width + extra
				&& monster.position.y >= cameraRect.y - extra && monster.position.y <= cameraRect.y + cameraRect.height + extra;
	}

	/// <summary>
	/// The left bound uses extraLeft and the bottom bound uses extraDown. The right bound adds both
	/// extraLeft and extraRight, and the top bound adds both extraUp and extraDown.
	/// </summary>
	public bool IsInCameraStrict(MovingModel monster, float extraUp = 0, float extraLeft = 0, float extraDown = 0, float extraRight = 0) {
		Rect cameraRect = gm.GetCameraRect();
		return monster.position.x >= cameraRect.x - extraLeft && monster.position.x <= cameraRect.x + cameraRect.width + extraLeft + extraRight
				&& monster.position.y >= cameraRect.y - extraDown && monster.position.y <= cameraRect.y + cameraRect.height + extraUp + extraDown;
	}

	/// <summary>
	/// For a monster that casts a shadow, shadows are undrawn before adding it and redrawn
	/// afterwards, so the redraw includes the new monster.
	/// </summary>
	public void AddMonster(MonsterModel monster) {
		if (monster.shadowScale > 0) {
			view.UndrawShadows();
		}

		monsters.Add(monster);
		if (!monster.undrawn) {
			monster.Draw();
		}

		if (monster.shadowScale > 0) {
			view.DrawShadows();
		}
	}

	/// <summary>
	/// Removal is deferred to CleanRemovedMonsters, so a monster can be removed while the monster
	/// list is being iterated.
	/// </summary>
	public void RemoveMonster(MonsterModel monster) {
		monstersToRemove.Add(monster);
	}

	/// <summary>
	/// Undraws only monsters that have a view, then empties the queue.
	/// </summary>
	public void CleanRemovedMonsters() {
		for (int i = 0; i < monstersToRemove.Count; i++) {
			MonsterModel monster = monstersToRemove[i];
			monsters.Remove(monster);
			if (monster.view != null) {
				monster.Undraw();
			}
		}
		monstersToRemove.Clear();
	}

	public void AddSpell(SpellModel spell) {
		spells.Add(spell);
	}

	public void AddParticle(ParticleModel particle) {
		particles.Add(particle);
	}

	/// <summary>
	/// An unrecognised spriteSet falls back to 1, the same index as "Alabama".
	/// </summary>
	public int GetSceneIndex() {
		if (spriteSet == "Alabama") {
			return 1;
		}
		if (spriteSet == "Transylvania") {
			return 2;
		}
		if (spriteSet == "Mexico") {
			return 3;
		}
		if (spriteSet == "Malaysia") {
			return 4;
		}
		if (spriteSet == "Cloud Wastelands") {
			return 5;
		}
		if (spriteSet == "Kingdom of Lost Balloons") {
			return 6;
		}
		if (spriteSet == "Los Angeles") {
			return 7;
		}
		if (spriteSet == "Siberia") {
			return 8;
		}
		if (spriteSet == "Chile") {
			return 9;
		}
		if (spriteSet == "Japan") {
			return 10;
		}
		if (spriteSet == "Australia") {
			return 11;
		}
		if (spriteSet == "Egypt") {
			return 12;
		}
		return 1;
	}

	/// <summary>
	/// The compass counter counts fixed steps, while the message timers count seconds. For example,
	/// a 2-second message lasts 100 ticks at a deltaTime of 0.02. An expired timer is reset to -1
	/// and its text cleared.
	/// </summary>
	private void CheckInstructionAndLocationText() {
		if (magicCompassCounter > 0) {
			magicCompassCounter -= Time.deltaTime / Time.fixedDeltaTime;
		}

		if (instructionMessageWait > 0) {
			instructionMessageWait -= Time.deltaTime;
		}

		if (instructionMessageDuration != -1) {
			instructionMessageDuration -= Time.deltaTime;
			if (instructionMessageDuration <= 0) {
				instructionMessageDuration = -1;
				instructionMessage = "";
			}
		}

		if (locationNameMessageDuration != -1) {
			locationNameMessageDuration -= Time.deltaTime;
			if (locationNameMessageDuration <= 0) {
				locationNameMessageDuration = -1;
				locationNameMessage = "";
			}
		}
	}

	/// <summary>
	/// Clearing the end command stops a later camera look from resetting the text again.
	/// </summary>
	public void ResetInstructionText() {
		instructionMessage = "";
		instructionMessageDuration = -1;
		instructionMessageEndCommand = null;
		instructionMessageWait = 0;
	}

	/// <summary>
	/// Toggles simulation only on the rigid bodies of tethered objects (the player and monsters);
	/// everything else is unaffected.
	/// </summary>
	public void PausePhysicsObjects() {
		if (chris.tetherInfo != null) {
			chris.tetherInfo.rigidBody.simulated = false;
		}
		for (int i = 0; i < monsters.Count; i++) {
			if (monsters[i].tetherInfo != null) {
				monsters[i].tetherInfo.rigidBody.simulated = false;
			}
		}
	}

	public void ResumePhysicsObjects() {
		if (chris.tetherInfo != null) {
			chris.tetherInfo.rigidBody.simulated = true;
		}
		for (int i = 0; i < monsters.Count; i++) {
			if (monsters[i].tetherInfo != null) {
				monsters[i].tetherInfo.rigidBody.simulated = true;
			}
		}
	}

	/// <summary>
	/// Projectiles are ignored; an empty list, or one holding only projectiles, counts as no alive
	/// monsters.
	/// </summary>
	public bool NoAliveMonsters() {
		for (int i = 0; i < monsters.Count; i++) {
			if (monsters[i].isProjectile) {
				continue;
			}
			if (!monsters[i].IsDead()) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The impact particle is placed at the centre of the overlap between the pow and the hit
	/// rectangle; melee hits also trigger a rumble.
	/// </summary>
	public void CreateImpactParticle(Pow pow, Rect monsterRect) {
		if (pow.isMelee) {
			Util.Rumble(.2f, .45f);
		}

		Rect impactRect = Util.Intersect(pow.rect, monsterRect);

		ParticleModel particle = new ParticleModel("Impact", this, impactRect.center.x, impactRect.center.y);
		particle.timeToLive = 12;
		particle.alpha = UnityEngine.Random.Range(.7f, .75f);
		particle.fadeOut = true;
		particle.fadeOutImmediately = true;
		particle.rotation = UnityEngine.Random.Range(0, 360);
		particle.ay = 0;
		particle.scale = UnityEngine.Random.Range(.3f, .35f);
		particle.addToScale = .015f;
		particle.checkCollisions = false;
		AddParticle(particle);

		for (int i = 0; i < 5; i++) {
			CreateImpactSubParticle(impactRect.center, i);
		}
	}

	private void CreateImpactSubParticle(Vector2 center, int i) {
		ParticleModel particle = new ParticleModel("Impact", this, center.x, center.y);
		particle.timeToLive = 16;
		particle.alpha = UnityEngine.Random.Range(.35f, .4f);
		particle.fadeIn = true;
		particle.fadeOut = true;
		particle.fadeOutImmediately = true;
		particle.rotation = UnityEngine.Random.Range(0, 360);
		particle.ay = 0;
		particle.scale = UnityEngine.Random.Range(.01f, .03f);
		particle.addToScale = .0015f;
		particle.checkCollisions = false;
		// Spreads the five sub-particles evenly around a circle, with the vertical speed squashed
		// by 0.35. For example, i = 1 is at 72 degrees, giving a velocity of about (1.85, 2.0).
		// Those moving downward (i = 3 and 4) are drawn in front.
		double angle = (2 * Math.PI) * ((float)i / 5f);
		particle.velocity = new Vector2((float)Math.Cos(angle), ((float)Math.Sin(angle)) * .35f) * 6;
		if (particle.velocity.y < 0) {
			particle.inFront = true;
		}
		AddParticle(particle);
	}

	/// <summary>
	/// Holding up raises the offset by 0.2 per unit rate while it is below 3.5 and the camera top
	/// is still below y = 0. Holding down lowers it while it is above -3.5 and the camera bottom is
	/// above -(tileRows * tileHeight). Up takes priority over down. With neither held, the offset
	/// eases back toward defaultYCameraOffset at 0.4 per unit rate and is clamped so it does not
	/// overshoot.
	/// </summary>
	public void HandleCameraMovement(float deltaTimeRate) {
		if (gm.player.GetButton("Camera Up")) {
			// Looking in the direction that an instruction asks for dismisses that instruction.
			if (instructionMessageEndCommand != null && instructionMessageEndCommand == "lookup") {
				ResetInstructionText();
			}

			if (view.yCameraOffset < 3.5) {
				Vector3 cameraPosition = gm.camera.transform.position;
				Rect cameraRect = gm.GetCameraRect();
				if (cameraPosition.y <= -cameraRect.height / 2 - deltaTimeRate * .1f) {
					view.yCameraOffset += deltaTimeRate * .2f;
				}
			}
		}
		else if (gm.player.GetButton("Camera Down")) {
			if (instructionMessageEndCommand != null && instructionMessageEndCommand == "lookdown") {
				ResetInstructionText();
			}

			if (view.yCameraOffset > -3.5) {
				Vector3 cameraPosition = gm.camera.transform.position;
				Rect cameraRect = gm.GetCameraRect();
				if (cameraPosition.y - (cameraRect.height / 2) >= -(tiles.tileRows * tiles.tileHeight) + deltaTimeRate * .1f) {
					view.yCameraOffset -= deltaTimeRate * .2f;
				}
			}
		}
		else if (view.yCameraOffset > view.defaultYCameraOffset) {
			view.yCameraOffset -= deltaTimeRate * .4f;
			if (view.yCameraOffset < view.defaultYCameraOffset) {
				view.yCameraOffset = view.defaultYCameraOffset;
			}
		}
		else if (view.yCameraOffset < view.defaultYCameraOffset) {
			view.yCameraOffset += deltaTimeRate * .4f;
			if (view.yCameraOffset > view.defaultYCameraOffset) {
				view.yCameraOffset = view.defaultYCameraOffset;
			}
		}
	}

	/// <summary>
	/// Monster tethers are frozen in place: the collider is disabled, the body made static and the
	/// velocity zeroed. The player's tether is left untouched.
	/// </summary>
	public void UntetherAll() {
		for (int i = 0; i < monsters.Count; i++) {
			MonsterModel monster = monsters[i];
			if (monster.tetherInfo == null) {
				continue;
			}
			monster.tetherInfo.collider.enabled = false;
			monster.tetherInfo.rigidBody.bodyType = UnityEngine.RigidbodyType2D.Static;
			monster.velocity = new Vector2(0, 0);
		}
	}
}
