/*
 * Draws the player character each frame from the state held in chrisModel. The constructor creates
 * five sprite objects from one prefab (body, fist, sword glow, rear and front spell aura) and
 * takes four audio sources from the body. UpdateChrisView is the per-frame entry point. It places
 * the body and calls UpdateAnimation, which picks currentSprite through a chain of state-specific
 * methods. It then applies facing, hover, tint, over-inflation scale, shading and the light circle
 * for dark levels. Frame counters and transition timers live on the instance and advance by
 * deltaTimeRate, and the was* flags written at the end of UpdateAnimation let the next frame's
 * HandleTransitions detect state changes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A plain object rather than a scene component: it creates scene objects and holds references to
/// them, so they live on until Undraw destroys them.
/// </summary>
public class ChrisView
{
    /// <summary>
    /// All animation decisions read this model, but the view also writes back to it
    /// (ExhaustionTimer, currentSpecialAnimation, tetherInfo), so it is not read-only over the
    /// model.
    /// </summary>
    public ChrisModel chrisModel;

    /// <summary>
    /// Picks the sprite set for the outfit in gameData, checking GREEN, GOLD, RED and RETRO in
    /// turn. Null gameData falls back to blueChris, as does any outfit not listed. Most animation
    /// methods call this at their start, so an outfit change shows on the next frame. It reads sm,
    /// which the constructor assigns.
    /// </summary>
    public SpriteManager.ChrisSprites GetChrisSprites()
    {
        if (chrisModel.gm.gameData == null)
            return sm.blueChris;
        else if (chrisModel.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.GREEN)
            return sm.greenChris;
        else if (chrisModel.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.GOLD)
            return sm.goldChris;
		else if (chrisModel.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RED)
			return sm.redChris;
		else if (chrisModel.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RETRO)
			return sm.retroChris;

		// Reached by any outfit value not matched above.
		return sm.blueChris;
    }

	// Sprites locations in pixels, from Chris's gravity point, assuming artPass scaling
	public Dictionary<string, Vector2> fistLocations = new Dictionary<string, Vector2>
    {
		{"crouchpunch01", new Vector2(264,454)},
		{"crouchpunch02", new Vector2(822,546)},
		{"crouchpunch03", new Vector2(822,546)},
		{"crouchtransitionpunch", new Vector2(276,402)},
		{"crouchtransitionpunch2", new Vector2(834,498)},
		{"crouchtransitionuppunch", new Vector2(276,402)},
		{"crouchtransitionuppunch2", new Vector2(834,498)},
		{"flipattack01", new Vector2(225,324)},
		{"flipattack02", new Vector2(642,156)},
		{"flipattack03", new Vector2(1065,378)},
		{"flipattack04", new Vector2(1065,378)},
		{"flipattack05", new Vector2(1065,378)},
		{"flipattack06", new Vector2(1065,378)},
		{"flipattack07", new Vector2(1065,378)},
		{"flipattack08", new Vector2(1065,378)},
		{"jumppunch01", new Vector2(369,225)},
		{"jumppunch02", new Vector2(372,213)},
		{"jumppunch03", new Vector2(366,201)},
		{"jumppunch04", new Vector2(378,288)},
		{"jumppunch05", new Vector2(405,237)},
		{"jumppunch06", new Vector2(405,237)},
		{"jumppunch07", new Vector2(363,336)},
		{"jumppunch2_01", new Vector2(984,243)},
		{"jumppunch2_02", new Vector2(987,222)},
		{"jumppunch2_03", new Vector2(981,225)},
		{"jumppunch2_04", new Vector2(972,303)},
		{"jumppunch2_05", new Vector2(972,303)},
		{"jumppunch2_06", new Vector2(969,312)},
		{"jumppunch2_07", new Vector2(969,372)},
		{"punch01", new Vector2(318,279)},
		{"punch02", new Vector2(1008,318)},
		{"walkpunch01", new Vector2(243,249)},
		{"walkpunch02", new Vector2(240,255)},
		{"walkpunch03", new Vector2(243,285)},
		{"walkpunch04", new Vector2(225,276)},
		{"walkpunch05", new Vector2(240,264)},
		{"walkpunch06", new Vector2(240,237)},
		{"walkpunch07", new Vector2(231,249)},
		{"walkpunch08", new Vector2(240,285)},
		{"walkpunch09", new Vector2(237,279)},
		{"walkpunch10", new Vector2(243,261)},
		{"walkpunch2_01", new Vector2(963,271)},
		{"walkpunch2_02", new Vector2(960,303)},
		{"walkpunch2_03", new Vector2(951,312)},
		{"walkpunch2_04", new Vector2(951,312)},
		{"walkpunch2_05", new Vector2(954,309)},
		{"walkpunch2_06", new Vector2(960,279)},
		{"walkpunch2_07", new Vector2(957,303)},
		{"walkpunch2_08", new Vector2(960,312)},
		{"walkpunch2_09", new Vector2(960,312)},
		{"walkpunch2_10", new Vector2(954,309)},
		{"inflate01", new Vector2(409,450)},
		{"inflate02", new Vector2(300,504)},
		{"inflate03", new Vector2(100,277)},
		{"inflate04", new Vector2(100,154)},
		{"floatfallpunch1", new Vector2(245,222)},
		{"floatfallpunch2", new Vector2(245,222)},
		{"breathforce_charge", new Vector2(72,186)},
		{"floating01", new Vector2(118,120)},
		{"floating02", new Vector2(118,120)},
		{"floating03", new Vector2(118,120)},
		{"floatingturn", new Vector2(118,120)},
		{"floatingforward01", new Vector2(118,120)},
		{"floatingforward02", new Vector2(118,120)},
		{"floatingforward03", new Vector2(118,120)},
		{"sonicburst1", new Vector2(1518,650)},
		{"sonicburst2", new Vector2(1204,663)},
		{"sonicburst3", new Vector2(854,750)},
		{"sonicburst4", new Vector2(1518,650)},
		{"hang01", new Vector2(536,372)},
		{"hang02", new Vector2(536,372)},
		{"hang03", new Vector2(536,372)},
		{"hang04", new Vector2(536,372)},
	};

	/// <summary>
	/// Fist points for the retro outfit, keyed by sprite name like fistLocations. A few keys here
	/// ("floating", "floatingforward") have no frame suffix. GetSpellAuraOffset reads only
	/// fistLocations, and UpdateAnimation turns off the aura renderers for the retro outfit.
	/// </summary>
	public Dictionary<string, Vector2> retroFistLocations = new Dictionary<string, Vector2>
	{
		{"crouchpunch01", new Vector2(336,600)},
		{"crouchpunch02", new Vector2(772,600)},
		{"crouchpunch03", new Vector2(772,600)},
		{"crouchtransitionpunch", new Vector2(772,600)},
		{"crouchtransitionpunch2", new Vector2(772,600)},
		{"crouchtransitionuppunch", new Vector2(772,600)},
		{"crouchtransitionuppunch2", new Vector2(772,600)},
		{"flipattack01", new Vector2(245,527)},
		{"flipattack02", new Vector2(642,156)},
		{"flipattack03", new Vector2(1065,378)},
		{"flipattack04", new Vector2(1065,378)},
		{"jumppunch01", new Vector2(400,454)},
		{"jumppunch02", new Vector2(400,454)},
		{"jumppunch03", new Vector2(400,454)},
		{"jumppunch04", new Vector2(400,454)},
		{"jumppunch05", new Vector2(400,454)},
		{"jumppunch06", new Vector2(400,454)},
		{"jumppunch07", new Vector2(400,454)},
		{"jumppunch2_01", new Vector2(895,454)},
		{"jumppunch2_02", new Vector2(895,454)},
		{"jumppunch2_03", new Vector2(895,454)},
		{"jumppunch2_04", new Vector2(895,454)},
		{"jumppunch2_05", new Vector2(895,454)},
		{"jumppunch2_06", new Vector2(895,454)},
		{"jumppunch2_07", new Vector2(895,454)},
		{"punch01", new Vector2(400,454)},
		{"punch02", new Vector2(895,454)},
		{"walkpunch01", new Vector2(400,454)},
		{"walkpunch02", new Vector2(400,454)},
		{"walkpunch03", new Vector2(400,454)},
		{"walkpunch04", new Vector2(400,454)},
		{"walkpunch05", new Vector2(400,454)},
		{"walkpunch06", new Vector2(400,454)},
		{"walkpunch07", new Vector2(400,454)},
		{"walkpunch08", new Vector2(400,454)},
		{"walkpunch09", new Vector2(400,454)},
		{"walkpunch10", new Vector2(400,454)},
		{"walkpunch2_01", new Vector2(895,454)},
		{"walkpunch2_02", new Vector2(895,454)},
		{"walkpunch2_03", new Vector2(895,454)},
		{"walkpunch2_04", new Vector2(895,454)},
		{"walkpunch2_05", new Vector2(895,454)},
		{"walkpunch2_06", new Vector2(895,454)},
		{"walkpunch2_07", new Vector2(895,454)},
		{"walkpunch2_08", new Vector2(895,454)},
		{"walkpunch2_09", new Vector2(895,454)},
		{"walkpunch2_10", new Vector2(895,454)},
		{"inflate01", new Vector2(400,454)},
		{"inflate02", new Vector2(400,454)},
		{"inflate03", new Vector2(400,454)},
		{"inflate04", new Vector2(400,454)},
		{"floatfallpunch1", new Vector2(400,454)},
		{"floatfallpunch2", new Vector2(400,454)},
		{"breathforce_charge", new Vector2(72,186)},
		{"sonicburst1", new Vector2(1518,650)},
		{"floating", new Vector2(118,120)},
		{"floatingturn", new Vector2(118,120)},
		{"floatingforward", new Vector2(118,120)},
	};

	// Sizes of textures for flip doing math purposes
	public Dictionary<string, Vector2> textureSizes = new Dictionary<string, Vector2>
	{
		{"crouchpunch01", new Vector2(198,231)},
		{"crouchpunch02", new Vector2(198,231)},
		{"crouchpunch03", new Vector2(198,231)},
		{"crouchtransitionpunch", new Vector2(198,231)},
		{"crouchtransitionpunch2", new Vector2(198,231)},
		{"crouchtransitionuppunch", new Vector2(198,231)},
		{"crouchtransitionuppunch2", new Vector2(198,231)},
		{"flipattack01", new Vector2(264,264)},
		{"flipattack02", new Vector2(264,264)},
		{"flipattack03", new Vector2(264,264)},
		{"flipattack04", new Vector2(264,264)},
		{"flipattack05", new Vector2(264,264)},
		{"flipattack06", new Vector2(264,264)},
		{"flipattack07", new Vector2(264,264)},
		{"flipattack08", new Vector2(264,264)},
		{"flipattack09", new Vector2(264,264)},
		{"flipattack10", new Vector2(264,264)},
		{"jumppunch01", new Vector2(238,231)},
		{"jumppunch02", new Vector2(238,231)},
		{"jumppunch03", new Vector2(238,231)},
		{"jumppunch04", new Vector2(238,231)},
		{"jumppunch05", new Vector2(238,231)},
		{"jumppunch06", new Vector2(238,231)},
		{"jumppunch07", new Vector2(238,231)},
		{"jumppunch2_01", new Vector2(238,231)},
		{"jumppunch2_02", new Vector2(238,231)},
		{"jumppunch2_03", new Vector2(238,231)},
		{"jumppunch2_04", new Vector2(238,231)},
		{"jumppunch2_05", new Vector2(238,231)},
		{"jumppunch2_06", new Vector2(238,231)},
		{"jumppunch2_07", new Vector2(238,231)},
		{"punch01", new Vector2(238,231)},
		{"punch02", new Vector2(238,231)},
		{"walkpunch01", new Vector2(198,231)},
		{"walkpunch02", new Vector2(198,231)},
		{"walkpunch03", new Vector2(198,231)},
		{"walkpunch04", new Vector2(198,231)},
		{"walkpunch05", new Vector2(198,231)},
		{"walkpunch06", new Vector2(198,231)},
		{"walkpunch07", new Vector2(198,231)},
		{"walkpunch08", new Vector2(198,231)},
		{"walkpunch09", new Vector2(198,231)},
		{"walkpunch10", new Vector2(198,231)},
		{"walkpunch2_01", new Vector2(238,231)},
		{"walkpunch2_02", new Vector2(238,231)},
		{"walkpunch2_03", new Vector2(238,231)},
		{"walkpunch2_04", new Vector2(238,231)},
		{"walkpunch2_05", new Vector2(238,231)},
		{"walkpunch2_06", new Vector2(238,231)},
		{"walkpunch2_07", new Vector2(238,231)},
		{"walkpunch2_08", new Vector2(238,231)},
		{"walkpunch2_09", new Vector2(238,231)},
		{"walkpunch2_10", new Vector2(238,231)},
		{"inflate01", new Vector2(198,231)},
		{"inflate02", new Vector2(198,231)},
		{"inflate03", new Vector2(198,231)},
		{"inflate04", new Vector2(198,231)},
		{"breathforce", new Vector2(198,231)},
		{"propulsionkick1", new Vector2(308,308)},
		{"propulsionkick2", new Vector2(308,308)},
		{"propulsionkick3", new Vector2(308,308)},
		{"floatfallpunch1", new Vector2(198,231)},
		{"floatfallpunch2", new Vector2(198,231)},
		{"breathforce_charge", new Vector2(198,231)},
		{"floating01", new Vector2(198,231)},
		{"floating02", new Vector2(198,231)},
		{"floating03", new Vector2(198,231)},
		{"floatingturn", new Vector2(198,231)},
		{"floatingforward01", new Vector2(198,231)},
		{"floatingforward02", new Vector2(198,231)},
		{"floatingforward03", new Vector2(198,231)},
		{"ceiling01", new Vector2(264,264)},
		{"ceiling02", new Vector2(264,264)},
		{"ceiling03", new Vector2(264,264)},
		{"ceilingwalk01", new Vector2(264,264)},
		{"ceilingwalk02", new Vector2(264,264)},
		{"ceilingwalk03", new Vector2(264,264)},
		{"ceilingwalk04", new Vector2(264,264)},
		{"ceilingwalk05", new Vector2(264,264)},
		{"ceilingwalk06", new Vector2(264,264)},
		{"ceilingwalk07", new Vector2(264,264)},
		{"ceilingwalk08", new Vector2(264,264)},
		{"flipsword01", new Vector2(890,890)},
		{"flipsword02", new Vector2(890,890)},
		{"flipsword03", new Vector2(890,890)},
		{"flipsword04", new Vector2(890,890)},
		{"flipsword05", new Vector2(890,890)},
		{"flipsword06", new Vector2(890,890)},
		{"flipsword07", new Vector2(890,890)},
	};

    /// <summary>
    /// Builds the view for one model. Preconditions: chrisModel.gm, its level and its spriteManager
    /// must be set. The prefab must carry a SpriteRenderer and at least four AudioSource
    /// components, because indexes 0 to 3 are read without checks.
    /// </summary>
    public ChrisView(ChrisModel chrisModel)
    {
        this.chrisModel = chrisModel;
        GameMaster gm = chrisModel.gm;
        // Set before any GetChrisSprites call, because every sprite lookup goes through this
        // reference.
        sm = gm.spriteManager;

        // All five objects are clones of the same prefab, placed at the level start point, so each
        // carries the same components. Only the body's audio sources are used.
        chrisPrefab = GameObject.Instantiate(gm.chrisPrefab, new Vector3(gm.level.chrisStartX, gm.level.chrisStartY), Quaternion.identity);
        fistPrefab = GameObject.Instantiate(gm.chrisPrefab, new Vector3(gm.level.chrisStartX, gm.level.chrisStartY), Quaternion.identity);
        swordGlowPrefab = GameObject.Instantiate(gm.chrisPrefab, new Vector3(gm.level.chrisStartX, gm.level.chrisStartY), Quaternion.identity);
		spellAuraRearPrefab = GameObject.Instantiate(gm.chrisPrefab, new Vector3(gm.level.chrisStartX, gm.level.chrisStartY), Quaternion.identity);
		spellAuraFrontPrefab = GameObject.Instantiate(gm.chrisPrefab, new Vector3(gm.level.chrisStartX, gm.level.chrisStartY), Quaternion.identity);
		// Shrinks the body to 90% of the prefab scale. The over-inflation formula in
		// UpdateChrisView rebuilds scale from this same 0.9 base. UpdateChrisShading and
		// UpdateSpellAura copy the body scale to the other layers each frame.
		Vector3 scale = chrisPrefab.transform.localScale;
        scale.x *= 0.9f;
        scale.y *= 0.9f;
        scale.z *= 0.9f;
        chrisPrefab.transform.localScale = scale;
        spriteRenderer = chrisPrefab.GetComponent<SpriteRenderer>();
        fistSpriteRenderer = fistPrefab.GetComponent<SpriteRenderer>();
        swordGlowRenderer = swordGlowPrefab.GetComponent<SpriteRenderer>();
		spellAuraRearRenderer = spellAuraRearPrefab.GetComponent<SpriteRenderer>();
		spellAuraFrontRenderer = spellAuraFrontPrefab.GetComponent<SpriteRenderer>();
		// Sorting order relative to the body: rear aura -1, body 0, fist +1, sword glow +2, front
		// aura +3. Each extra layer starts hidden and is enabled only by the animation code that
		// needs it.
		fistSpriteRenderer.sortingOrder = spriteRenderer.sortingOrder + 1;
        fistSpriteRenderer.enabled = false;
        swordGlowRenderer.sortingOrder = spriteRenderer.sortingOrder + 2;
        swordGlowRenderer.enabled = false;
		spellAuraRearRenderer.sortingOrder = spriteRenderer.sortingOrder - 1;
		spellAuraRearRenderer.enabled = false;
		spellAuraFrontRenderer.sortingOrder = spriteRenderer.sortingOrder + 3;
		spellAuraFrontRenderer.enabled = false;

        // Roles come from component order on the prefab: voice, feet, effect, charge. Reordering
        // the components on the prefab swaps which sound plays where.
        AudioSource[] audioSources = chrisPrefab.GetComponents<AudioSource>();
        voiceAudioSource = audioSources[0];
        feetAudioSource = audioSources[1];
        effectAudioSource = audioSources[2];
        chargeAudioSource = audioSources[3];

        // In reverb levels all four sources are routed to the shared reverb mixer group; otherwise
        // they keep the prefab's routing.
        if (gm.level.reverbOn)
        {
            voiceAudioSource.outputAudioMixerGroup = gm.reverbMixerGroup;
            feetAudioSource.outputAudioMixerGroup = gm.reverbMixerGroup;
            effectAudioSource.outputAudioMixerGroup = gm.reverbMixerGroup;
            chargeAudioSource.outputAudioMixerGroup = gm.reverbMixerGroup;
        }
    }


    /// <summary>
    /// Per-frame view update, and the order of steps matters. Position is set first so that hover
    /// and the total-balloon lift add onto the fresh position. Animation runs before facing because
    /// facing inspects the new currentSprite. Flip is set before shading and aura offsets, which
    /// read spriteRenderer.flipX.
    /// </summary>
    public void UpdateChrisView()
    {
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		// Put Chris at the same position as the model, if not tethered (tethered view happens after flip rendering)
		if (!chrisModel.tethered)
			chrisPrefab.transform.position = chrisModel.GetInterpolatedUpdatePosition();

		// Snapshot taken before UpdateAnimation, whose HandleTimers may bring
		// AfterCeilingWalkTimer down to 0. Checking the old value keeps the ceiling-walk facing
		// for the frame on which the timer expires.
		float prevAfterCeilingWalkTimer = AfterCeilingWalkTimer;

		// Update Animation
		isWalking = false;
		// Both flags are cleared here and set only by UpdateAnimationHumanWalking and
		// UpdateAnimationFlipAttack. After UpdateAnimation they tell whether those paths ran this
		// frame; GetShadowScale and UpdateSpellAura read them.
		isFlipAttacking = false;
		UpdateAnimation();

		// Face forward or backwards, using model's setting or general facing logic
		bool isFlipRight = chrisModel.FacingRight;
		// Facing rules in rising priority. The base is the model's FacingRight. The remembered
		// ceiling-walk direction applies while the post-walk timer runs. Velocity sign applies for
		// floating frames 0, 1, 2 and 8 to 11 and for ceiling sprites. Shot direction applies
		// during fireball or crystal attacks. TOTAL_BALLOON always faces right.
		if (AfterCeilingWalkTimer > 0 || prevAfterCeilingWalkTimer > 0)
			isFlipRight = wasCeilingWalkingRight;
		else if (currentSprite == chrisSprites.chrisFloating[0] || currentSprite == chrisSprites.chrisFloating[1] || currentSprite == chrisSprites.chrisFloating[2]
			|| currentSprite == chrisSprites.chrisFloating[8] || currentSprite == chrisSprites.chrisFloating[9] || currentSprite == chrisSprites.chrisFloating[10] || currentSprite == chrisSprites.chrisFloating[11]
			|| IsCeilingSprite(chrisSprites, currentSprite))
		{
			// A velocity.x of exactly 0 gives false, so a still floater faces left under this
			// rule.
			isFlipRight = chrisModel.velocity.x > 0;

			if (chrisModel.tethered)
			{
				// When tethered the rule is inverted and uses a 0.1 dead zone. A velocity of 0.05
				// gives !false, so it faces right; -1 also faces right; only values above 0.1 face
				// left.
				isFlipRight = chrisModel.velocity.x > 0.1f;
				isFlipRight = !isFlipRight;
			}
		}

		if (chrisModel.gm.gameData != null)
		{
			// While a fireball or crystal attack runs (PunchTimer > 0), facing follows the
			// direction the shot was fired, even if the model has turned.
			if ((chrisModel.gm.gameData.currentAction == GameData.ActionEnum.FIREBALL || chrisModel.gm.gameData.currentAction == GameData.ActionEnum.CRYSTAL)
				&& chrisModel.PunchTimer > 0)
				isFlipRight = chrisModel.ShootingRight;
			if (chrisModel.gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON)
				isFlipRight = true;
		}

		// All five renderers share one flip so the layered parts stay mirrored together.
		if (!isFlipRight)
        {
            spriteRenderer.flipX = true;
            fistSpriteRenderer.flipX = true;
            swordGlowRenderer.flipX = true;
			spellAuraFrontRenderer.flipX = true;
			spellAuraRearRenderer.flipX = true;
		}
        else
        {
            spriteRenderer.flipX = false;
            fistSpriteRenderer.flipX = false;
            swordGlowRenderer.flipX = false;
			spellAuraFrontRenderer.flipX = false;
			spellAuraRearRenderer.flipX = false;
		}

		// Can't mix hover now with interpolation because it gets updated every frame, so we have to be more "direct" with position updates to ensure hover
		if (chrisModel.suspended)
        {
            // suspendedHoverFrame counts real seconds and wraps at 4. The sine argument frame/2·π
            // gives a 4-second period with an amplitude of 0.1 units: at 1 s the body sits 0.1
            // higher, at 3 s 0.1 lower. The offset is added to this frame's position rather than
            // stored.
            suspendedHoverFrame += Time.deltaTime;
            if (suspendedHoverFrame > 4)
                suspendedHoverFrame -= 4;
            float sin = Mathf.Sin(suspendedHoverFrame / 2f * Mathf.PI) / 10;
            Vector2 pos = chrisPrefab.transform.position;
            pos.y += sin;
            chrisPrefab.transform.position = pos;
        }

        // The tether is updated after flip and hover so it attaches to the body's final position
        // for the frame.
        if (chrisModel.tethered)
			TetherUtil.UpdateTether(chrisModel.tetherInfo);

		// Active effects set forceTint in priority order: inflate, hypnosis, non-helium gas, then
		// shock, which uses a fresh random intensity each frame. The later branches reset to black
		// only when forceTint still equals the tint of an effect that has ended. A value written
		// to the public field from elsewhere therefore survives. Example: once ForceInflateTimer
		// drops to 0 while forceTint is balloonBlackTint, it becomes black.
		Color balloonBlackTint = new Color(0.25f, 0.0f, 0.25f);
        Color hypnoGreenTint = new Color(0, 0.3f, 0);
		if (chrisModel.ForceInflateTimer > 0)
            forceTint = balloonBlackTint;
        else if (chrisModel.hypnotized)
        {
            forceTint = hypnoGreenTint;
        }
        else if (chrisModel.NonHeliumGas)
            forceTint = chrisModel.NonHeliumGasColor * 0.25f;
        else if (chrisModel.ShockedColor != Color.white)
            forceTint = chrisModel.ShockedColor * Random.Range(0f, 0.75f);
        else if (chrisModel.ForceInflateTimer <= 0 && forceTint == balloonBlackTint)
            forceTint = Color.black;
        else if (!chrisModel.NonHeliumGas && forceTint == chrisModel.NonHeliumGasColor * 0.25f)
            forceTint = Color.black;
        else if (!chrisModel.hypnotized && forceTint == hypnoGreenTint)
        {
            forceTint = Color.black;
        }

        // scale = 0.9·(1 + 0.2/(16/t)), which simplifies to 0.9·(1 + t/80). At t = 16 this gives
        // 1.08; at t = 8 it gives 0.99. Once the timer is 0 this block no longer runs and leaves
        // the scale as last set.
        if (chrisModel.OverInflateTimer > 0)
        {
            Vector3 scale = chrisPrefab.transform.localScale;
            scale.x = (0.9f * (1 + 0.2f / (16f / chrisModel.OverInflateTimer)));
            scale.y = (0.9f * (1 + 0.2f / (16f / chrisModel.OverInflateTimer)));
            scale.z = (0.9f * (1 + 0.2f / (16f / chrisModel.OverInflateTimer)));
            chrisPrefab.transform.localScale = scale;
        }

        // In level builder mode shading is skipped. That also skips the per-frame scale copy to
        // the fist and glow objects.
        if (!chrisModel.gm.LEVEL_BUILDER_MODE)
            UpdateChrisShading();

		// Dark levels punch a light circle around the hitbox centre, base radius 1.25. During a
		// master-sword attack the radius grows with PunchTimer: above 5 it is 4, and at 2.5 it is
		// 1.25 + 2.75·0.5 = 2.625. Blocking with the master sword sets 3, checked afterwards so it
		// wins.
		if (chrisModel.gm.level.dark)
		{
			float lightRadius = 1.25f;
			if ((chrisModel.PunchTimer > 0 && chrisModel.gm.gameData.currentAction == GameData.ActionEnum.SWORD) && chrisModel.gm.gameData.KnowsMasterSword())
            {
                if (chrisModel.PunchTimer > 5)
                    lightRadius = 4f;
                else
                    lightRadius = 1.25f + 2.75f * (chrisModel.PunchTimer / 5f);
            }

            if (chrisModel.Blocking && chrisModel.gm.gameData.currentAction == GameData.ActionEnum.SWORD && chrisModel.gm.gameData.KnowsMasterSword())
                lightRadius = 3f;

			// Recomputed and re-added every frame through AddPunchOutCircle, so the circle follows
			// the hitbox.
			Vector2 spot = chrisModel.GetHitbox(false).center;
			chrisModel.gm.darknessPunchOutEffect.AddPunchOutCircle(spot, lightRadius);
		}
	}

    /// <summary>
    /// Returns before touching sprites when gameData is null, so currentSprite, visibility and the
    /// was* flags keep their last values. Otherwise it runs in order: sound class, transition
    /// edges, state dispatch, overlays, was* flags, timers, then sprite and visibility.
    /// </summary>
    void UpdateAnimation()
    {
		if (chrisModel.gm.gameData == null)
			return;

		// Footstep surface is read 0.5 below the position on foot, or 1.2 above while floating.
		// soundClass then feeds the step sounds and foot dust of the walk and ceiling code.
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		// Play step/etc based on who it is.
		if (!chrisModel.IsFloating())
			soundClass = chrisModel.gm.level.tiles.getSoundClass(chrisModel.position.x, chrisModel.position.y - 0.5f);
        else
			soundClass = chrisModel.gm.level.tiles.getSoundClass(chrisModel.position.x, chrisModel.position.y + 1.2f);

		// Converts render frame time into fixed steps, so counters tuned in fixed ticks advance at
		// the same real speed at any frame rate. A 1/60 s frame with a 0.02 s fixed step gives
		// about 0.83 per call.
		deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;

		// Must run before the was* flags below are overwritten, because it compares this frame's
		// model state with last frame's.
		HandleTransitions();
		
		ChrisModel.FloatStateEnum float_state = chrisModel.FloatState;

		if (chrisModel.PunchTimer > 0)
		{
			//use the state that Chris was in at the start of the attack
			// so that Chris will have stopped flying before
			// the swing sprites are used
			float_state = chrisModel.AttackFloatState;
		}

		// Dispatch order: dead, balloon-hanging story pose, sonic burst, ground or morph-out, and
		// otherwise floating. Sonic burst frames follow the remaining timer: above 14 the wind-up
		// frame (1 on the ground, 2 otherwise), above 8 frame 0, above 3 frame 3, then back to 1
		// or 2. Example: timer 10 gives chrisSonicBurstPunch[0].
		if (chrisModel.DeathState == ChrisModel.DeathStateEnum.DEAD_RESET_NOW || chrisModel.DeathState == ChrisModel.DeathStateEnum.DEAD_AND_WAITING_TO_RESET)
			UpdateAnimationDead();
        else if (chrisModel.hangingStoryMode && chrisModel.suspended)
            UpdateAnimationHangingFromBalloons();
		else if (chrisModel.SonicBurstPunchDurationTimer > 0)
		{
			if (chrisModel.SonicBurstPunchDurationTimer > 14)
			{
				if (float_state == ChrisModel.FloatStateEnum.NORMAL)
					currentSprite = chrisSprites.chrisSonicBurstPunch[1];
				else
					currentSprite = chrisSprites.chrisSonicBurstPunch[2];
			}
			else if (chrisModel.SonicBurstPunchDurationTimer > 8)
				currentSprite = chrisSprites.chrisSonicBurstPunch[0];
			else if (chrisModel.SonicBurstPunchDurationTimer > 3)
				currentSprite = chrisSprites.chrisSonicBurstPunch[3];
			else if (float_state == ChrisModel.FloatStateEnum.NORMAL)
				currentSprite = chrisSprites.chrisSonicBurstPunch[1];
			else
				currentSprite = chrisSprites.chrisSonicBurstPunch[2];

			// Animation trumps fist animation
			fistSpriteRenderer.enabled = false;
		}
		else if (float_state == ChrisModel.FloatStateEnum.NORMAL || float_state == ChrisModel.FloatStateEnum.MORPH_OUT)
			UpdateAnimationNormal();
		else 
			UpdateAnimationFloating();

		// Overlays run after the body's state is chosen. UpdateSpellAura depends on this frame's
		// currentSprite and isFlipAttacking.
		UpdateAnimationSwordGlow();
		UpdateSpellAura();

		wasCrouched = chrisModel.Crouched;
		wasPropulsionKick = chrisModel.PropulsionKickDurationTimer > 0 && chrisModel.Crouched;
		wasKnockedBack = chrisModel.KnockedBack;
		wasSonicBurst = chrisModel.SonicBurstPunchDurationTimer > 0;
		wasBlocking = chrisModel.Blocking && chrisModel.PunchTimer <= 0;
		// Requires ceilingWalkFrame below 28. Walk-cycle positions 28 to 39, and the 32 stored by
		// ResetCeilingWalk, count as not walking. Any floating branch that resets the walk
		// therefore clears this flag for the next frame.
		wasCeilingWalking = chrisModel.CanCeilingJump() && chrisModel.velocity.x != 0 && ceilingWalkFrame < 28;

		// The direction is captured only while the post-walk timer is idle, so the remembered
		// facing stays frozen for the 4 ticks that UpdateAnimationFloating arms when the walk
		// ends.
		if (wasCeilingWalking && AfterCeilingWalkTimer == 0)
			wasCeilingWalkingRight = !spriteRenderer.flipX;

		// Runs after dispatch, so a timer armed this frame by HandleTransitions is seen at its
		// full value before its first decrement.
		HandleTimers();

		// When overrideAnimation is set, the state machine still updates currentSprite but leaves
		// the renderer's sprite to whoever set the flag.
		if (!overrideAnimation)
			spriteRenderer.sprite = currentSprite;

		// Chris is invisble if the popped and sad, or if dead and balloons are there
		if (chrisModel.DeathState == ChrisModel.DeathStateEnum.POPPED_AND_WAITING_TO_RESET && chrisModel.DeathTimer <= 62 || (chrisModel.DeathState == ChrisModel.DeathStateEnum.DEAD_RESET_NOW) && (chrisModel.FloatState == ChrisModel.FloatStateEnum.FLOATING || chrisModel.FloatState == ChrisModel.FloatStateEnum.MORPH_IN))
        {
            // Hidden while popped with DeathTimer at or below 62, or on DEAD_RESET_NOW while
            // FLOATING or MORPH_IN. && binds tighter than ||, so the float-state test applies only
            // to the DEAD_RESET_NOW half.
            spriteRenderer.enabled = false;
            fistSpriteRenderer.enabled = false;
            swordGlowRenderer.enabled = false;
			spellAuraRearRenderer.enabled = false;
			spellAuraFrontRenderer.enabled = false;
		}
		else if (chrisModel.BlinkingInvulnerableTimer > 0 && !chrisModel.suspended)
        {
            // Blink uses the parity of the timer's integer part: even shows the body, odd hides
            // every layer. The even branch enables only the body; the other layers keep whatever
            // animation set.
            if ((int)chrisModel.BlinkingInvulnerableTimer % 2 == 0)
                spriteRenderer.enabled = true;
            else
            {
                spriteRenderer.enabled = false;
                fistSpriteRenderer.enabled = false;
                swordGlowRenderer.enabled = false;
				spellAuraRearRenderer.enabled = false;
				spellAuraFrontRenderer.enabled = false;
			}
        }
        else
            spriteRenderer.enabled = true;

        // Some animations cause Chris to go invisble
        if (chrisModel.hidden)
        {
            // Checked after the blink logic so that hidden always wins over it.
            spriteRenderer.enabled = false;
            fistSpriteRenderer.enabled = false;
            swordGlowRenderer.enabled = false;
			spellAuraRearRenderer.enabled = false;
			spellAuraFrontRenderer.enabled = false;
		}

		// The retro outfit shows only the body layer. This runs last so it overrides any overlay
		// enabled above. The early return at the top guarantees gameData is not null here.
		if (chrisModel.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RETRO)
		{
			fistSpriteRenderer.enabled = false;
			swordGlowRenderer.enabled = false;
			spellAuraRearRenderer.enabled = false;
			spellAuraFrontRenderer.enabled = false;
		}
	}

    /// <summary>
    /// Arms one-shot timers on state edges by comparing the model with last frame's was* flags.
    /// Values are in fixed ticks and HandleTimers drains them. Crouch start and end each get 2
    /// ticks; blocking start and end each get 2. The empty block makes the block-end timer fire
    /// only on the first frame that is no longer a non-attacking block.
    /// </summary>
    void HandleTransitions()
    {
        //crouching transition timers

        if (chrisModel.Crouched && !wasCrouched) //on first crouch frame
            CrouchTransitionTimer = 2f;

        if (!chrisModel.Crouched && wasCrouched) //on first uncrouch frame
            CrouchTransitionUpTimer = 2f;

        //skidding timer
        if ((int)chrisModel.FloatState == 0)
        {
            // Applies only when FloatState has integer value 0. The skid is re-armed on every
            // frame that velocity opposes facing, so the skid frame holds until they agree and
            // then lasts up to 3 more ticks.
            if (chrisModel.FacingRight && chrisModel.velocity.x < 0) //switched directions
                SkidTimer = 3f;
            else if (!chrisModel.FacingRight && chrisModel.velocity.x > 0) //switched directions
                SkidTimer = 3f;
        }


        //sonic burst transition timer
        if (chrisModel.SonicBurstPunchDurationTimer == 0 && wasSonicBurst == true)
            SonicBurstTransitionTimer = 3f;

        //shield starting timers
        if (chrisModel.Blocking && chrisModel.PunchTimer <= 0 && wasBlocking == false)
            BlockTransitionTimer = 2f;

        //shield ending timers
        if (chrisModel.Blocking && chrisModel.PunchTimer <= 0)
        { }
        else if (wasBlocking == true)
            BlockTransitionUpTimer = 2f;
    }

    /// <summary>
    /// Subtracts deltaTimeRate from each positive timer, then clamps any negative result to 0.
    /// Example: SkidTimer 0.5 with a rate of 0.83 becomes -0.33, then 0. Timers never stay below 0,
    /// so "&gt; 0" tests elsewhere mean "active".
    /// </summary>
    void HandleTimers()
    {
        // Updating each animation transition timer
        if (CrouchTransitionTimer > 0)
            CrouchTransitionTimer = (CrouchTransitionTimer - deltaTimeRate);

        if (CrouchTransitionUpTimer > 0)
            CrouchTransitionUpTimer = (CrouchTransitionUpTimer - deltaTimeRate);

        if (SkidTimer > 0)
            SkidTimer = (SkidTimer - deltaTimeRate);

        if (AfterPropulsionKickTimer > 0)
            AfterPropulsionKickTimer = (AfterPropulsionKickTimer - deltaTimeRate);

        if (AfterKnockedBackTimer > 0)
            AfterKnockedBackTimer = (AfterKnockedBackTimer - deltaTimeRate);

        if (SonicBurstTransitionTimer > 0)
            SonicBurstTransitionTimer = (SonicBurstTransitionTimer - deltaTimeRate);

        if (BlockTransitionTimer > 0)
            BlockTransitionTimer = (BlockTransitionTimer - deltaTimeRate);

        if (BlockTransitionUpTimer > 0)
            BlockTransitionUpTimer = (BlockTransitionUpTimer - deltaTimeRate);

        if (AfterCeilingWalkTimer > 0)
            AfterCeilingWalkTimer = (AfterCeilingWalkTimer - deltaTimeRate);

        // The clamp pass runs only after every decrement has been applied.
        if (CrouchTransitionTimer < 0)
            CrouchTransitionTimer = 0;

        if (CrouchTransitionUpTimer < 0)
            CrouchTransitionUpTimer = 0;

        if (SkidTimer < 0)
            SkidTimer = 0;

        if (AfterPropulsionKickTimer < 0)
            AfterPropulsionKickTimer = 0;

        if (AfterKnockedBackTimer < 0)
            AfterKnockedBackTimer = 0;

        if (SonicBurstTransitionTimer < 0)
            SonicBurstTransitionTimer = 0;

        if (BlockTransitionTimer < 0)
            BlockTransitionTimer = 0;

        if (BlockTransitionUpTimer < 0)
            BlockTransitionUpTimer = 0;

        if (AfterCeilingWalkTimer < 0)
            AfterCeilingWalkTimer = 0;
    }

    /// <summary>
    /// Shows a single static dead frame and keeps the fist overlay off.
    /// </summary>
    void UpdateAnimationDead()
    {
        fistSpriteRenderer.enabled = false;
        currentSprite = GetChrisSprites().chrisDead[0];
    }

    /// <summary>
    /// Maps the model's PunchTimer to a combo step: above 9 gives step 1, above 1.5 step 2, above 0
    /// step 3, otherwise 0. Example: PunchTimer 5 gives step 2. A ChargeAttackTimer above 5 forces
    /// step 1 even without a punch. Public; UpdateSpellAura also calls it.
    /// </summary>
    public int GetPunchStep()
    {
        int punchStep = 0;
        if (chrisModel.PunchTimer > 9f ||
            chrisModel.ChargeAttackTimer > 5)
            punchStep = 1;
        else if (chrisModel.PunchTimer > 1.5f)
            punchStep = 2;
        else if (chrisModel.PunchTimer > 0)
            punchStep = 3;

        return punchStep;
    }

    /// <summary>
    /// PunchTimer above 9 gives step 1, above 6.2999997 step 2, above 0 step 3, otherwise 0. It
    /// does not check whether a sword is equipped, so callers pair it with SwordEquipped().
    /// </summary>
    public int GetSwordStep()
    {
        int swordStep = 0;
        if (chrisModel.PunchTimer > 9f)
            swordStep = 1;
        else if (chrisModel.PunchTimer > 6.2999997f)
            swordStep = 2;
        else if (chrisModel.PunchTimer > 0)
            swordStep = 3;
        return swordStep;
    }

    /// <summary>
    /// Stores both steps in fields for the in-air, ground, crouch and stopped methods. The airbag
    /// fist is set after the body sprite, as an independent overlay.
    /// </summary>
    private void UpdateAnimationNormal()
    {
        // What step of punching is Chris at?
        punchStep = GetPunchStep();
        swordStep = GetSwordStep();

        // Update human with sprite manager
        if (chrisModel.InAir)
            UpdateAnimationHumanInAir();
        else
            UpdateAnimationHumanOnGround();

		UpdateAnimationAirbagFist(punchStep);
	}

    /// <summary>
    /// Struggling loops over 16 units in four quarters, showing hanging frames 3 to 6. The kick
    /// sound plays once per loop on entering the second quarter and is re-armed in the third and
    /// fourth. Without struggle: HangingTimer above 3 shows frame 0, above 0 frame 1, otherwise
    /// frame 2.
    /// </summary>
    void UpdateHumanAnimationHanging(SpriteManager.ChrisSprites cs)
    {
        if (chrisModel.StruggleHangTimer > 0)
        {
			// Loop speed is 0.75 + StruggleHangTimer/100 units per tick. A timer of 50 gives 1.25
			// units per tick, so one 16-unit loop takes about 12.8 ticks.
			struggleFrame += deltaTimeRate * (0.75f + chrisModel.StruggleHangTimer / 100f);
            if (struggleFrame % 16 < 4)
                currentSprite = cs.chrisHanging[3];
            else if (struggleFrame % 16 < 8)
            {
                currentSprite = cs.chrisHanging[4];
                if (!PlayedKickSound)
                    SoundManager.PlaySound(chrisModel.gm.soundManager.dirtStep1Sound, feetAudioSource, 0.4f, 0.5f, 0.95f, 1.05f, true, chrisModel.position);
                PlayedKickSound = true;
            }
            else if (struggleFrame % 16 < 12)
            {
                currentSprite = cs.chrisHanging[5];
                PlayedKickSound = false;
            }
            else
            {
                currentSprite = cs.chrisHanging[6];
                PlayedKickSound = false;
            }
        }
        else if (chrisModel.HangingTimer > 3)
            currentSprite = cs.chrisHanging[0];
        else if (chrisModel.HangingTimer > 0)
            currentSprite = cs.chrisHanging[1];
        else
            currentSprite = cs.chrisHanging[2];

        // Shifts the body 0.22 units toward the facing side. The position is reassigned from the
        // model each untethered frame, so the shift does not build up.
        if (chrisModel.FacingRight)
            spriteRenderer.transform.position = new Vector3(spriteRenderer.transform.position.x + 0.22f, spriteRenderer.transform.position.y);
        else
            spriteRenderer.transform.position = new Vector3(spriteRenderer.transform.position.x - 0.22f, spriteRenderer.transform.position.y);
    }

    /// <summary>
    /// Priority: rising knockback, dying, hanging, morph-out inflation, super bounce, float fall,
    /// then jump frames chosen by vertical speed. Each early branch returns so later ones cannot
    /// overwrite its sprite.
    /// </summary>
    private void UpdateAnimationHumanInAir()
    {
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (chrisModel.KnockedBack && chrisModel.velocity.y > 0)
        {
            currentSprite = chrisSprites.chrisInjured[0];
            return;
        }

        if (chrisModel.DeathState == ChrisModel.DeathStateEnum.KILLED_AND_FALLING)
        {
            UpdateHumanAnimationDying();
            return;
        }

        if (chrisModel.Hanging)
        {
            UpdateHumanAnimationHanging(chrisSprites);
            return;
        }

        if (chrisModel.FloatState == ChrisModel.FloatStateEnum.MORPH_OUT && chrisModel.PunchTimer <= 0)
        {
            // The frame index is ChangeFloatStateTimer/4, truncated. Example: timer 9 gives 2, so
            // chrisInflate[2]; 12 or more gives chrisInflate[3].
            int inflateFrame = (int)(chrisModel.ChangeFloatStateTimer / 4f);
            if (inflateFrame >= 3)
                currentSprite = chrisSprites.chrisInflate[3];
            else if (inflateFrame == 2)
                currentSprite = chrisSprites.chrisInflate[2];
            else if (inflateFrame == 1)
                currentSprite = chrisSprites.chrisInflate[1];
            else
                currentSprite = chrisSprites.chrisInflate[0];

            return;
        }

        //super bounce anim
        if (chrisModel.SuperBounceDownTimer > 0
              ||
            (chrisModel.SuperBounceUpTimer > 0 && punchStep == 0))
        {
            UpdateHumanAnimationSuperBounce();
            return;
        }

        // floatFallFrame is zeroed whenever not float-falling, so the next float fall starts again
        // at the inflate frames.
        if (punchStep <= 1 && chrisModel.FloatFalling)
        {
            UpdateHumanAnimationFloatFalling();
            return;
        }
        else
            floatFallFrame = 0;


        // A floatAbility with integer value 0 uses bands {8, 2, -2, -8}; any other uses {10, 4,
        // -5, -10}. Vertical speed at or above limits[0] gives jump frame 0, each lower band gives
        // frames 1, 2 and 3, and below limits[3] the fall loop alternates frames 4 and 5. Example:
        // normal bands with velocity.y 0 falls between 2 and -2, so frame 2.
        float[] limits;
        if ((int)chrisModel.gm.gameData.floatAbility == 0)
            limits = normalFrameLimits;
        else
            limits = highJumpFrameLimits;

		if (chrisModel.velocity.y >= limits[0])
        {
            currentSprite = chrisSprites.chrisJump[0];
            // Within each band the same index comes from the sword set for swordStep when a sword
            // is equipped, otherwise from the punch set. Punch steps 2 and 3 share
            // chrisJumpPunch2.
            if (chrisModel.SwordEquipped() && swordStep == 1)
                currentSprite = chrisSprites.chrisJumpSword1[0];
            else if (chrisModel.SwordEquipped() && swordStep == 2)
                currentSprite = chrisSprites.chrisJumpSword2[0];
            else if (chrisModel.SwordEquipped() && swordStep == 3)
                currentSprite = chrisSprites.chrisJumpSword3[0];
            else if (punchStep == 1)
                currentSprite = chrisSprites.chrisJumpPunch1[0];
            else if (punchStep == 2)
                currentSprite = chrisSprites.chrisJumpPunch2[0];
            else if (punchStep == 3)
                currentSprite = chrisSprites.chrisJumpPunch2[0];
        }
		else if (chrisModel.velocity.y < limits[0] && chrisModel.velocity.y >= limits[1])
		{
			currentSprite = chrisSprites.chrisJump[1];
			if (chrisModel.SwordEquipped() && swordStep == 1)
				currentSprite = chrisSprites.chrisJumpSword1[1];
			else if (chrisModel.SwordEquipped() && swordStep == 2)
				currentSprite = chrisSprites.chrisJumpSword2[1];
			else if (chrisModel.SwordEquipped() && swordStep == 3)
				currentSprite = chrisSprites.chrisJumpSword3[1];
			else if (punchStep == 1)
				currentSprite = chrisSprites.chrisJumpPunch1[1];
			else if (punchStep == 2)
				currentSprite = chrisSprites.chrisJumpPunch2[1];
			else if (punchStep == 3)
				currentSprite = chrisSprites.chrisJumpPunch2[1];
		}
		else if (chrisModel.velocity.y < limits[1] && chrisModel.velocity.y >= limits[2])
		{
			currentSprite = chrisSprites.chrisJump[2];
			if (chrisModel.SwordEquipped() && swordStep == 1)
			    currentSprite = chrisSprites.chrisJumpSword1[2];
		    else if (chrisModel.SwordEquipped() && swordStep == 2)
			    currentSprite = chrisSprites.chrisJumpSword2[2];
		    else if (chrisModel.SwordEquipped() && swordStep == 3)
			    currentSprite = chrisSprites.chrisJumpSword3[2];
			else if (punchStep == 1)
				currentSprite = chrisSprites.chrisJumpPunch1[2];
			else if (punchStep == 2)
				currentSprite = chrisSprites.chrisJumpPunch2[2];
			else if (punchStep == 3)
				currentSprite = chrisSprites.chrisJumpPunch2[2];
		}
		else if (chrisModel.velocity.y < limits[2] && chrisModel.velocity.y >= limits[3])
		{
			currentSprite = chrisSprites.chrisJump[3];
			if (chrisModel.SwordEquipped() && swordStep == 1)
				currentSprite = chrisSprites.chrisJumpSword1[3];
			else if (chrisModel.SwordEquipped() && swordStep == 2)
				currentSprite = chrisSprites.chrisJumpSword2[3];
			else if (chrisModel.SwordEquipped() && swordStep == 3)
				currentSprite = chrisSprites.chrisJumpSword3[3];
			else if (punchStep == 1)
				currentSprite = chrisSprites.chrisJumpPunch1[3];
			else if (punchStep == 2)
				currentSprite = chrisSprites.chrisJumpPunch2[3];
			else if (punchStep == 3)
				currentSprite = chrisSprites.chrisJumpPunch2[3];
		}
		else
		{
			// Falling
			fallFrame += 1 * deltaTimeRate;
			// Fall loop of 8 ticks: 4 on frame 4, then 4 on frame 5. fallFrame is shared with the
			// ceiling-jump fall in UpdateAnimationFloating.
			if (fallFrame >= 8)
				fallFrame -= 8;

			if (fallFrame < 4)
            {
                currentSprite = chrisSprites.chrisJump[4];
                if (chrisModel.SwordEquipped() && swordStep == 1)
					currentSprite = chrisSprites.chrisJumpSword1[4];
				else if (chrisModel.SwordEquipped() && swordStep == 2)
					currentSprite = chrisSprites.chrisJumpSword2[4];
				else if (chrisModel.SwordEquipped() && swordStep == 3)
					currentSprite = chrisSprites.chrisJumpSword3[4];
				else if (punchStep == 1)
                    currentSprite = chrisSprites.chrisJumpPunch1[4];
                else if (punchStep == 2)
                    currentSprite = chrisSprites.chrisJumpPunch2[4];
                else if (punchStep == 3)
                    currentSprite = chrisSprites.chrisJumpPunch2[4];

            }
			else
            {
                currentSprite = chrisSprites.chrisJump[5];
                if (chrisModel.SwordEquipped() && swordStep == 1)
					currentSprite = chrisSprites.chrisJumpSword1[5];
				else if (chrisModel.SwordEquipped() && swordStep == 2)
					currentSprite = chrisSprites.chrisJumpSword2[5];
				else if (chrisModel.SwordEquipped() && swordStep == 3)
					currentSprite = chrisSprites.chrisJumpSword3[5];
				else if (punchStep == 1)
                    currentSprite = chrisSprites.chrisJumpPunch1[5];
                else if (punchStep == 2)
                    currentSprite = chrisSprites.chrisJumpPunch2[5];
                else if (punchStep == 3)
                    currentSprite = chrisSprites.chrisJumpPunch2[5];
            }
		}
	}


    /// <summary>
    /// The down timer takes priority and moves through frames 0 to 4 in 2.5-tick bands, with 10 or
    /// more showing 4. The up timer shows frame 5 above 16, 4 above 8, 6 above 4, otherwise 7.
    /// </summary>
    private void UpdateHumanAnimationSuperBounce()
    {
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (chrisModel.SuperBounceDownTimer > 0)
        {
            if (chrisModel.SuperBounceDownTimer < 2.5)
                currentSprite = chrisSprites.chrisSuperBounce[0];
            else if (chrisModel.SuperBounceDownTimer < 5)
                currentSprite = chrisSprites.chrisSuperBounce[1];
            else if (chrisModel.SuperBounceDownTimer < 7.5)
                currentSprite = chrisSprites.chrisSuperBounce[2];
            else if (chrisModel.SuperBounceDownTimer < 10)
                currentSprite = chrisSprites.chrisSuperBounce[3];
            else
                currentSprite = chrisSprites.chrisSuperBounce[4];
        }
        else if (chrisModel.SuperBounceUpTimer > 16)
            currentSprite = chrisSprites.chrisSuperBounce[5];
        else if (chrisModel.SuperBounceUpTimer > 8)
            currentSprite = chrisSprites.chrisSuperBounce[4];
        else if (chrisModel.SuperBounceUpTimer > 4)
            currentSprite = chrisSprites.chrisSuperBounce[6];
        else
            currentSprite = chrisSprites.chrisSuperBounce[7];
    }


    /// <summary>
    /// With no punch, the first 8 ticks show inflate frames 0 and 1, then the float-fall frames 0
    /// and 1 alternate every 4 ticks. While punching, frames 2 and 3 alternate instead. Example:
    /// floatFallFrame 13 gives 13/4 = 3, which is odd, so chrisFloatFall[1]. The counter advances
    /// after the sprite is chosen.
    /// </summary>
    private void UpdateHumanAnimationFloatFalling()
    {
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (punchStep == 0)
        {
            if (floatFallFrame < 4)
                currentSprite = chrisSprites.chrisInflate[0];
            else if (floatFallFrame < 8)
                currentSprite = chrisSprites.chrisInflate[1];
            else if ((int)(floatFallFrame / 4) % 2 == 0)
                currentSprite = chrisSprites.chrisFloatFall[0];
            else
                currentSprite = chrisSprites.chrisFloatFall[1];
        }
        else
        {
            if ((int)(floatFallFrame / 4) % 2 == 0)
                currentSprite = chrisSprites.chrisFloatFall[2];
            else
                currentSprite = chrisSprites.chrisFloatFall[3];
        }

        floatFallFrame += deltaTimeRate;
    }

    /// <summary>
    /// Ground priority: dying, morph-out inflation (no punch), standing block, crouch, named
    /// special animation, then standing.
    /// </summary>
    private void UpdateAnimationHumanOnGround()
    {
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (chrisModel.DeathState == ChrisModel.DeathStateEnum.KILLED_AND_FALLING)
            UpdateHumanAnimationDying();
        else if (chrisModel.FloatState == ChrisModel.FloatStateEnum.MORPH_OUT && punchStep == 0)
        {
            int inflateFrame = (int)(chrisModel.ChangeFloatStateTimer / 4f);
            if (inflateFrame >= 3)
                currentSprite = chrisSprites.chrisInflate[3];
            else if (inflateFrame == 2)
                currentSprite = chrisSprites.chrisInflate[2];
            else if (inflateFrame == 1)
                currentSprite = chrisSprites.chrisInflate[1];
            else
                currentSprite = chrisSprites.chrisInflate[0];
        }
        else if (chrisModel.Blocking && chrisModel.PunchTimer <= 0)
        {
			// Fetches the same outfit set again; the result equals chrisSprites.
			SpriteManager.ChrisSprites chrisSprites2 = GetChrisSprites();
			currentSprite = chrisSprites2.chrisBlock[0];
        }
        else if (chrisModel.Crouched)
            UpdateAnimationHumanCrouched();
        else if (chrisModel.currentSpecialAnimation != string.Empty)
            UpdateAnimationHumanSpecial();
        else
            UpdateAnimationHumanStanding();
    }

    /// <summary>
    /// Propulsion kick shows frame 0 above 8 and frame 1 after. Once the kick ends, a 6-tick
    /// recovery shows frame 2. Punches use the transition variants while CrouchTransitionTimer
    /// runs, except step 3, which shows the plain crouch transition frame.
    /// </summary>
    private void UpdateAnimationHumanCrouched()
    {
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (chrisModel.PropulsionKickDurationTimer > 0)
        {
            if (chrisModel.PropulsionKickDurationTimer > 8)
                currentSprite = chrisSprites.chrisPropulsionKick[0];
            else
                currentSprite = chrisSprites.chrisPropulsionKick[1];
        }
        else
        {
            // wasPropulsionKick is true only on the first frame after a crouched kick ends, so the
            // recovery timer is armed once.
            if (wasPropulsionKick)
                AfterPropulsionKickTimer = 6f;

            if (AfterPropulsionKickTimer > 0)
                currentSprite = chrisSprites.chrisPropulsionKick[2];
            else if (punchStep == 1)
            {
                if (CrouchTransitionTimer > 0)
                    currentSprite = chrisSprites.chrisCrouchTransitionPunch[0];
                else
                    currentSprite = chrisSprites.chrisCrouchPunch[0];
            }
            else if (punchStep == 2)
            {
                if (CrouchTransitionTimer > 0)
                    currentSprite = chrisSprites.chrisCrouchTransitionPunch[1];
                else
                    currentSprite = chrisSprites.chrisCrouchPunch[1];
            }
            else if (punchStep == 3)
            {
                if (CrouchTransitionTimer > 0)
                    currentSprite = chrisSprites.chrisCrouchTransition[0];
                else
                    currentSprite = chrisSprites.chrisCrouchPunch[2];
            }
            else if (CrouchTransitionTimer > 0)
                currentSprite = chrisSprites.chrisCrouchTransition[0];
            else
            {
                // Idle cycle of 160 units: under 40 shows frame 0, under 80 frame 1, under 120
                // frame 2, then frame 1 again. idleFrame is shared with standing idle, floating
                // and ceiling idle.
                if (idleFrame % 160 < 40)
                    currentSprite = chrisSprites.chrisCrouchIdle[0];
                else if (idleFrame % 160 < 80)
                    currentSprite = chrisSprites.chrisCrouchIdle[1];
                else if (idleFrame % 160 < 120)
                    currentSprite = chrisSprites.chrisCrouchIdle[2];
                else
                    currentSprite = chrisSprites.chrisCrouchIdle[1];

                UpdateIdleFrame();
            }
        }
    }

    /// <summary>
    /// "Breathe" loops a 20-tick cycle of five frames of 4 ticks each. "Inhaler" plays once and
    /// then clears currentSpecialAnimation, which returns the model to normal ground animation. Any
    /// other name leaves currentSprite unchanged. SpecialAnimationTimer is never reset here, so a
    /// run starts from whatever value it holds.
    /// </summary>
    private void UpdateAnimationHumanSpecial()
    {
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (chrisModel.currentSpecialAnimation == "Breathe")
        {
            SpecialAnimationTimer += deltaTimeRate;
            if (SpecialAnimationTimer % 20 < 4)
                currentSprite = chrisSprites.chrisSpecial[0];
            else if (SpecialAnimationTimer % 20 < 8)
                currentSprite = chrisSprites.chrisSpecial[1];
            else if (SpecialAnimationTimer % 20 < 12)
                currentSprite = chrisSprites.chrisSpecial[2];
            else if (SpecialAnimationTimer % 20 < 16)
                currentSprite = chrisSprites.chrisSpecial[3];
            else
                currentSprite = chrisSprites.chrisSpecial[4];
        }
        else if (chrisModel.currentSpecialAnimation == "Inhaler")
        {
            // Frames last 5 ticks, except special 10, which lasts 10 (30 to 40). The inhaler sound
            // starts during ticks 20 to 25 only if the voice source is idle. From 55 on, the
            // animation name is cleared.
            SpecialAnimationTimer += deltaTimeRate;
            if (SpecialAnimationTimer < 5)
                currentSprite = chrisSprites.chrisSpecial[5];
            else if (SpecialAnimationTimer < 10)
                currentSprite = chrisSprites.chrisSpecial[6];
            else if (SpecialAnimationTimer < 15)
                currentSprite = chrisSprites.chrisSpecial[7];
            else if (SpecialAnimationTimer < 20)
                currentSprite = chrisSprites.chrisSpecial[8];
            else if (SpecialAnimationTimer < 25)
            {
                currentSprite = chrisSprites.chrisSpecial[9];
                if (!voiceAudioSource.isPlaying)
                    SoundManager.PlaySound(chrisModel.gm.soundManager.inhalerSound, voiceAudioSource, 0.5f, 0.5f, 1f, 1f, true, chrisModel.position);
            }
            else if (SpecialAnimationTimer < 30)
                currentSprite = chrisSprites.chrisSpecial[8];
            else if (SpecialAnimationTimer < 40)
                currentSprite = chrisSprites.chrisSpecial[10];
            else if (SpecialAnimationTimer < 45)
                currentSprite = chrisSprites.chrisSpecial[11];
            else if (SpecialAnimationTimer < 50)
                currentSprite = chrisSprites.chrisSpecial[12];
            else if (SpecialAnimationTimer < 55)
                currentSprite = chrisSprites.chrisSpecial[13];
            else
                chrisModel.currentSpecialAnimation = string.Empty;
        }
    }


    /// <summary>
    /// Priority: propulsion-kick recovery, skid (not while punching), landing frame, uncrouch
    /// transition, walking, then stopped. The landing frame needs JustLandedTimer above 0 when
    /// still, but above 4 when moving.
    /// </summary>
    private void UpdateAnimationHumanStanding()
    {
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (wasPropulsionKick)
            AfterPropulsionKickTimer = 6f;

        if (AfterPropulsionKickTimer > 0)
            currentSprite = chrisSprites.chrisPropulsionKick[2];
        else if (SkidTimer > 0 && punchStep == 0)
            currentSprite = chrisSprites.chrisSkid[0];
        else if ((chrisModel.JustLandedTimer > 0 && chrisModel.velocity.x == 0) || (chrisModel.velocity.x != 0 && chrisModel.JustLandedTimer > 4))
        {
            if (chrisModel.SwordEquipped() && swordStep == 1)
                currentSprite = chrisSprites.chrisJumpSword1[6];
            else if (chrisModel.SwordEquipped() && swordStep == 2)
                currentSprite = chrisSprites.chrisJumpSword2[6];
            else if (chrisModel.SwordEquipped() && swordStep == 3)
                currentSprite = chrisSprites.chrisJumpSword3[6];
            else if (punchStep == 1)
                currentSprite = chrisSprites.chrisJumpPunch1[6];
            else if (punchStep == 2)
                currentSprite = chrisSprites.chrisJumpPunch2[6];
            else if (punchStep == 3)
                currentSprite = chrisSprites.chrisJumpPunch2[6];
            else
                currentSprite = chrisSprites.chrisJump[6];
        }
        else if (CrouchTransitionUpTimer > 0)
        {
            if (punchStep == 1)
                currentSprite = chrisSprites.chrisCrouchTransitionPunch[2];
            else if (punchStep == 2)
                currentSprite = chrisSprites.chrisCrouchTransitionPunch[3];
            else
                currentSprite = chrisSprites.chrisCrouchTransition[1];
        }
        else if (chrisModel.velocity.x != 0f)
            UpdateAnimationHumanWalking();
        else
            UpdateAnimationHumanStopped();
    }

    /// <summary>
    /// Counts the model's ExhaustionTimer down and sets the idle speed: 4 per tick above 200, 3
    /// while positive, otherwise 2. Over a 160-unit idle cycle that is 40, about 53 or 80 ticks per
    /// loop.
    /// </summary>
    private void UpdateIdleFrame()
    {
        // Exhaustion attack changes idle animation
        if (chrisModel.ExhaustionTimer > 0)
            chrisModel.ExhaustionTimer -= 1 * deltaTimeRate;

        if (chrisModel.ExhaustionTimer > 200f)
            idleFrame += 4 * deltaTimeRate;
        else if (chrisModel.ExhaustionTimer > 0)
            idleFrame += 3 * deltaTimeRate;
        else
            idleFrame += 2 * deltaTimeRate;
    }

    /// <summary>
    /// walkFrame runs from 0 to 39, giving sprite index walkFrame/4, from 0 to 9. On the first
    /// frame of a new index, 2 and 7 play step sounds and 3 and 8 spawn foot dust behind the facing
    /// side. A sword with an active punch hands off to the sword sequence.
    /// </summary>
    private void UpdateAnimationHumanWalking()
    {
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (punchStep > 0 && chrisModel.SwordEquipped())
        {
            UpdateAnimationHumanSword();
            return;
        }


        // The index is taken before walkFrame advances, so the sprite shown matches the value that
        // triggered any sound.
        int index = (int)(walkFrame / 4);

        if (index != lastWalkSprite)
        {
            float footVolumeMultiplier = chrisModel.gm.soundManager.GetFootVolumeMultiplier(soundClass);
			if (index == 3)
				chrisModel.CreateFootDust(chrisModel.FacingRight ? -0.3f : 0.3f, 0f, chrisModel.FacingRight ? 0.35f : -0.35f, 0f, 0.65f, soundClass);
			else if (index == 2)
				SoundManager.PlaySound(chrisModel.gm.soundManager.GetStep1Sound(soundClass), feetAudioSource, 0.2f*footVolumeMultiplier, 0.3f * footVolumeMultiplier, 0.8f, 1.3f, true, chrisModel.position);
			else if (index == 8)
				chrisModel.CreateFootDust(chrisModel.FacingRight ? -0.3f : 0.3f, 0f, chrisModel.FacingRight ? 0.35f : -0.35f, 0f, 0.65f, soundClass);
			else if (index == 7)
				SoundManager.PlaySound(chrisModel.gm.soundManager.GetStep2Sound(soundClass), feetAudioSource, 0.2f * footVolumeMultiplier, 0.3f * footVolumeMultiplier, 0.8f, 1.3f, true, chrisModel.position);
		}

        // Slower when moving slowly!
        float walkRate = Mathf.Abs(chrisModel.velocity.x) / 6;
        // Cycle speed is |velocity.x|/6, capped at 1. Example: speed 3 gives 0.5 per tick, so 8
        // ticks per frame. lastWalkSprite is shared with the ceiling walk.
        if (walkRate > 1)
            walkRate = 1;

        walkFrame += 1 * deltaTimeRate * walkRate;
        if (walkFrame > 10 * 4 - 1)
            walkFrame = 0;
        lastWalkSprite = index;

        if (punchStep == 1)
            currentSprite = chrisSprites.chrisWalkPunch1[index];
        else if (punchStep == 2)
            currentSprite = chrisSprites.chrisWalkPunch2[index];
        else if (punchStep == 3)
            currentSprite = chrisSprites.chrisWalkPunch3[index];
        else
            currentSprite = chrisSprites.chrisWalk[index];

        isWalking = true;
    }

    private void UpdateAnimationHumanStopped()
    {
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (punchStep > 0 && chrisModel.SwordEquipped())
        {
            UpdateAnimationHumanSword();
            return;
        }
        else if (punchStep == 1)
            currentSprite = chrisSprites.chrisPunch[0];
        else if (punchStep == 2)
            currentSprite = chrisSprites.chrisPunch[1];
        else if (punchStep == 3)
            currentSprite = chrisSprites.chrisPunch[2];
        else
        {
            int index;
            if (idleFrame % 160 < 40)
                index = 0;
            else if (idleFrame % 160 < 80)
                index = 1;
            else if (idleFrame % 160 < 120)
                index = 2;
            else
                index = 1;

            // Footstep sound
			if (currentSprite != chrisSprites.chrisIdle[0] && currentSprite != chrisSprites.chrisIdle[1] && currentSprite != chrisSprites.chrisIdle[2] && currentSprite != chrisSprites.chrisPunch[2] && currentSprite != chrisSprites.chrisJump[6]) { //just landed
				// currentSprite still holds last frame's sprite here. If it was not an idle frame,
				// the third punch frame or the landing frame, this is the first idle frame after
				// another state. A landing sound and a pair of dust puffs then play once.
				float footVolumeMultiplier = chrisModel.gm.soundManager.GetFootVolumeMultiplier(soundClass);
				SoundManager.PlaySound(chrisModel.gm.soundManager.GetLandSound(soundClass), feetAudioSource, 0.25f*footVolumeMultiplier, 0.35f * footVolumeMultiplier, 0.8f, 1.2f, true, chrisModel.position);
				chrisModel.CreateFootDust(-1f, 0f, -0.3f, 0f, 0.7f, soundClass);
				chrisModel.CreateFootDust(1f, 0f, 0.3f, 0f, 0.7f, soundClass);
			}

			currentSprite = chrisSprites.chrisIdle[index];


            UpdateIdleFrame();
        }
    }

    /// <summary>
    /// PunchTimer bands: above 13 shows sword frame 0, above 9.1 frame 1, above 6.5 frame 2, above
    /// 1.3 frame 3, otherwise frame 4.
    /// </summary>
    private void UpdateAnimationHumanSword()
    {
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (chrisModel.PunchTimer > 13f)
            currentSprite = chrisSprites.chrisSword[0];
        else if (chrisModel.PunchTimer > 9.099999f)
            currentSprite = chrisSprites.chrisSword[1];
        else if (chrisModel.PunchTimer > 6.5f)
            currentSprite = chrisSprites.chrisSword[2];
        else if (chrisModel.PunchTimer > 1.3000001f)
            currentSprite = chrisSprites.chrisSword[3];
        else
            currentSprite = chrisSprites.chrisSword[4];
    }

    /// <summary>
    /// hitDyingPeak latches true on the first frame falling in the air and is never cleared in this
    /// class. Before the peak the injured frame shows. After it, dead frame 1 shows while falling
    /// no faster than 6, and dead frame 2 for faster falls or on the ground.
    /// </summary>
    private void UpdateHumanAnimationDying()
    {
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (chrisModel.velocity.y < 0 && chrisModel.InAir)
            hitDyingPeak = true;

        if (!hitDyingPeak)
            currentSprite = chrisSprites.chrisInjured[0];
        else if (chrisModel.velocity.y >= -6f && chrisModel.InAir)
            currentSprite = chrisSprites.chrisDead[1];
        else
            currentSprite = chrisSprites.chrisDead[2];
    }

    /// <summary>
    /// Called by each floating branch that is not a ceiling walk. 32 makes the walk index 8
    /// (chrisCeiling[11]) if walking resumes, and keeps wasCeilingWalking false.
    /// </summary>
    void ResetCeilingWalk()
    {
        ceilingWalkFrame = 32; // Start floaty ceiling movements at transition. but if not used that frame, prefer to default to falling
    }

	/// <summary>
	/// The fist overlay is always off while floating. Priority: total balloon, popped, knockback,
	/// morph-in, block, flip attack, knockback recovery, post-ceiling-walk, ceiling jump, block
	/// end, blowing downward, ceiling-jump fall, ceiling, then three speed bands.
	/// </summary>
	private void UpdateAnimationFloating()
    {
        fistSpriteRenderer.enabled = false;

		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (chrisModel.gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON)
        {
			// The lift of 0.15 is added to the position just set by UpdateChrisView, so it stays a
			// fixed offset while untethered.
			currentSprite = chrisSprites.chrisFloating[12];
			chrisPrefab.transform.position = new Vector3(chrisPrefab.transform.position.x, chrisPrefab.transform.position.y + 0.15f, chrisPrefab.transform.position.z);
			return;
        }
		else if (chrisModel.DeathState == ChrisModel.DeathStateEnum.POPPED_AND_WAITING_TO_RESET)
        {
			currentSprite = chrisSprites.chrisPop[0];
			return;
        }


		// When a ceiling walk ends, either because ceiling jumping is no longer possible or
		// because movement stopped, a 4-tick timer holds chrisCeiling[11] and the remembered
		// facing.
		if (wasCeilingWalking)
		{
			if (!chrisModel.CanCeilingJump() || chrisModel.velocity.x == 0)
				AfterCeilingWalkTimer = 4f;
		}

		// Leaving knockback arms 8 ticks of recovery: flip frame 8 while above 4, then frame 9.
		if (!chrisModel.KnockedBack && wasKnockedBack)
		{
			AfterKnockedBackTimer = 8f;
		}


		if (chrisModel.KnockedBack)
		{
			currentSprite = chrisSprites.chrisFlipAttack[7];
		}
		else if (chrisModel.FloatState == ChrisModel.FloatStateEnum.MORPH_IN && chrisModel.PunchTimer <= 0)
		{
			// The inflate frames play in reverse of morph-out. ChangeFloatStateTimer 13 gives
			// index 3, so chrisInflate[0]; 2 gives chrisInflate[3].
			int inflateFrame = (int)(chrisModel.ChangeFloatStateTimer / 4f);
			if (inflateFrame >= 3)
				currentSprite = chrisSprites.chrisInflate[0];
			else if (inflateFrame == 2)
				currentSprite = chrisSprites.chrisInflate[1];
			else if (inflateFrame == 1)
				currentSprite = chrisSprites.chrisInflate[2];
			else
				currentSprite = chrisSprites.chrisInflate[3];

		}
		else if (chrisModel.Blocking && chrisModel.PunchTimer <= 0)
		{
			currentSprite = chrisSprites.chrisBlock[1];
			if (BlockTransitionTimer > 0)
				currentSprite = chrisSprites.chrisBlock[2];
			ResetCeilingWalk();
		}
		else if ((chrisModel.PunchTimer > 0 || chrisModel.ChargeAttackTimer > 5) && !(chrisModel.BlowingDownward && chrisModel.PunchTimer > 4))
		{
			// Reached while punching or charging above 5, unless blowing downward with PunchTimer
			// above 4. That case falls through to the later branches instead.
			UpdateAnimationFlipAttack();
			ResetCeilingWalk();
		}
		else if (AfterKnockedBackTimer > 0)
		{
			if (AfterKnockedBackTimer > 4)
				currentSprite = chrisSprites.chrisFlipAttack[8];
			else
				currentSprite = chrisSprites.chrisFlipAttack[9];
			ResetCeilingWalk();
		}
		else if (AfterCeilingWalkTimer > 0)
		{
			currentSprite = chrisSprites.chrisCeiling[11];
			ResetCeilingWalk();
		}
		else if (chrisModel.JustJumpedTimer > 0)
		{
			if (chrisModel.JustJumpedTimer > 2)
				currentSprite = chrisSprites.chrisCeilingJump[0];
			else
				currentSprite = chrisSprites.chrisCeilingJump[1];
			ResetCeilingWalk();
		}
		else if (BlockTransitionUpTimer > 0)
		{
			currentSprite = chrisSprites.chrisBlock[2];
			ResetCeilingWalk();
		}
		else if (chrisModel.BlowingDownward)
		{
			if (chrisModel.ChargeAttackTimer > 5)
				currentSprite = chrisSprites.chrisFloating[7];
			else
				currentSprite = chrisSprites.chrisFloating[6];
			ResetCeilingWalk();
		}
		else if (chrisModel.CeilingJumped && chrisModel.velocity.y < -6f)
		{
			// Falling
			fallFrame += 1 * deltaTimeRate;
			if (fallFrame >= 8)
				fallFrame -= 8;

			if (fallFrame < 4)
				currentSprite = chrisSprites.chrisCeilingJump[2];
			else
				currentSprite = chrisSprites.chrisCeilingJump[3];
			ResetCeilingWalk();
		}
		else if (chrisModel.CanCeilingJump())
			UpdateAnimationCeiling();
		else if (Mathf.Abs(chrisModel.velocity.x) < 2)
		{
			// Below speed 2, an 80-unit loop at 2 per tick shows floating frames 2, 8, 9, 8. From
			// 2 up to 5 it holds frame 1. At 5 or more it loops 0, 10, 11, 10. These are the
			// indexes UpdateChrisView checks to face by velocity.
			idleFrame += 2 * deltaTimeRate;
			if (idleFrame % 80 < 20)
				currentSprite = chrisSprites.chrisFloating[2];
			else if (idleFrame % 80 < 40)
				currentSprite = chrisSprites.chrisFloating[8];
			else if (idleFrame % 80 < 60)
				currentSprite = chrisSprites.chrisFloating[9];
			else
				currentSprite = chrisSprites.chrisFloating[8];
			ResetCeilingWalk();
		}
		else if (Mathf.Abs(chrisModel.velocity.x) < 5)
		{
			currentSprite = chrisSprites.chrisFloating[1];
			ResetCeilingWalk();
		}
		else
		{
			idleFrame += 2 * deltaTimeRate;
			if (idleFrame % 80 < 20)
				currentSprite = chrisSprites.chrisFloating[0];
			else if (idleFrame % 80 < 40)
				currentSprite = chrisSprites.chrisFloating[10];
			else if (idleFrame % 80 < 60)
				currentSprite = chrisSprites.chrisFloating[11];
			else
				currentSprite = chrisSprites.chrisFloating[10];
			ResetCeilingWalk();
		}
	}

	/// <summary>
	/// While moving, it mirrors the ground walk using ceilingWalkFrame: index 0 to 7 maps to
	/// chrisCeiling[1 to 8], and 8 to 9 maps to [11 to 12]. Standing still loops ceiling frames 0,
	/// 9, 10, 9 over 160 units. Sounds fire at index 5 and 1, each only if its source is idle;
	/// steps play at half foot volume.
	/// </summary>
	private void UpdateAnimationCeiling()
	{
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (chrisModel.velocity.x != 0)
		{
			int index = (int)(ceilingWalkFrame / 4);

			if (index != lastWalkSprite)
			{
				// Random.Range with int arguments excludes the upper bound.
				int soundIndex = UnityEngine.Random.Range(0, chrisModel.gm.soundManager.balloonMoveSounds.Length - 1);

				if (index == 5 && !effectAudioSource.isPlaying)
					SoundManager.PlaySound(chrisModel.gm.soundManager.balloonMoveSounds[soundIndex], effectAudioSource, 0.4f, 0.5f, 0.8f, 1.3f, true, chrisModel.position);
				else if (index == 1 && !effectAudioSource.isPlaying)
					SoundManager.PlaySound(chrisModel.gm.soundManager.balloonMoveSounds[soundIndex], effectAudioSource, 0.4f, 0.5f, 0.8f, 1.3f, true, chrisModel.position);

				float footVolumeMultiplier = chrisModel.gm.soundManager.GetFootVolumeMultiplier(soundClass) * 0.5f;

				if (index == 5 && !feetAudioSource.isPlaying)
					SoundManager.PlaySound(chrisModel.gm.soundManager.GetStep1Sound(soundClass), feetAudioSource, 0.2f * footVolumeMultiplier, 0.3f * footVolumeMultiplier, 0.8f, 1.3f, true, chrisModel.position);
				else if (index == 1 && !feetAudioSource.isPlaying)
					SoundManager.PlaySound(chrisModel.gm.soundManager.GetStep2Sound(soundClass), feetAudioSource, 0.2f * footVolumeMultiplier, 0.3f * footVolumeMultiplier, 0.8f, 1.3f, true, chrisModel.position);
			}

			// Slower when moving slowly!
			float walkRate = Mathf.Abs(chrisModel.velocity.x) / 6;
			if (walkRate > 1)
				walkRate = 1;

			ceilingWalkFrame += 1 * deltaTimeRate * walkRate;
			if (ceilingWalkFrame > 10 * 4 - 1)
				ceilingWalkFrame = 0;
			lastWalkSprite = index;

			// Example: ceilingWalkFrame 37 gives index 9, which shows chrisCeiling[12].
			if (index >= 8)
				currentSprite = chrisSprites.chrisCeiling[index + 3];
			else
				currentSprite = chrisSprites.chrisCeiling[index + 1];
		}
		else
		{
			// Oscillate between idle
			idleFrame += 2 * deltaTimeRate;
			if (idleFrame % 160 < 40)
				currentSprite = chrisSprites.chrisCeiling[0];
			else if (idleFrame % 160 < 80)
				currentSprite = chrisSprites.chrisCeiling[9];
			else if (idleFrame % 160 < 120)
				currentSprite = chrisSprites.chrisCeiling[10];
			else
				currentSprite = chrisSprites.chrisCeiling[9];

			ResetCeilingWalk();
		}
	}

	/// <summary>
	/// PunchTimer above 23 (or charge above 5) shows frame 0. It then steps down in bands of 23/9 ≈
	/// 2.556 through frames 1 to 9. With a sword, bands 1 to 7 use chrisFlipSword[0 to 6] in place
	/// of chrisFlipAttack[1 to 7]; the last two bands always use flip frames. Example: PunchTimer
	/// 14 is above 12.78, giving chrisFlipAttack[4] or chrisFlipSword[3].
	/// </summary>
	private void UpdateAnimationFlipAttack()
	{
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		if (chrisModel.PunchTimer > 23f || chrisModel.ChargeAttackTimer > 5)
			currentSprite = chrisSprites.chrisFlipAttack[0];
		else if (chrisModel.PunchTimer > 20.444445f)
		{
			if (chrisModel.SwordEquipped())
				currentSprite = chrisSprites.chrisFlipSword[0];
			else
				currentSprite = chrisSprites.chrisFlipAttack[1];
		}
		else if (chrisModel.PunchTimer > 17.88889f)
		{
			if (chrisModel.SwordEquipped())
				currentSprite = chrisSprites.chrisFlipSword[1];
			else
				currentSprite = chrisSprites.chrisFlipAttack[2];
		}
		else if (chrisModel.PunchTimer > 15.333334f)
		{
			if (chrisModel.SwordEquipped())
				currentSprite = chrisSprites.chrisFlipSword[2];
			else
				currentSprite = chrisSprites.chrisFlipAttack[3];
		}
		else if (chrisModel.PunchTimer > 12.777778f)
		{
			if (chrisModel.SwordEquipped())
				currentSprite = chrisSprites.chrisFlipSword[3];
			else
				currentSprite = chrisSprites.chrisFlipAttack[4];
		}
		else if (chrisModel.PunchTimer > 10.222222f)
		{
			if (chrisModel.SwordEquipped())
				currentSprite = chrisSprites.chrisFlipSword[4];
			else
				currentSprite = chrisSprites.chrisFlipAttack[5];
		}
		else if (chrisModel.PunchTimer > 7.666667f)
		{
			if (chrisModel.SwordEquipped())
				currentSprite = chrisSprites.chrisFlipSword[5];
			else
				currentSprite = chrisSprites.chrisFlipAttack[6];
		}
		else if (chrisModel.PunchTimer > 5.111111f)
		{
			if (chrisModel.SwordEquipped())
				currentSprite = chrisSprites.chrisFlipSword[6];
			else
				currentSprite = chrisSprites.chrisFlipAttack[7];
		}
		else if (chrisModel.PunchTimer > 2.5555556f)
		{
			currentSprite = chrisSprites.chrisFlipAttack[8];
		}
		else
			currentSprite = chrisSprites.chrisFlipAttack[9];

		isFlipAttacking = true;
    }

    /// <summary>
    /// Shows the fist overlay only on punch step 2 with the fireball action and the airbag fist
    /// known. It sits at the model's fist centre; the parameter shadows the field of the same name.
    /// </summary>
    private void UpdateAnimationAirbagFist(int punchStep)
    {
        SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();
        if (punchStep == 2 && chrisModel.gm.gameData.KnowsAirbagFist() &&
            chrisModel.gm.gameData.currentAction == GameData.ActionEnum.FIREBALL)
        {
            fistSpriteRenderer.enabled = true;
            fistSpriteRenderer.sprite = chrisSprites.chrisAirbagFist[0];
            fistPrefab.transform.position = chrisModel.GetFistCenter();

            // An exact (0, 0) fist centre is treated as having no fist, and the overlay is hidden.
            if (fistPrefab.transform.position.x == 0 &&
                fistPrefab.transform.position.y == 0)
                fistSpriteRenderer.enabled = false;
        }
        else
            fistSpriteRenderer.enabled = false;
    }

	/// <summary>
	/// Both aura layers start off each frame and come back on only inside a cast window. The ground
	/// case needs charge at or below 5, a FloatState of integer 0 and an active punch step. The
	/// mana requirements are: fireball at least 1, crystal at least 3, defense above 15 and not
	/// active, thunder above 6. Zero-difficulty mode waives them.
	/// </summary>
	private void UpdateSpellAura()
	{
		GameData gameData = chrisModel.gm.gameData;
		spellAuraRearRenderer.enabled = false;
		spellAuraFrontRenderer.enabled = false;
		int punchStep = GetPunchStep();
		int attackTimingIndex = 0;
		float totalAttackTime = 9f;
		float castingTime = 1.5f;
		// Casting time 1.5 and middle time 7.5 split step 2. attackTimingIndex is 1 above 1.5 +
		// 4.95 = 6.45, 2 above 1.5 + 2.475 = 3.975, otherwise 3. Example: PunchTimer 5 gives 2.
		float midTime = (totalAttackTime - castingTime);
		if (chrisModel.PunchTimer > castingTime + midTime * 0.66f)
			attackTimingIndex = 1;
		else if (chrisModel.PunchTimer > castingTime + midTime * 0.33f)
			attackTimingIndex = 2;
		else
			attackTimingIndex = 3;

		bool gameDataHasSpellInCastWindow = false;

		// On the ground case
		if (chrisModel.ChargeAttackTimer <= 5 && (int)chrisModel.FloatState == 0 && punchStep > 0)
		{
			// Front frames per spell: fireball 4 to 8, crystal 10 to 14, defense 15 to 19, thunder
			// 20 to 24. Step 1 and step 3 use one frame each; step 2 takes three frames by
			// attackTimingIndex.
			if (gameData.currentAction == GameData.ActionEnum.FIREBALL && (gameData.mp >= 1 || gameData.IsZeroDifficultyMode()))
			{
				gameDataHasSpellInCastWindow = true;

				if (punchStep == 1)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[4];
				else if (punchStep == 2 && attackTimingIndex == 1)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[5];
				else if (punchStep == 2 && attackTimingIndex == 2)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[6];
				else if (punchStep == 2 && attackTimingIndex == 3)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[7];
				else if (punchStep == 3)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[8];

			}
			else if (gameData.currentAction == GameData.ActionEnum.CRYSTAL && (gameData.mp >= 3 || gameData.IsZeroDifficultyMode()))
			{
				gameDataHasSpellInCastWindow = true;

				if (punchStep == 1)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[10];
				else if (punchStep == 2 && attackTimingIndex == 1)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[11];
				else if (punchStep == 2 && attackTimingIndex == 2)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[12];
				else if (punchStep == 2 && attackTimingIndex == 3)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[13];
				else if (punchStep == 3)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[14];
			}
			else if (gameData.currentAction == GameData.ActionEnum.DEFENSE && (gameData.mp > 15 || gameData.IsZeroDifficultyMode()) && !gameData.defenseActive)
			{
				gameDataHasSpellInCastWindow = true;

				if (punchStep == 1)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[15];
				else if (punchStep == 2 && attackTimingIndex == 1)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[16];
				else if (punchStep == 2 && attackTimingIndex == 2)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[17];
				else if (punchStep == 2 && attackTimingIndex == 3)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[18];
				else if (punchStep == 3)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[19];
			}
			else if (gameData.currentAction == GameData.ActionEnum.THUNDER && (gameData.mp > 6 || gameData.IsZeroDifficultyMode()))
			{
				gameDataHasSpellInCastWindow = true;

				if (punchStep == 1)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[20];
				else if (punchStep == 2 && attackTimingIndex == 1)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[21];
				else if (punchStep == 2 && attackTimingIndex == 2)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[22];
				else if (punchStep == 2 && attackTimingIndex == 3)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[23];
				else if (punchStep == 3)
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[24];
			}
		}
		else if (chrisModel.ChargeAttackTimer <= 5 && isFlipAttacking) // Flying case
		{
			// In the air the front frame is keyed by which of flip frames 0 to 5 is showing:
			// fireball 30 to 35, crystal 36 to 41, defense 42 to 47, thunder 48 to 53. Any later
			// flip frame clears the flag, so no aura shows.
			SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

			if (gameData.currentAction == GameData.ActionEnum.FIREBALL && (gameData.mp >= 1 || gameData.IsZeroDifficultyMode()))
			{
				gameDataHasSpellInCastWindow = true;

				if (currentSprite == chrisSprites.chrisFlipAttack[0])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[30];
				else if (currentSprite == chrisSprites.chrisFlipAttack[1])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[31];
				else if (currentSprite == chrisSprites.chrisFlipAttack[2])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[32];
				else if (currentSprite == chrisSprites.chrisFlipAttack[3])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[33];
				else if (currentSprite == chrisSprites.chrisFlipAttack[4])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[34];
				else if (currentSprite == chrisSprites.chrisFlipAttack[5])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[35];
				else
					gameDataHasSpellInCastWindow = false;

			}
			else if (gameData.currentAction == GameData.ActionEnum.CRYSTAL && (gameData.mp >= 3 || gameData.IsZeroDifficultyMode()))
			{
				gameDataHasSpellInCastWindow = true;
				if (currentSprite == chrisSprites.chrisFlipAttack[0])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[36];
				else if (currentSprite == chrisSprites.chrisFlipAttack[1])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[37];
				else if (currentSprite == chrisSprites.chrisFlipAttack[2])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[38];
				else if (currentSprite == chrisSprites.chrisFlipAttack[3])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[39];
				else if (currentSprite == chrisSprites.chrisFlipAttack[4])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[40];
				else if (currentSprite == chrisSprites.chrisFlipAttack[5])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[41];
				else
					gameDataHasSpellInCastWindow = false;
			}
			else if (gameData.currentAction == GameData.ActionEnum.DEFENSE && (gameData.mp > 15 || gameData.IsZeroDifficultyMode()) && !gameData.defenseActive)
			{
				gameDataHasSpellInCastWindow = true;

				if (currentSprite == chrisSprites.chrisFlipAttack[0])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[42];
				else if (currentSprite == chrisSprites.chrisFlipAttack[1])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[43];
				else if (currentSprite == chrisSprites.chrisFlipAttack[2])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[44];
				else if (currentSprite == chrisSprites.chrisFlipAttack[3])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[45];
				else if (currentSprite == chrisSprites.chrisFlipAttack[4])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[46];
				else if (currentSprite == chrisSprites.chrisFlipAttack[5])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[47];
				else
					gameDataHasSpellInCastWindow = false;
			}
			else if (gameData.currentAction == GameData.ActionEnum.THUNDER && (gameData.mp > 6 || gameData.IsZeroDifficultyMode()))
			{
				gameDataHasSpellInCastWindow = true;

				if (currentSprite == chrisSprites.chrisFlipAttack[0])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[48];
				else if (currentSprite == chrisSprites.chrisFlipAttack[1])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[49];
				else if (currentSprite == chrisSprites.chrisFlipAttack[2])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[50];
				else if (currentSprite == chrisSprites.chrisFlipAttack[3])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[51];
				else if (currentSprite == chrisSprites.chrisFlipAttack[4])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[52];
				else if (currentSprite == chrisSprites.chrisFlipAttack[5])
					spellAuraFrontRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[53];
				else
					gameDataHasSpellInCastWindow = false;
			}
		}

		// Both layers sit at the body position plus the offset and copy the body scale, so they
		// track over-inflation.
		if (gameDataHasSpellInCastWindow)
		{
			// Get the offset to attach the spell aura
			Vector2 offset = GetSpellAuraOffset(punchStep);
			// Flip attacks use a fixed offset, mirrored only in x by facing.
			if (isFlipAttacking)
				offset = new Vector2(chrisModel.FacingRight ? 0.04f : -0.04f, -0.855f);

			// Position and scale the aura sprite to match Chris's, with the special offset
			spellAuraFrontRenderer.enabled = true;
			spellAuraFrontRenderer.transform.position = spriteRenderer.transform.position + new Vector3(offset.x, offset.y);
			spellAuraFrontRenderer.transform.localScale = spriteRenderer.transform.localScale;

			// Activate the rear glow and set its sprite (Flip attacks have only one shared glow state)
			spellAuraRearRenderer.enabled = true;
			spellAuraRearRenderer.transform.position = spriteRenderer.transform.position + new Vector3(offset.x, offset.y);
			spellAuraRearRenderer.transform.localScale = spriteRenderer.transform.localScale;
			// On the ground the rear glow is frame 9 at half alpha for step 1, frames 0 to 2 by
			// timing for step 2, and frame 3 for step 3. In a flip, only flip frames 1 and 2 have
			// rear frames (25, 26); otherwise the rear is hidden.
			if (!isFlipAttacking)
			{
				if (punchStep == 1)
					spellAuraRearRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[9];
				else if (punchStep == 2)
				{
					if (attackTimingIndex == 1)
						spellAuraRearRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[0];
					else if (attackTimingIndex == 2)
						spellAuraRearRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[1];
					else
						spellAuraRearRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[2];
				}
				else if (punchStep == 3)
					spellAuraRearRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[3];

				spellAuraRearRenderer.color = punchStep == 1 ? new Color(1, 1, 1, 0.5f) : Color.white;
			}
			else
			{
				SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

				if (currentSprite == chrisSprites.chrisFlipAttack[1])
					spellAuraRearRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[25];
				else if (currentSprite == chrisSprites.chrisFlipAttack[2])
					spellAuraRearRenderer.sprite = chrisModel.gm.spriteManager.spellFormation[26];
				else
					spellAuraRearRenderer.enabled = false;

				spellAuraRearRenderer.color = Color.white;

			}
		}
	}

	/// <summary>
	/// The front aura art is drawn around the standing punch fist ("punch01" for step 1, "punch02"
	/// otherwise). This returns the world offset from that fist to the current sprite's fist, or
	/// zero if the sprite is missing or not in fistLocations. The name must also be in
	/// textureSizes. Example: for "walkpunch2_01" at step 2, the result is ((92.86 − 102.76)/100,
	/// −(59.62 − 69.96)/100) ≈ (−0.099, 0.103).
	/// </summary>
	private Vector2 GetSpellAuraOffset(int punchStep)
	{
		Sprite sprite = currentSprite;
		if (sprite == null || !fistLocations.ContainsKey(sprite.name))
			return new Vector2(0, 0);
		// Pixel points are scaled by 0.22 and re-centred by half the texture width. Crouch sprites
		// are also moved 7 in y.
		Vector2 originalFistLocation = fistLocations[sprite.name] * 0.22f;

		// Subtract half width to ignore origin offset
		originalFistLocation.x -= textureSizes[sprite.name].x / 2;
		// For some reason crouch textures have different origins (or something?)
		if (sprite.name.Contains("crouch"))
			originalFistLocation.y -= 7;

		// Get the static "just punched" fist location
		string fistSpriteName = punchStep == 1 ? "punch01" : "punch02";
		// The reference fist goes through the same scaling and centring, so the difference cancels
		// the shared terms.
		Vector2 punchFistLocation = fistLocations[fistSpriteName] * 0.22f;
		punchFistLocation.x -= textureSizes[fistSpriteName].x / 2;

		// The aura texture follows the "just punched" location. Calculate the offset difference. We don't want it to scale, so just
		// provide an offset to the aura.
		Vector2 diff = (originalFistLocation - punchFistLocation) / 100f;

		// Flip the x direction if it's already flipped, for some reason
		if (spriteRenderer.flipX)
			diff.x *= -1;
		// After dividing the difference by 100, y is always negated, and x is negated only for
		// flipped sprites.
		diff.y *= -1;

		return diff;
	}

	/// <summary>
	/// Needs the master sword. The glow sprite is looked up as the body sprite's name plus "-glow",
	/// and the glow is hidden when there is no body sprite or no match. When shown, it sits exactly
	/// at the body position.
	/// </summary>
	private void UpdateAnimationSwordGlow()
	{
		if (!chrisModel.gm.gameData.KnowsMasterSword())
		{
			swordGlowRenderer.enabled = false;
			return;
		}

		// Get the name string of the sprite
		string spriteName = spriteRenderer.sprite != null ? spriteRenderer.sprite.name : null;
		if (spriteName == null)
		{
			swordGlowRenderer.enabled = false;
			return;
		}

		// sprite name = "<name>-glow"
		string key = spriteName + "-glow";

		// Only sprites with a matching entry in the glow table get a glow, so adding a glow frame
		// needs only a correctly named sprite there.
		if (!chrisModel.gm.spriteManager.swordGlowSpritesByName.ContainsKey(key))
		{
			swordGlowRenderer.enabled = false;
			return;
		}

		Sprite sprite = chrisModel.gm.spriteManager.swordGlowSpritesByName[key];
		swordGlowRenderer.enabled = true;
		swordGlowRenderer.sprite = sprite;
		swordGlowPrefab.transform.position = chrisPrefab.transform.position;
	}

    /// <summary>
    /// The first 12 ticks show the intro frames 14 and 15. A 24-unit loop then shows 16, 17, 18, 17
    /// for 6 ticks each. hangingFrame is never reset in this class.
    /// </summary>
    private void UpdateAnimationHangingFromBalloons()
    {
		SpriteManager.ChrisSprites chrisSprites = GetChrisSprites();

		hangingFrame += deltaTimeRate;

        if (hangingFrame < 6)
            currentSprite = chrisSprites.chrisSpecial[14];
        else if (hangingFrame < 12)
            currentSprite = chrisSprites.chrisSpecial[15];
        else if (hangingFrame % 24 < 6)
            currentSprite = chrisSprites.chrisSpecial[16];
        else if (hangingFrame % 24 < 12)
            currentSprite = chrisSprites.chrisSpecial[17];
        else if (hangingFrame % 24 < 18)
            currentSprite = chrisSprites.chrisSpecial[18];
        else
            currentSprite = chrisSprites.chrisSpecial[17];

        fistSpriteRenderer.enabled = false;
    }

    #region Shading and Interpolation

    /// <summary>
    /// Compares by reference against ceiling frames 0 to 12 of the given outfit set.
    /// </summary>
    private bool IsCeilingSprite(SpriteManager.ChrisSprites cs,Sprite sprite)
    {
        return 
            sprite == cs.chrisCeiling[0] ||
            sprite == cs.chrisCeiling[1] ||
            sprite == cs.chrisCeiling[2] ||
            sprite == cs.chrisCeiling[3] ||
            sprite == cs.chrisCeiling[4] ||
            sprite == cs.chrisCeiling[5] ||
            sprite == cs.chrisCeiling[6] ||
            sprite == cs.chrisCeiling[7] ||
            sprite == cs.chrisCeiling[8] ||
            sprite == cs.chrisCeiling[9] ||
            sprite == cs.chrisCeiling[10] ||
            sprite == cs.chrisCeiling[11] ||
            sprite == cs.chrisCeiling[12];
    }

	/// <summary>
	/// Public lookup of the shaded version of the shown body sprite by name. Returns null when
	/// nothing is shown or the table has no entry.
	/// </summary>
	public Sprite GetShadowSprite()
	{
		if (spriteRenderer.sprite == null)
			return null;

		// Lookup shaded version of sprite
		string spriteName = spriteRenderer.sprite.name;
		if (!chrisModel.gm.spriteManager.shadingSpritesByName.ContainsKey(spriteName))
			return null;

		return chrisModel.gm.spriteManager.shadingSpritesByName[spriteName];
	}

    /// <summary>
    /// Copies body scale to the fist and glow objects, then shades the body and the fist. The
    /// highlight defaults to "shine", uses the sized variants for 264- and 890-wide textures, uses
    /// "-flip" variants when flipped, and is replaced by "total_balloon" under TOTAL_BALLOON.
    /// </summary>
    private void UpdateChrisShading()
	{
		// Copy sprite scaling to children
		fistPrefab.transform.localScale = chrisPrefab.transform.localScale;
		swordGlowPrefab.transform.localScale = chrisPrefab.transform.localScale;

		// Update the shading
		Sprite shadowSprite = GetShadowSprite();

		// Lookup sprite-specific highlight shading
		Sprite highlightSprite = sm.highlightSpritesByName["shine"];
		if (spriteRenderer.flipX)
			highlightSprite = sm.highlightSpritesByName["shine-flip"];

		// Sprites not in textureSizes keep the default shine.
		if (spriteRenderer.sprite != null && textureSizes.ContainsKey(spriteRenderer.sprite.name))
		{
			Vector2 textureSize = textureSizes[spriteRenderer.sprite.name];
			if (textureSize.x == 264)
			{
				highlightSprite = sm.highlightSpritesByName["shine264"];
				if (spriteRenderer.flipX)
					highlightSprite = sm.highlightSpritesByName["shine264-flip"];
			}
			else if (textureSize.x == 890)
			{
				highlightSprite = sm.highlightSpritesByName["shine890"];
				if (spriteRenderer.flipX)
					highlightSprite = sm.highlightSpritesByName["shine890-flip"];
			}
		}

		if (chrisModel.gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON)
			highlightSprite = sm.highlightSpritesByName["total_balloon"];

		// Shadow for fist
		Sprite fistShadowSprite = null;
		if (fistSpriteRenderer.sprite != null)
			fistShadowSprite = chrisModel.gm.spriteManager.shadingSpritesByName[fistSpriteRenderer.sprite.name];

		// You get a little blink when charging
		Color tempForceTint = new Color(forceTint.r, forceTint.g, forceTint.b, 0);
		// Charging adds a blink. Between 20 and 80 every 6th model frame turns grey 0.15; above 80
		// every 4th frame turns grey 0.18. The tint alpha is always set to 0.
		if (chrisModel.ChargeAttackTimer > 20f && chrisModel.ChargeAttackTimer <= 80f)
		{
			if (chrisModel.frame % 6 == 0)
				tempForceTint = new Color(0.15f, 0.15f, 0.15f, 0);
		}
		else if (chrisModel.ChargeAttackTimer > 80f && chrisModel.frame % 4 == 0)
			tempForceTint = new Color(0.18f, 0.18f, 0.18f, 0);

		// Only the body casts a shadow, and only when FloatState is not integer 0. The retro
		// outfit turns off shadow and lighting and skips shading.
		bool castsShadow = (int)chrisModel.FloatState != 0 && !(chrisModel.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RETRO);
		bool getsLighting = !(chrisModel.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RETRO);
		bool doesntGetShading = chrisModel.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RETRO;

		// The body gets its shadow and highlight sprites. The fist is always lit, never casts a
		// shadow, and gets its own shaded sprite.
		Util.UpdateShadingAndLighting(chrisModel.gm.level, chrisModel, chrisPrefab, spriteRenderer, tempForceTint, true, 0, castsShadow, null, getsLighting, null, false, doesntGetShading, shadowSprite, highlightSprite);
		Util.UpdateShadingAndLighting(chrisModel.gm.level, chrisModel, fistPrefab, fistSpriteRenderer,  tempForceTint, true, 0, false, null, true, null, false, false, fistShadowSprite);
	}

	#endregion

	/// <summary>
	/// Removes and clears the model's tether, then destroys all five created objects. The fields
	/// still point at the destroyed objects, so no update may run afterwards.
	/// </summary>
	public void Undraw()
	{
		if (chrisModel.tetherInfo != null)
			TetherUtil.RemoveTether(chrisModel.tetherInfo);
		chrisModel.tetherInfo = null;
		GameObject.Destroy(chrisPrefab.gameObject);
		GameObject.Destroy(fistPrefab.gameObject);
		GameObject.Destroy(swordGlowPrefab.gameObject);
		GameObject.Destroy(spellAuraRearPrefab.gameObject);
		GameObject.Destroy(spellAuraFrontPrefab.gameObject);
	}

	/// <summary>
	/// While walking, the shadow shrinks linearly from 1 to 0.75 over walkFrame 0 to 20, then
	/// restarts. Example: walkFrame 10 gives 0.875. Floating gives 1.2. MORPH_IN goes from 1 to 1.2
	/// as ChangeFloatStateTimer falls from 16 to 0, and MORPH_OUT goes the other way. isWalking
	/// reflects the last UpdateAnimation.
	/// </summary>
	public float GetShadowScale()
	{
		if (isWalking)
		{
			if (walkFrame < 20)
				return 1f - (walkFrame / 20f) * 0.25f;
			else
				return 1f - ((walkFrame - 20f) / 20f) * 0.25f;
		}
		else if (chrisModel.FloatState == ChrisModel.FloatStateEnum.FLOATING)
			return 1.2f;
		else if (chrisModel.FloatState == ChrisModel.FloatStateEnum.MORPH_IN)
			return 1f + (1 - chrisModel.ChangeFloatStateTimer / 16f) * 0.2f;
		else if (chrisModel.FloatState == ChrisModel.FloatStateEnum.MORPH_OUT)
			return 1f + (chrisModel.ChangeFloatStateTimer / 16f) * 0.2f;
		return 1;
	}

	/// <summary>
	/// Chosen by the state machine each frame. Before it is overwritten, it is also read as last
	/// frame's sprite for facing, landing sounds and aura frame matching.
	/// </summary>
	public Sprite currentSprite;

	/// <summary>
	/// Fixed steps per rendered frame, refreshed at the start of each UpdateAnimation.
	/// </summary>
	float deltaTimeRate;

	int punchStep;                      // 0 for no punch, 1 to 3 for punch combo steps
	int swordStep;                      // 0 for no swordplay, 1 - bashing the heavens, 2 knocking himself up and 3 for diving back down to plunge a foe
	/// <summary>
	/// Transition timers, all in fixed ticks. They are armed by HandleTransitions or the animation
	/// methods and drained to 0 by HandleTimers.
	/// </summary>
	float CrouchTransitionTimer;        
	float CrouchTransitionUpTimer;
	float AfterPropulsionKickTimer;    
	float SkidTimer;
	float AfterKnockedBackTimer;
	float SonicBurstTransitionTimer;
	float BlockTransitionTimer;
	float BlockTransitionUpTimer;
	float AfterCeilingWalkTimer;
	/// <summary>
	/// Public and never reset in this class; see UpdateAnimationHumanSpecial.
	/// </summary>
	public float SpecialAnimationTimer; 
	/// <summary>
	/// Refreshed at the start of each UpdateAnimation from the tile under or above the character.
	/// </summary>
	TilesModel.TileSoundClass soundClass;

	/// <summary>
	/// Ground walk position from 0 to 39, four units per sprite.
	/// </summary>
	float walkFrame;
    /// <summary>
    /// Ceiling walk position on the same 0 to 39 scale; 32 after ResetCeilingWalk.
    /// </summary>
    float ceilingWalkFrame;
	/// <summary>
	/// Public counter shared by the crouch, standing, floating and ceiling idle loops.
	/// </summary>
	public float idleFrame;
	float fallFrame;
    float floatFallFrame;
	float struggleFrame;
	float hangingFrame;
    /// <summary>
    /// Vertical speed bands in descending order, used by UpdateAnimationHumanInAir.
    /// </summary>
    float[] highJumpFrameLimits = { 10f, 4f, -5f, -10f };
    float[] normalFrameLimits = { 8f, 2f, -2f, -8f };

    //transition flags
    int lastWalkSprite;
    /// <summary>
    /// Last-frame snapshots written near the end of UpdateAnimation and compared by
    /// HandleTransitions and the animation methods.
    /// </summary>
    bool wasCrouched;
    /// <summary>
    /// Latched once the dying fall passes its peak.
    /// </summary>
    bool hitDyingPeak;
    bool wasPropulsionKick;
    bool wasKnockedBack;
    bool wasSonicBurst;
    bool wasBlocking; 
    bool wasCeilingWalking;
	bool wasCeilingWalkingRight;
	
	/// <summary>
	/// Set in the constructor from gm.spriteManager, so sprite lookups through it work before any
	/// other setup.
	/// </summary>
	SpriteManager sm;		// for side-effect free initialization

    /// <summary>
    /// Body plus four overlay renderers, one on each created object.
    /// </summary>
    public SpriteRenderer spriteRenderer;
    public SpriteRenderer fistSpriteRenderer;
    public SpriteRenderer swordGlowRenderer;
	public SpriteRenderer spellAuraRearRenderer;
	public SpriteRenderer spellAuraFrontRenderer;

    /// <summary>
    /// Filled from the body object's audio components in component order.
    /// </summary>
    public AudioSource voiceAudioSource;
    public AudioSource feetAudioSource;
    public AudioSource effectAudioSource;
    public AudioSource chargeAudioSource;
	/// <summary>
	/// Set from outside to stop UpdateAnimation assigning the renderer's sprite.
	/// </summary>
	public bool overrideAnimation;

    /// <summary>
    /// Seconds of hover phase, wrapped into 0 to 4.
    /// </summary>
    public float suspendedHoverFrame = 0;
	/// <summary>
	/// Black means no tint; UpdateChrisShading passes it on with alpha 0.
	/// </summary>
	public Color forceTint = Color.black;
    /// <summary>
    /// Ensures one kick sound per struggle loop.
    /// </summary>
    private bool PlayedKickSound = false;
	/// <summary>
	/// Set only when the walk path ran this frame.
	/// </summary>
	bool isWalking;
	bool isFlipAttacking;

	/// <summary>
	/// Scene instances created in the constructor, not the prefab asset; Undraw destroys their
	/// GameObjects.
	/// </summary>
	public Component chrisPrefab;
    public Component fistPrefab;
    public Component swordGlowPrefab;
	public Component spellAuraRearPrefab;
	public Component spellAuraFrontPrefab;
}
