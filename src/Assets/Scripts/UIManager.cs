/*
 * Drives the game's on-screen overlay (health, magic, balloon, cookie and boss meters, compass,
 * dialog box with animated speaker portraits, instruction, location and credit captions) and
 * switches menu panels on and off. Initialize must run first: it briefly activates the four
 * container objects on GameMaster, looks up every panel and Image by name or child index, caches
 * them in fields, and then deactivates the containers. After that, UpdateHUD is called each frame
 * with the GameMaster, reads gameData and the current level, and runs one small updater per
 * element in a fixed order. UpdatePauseMenu does the same for the menu containers. Fades, pulses
 * and the credit slide come from timer fields kept across calls, and the portrait animation reuses
 * three shared frame tables.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : Singleton<UIManager>
{
    /// <summary>
    /// Filled by Initialize: slots 0–4 hold BalloonMeter5 down to BalloonMeter1 and slots 5–9 hold
    /// BalloonMeter10 down to BalloonMeter6. UpdateBalloonCount fills meters in slot order, so the
    /// first balloon owned lights slot 0.
    /// </summary>
    public GameObject[] balloonMeters = new GameObject[10];
    public Text cookieCounterText;
    public Image cookieCounter;
    public Image compassImage;

    private Image healthPortraitSprite;
    private Image magicIconSprite;
    private Image magicMeterEmptyMiddle;
    private Image magicMeterEmptyRight;
    private Image magicMeterGlowMiddle;
    private Image magicMeterGlowRight;
    private Image magicMeterGreenBar;
    private Image healthMeterEmpty;
    private Image healthMeterFull;
    /// <summary>
    /// Same slot order as balloonMeters: for each meter, child 2 is the fill Image and child 3 is
    /// the white or red overlay that pulses and scales.
    /// </summary>
    private Image[] balloonMeterSprites = new Image[10];
    private Image[] balloonMeterWhiteSprites = new Image[10];
    private Color grayBalloonColor = new Color(0.65f, 0.65f, 0.65f);
    /// <summary>
    /// Children 2–7 of the health meter. Entries 0–4 are shown or hidden to match max health, and
    /// entry 5 is moved to sit at the slot of the last heart.
    /// </summary>
    private Image[] healthMeterFrames = new Image[6];
    private Image dialogPortrait;
    private Image dialogPortraitMouth;
    private Image dialogPortraitEyes;
    private Image dialogPortraitEyebrows;
    private Image dialogPortraitExtra;
    private Image bossHealthMeterEmpty;
    private Image bossHealthMeterGlow;
    private Image bossHealthMeterFull;
    private Image bossHealthMeterPortrait;
    /// <summary>
    /// Starts at -1 so the first valid credit index differs from it, which forces one reset frame
    /// before that credit starts fading in.
    /// </summary>
    private int PrevCreditCount = -1;
    /// <summary>
    /// Counts down from 0.4 s and wraps, giving the instruction text a repeating alpha pulse.
    /// </summary>
    private float InstructionTimer;
    /// <summary>
    /// Set to 1 when the location name first appears and counted down at half speed, so the name
    /// fades in over two seconds.
    /// </summary>
    private float LocationNameTimer;
    /// <summary>
    /// Counts up at half speed while one credit is on screen and is reset whenever the credit index
    /// changes.
    /// </summary>
    private float CreditsTimer;

    public GameObject healthPortrait;
    public GameObject magicIcon;
    public GameObject magicMeter;
    public GameObject healthMeter;
    public GameObject dialogBox;
    public GameObject bossHealthMeter;
    public Text dialogBoxText;
    public Text instructionText;
    public Text locationNameText;
    public Text credits1Text;
    public Text credits2Text;
    public GameObject levelQueryMenu;
    public GameObject inventoryMenu;
    public GameObject inventoryReaderMenu;
    public GameObject pauseMenu;
    public GameObject yesNoQueryMenu;
    public GameObject videoMenu;
    public GameObject audioMenu;
    public GameObject controlsMenu;
    public GameObject libraryMenu;
    public GameObject libraryReaderMenu;
    public GameObject musicianMenu;
    public GameObject slotMachine;
    public GameObject logoMenu;
    public GameObject optionsMenu;
    public GameObject gameSlotMenu;
    public GameObject gameModeMenu;
    public GameObject difficultyMenu;
    public GameObject worldMapQueryMenu;
    public Image dialogBoxBackdrop;
    public Image dialogBoxPentagons;
    public Image dialogBoxRim;
    public Image dialogBoxGlow;

    /// <summary>
    /// Measured in fixed-update steps, not seconds. UpdateBalloonCount only lowers it, down to a
    /// floor of -2 per max balloon. Because the field is public, it can be raised from outside this
    /// class to start the white flash on the balloon meters again.
    /// </summary>
    public float HeliumRefillTimer;

    /// <summary>
    /// Guarantees that the inventory menu's warm-up activation happens once per UIManager.
    /// </summary>
    private bool hasInventoryMenuEverBeenActive = false;

    // Use this for initialization
    public void Initialize(GameMaster gm)
    {
        // GameObject.Find only returns active objects, so the containers are switched on before
        // the lookups below and switched off again at the end of this method.
        gm.HUD.SetActive(true);
        gm.MenuSystem.SetActive(true);
        gm.TitleScreenMenus.SetActive(true);
        gm.WorldMapMenus.SetActive(true);

        cookieCounterText = GameObject.Find("CookieCounterText").GetComponent<Text>(); ;
        cookieCounter = GameObject.Find("CookieCounter").GetComponent<Image>();
        compassImage = GameObject.Find("CompassImage").GetComponent<Image>();

        // Names are assigned in reverse within each group of five. The balloon logic fills slots
        // by index, so this mapping decides which on-screen meter lights first.
        balloonMeters[0] = GameObject.Find("BalloonMeter5");
        balloonMeters[1] = GameObject.Find("BalloonMeter4");
        balloonMeters[2] = GameObject.Find("BalloonMeter3");
        balloonMeters[3] = GameObject.Find("BalloonMeter2");
        balloonMeters[4] = GameObject.Find("BalloonMeter1");
        balloonMeters[5] = GameObject.Find("BalloonMeter10");
        balloonMeters[6] = GameObject.Find("BalloonMeter9");
        balloonMeters[7] = GameObject.Find("BalloonMeter8");
        balloonMeters[8] = GameObject.Find("BalloonMeter7");
        balloonMeters[9] = GameObject.Find("BalloonMeter6");
        for (int i = 0; i < 10; i++)
        {
            // The fill and overlay Images are reached by child position, so reordering children in
            // the scene hierarchy breaks this lookup without any error.
            balloonMeterSprites[i] = balloonMeters[i].transform.GetChild(2).GetComponent<Image>();
            balloonMeterWhiteSprites[i] = balloonMeters[i].transform.GetChild(3).GetComponent<Image>();
        }

        healthPortrait = GameObject.Find("HealthPortrait");
        healthPortraitSprite = healthPortrait.transform.GetChild(2).GetComponent<Image>();

        magicIcon = GameObject.Find("MagicIcon");
        magicIconSprite = magicIcon.transform.GetChild(2).GetComponent<Image>();

        magicMeter = GameObject.Find("MagicMeter");
        magicMeterEmptyMiddle = magicMeter.transform.GetChild(1).GetComponent<Image>();
        magicMeterEmptyRight = magicMeter.transform.GetChild(2).GetComponent<Image>();
        magicMeterGlowMiddle = magicMeter.transform.GetChild(5).GetComponent<Image>();
        magicMeterGlowRight = magicMeter.transform.GetChild(6).GetComponent<Image>();
        magicMeterGreenBar = magicMeter.transform.GetChild(3).GetComponent<Image>();

        healthMeter = GameObject.Find("HealthMeter");
        healthMeterEmpty = healthMeter.transform.GetChild(0).GetComponent<Image>();
        healthMeterFull = healthMeter.transform.GetChild(1).GetComponent<Image>();
        for (int j = 0; j < 6; j++)
        {
            // Frames take children 2–7, after the empty bar (child 0) and full bar (child 1).
            healthMeterFrames[j] = healthMeter.transform.GetChild(j + 2).GetComponent<Image>();
        }

        bossHealthMeter = GameObject.Find("BossHealthMeter");
        bossHealthMeterEmpty = bossHealthMeter.transform.GetChild(0).GetComponent<Image>();
        bossHealthMeterGlow = bossHealthMeter.transform.GetChild(2).GetComponent<Image>();
        bossHealthMeterFull = bossHealthMeter.transform.GetChild(1).GetComponent<Image>();
        // Child indices are not in visual order here: the glow is child 2, the full bar is child
        // 1, and the portrait is child 6.
        bossHealthMeterPortrait = bossHealthMeter.transform.GetChild(6).GetComponent<Image>();

        dialogBox = GameObject.Find("DialogBox");
        dialogBoxText = GameObject.Find("DialogBoxText").GetComponent<Text>();
        // The speaker portrait is built from five stacked layers (base, mouth, eyes, eyebrows,
        // extra). UpdateDialogPortrait picks a sprite for each layer from a single per-speaker
        // sprite array.
        dialogPortrait = dialogBox.transform.GetChild(4).GetComponent<Image>();
        dialogPortraitMouth = dialogBox.transform.GetChild(5).GetComponent<Image>();
        dialogPortraitEyes = dialogBox.transform.GetChild(6).GetComponent<Image>();
        dialogPortraitEyebrows = dialogBox.transform.GetChild(7).GetComponent<Image>();
        dialogPortraitExtra = dialogBox.transform.GetChild(8).GetComponent<Image>();

        dialogBoxBackdrop = GameObject.Find("DialogBoxBackdrop").GetComponent<Image>();
        dialogBoxPentagons = GameObject.Find("DialogBoxPentagons").GetComponent<Image>();
        dialogBoxRim = GameObject.Find("DialogBoxRim").GetComponent<Image>();
        dialogBoxGlow = GameObject.Find("DialogBoxGlow").GetComponent<Image>();

        instructionText = GameObject.Find("InstructionText").GetComponent<Text>();
        // Caption texts start disabled. Their updaters enable them only while the level or game
        // data supplies something to show, and fade them out afterwards.
        instructionText.enabled = false;

        locationNameText = GameObject.Find("LocationNameText").GetComponent<Text>();
        locationNameText.enabled = false;

        credits1Text = GameObject.Find("Credits1Text").GetComponent<Text>();
        credits1Text.enabled = false;
        credits2Text = GameObject.Find("Credits2Text").GetComponent<Text>();
        credits2Text.enabled = false;

        levelQueryMenu = GameObject.Find("LevelYesNoQueryMenu");
        libraryMenu = GameObject.Find("LibraryMenu");
        libraryReaderMenu = GameObject.Find("LibraryReaderMenu");
        musicianMenu = GameObject.Find("MusicianMenu");
        slotMachine = GameObject.Find("SlotMachine");

        inventoryMenu = GameObject.Find("InventoryMenu");
        inventoryReaderMenu = GameObject.Find("InventoryReaderMenu");
        pauseMenu = GameObject.Find("PauseMenu");
        yesNoQueryMenu = GameObject.Find("YesNoQueryMenu");
        videoMenu = GameObject.Find("VideoMenu");
        audioMenu = GameObject.Find("AudioMenu");
        controlsMenu = GameObject.Find("ControlsMenu");
        logoMenu = GameObject.Find("MainLogoMenu");
        optionsMenu = GameObject.Find("OptionsMenu");
        gameSlotMenu = GameObject.Find("GameSlotMenu");
        gameModeMenu = GameObject.Find("GameModeMenu");
        difficultyMenu = GameObject.Find("DifficultyMenu");
        worldMapQueryMenu = GameObject.Find("WorldMapYesNoQueryMenu");

        // These containers were active only so the lookups above could find their children.
        // UpdateHUD and UpdatePauseMenu switch them back on as needed.
        gm.HUD.SetActive(false);
        gm.MenuSystem.SetActive(false);
        gm.TitleScreenMenus.SetActive(false);
        gm.WorldMapMenus.SetActive(false);
    }

    public void UpdateHUD(GameMaster gm)
    {
        // The HUD path hides every menu container each frame. While menus are on screen,
        // UpdatePauseMenu must be the one running, since it turns these back on.
        gm.WorldMapMenus.SetActive(false);
        gm.MenuSystem.SetActive(false);
        gm.TitleScreenMenus.SetActive(false);

        // Both early exits leave the HUD hidden and skip every per-element updater. The updaters
        // below read gm.level without null checks, so this guard must stay in front of them.
        if (gm.LEVEL_BUILDER_MODE)
        {
            gm.HUD.SetActive(false);
            return;
        }

        // special case
        if (gm.level == null)
        {
            gm.HUD.SetActive(false);
            return;
        }

        gm.HUD.SetActive(true);

        // The cookie counter's enabled state and position are set before its text.
        // UpdateHUDVisibility runs near the end so that a level's hideHUD flag can override the
        // enables made by the earlier updaters.
        UpdateCookieCounterLocation(gm);
        UpdateCookieCount(gm);
        UpdateBalloonCount(gm);
        UpdateHealthPortrait(gm);
        UpdateMagicIcon(gm);
        UpdateMagicMeter(gm);
        UpdateHealthMeter(gm);
        UpdateDialogBox(gm);
        UpdateInstructionText(gm);
        UpdateLocationNameText(gm);
        UpdateCreditsText(gm);
        UpdateQueryMenu(gm);
        UpdateBossHealthMeter(gm);
        UpdateHUDVisibility(gm);
        // The compass runs after UpdateHUDVisibility, so hideHUD does not hide it.
        UpdateCompassImage(gm);
    }

    private void UpdateCompassImage(GameMaster gm)
    {
        // The compass is shown only while the level's magicCompassCounter is positive. Its alpha
        // then follows the counter in two ramps of 60 units each.
        compassImage.enabled = (gm.level != null && gm.level.magicCompassCounter > 0);
        if (gm.level != null && gm.level.magicCompassCounter > 0)
        {
            Color color = compassImage.color;
            // Worked values: a counter of 90 gives alpha (90-60)/60 = 0.5, and 61 gives about
            // 0.017. At 60 the second ramp takes over with alpha 60/60 = 1, and 30 gives 0.5. The
            // image therefore fades out, jumps back to full, and fades out again.
            if (gm.level.magicCompassCounter > 3600.0f / 60.0f)
            {
                color.a = (gm.level.magicCompassCounter - 3600.0f / 60.0f) / (3600.0f / 60.0f);
            }
            else if (gm.level.magicCompassCounter > 0)
            {
                color.a = gm.level.magicCompassCounter / (3600.0f / 60.0f);
            }
            else
            {
                color.a = 0;
            }
            compassImage.color = color;
        }
    }

    private void UpdateCookieCounterLocation(GameMaster gm)
    {
        // The icon and its number share one condition: cookies are flagged visible, the float
        // ability is not TOTAL_BALLOON, and the HUD is globally shown.
        cookieCounter.enabled = (gm.gameData.showCookiesCount && gm.gameData.floatAbility != GameData.FloatAbilitiesEnum.TOTAL_BALLOON && gm.SHOW_HUD);
        cookieCounterText.enabled = (gm.gameData.showCookiesCount && gm.gameData.floatAbility != GameData.FloatAbilitiesEnum.TOTAL_BALLOON && gm.SHOW_HUD);

        Vector2 position = cookieCounter.rectTransform.anchoredPosition;
        Vector2 position2 = cookieCounterText.rectTransform.anchoredPosition;
        // The counter's y position steps down with the balloon meter layout: -64 with no visible
        // balloon meters, -127 for 1–5 max balloons, and -185 for 6 or more.
        if (gm.gameData.maxBalloons == 0 || !gm.gameData.showBalloonCount)
        {
            position.y = -64;
            position2.y = -64;
        }
        else if (gm.gameData.maxBalloons <= 5)
        {
            position.y = -127;
            position2.y = -127;
        }
        else
        {
            position.y = -185;
            position2.y = -185;
        }
        cookieCounter.rectTransform.anchoredPosition = position;
        cookieCounterText.rectTransform.anchoredPosition = position2;
    }

    private void UpdateCookieCount(GameMaster gm)
    {
        // Provisional cookies are added to the banked count, so the player sees the combined
        // total.
        int cookieCount = gm.gameData.cookies + gm.gameData.provisionalCookies;
        cookieCounterText.text = cookieCount.ToString() + " x";
    }

    private void UpdateBalloonCount(GameMaster gm)
    {
        // The floor is -2 fill units per max balloon, for example -10 for 5 balloons. That is low
        // enough for every visible slot's overlay ratio (timer/20 + i*0.1) to reach 0, because
        // slot i hits 0 at timer -2i.
        float threshold = -gm.gameData.maxBalloons * 0.1f * 20.0f;
        if (HeliumRefillTimer > threshold)
        {
            // Dividing frame time by the fixed timestep counts elapsed physics steps. At 60 fps
            // with a 0.02 s fixed step, each frame subtracts about 0.83.
            HeliumRefillTimer -= Time.deltaTime / Time.fixedDeltaTime;
            if (HeliumRefillTimer < threshold)
            {
                HeliumRefillTimer = threshold;
            }
        }

        // balloon count
        for (int i = 0; i < 10; i++)
        {
            // hide meter
            if (!gm.gameData.showBalloonCount || gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON)
            {
                // Balloon meters are hidden when the balloon count is flagged off or the float
                // ability is TOTAL_BALLOON. This applies to every slot, whatever maxBalloons is.
                balloonMeters[i].SetActive(false);
            }
            // draw meter
            else if (i + 1 <= gm.gameData.maxBalloons)
            {
                // Slots up to maxBalloons follow the global SHOW_HUD flag. Slots beyond
                // maxBalloons fall through to the final else and are hidden.
                balloonMeters[i].SetActive(gm.SHOW_HUD);

                // draw fill
                Image balloonMeterSprite = balloonMeterSprites[i];
                Image balloonMeterWhiteSprite = balloonMeterWhiteSprites[i];
                // Slot i shows as filled when the player holds more than i balloons. Empty slots
                // keep only their frame, with fill and overlay off and scale reset to 1.
                if (i + 1 <= gm.gameData.balloons)
                {
                    balloonMeterSprite.enabled = gm.SHOW_HUD;
                    balloonMeterSprite.fillAmount = 1;
                    balloonMeterSprite.color = Color.white;

                    // Each slot's overlay ratio is offset by 0.1 per index, then clamped to 0–1.
                    // Example: timer 10, slot 2 gives 0.5 + 0.2 = 0.7, so the white overlay has
                    // alpha 0.7 and the meter scales to 1 + 0.7/2.5 = 1.28.
                    float ratio = HeliumRefillTimer / 20.0f + i * 0.1f;
                    if (ratio > 1) ratio = 1;
                    if (ratio < 0) ratio = 0;
                    balloonMeterWhiteSprite.enabled = true;
                    balloonMeterWhiteSprite.color = new Color(1, 1, 1, ratio);

                    balloonMeters[i].transform.localScale = new Vector2(ratio / 2.5f + 1f, ratio / 2.5f + 1f);
                }
                else if (i + 1 > gm.gameData.balloons)
                {
                    balloonMeterSprite.enabled = false;
                    balloonMeterWhiteSprite.enabled = false;
                    balloonMeters[i].transform.localScale = new Vector2(1, 1);
                }

                // While the level's character has a positive InflateBuzzTimer, every drawn slot
                // (filled or empty) gets a red overlay instead. Alpha is timer/20 clamped to 0–1,
                // and the scale uses the same formula. This overrides the white flash set just
                // above.
                if (gm.level.chris.InflateBuzzTimer > 0)
                {
                    float ratio = gm.level.chris.InflateBuzzTimer / 20.0f;
                    if (ratio > 1) ratio = 1;
                    if (ratio < 0) ratio = 0;
                    balloonMeterWhiteSprite.enabled = gm.SHOW_HUD;
                    balloonMeterWhiteSprite.color = new Color(1, 0, 0, ratio);
                    balloonMeters[i].transform.localScale = new Vector2(ratio / 2.5f + 1f, ratio / 2.5f + 1f);
                }
            }
            // hide meter
            else
            {
                balloonMeters[i].SetActive(false);
            }
        }
    }

    private void UpdateHealthPortrait(GameMaster gm)
    {
        var sprites = gm.level.chris.chrisView.GetChrisSprites();
        // Health above 2 uses portrait 0, exactly 2 uses portrait 1, and anything lower (including
        // 0 or negative) uses portrait 2. The sprites come from the character's view, so a
        // different sprite set changes the portraits with no change here.
        if (gm.gameData.health > 2)
        {
            healthPortraitSprite.sprite = sprites.chrisHealthPortrait[0];
        }
        else if (gm.gameData.health == 2)
        {
            healthPortraitSprite.sprite = sprites.chrisHealthPortrait[1];
        }
        else
        {
            healthPortraitSprite.sprite = sprites.chrisHealthPortrait[2];
        }

        healthPortraitSprite.enabled = gm.SHOW_HUD;
    }

    private void UpdateMagicIcon(GameMaster gm)
    {
        // The icon stays visible when the magic meter is hidden but the sword is known. It is
        // hidden for TOTAL_BALLOON or when the HUD is off.
        if ((!gm.gameData.showMagicMeter && !gm.gameData.KnowsSword()) ||
            gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON ||
            !gm.SHOW_HUD)
        {
            magicIcon.SetActive(false);
        }
        else
        {
            magicIcon.SetActive(true);
            // The icon index follows the current action: 1 fireball, 2 crystal, 3 defense, 4
            // thunder, 5 sword, and 0 for any other action.
            if (gm.gameData.currentAction == GameData.ActionEnum.FIREBALL)
            {
                magicIconSprite.sprite = gm.spriteManager.spellIcon[1]; // fireball
            }
            else if (gm.gameData.currentAction == GameData.ActionEnum.CRYSTAL)
            {
                magicIconSprite.sprite = gm.spriteManager.spellIcon[2]; // crystal
            }
            else if (gm.gameData.currentAction == GameData.ActionEnum.DEFENSE)
            {
                magicIconSprite.sprite = gm.spriteManager.spellIcon[3]; // defense
            }
            else if (gm.gameData.currentAction == GameData.ActionEnum.THUNDER)
            {
                magicIconSprite.sprite = gm.spriteManager.spellIcon[4]; // thunder
            }
            else if (gm.gameData.currentAction == GameData.ActionEnum.SWORD)
            {
                magicIconSprite.sprite = gm.spriteManager.spellIcon[5]; // sword
            }
            else
            {
                magicIconSprite.sprite = gm.spriteManager.spellIcon[0]; // none
            }
        }
    }

    private void UpdateMagicMeter(GameMaster gm)
    {
        // Unlike the icon, the meter needs showMagicMeter itself, so knowing the sword alone does
        // not show it.
        if (!gm.gameData.showMagicMeter ||
            gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON ||
            !gm.SHOW_HUD)
        {
            magicMeter.SetActive(false);
        }
        else
        {
            magicMeter.SetActive(true);

            // The meter art is sized for a max MP of 70: a stretchable middle piece 251 wide plus
            // a fixed right cap 50 wide. Max MP scales their combined 301 width, and the cap's
            // width is taken back off the middle.
            float maxMPvalue = 70;
            float middleWidth = 251;
            float rightWidth = 50;
            float maxMPRatio = gm.gameData.maxMp / maxMPvalue;
            // Example: maxMp 70 gives 301 - 50 = 251, which is a full middle (fill 1). maxMp 35
            // gives 150.5 - 50 = 100.5, which is fill 0.4. A maxMp below about 11.6 makes the
            // width negative.
            float newWidth = (middleWidth + rightWidth) * maxMPRatio - rightWidth;

            // update meter details depending on value
            magicMeterGlowMiddle.fillAmount = newWidth / middleWidth;
            magicMeterEmptyMiddle.fillAmount = newWidth / middleWidth;

            Vector2 newPos = magicMeterEmptyRight.rectTransform.anchoredPosition;
            // The right caps are moved to the end of the shortened middle, so the outline closes
            // right after the last visible segment.
            newPos.x = magicMeterEmptyMiddle.rectTransform.anchoredPosition.x + newWidth;
            magicMeterEmptyRight.rectTransform.anchoredPosition = newPos;

            newPos = magicMeterGlowRight.rectTransform.anchoredPosition;
            newPos.x = magicMeterGlowMiddle.rectTransform.anchoredPosition.x + newWidth;
            magicMeterGlowRight.rectTransform.anchoredPosition = newPos;

            // The green bar's fill is measured against the fixed 70, not against maxMp. At full MP
            // it reaches the end of the shortened outline only when maxMp is 70.
            float ratio = gm.gameData.mp / maxMPvalue;
            magicMeterGreenBar.fillAmount = ratio;
            newPos = magicMeterGreenBar.rectTransform.anchoredPosition;
            // Moves the bar left as it empties. Example: mp 35 gives ratio 0.5 and x = 267.8 -
            // 282*0.5 = 126.8. Full MP gives 267.8.
            newPos.x = 267.8f - 282 * (1f - ratio);
            magicMeterGreenBar.rectTransform.anchoredPosition = newPos;
        }
    }

    private void UpdateHealthMeter(GameMaster gm)
    {
        // The heart bar is laid out for 6 hearts across 420 pixels. The 0.22 offset is added to
        // both the heart count and the fill amount, so partly covered end art still shows.
        float maxHealthRatio = 6f;
        float width = 420;
        float startPixelChris = 161.5f;
        float frameOffset = 0.22f;

        float hp = gm.gameData.health;
        int maxHealth = gm.gameData.maxHealth;
        // TOTAL_BALLOON draws a near-empty 3-heart bar. NO_FLOAT caps both current and max health
        // at 3.
        if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON)
        {
            hp = 0.01f;
            maxHealth = 3;
        }
        else if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.NO_FLOAT)
        {
            if (hp > 3) hp = 3;
            maxHealth = 3;
        }

        // draw empty farther back if we have a full chris - don't let it be overlapped by the plus sign in the heart busted frame
        float maxHeartRatio = (maxHealth + frameOffset) / (maxHealthRatio + frameOffset);
        float currentHeartRatio = (hp + frameOffset) / (maxHealthRatio + frameOffset);
        // Below one heart the offset is left off the numerator, so 0 hp gives a current ratio of
        // exactly 0 and a fill of just the 0.22 offset.
        if (hp < 1)
        {
            currentHeartRatio = hp / (maxHealthRatio + frameOffset);
        }

        // Example: maxHealth 3 gives a max ratio of 3.22/6.22 ≈ 0.518 and an empty-bar fill of
        // about 0.738. hp 2 gives a current ratio of 2.22/6.22 ≈ 0.357 and a full-bar fill of
        // about 0.577.
        healthMeterEmpty.fillAmount = maxHeartRatio + frameOffset;
        healthMeterFull.fillAmount = currentHeartRatio + frameOffset;

        Vector2 position = healthMeterEmpty.rectTransform.anchoredPosition;
        // Both bars slide left by the missing share of the 420 pixels. With maxHealth 3: x = 161.5
        // - 420*(1-0.518) ≈ -41.1. With hp 2: x ≈ 161.5 - 270.1 = -108.6.
        position.x = startPixelChris - width * (1 - maxHeartRatio);
        healthMeterEmpty.rectTransform.anchoredPosition = position;

        position = healthMeterFull.rectTransform.anchoredPosition;
        position.x = startPixelChris - width * (1 - currentHeartRatio);
        healthMeterFull.rectTransform.anchoredPosition = position;

        // place busted frame based on max health
        position = healthMeterFrames[5].rectTransform.anchoredPosition;
        // Frame 5 copies the x of frame maxHealth-1. For 6 hearts that would be itself, so a fixed
        // x is used instead. maxHealth must be 1–6, because the index is taken directly from it.
        if (maxHealth == 6) // special case
        {
            position.x = 502.3f;
        }
        else
        {
            position.x = healthMeterFrames[maxHealth - 1].rectTransform.anchoredPosition.x;
        }
        healthMeterFrames[5].rectTransform.anchoredPosition = position;

        // hide as necessary
        for (int i = 0; i < 5; ++i)
        {
            // Frames 0 to maxHealth-2 are shown. Example: maxHealth 3 shows frames 0 and 1, and
            // moved frame 5 covers the third heart.
            if (i + 1 <= maxHealth - 1)
            {
                healthMeterFrames[i].enabled = true;
            }
            else
            {
                healthMeterFrames[i].enabled = false;
            }
        }
    }

    private void UpdateDialogBox(GameMaster gm)
    {
        // The box is shown only while the level has a current message. Each frame the visible text
        // is rebuilt from msg.currentCharacter, which sets how many characters have been revealed
        // so far.
        if (gm.level == null)
        {
            dialogBox.SetActive(false);
        }
        else if (gm.level.currentMessage == null)
        {
            dialogBox.SetActive(false);
        }
        else
        {
            dialogBox.SetActive(true);

            MessageModel msg = gm.level.currentMessage;

            char curChar = ' ';
            if (msg.currentCharacter < msg.msg.Length)
            {
                curChar = msg.msg[msg.currentCharacter];
            }

            // select part of string to craft proper message
            string beginningMessage = msg.msg.Substring(0, msg.currentCharacter);
            // Counts '<' characters in the revealed prefix. Each colored span adds one opening and
            // one closing tag, so an odd count means the cut falls inside a span, and it is closed
            // here. Example: "Hi <color=red>the" has one '<' and gets "</color>" appended.
            int numTags = beginningMessage.Split('<').Length - 1;
            if (numTags % 2 == 1)
            {
                beginningMessage += "</color>";
            }

            if (msg.currentCharacter < msg.msg.Length)
            {
                // The unrevealed rest has its rich-text tags removed and is wrapped in a fully
                // transparent color. The hidden text still takes up space, so words already on
                // screen keep the wrapping they will have when the message is complete.
                string remainder = msg.msg.Substring(msg.currentCharacter);
                remainder = System.Text.RegularExpressions.Regex.Replace(remainder, @"(<[^<]*>)", string.Empty); // get rid of color tags
                beginningMessage += "<color=#00000000>" + remainder + "</color>";
            }

            // strip out non-printed text
            string t = System.Text.RegularExpressions.Regex.Replace(beginningMessage, @"(\[[^\[]*\])", string.Empty);

            // Square-bracketed sections were removed just before this from both the revealed and
            // hidden parts, so they are never displayed.
            dialogBoxText.text = t;

            // A face that matches no branch below keeps white colors and skips
            // UpdateDialogPortrait. The portrait layers then keep whatever the previous call left
            // in them.
            Color textColor = Color.white;
            Color secondaryTextColor = Color.white;

            if (gm.level.currentMessage.face == "Chris")
            {
                ColorUtility.TryParseHtmlString("#D9FAFFFF", out textColor);
                ColorUtility.TryParseHtmlString("#6bb2e8FF", out secondaryTextColor);

                // Only slot 0 of the sprite manager's two portrait arrays is replaced with the
                // character view's current sprite. The floating set is chosen while FloatState is
                // FLOATING.
                var chrisSprites = gm.level.chris.chrisView.GetChrisSprites();

                gm.spriteManager.chrisPortrait[0] = chrisSprites.chrisPortrait[0];
                gm.spriteManager.floatingChrisPortrait[0] = chrisSprites.floatingChrisPortrait[0];
                if (gm.level.chris.FloatState == ChrisModel.FloatStateEnum.FLOATING)
                {
                    UpdateDialogPortrait(gm, msg, gm.spriteManager.floatingChrisPortrait, gm.level.currentMessage.face);
                }
                else
                {
                    UpdateDialogPortrait(gm, msg, gm.spriteManager.chrisPortrait, gm.level.currentMessage.face);
                }
            }
            else if (gm.level.currentMessage.face == "ChrisInjured")
            {
                ColorUtility.TryParseHtmlString("#D9FAFFFF", out textColor);
                ColorUtility.TryParseHtmlString("#6bb2e8FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.injuredChrisPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Woe")
            {
                ColorUtility.TryParseHtmlString("#BCB5BCFF", out textColor);
                ColorUtility.TryParseHtmlString("#BCB5BCFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.woePortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "CountJr")
            {
                ColorUtility.TryParseHtmlString("#D095DAFF", out textColor);
                ColorUtility.TryParseHtmlString("#D095DAFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.countJrPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "CountJrScary")
            {
                ColorUtility.TryParseHtmlString("#D095DAFF", out textColor);
                ColorUtility.TryParseHtmlString("#D095DAFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.countJrScaryPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "CountJrDying")
            {
                ColorUtility.TryParseHtmlString("#D095DAFF", out textColor);
                ColorUtility.TryParseHtmlString("#D095DAFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.countJrDyingPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Ganaraj")
            {
                ColorUtility.TryParseHtmlString("#ffc596FF", out textColor);
                ColorUtility.TryParseHtmlString("#9e5214FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.ganarajPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "GanarajToy")
            {
                ColorUtility.TryParseHtmlString("#ffc596FF", out textColor);
                ColorUtility.TryParseHtmlString("#9e5214FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.ganarajToyPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Josh")
            {
                ColorUtility.TryParseHtmlString("#cf7c7cFF", out textColor);
                ColorUtility.TryParseHtmlString("#760808FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.joshPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Kim")
            {
                ColorUtility.TryParseHtmlString("#ffd1e5FF", out textColor);
                ColorUtility.TryParseHtmlString("#b8889dFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.kimPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Ute")
            {
                ColorUtility.TryParseHtmlString("#ebcab8FF", out textColor);
                ColorUtility.TryParseHtmlString("#c4a899FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.utePortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "UteToy")
            {
                ColorUtility.TryParseHtmlString("#ebcab8FF", out textColor);
                ColorUtility.TryParseHtmlString("#c4a899FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.uteToyPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Suntah")
            {
                ColorUtility.TryParseHtmlString("#8be78cFF", out textColor);
                ColorUtility.TryParseHtmlString("#318b32FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.suntahPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "SuntahToy")
            {
                ColorUtility.TryParseHtmlString("#8be78cFF", out textColor);
                ColorUtility.TryParseHtmlString("#318b32FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.suntahToyPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Guillermo")
            {
                ColorUtility.TryParseHtmlString("#ffaca4FF", out textColor);
                ColorUtility.TryParseHtmlString("#632620FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.guillermoPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "GuillermoToy")
            {
                ColorUtility.TryParseHtmlString("#ffaca4FF", out textColor);
                ColorUtility.TryParseHtmlString("#632620FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.guillermoToyPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "LargeUrchin")
            {
                ColorUtility.TryParseHtmlString("#cfa09dFF", out textColor);
                ColorUtility.TryParseHtmlString("#720b06FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.largeUrchinPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Yuki")
            {
                ColorUtility.TryParseHtmlString("#b379ffFF", out textColor);
                ColorUtility.TryParseHtmlString("#502686FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.yukiPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "YukiSquashed")
            {
                ColorUtility.TryParseHtmlString("#b379ffFF", out textColor);
                ColorUtility.TryParseHtmlString("#502686FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.yukiSquashedPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Dave")
            {
                ColorUtility.TryParseHtmlString("#7bbdffFF", out textColor);
                ColorUtility.TryParseHtmlString("#476e94FF", out secondaryTextColor);
                // Several speakers share one sprite array. The last argument picks which entry
                // becomes the base portrait, while mouth, eyes and eyebrows keep the shared
                // default indices.
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 21);
            }
            else if (gm.level.currentMessage.face == "Guard")
            {
                ColorUtility.TryParseHtmlString("#feffe8FF", out textColor);
                ColorUtility.TryParseHtmlString("#a1a293FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 19);
            }
            else if (gm.level.currentMessage.face == "Helio")
            {
                ColorUtility.TryParseHtmlString("#d6c400FF", out textColor);
                ColorUtility.TryParseHtmlString("#9c8f00FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.helioPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Cartographer")
            {
                ColorUtility.TryParseHtmlString("#ccf144FF", out textColor);
                ColorUtility.TryParseHtmlString("#ccf144FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.cartographerPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Yellow")
            {
                ColorUtility.TryParseHtmlString("#f8ff14FF", out textColor);
                ColorUtility.TryParseHtmlString("#f8ff14FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 29);
            }
            else if (gm.level.currentMessage.face == "Orange")
            {
                ColorUtility.TryParseHtmlString("#ff9f00FF", out textColor);
                ColorUtility.TryParseHtmlString("#ff9f00FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 25);
            }
            else if (gm.level.currentMessage.face == "Dispatcher")
            {
                ColorUtility.TryParseHtmlString("#ff9f00FF", out textColor);
                ColorUtility.TryParseHtmlString("#ff9f00FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 40);
            }
            else if (gm.level.currentMessage.face == "Red")
            {
                ColorUtility.TryParseHtmlString("#ff3525FF", out textColor);
                ColorUtility.TryParseHtmlString("#ff3525FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 41);
            }
            else if (gm.level.currentMessage.face == "Green")
            {
                ColorUtility.TryParseHtmlString("#45ff00FF", out textColor);
                ColorUtility.TryParseHtmlString("#45ff00FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 22);
            }
            else if (gm.level.currentMessage.face == "Pink")
            {
                ColorUtility.TryParseHtmlString("#fca2c1FF", out textColor);
                ColorUtility.TryParseHtmlString("#fca2c1FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 26);
            }
            else if (gm.level.currentMessage.face == "Purple")
            {
                ColorUtility.TryParseHtmlString("#bc72e2FF", out textColor);
                ColorUtility.TryParseHtmlString("#bc72e2FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 27);
            }
            else if (gm.level.currentMessage.face == "Tailor")
            {
                ColorUtility.TryParseHtmlString("#8ddaf7FF", out textColor);
                ColorUtility.TryParseHtmlString("#8ddaf7FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 28);
            }
            else if (gm.level.currentMessage.face == "Baker")
            {
                ColorUtility.TryParseHtmlString("#f2fe48FF", out textColor);
                ColorUtility.TryParseHtmlString("#f2fe48FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 18);
            }
            else if (gm.level.currentMessage.face == "Kid")
            {
                ColorUtility.TryParseHtmlString("#75f3f8FF", out textColor);
                ColorUtility.TryParseHtmlString("#75f3f8FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 20);
            }
            else if (gm.level.currentMessage.face == "Librarian")
            {
                ColorUtility.TryParseHtmlString("#ffad2dFF", out textColor);
                ColorUtility.TryParseHtmlString("#ffad2dFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 23);
            }
            else if (gm.level.currentMessage.face == "Musician")
            {
                ColorUtility.TryParseHtmlString("#45ff00FF", out textColor);
                ColorUtility.TryParseHtmlString("#45ff00FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.balloonVillagerPortrait, gm.level.currentMessage.face, 24);
            }
            else if (gm.level.currentMessage.face == "Sensei")
            {
                ColorUtility.TryParseHtmlString("#fae17bFF", out textColor);
                ColorUtility.TryParseHtmlString("#fae17bFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.senseiPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Buzzkill")
            {
                ColorUtility.TryParseHtmlString("#bfb763FF", out textColor);
                ColorUtility.TryParseHtmlString("#bfb763FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.buzzkillPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "SmogMonster")
            {
                ColorUtility.TryParseHtmlString("#f3872eFF", out textColor);
                ColorUtility.TryParseHtmlString("#f3872eFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.smogMonsterPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Pinguino")
            {
                ColorUtility.TryParseHtmlString("#f7d700FF", out textColor);
                ColorUtility.TryParseHtmlString("#f7d700FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.pinguinoPortait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "JoshToy")
            {
                ColorUtility.TryParseHtmlString("#cf7c7cFF", out textColor);
                ColorUtility.TryParseHtmlString("#760808FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.joshToyPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "KimToy")
            {
                ColorUtility.TryParseHtmlString("#ffd1e5FF", out textColor);
                ColorUtility.TryParseHtmlString("#b8889dFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.kimToyPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "PECoach")
            {
                ColorUtility.TryParseHtmlString("#ffd1e5FF", out textColor);
                ColorUtility.TryParseHtmlString("#b8889dFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.peCoachPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "BasketballPrep")
            {
                ColorUtility.TryParseHtmlString("#f3412aFF", out textColor);
                ColorUtility.TryParseHtmlString("#f3412aFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.basketballPrepPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Blue32")
            {
                ColorUtility.TryParseHtmlString("#51bc6cFF", out textColor);
                ColorUtility.TryParseHtmlString("#51bc6cFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.blue32Portrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Kyle")
            {
                ColorUtility.TryParseHtmlString("#4290ffFF", out textColor);
                ColorUtility.TryParseHtmlString("#4290ffFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.kylePortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Selqet")
            {
                ColorUtility.TryParseHtmlString("#b48946FF", out textColor);
                ColorUtility.TryParseHtmlString("#b48946FF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.selqetPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Aerial")
            {
                ColorUtility.TryParseHtmlString("#33ffdcFF", out textColor);
                ColorUtility.TryParseHtmlString("#33ffdcFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.aerialPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "None")
            {
                ColorUtility.TryParseHtmlString("#666666FF", out textColor);
                ColorUtility.TryParseHtmlString("#666666FF", out secondaryTextColor);
                // The "None" face passes a real array only to satisfy the signature.
                // UpdateDialogPortrait disables every layer for that face.
                UpdateDialogPortrait(gm, msg, gm.spriteManager.aerialPortrait, gm.level.currentMessage.face);
            }
            else if (gm.level.currentMessage.face == "Lich")
            {
                ColorUtility.TryParseHtmlString("#7c3f1dFF", out textColor);
                ColorUtility.TryParseHtmlString("#7c3f1dFF", out secondaryTextColor);
                UpdateDialogPortrait(gm, msg, gm.spriteManager.lichPortrait, gm.level.currentMessage.face);
            }

            // Text and rim take the primary color. Glow and pentagons take the secondary color,
            // which many speakers set equal to the primary.
            dialogBoxText.color = textColor;
            dialogBoxRim.color = textColor;
            dialogBoxGlow.color = secondaryTextColor;
            dialogBoxPentagons.color = secondaryTextColor;
        }
    }

    /// <summary>
    /// Frame tables shared across calls. Each branch in UpdateDialogPortrait writes only the first
    /// entries up to its length, and the modulo below never reads past that length. Entries left
    /// over from an earlier speaker are unused but not cleared.
    /// </summary>
    int[] mouthFrames = new int[100];
    int[] eyebrowFrames = new int[100];
    int[] extraFrames = new int[100];

    private void UpdateDialogPortrait(GameMaster gm, MessageModel msg, Sprite[] portraits, string face, int backdropOverride = -1)
    {
        bool isJustElipses = false;
        // A message of exactly "..." or "???" counts as silent. Many branches then cut the mouth
        // cycle to a single still frame so the character does not appear to talk.
        if (msg.msg == "..." || msg.msg == "???")
        {
            isJustElipses = true;
        }

        // by default, have blinking, and no extra
        bool doBlink = true;
        bool doDoubleBlink = false;

        // by default, use the basic texture without extra eyebrows or mouth action
        dialogPortrait.sprite = portraits[0];
        // Entries are indices into the portraits array. Mouth, eyebrow and extra frames advance
        // every 4 frames, and the *FrameTime value is the pose held once the whole message is
        // revealed.
        if(backdropOverride > -1)
        {
            dialogPortrait.sprite = portraits[backdropOverride];
        }
        // Every layer is reset to its default each call, because the same five Images serve every
        // speaker and a previous expression may have changed them.
        dialogPortrait.enabled = true;
        dialogPortraitEyes.enabled = true;
        dialogPortraitEyebrows.enabled = true;
        dialogPortraitExtra.enabled = false;
        dialogPortraitMouth.enabled = true;

        // -1 means no fixed eye sprite. The eye layer is then disabled unless a blink frame turns
        // it on.
        int eyesFrame = -1;

        // A length of 0 is safe only when that layer ends up disabled. The animation step takes
        // the frame count modulo length*4, so an enabled layer with length 0 would divide by zero.
        int mouthFrameLength = 0;
        int mouthFrameTime = 0;

        int eyebrowFrameLength = 0;
        int eyebrowFrameTime = 0;

        int extraFrameLength = 0;
        int extraFrameTime = 0;

        // pentagon backdrops (extra fancy)
        dialogPortrait.rectTransform.sizeDelta = new Vector2(585, 382);
        // Size and position are restored here because the tantrum expression enlarges and shifts
        // the base portrait.
        dialogPortrait.rectTransform.anchoredPosition = new Vector2(-20, -9);

        // cameos only
        if (face == "Woe")
        {
            // Face-specific branches come before the expression branches, so for these faces
            // msg.expression is ignored. The later face checks after the chain may still adjust
            // their setup.
            doBlink = false;
            mouthFrameLength = 4;
            mouthFrames[0] = 3;
            mouthFrames[1] = 4;
            mouthFrames[2] = 5;
            mouthFrames[3] = 4;
            mouthFrameTime = 3;

            eyebrowFrameLength = 4;
            eyebrowFrames[0] = 9;
            eyebrowFrames[1] = 10;
            eyebrowFrames[2] = 10;
            eyebrowFrames[3] = 9;
            eyebrowFrameTime = 9;

            eyesFrame = 9; // open eyes

            extraFrameLength = 4;
            extraFrames[0] = 11;
            extraFrames[1] = 12;
            extraFrames[2] = 13;
            extraFrames[3] = 14;
            extraFrameTime = 11;

            dialogPortraitExtra.enabled = true;
        }
        else if (face == "None")
        {
            // Every layer is disabled and the frame lengths stay 0. The animation step skips
            // disabled layers, so no division by zero occurs.
            doBlink = false;
            dialogPortrait.enabled = false;
            dialogPortraitEyes.enabled = false;
            dialogPortraitEyebrows.enabled = false;
            dialogPortraitExtra.enabled = false;
            dialogPortraitMouth.enabled = false;
        }
        else if (face == "Pinguino")
        {
            // For these faces the base and eyebrow layers are off. The mouth alone animates, for
            // example alternating sprites 1 and 0 every 4 frames here.
            dialogPortrait.enabled = false;
            dialogPortraitEyebrows.enabled = false;

            mouthFrameLength = 2;
            mouthFrames[0] = 1;
            mouthFrames[1] = 0;
            mouthFrameTime = 0;
        }
        else if (face == "Lich")
        {
            dialogPortrait.enabled = false;
            dialogPortraitEyebrows.enabled = false;

            mouthFrameLength = 6;
            mouthFrames[0] = 0;
            mouthFrames[1] = 1;
            mouthFrames[2] = 2;
            mouthFrames[3] = 1;
            mouthFrames[4] = 0;
            mouthFrames[5] = 1;
            mouthFrameTime = 0;
        }
        else if (face == "Buzzkill")
        {
            doBlink = false;

            mouthFrameLength = 6;
            mouthFrames[0] = 0;
            mouthFrames[1] = 1;
            mouthFrames[2] = 2;
            mouthFrames[3] = 3;
            mouthFrames[4] = 2;
            mouthFrames[5] = 1;
            mouthFrameTime = 0;

            eyebrowFrameLength = 4;
            // A -1 entry blanks the eyebrow layer for that step. With this table the eyebrows
            // appear only in the middle 8 of every 16 frames.
            eyebrowFrames[0] = -1;
            eyebrowFrames[1] = 7;
            eyebrowFrames[2] = 7;
            eyebrowFrames[3] = -1;
            eyebrowFrameTime = -1;

            dialogPortrait.enabled = false;
        }
        else if (face == "GuillermoToy")
        {
            doBlink = true;

            mouthFrameLength = 6;
            mouthFrames[0] = 0;
            mouthFrames[1] = 1;
            mouthFrames[2] = 2;
            mouthFrames[3] = 3;
            mouthFrames[4] = 2;
            mouthFrames[5] = 1;
            mouthFrameTime = 0;

            eyebrowFrameLength = 4;
            eyebrowFrames[0] = -1;
            eyebrowFrames[1] = 10;
            eyebrowFrames[2] = 10;
            eyebrowFrames[3] = -1;
            eyebrowFrameTime = -1;

            // A silent message replaces the six-step mouth cycle with its resting sprite.
            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 0;
                mouthFrameTime = 0;
            }

            dialogPortrait.enabled = false;
        }
        else if (face == "SmogMonster")
        {
            doBlink = true;
            // Double blink also swaps the eyebrow layer to sprites 11 and 12 during the blink
            // frames below.
            doDoubleBlink = true;

            mouthFrameLength = 6;
            mouthFrames[0] = 0;
            mouthFrames[1] = 1;
            mouthFrames[2] = 2;
            mouthFrames[3] = 3;
            mouthFrames[4] = 2;
            mouthFrames[5] = 1;
            mouthFrameTime = 0;

            eyebrowFrameLength = 4;
            eyebrowFrames[0] = 10;
            eyebrowFrames[1] = 10;
            eyebrowFrames[2] = 10;
            eyebrowFrames[3] = 10;
            eyebrowFrameTime = 10;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 0;
                mouthFrameTime = 0;
            }

            dialogPortrait.enabled = false;
        }
        else if (face == "KimToy")
        {
            // The special-case helpers set every layer themselves and return at once, so the
            // shared animation, blink and null checks below do not run for these faces.
            HandleKimToySpecialCase(msg, portraits);
            return;
        }
        else if (face == "YukiSquashed")
        {
            HandleYukiSquashedSpecialCase(msg, portraits);
            return;
        }
        else if (face == "CountJrScary")
        {
            doBlink = false;

            mouthFrameLength = 3;
            mouthFrames[0] = 1;
            mouthFrames[1] = 2;
            mouthFrames[2] = 3;
            mouthFrameTime = 2;

            eyebrowFrameLength = 4;
            eyebrowFrames[0] = -1;
            eyebrowFrames[1] = 9;
            eyebrowFrames[2] = 10;
            eyebrowFrames[3] = 11;
            eyebrowFrameTime = -1;

            dialogPortraitExtra.enabled = true;
            extraFrameLength = 4;
            extraFrames[0] = -1;
            extraFrames[1] = 7;
            extraFrames[2] = 8;
            extraFrames[3] = -1;
            extraFrameTime = 7;
        }
        else if (face == "CountJrDying")
        {
            doBlink = false;
            dialogPortraitEyes.enabled = false;
            dialogPortraitExtra.enabled = false;

            mouthFrameLength = 4;
            mouthFrames[0] = 1;
            mouthFrames[1] = 3;
            mouthFrames[2] = 4;
            mouthFrames[3] = 5;
            mouthFrameTime = 1;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 1;
                mouthFrameTime = 1;
            }

            eyebrowFrameLength = 4;
            eyebrowFrames[0] = 9;
            eyebrowFrames[1] = 9;
            eyebrowFrames[2] = 10;
            eyebrowFrames[3] = 11;
            eyebrowFrameTime = 9;
        }
        // by default, we have blinking
        else if (msg.expression == "oh")
        {
            // From here on, each branch is chosen by msg.expression and applies to any face not
            // handled above. The final else is the default talking animation.
            doBlink = false;

            mouthFrameLength = 1;
            mouthFrames[0] = 3;
            mouthFrameTime = 3;

            eyebrowFrameLength = 1;
            eyebrowFrames[0] = 9;
            eyebrowFrameTime = 9;

            eyesFrame = -1;
        }
        else if (msg.expression == "uh")
        {
            doBlink = false;

            mouthFrameLength = 1;
            mouthFrames[0] = 1;
            mouthFrameTime = 1;

            eyebrowFrameLength = 1;
            eyebrowFrames[0] = 9;
            eyebrowFrameTime = 9;

            eyesFrame = -1;
        }
        else if (msg.expression == "sarcastic" || msg.expression == "peeved")
        {
            doBlink = false;

            eyesFrame = 7;

            mouthFrameLength = 4;
            mouthFrames[0] = 1;
            mouthFrames[1] = 3;
            mouthFrames[2] = 4;
            mouthFrames[3] = 5;
            mouthFrameTime = 1;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 1;
                mouthFrameTime = 1;
            }

            eyebrowFrameLength = 1;
            eyebrowFrames[0] = 17;
            eyebrowFrameTime = 17;

            // "peeved" shares the sarcastic setup and changes only the held eyebrow sprite from 17
            // to 18.
            if (msg.expression == "peeved")
            {
                eyebrowFrameLength = 1;
                eyebrowFrames[0] = 18;
                eyebrowFrameTime = 18;
            }
        }
        else if (msg.expression == "happy")
        {
            doBlink = false;
            eyesFrame = -1;

            mouthFrameLength = 4;
            mouthFrames[0] = 1;
            mouthFrames[1] = 5;
            mouthFrames[2] = 4;
            mouthFrames[3] = 6;
            mouthFrameTime = 6;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 6;
                mouthFrameTime = 6;
            }

            eyebrowFrameLength = 4;
            eyebrowFrames[0] = 9;
            eyebrowFrames[1] = 10;
            eyebrowFrames[2] = 9;
            eyebrowFrames[3] = 9;
            eyebrowFrameTime = 10;
        }
        else if (msg.expression == "victory")
        {
            doBlink = false;
            eyesFrame = -1;

            mouthFrameLength = 4;
            mouthFrames[0] = 1;
            mouthFrames[1] = 5;
            mouthFrames[2] = 4;
            mouthFrames[3] = 6;
            mouthFrameTime = 6;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 6;
                mouthFrameTime = 6;
            }

            eyebrowFrameLength = 1;
            eyebrowFrames[0] = 18;
            eyebrowFrameTime = 18;
        }
        else if (msg.expression == "happycount")
        {
            doBlink = false;
            eyesFrame = -1;

            mouthFrameLength = 4;
            mouthFrames[0] = 5;
            mouthFrames[1] = 12;
            mouthFrames[2] = 6;
            mouthFrames[3] = 4;
            mouthFrameTime = 6;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 6;
                mouthFrameTime = 6;
            }

            eyebrowFrameLength = 4;
            eyebrowFrames[0] = 9;
            eyebrowFrames[1] = 10;
            eyebrowFrames[2] = 9;
            eyebrowFrames[3] = 9;
            eyebrowFrameTime = 10;
        }
        else if (msg.expression == "smirk")
        {
            doBlink = false;
            eyesFrame = -1;

            mouthFrameLength = 1;
            mouthFrames[0] = 6;
            mouthFrameTime = 6;

            eyebrowFrameLength = 1;
            eyebrowFrames[0] = 9;
            eyebrowFrameTime = 9;
        }
        else if (msg.expression == "relaxed")
        {
            doBlink = false;
            eyesFrame = 8;

            mouthFrameLength = 4;
            mouthFrames[0] = 1;
            mouthFrames[1] = 3;
            mouthFrames[2] = 4;
            mouthFrames[3] = 5;
            mouthFrameTime = 1;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 1;
                mouthFrameTime = 1;
            }

            eyebrowFrameLength = 1;
            eyebrowFrames[0] = 9;
            eyebrowFrameTime = 9;
        }
        else if (msg.expression == "hysterical")
        {
            doBlink = false;

            mouthFrameLength = 1;
            mouthFrames[0] = 13;
            mouthFrameTime = 13;

            eyebrowFrameLength = 1;
            eyebrowFrames[0] = 15;
            eyebrowFrameTime = 15;

            eyesFrame = 14;
        }
        else if (msg.expression == "scared")
        {
            doBlink = false;
            eyesFrame = 14;

            mouthFrameLength = 4;
            mouthFrames[0] = 1;
            mouthFrames[1] = 12;
            mouthFrames[2] = 4;
            mouthFrames[3] = 12;
            mouthFrameTime = 12;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 12;
                mouthFrameTime = 12;
            }

            eyebrowFrameLength = 4;
            eyebrowFrames[0] = 15;
            eyebrowFrames[1] = 15;
            eyebrowFrames[2] = 10;
            eyebrowFrames[3] = 15;
            eyebrowFrameTime = 15;
        }
        else if (msg.expression == "histrionic")
        {
            doBlink = false;
            eyesFrame = 14;

            mouthFrameLength = 4;
            mouthFrames[0] = 33;
            mouthFrames[1] = 4;
            mouthFrames[2] = 34;
            mouthFrames[3] = 35;
            mouthFrameTime = 33;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 33;
                mouthFrameTime = 33;
            }

            eyebrowFrameLength = 4;
            eyebrowFrames[0] = 30;
            eyebrowFrames[1] = 31;
            eyebrowFrames[2] = 30;
            eyebrowFrames[3] = 32;
            eyebrowFrameTime = 32;
        }
        else if (msg.expression == "suspicious")
        {
            doBlink = true;
            eyesFrame = -1;

            mouthFrameLength = 4;
            mouthFrames[0] = 1;
            mouthFrames[1] = 2;
            mouthFrames[2] = 4;
            mouthFrames[3] = 5;
            mouthFrameTime = 2;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 2;
                mouthFrameTime = 2;
            }

            eyebrowFrameLength = 1;
            eyebrowFrames[0] = 17;
            eyebrowFrameTime = 17;
        }
        else if (msg.expression == "embarrassed")
        {
            doBlink = false;

            mouthFrameLength = 6;
            mouthFrames[0] = 27;
            mouthFrames[1] = 28;
            mouthFrames[2] = 2;
            mouthFrames[3] = 26;
            mouthFrames[4] = 2;
            mouthFrames[5] = 28;
            mouthFrameTime = 28;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 28;
                mouthFrameTime = 28;
            }

            // Eyebrows cycle over 20 steps, which at 4 frames each is 80 frames: sprite 29 for the
            // first 64 frames, then sprite 20 for 16 frames.
            eyebrowFrameLength = 20;
            for (int i = 0; i < 16; ++i)
            {
                eyebrowFrames[i] = 29;
            }
            for (int i = 16; i < 20; ++i)
            {
                eyebrowFrames[i] = 20;
            }
            eyebrowFrameTime = 29;

            eyesFrame = 29;

            dialogPortraitExtra.enabled = true;
            extraFrameLength = 1;
            extraFrames[0] = 25;
            extraFrameTime = 25;
        }
        else if (msg.expression == "tantrum")
        {
            doBlink = false;
            dialogPortraitEyes.enabled = false;
            dialogPortraitEyebrows.enabled = false;
            dialogPortraitMouth.enabled = false;

            // The portrait is driven by the named monster's own view frame when it exists in the
            // level map, and otherwise by the message's frame counter.
            MonsterModel countJr = gm.level.monsterMap["CountJr"];
            float frame = msg.currentFrame;
            if (countJr != null)
            {
                frame = ((CountJuniorModel.CountJuniorView)countJr.view).frame;
            }
            // Walks 8 sprites starting at 18, advancing every 4 frames over a 32-frame loop.
            // Example: frame 37 gives (37 % 32)/4 = 1, so sprite 19.
            dialogPortrait.sprite = portraits[18 + ((int)frame % 32) / 4]; // always display a certain frame, based on frame count
            // These sprites are taller, so the rect grows and moves up. The reset near the top of
            // this method undoes this for the next expression.
            dialogPortrait.rectTransform.sizeDelta = new Vector2(585, 573);
            dialogPortrait.rectTransform.anchoredPosition = new Vector2(-20, 36);
        }
        else if (msg.expression == "blank")
        {
            // Only the base portrait stays. The three face layers are disabled so their
            // zero-length tables are never used.
            doBlink = false;
            dialogPortraitEyes.enabled = false; // special case
            dialogPortraitEyebrows.enabled = false;
            dialogPortraitMouth.enabled = false;
            eyesFrame = -1;
        }
        else if (msg.expression == "yukipity")
        {
            doBlink = true;
            eyesFrame = -1;

            mouthFrameLength = 4;
            mouthFrames[0] = 1;
            mouthFrames[1] = 3;
            mouthFrames[2] = 4;
            mouthFrames[3] = 5;
            mouthFrameTime = 1;

            eyebrowFrameLength = 1;
            eyebrowFrames[0] = 10;
            eyebrowFrameTime = 10;
        }
        else if (msg.expression == "angry")
        {
            // "angry" depends on the face: one speaker gets a fixed frown without blinking, and
            // all others keep blinking with a different mouth cycle and eyebrow sprite 16.
            if (face == "Chris")
            {
                doBlink = false;
                eyesFrame = -1;

                mouthFrameLength = 4;
                mouthFrames[0] = 1;
                mouthFrames[1] = 3;
                mouthFrames[2] = 4;
                mouthFrames[3] = 5;
                mouthFrameTime = 1;

                if (isJustElipses)
                {
                    mouthFrameLength = 1;
                    mouthFrames[0] = 1;
                    mouthFrameTime = 1;
                }

                eyebrowFrameLength = 1;
                eyebrowFrames[0] = 18;
                eyebrowFrameTime = 18;
            }
            else
            {
                doBlink = true;
                eyesFrame = -1;

                mouthFrameLength = 4;
                mouthFrames[0] = 2;
                mouthFrames[1] = 6;
                mouthFrames[2] = 4;
                mouthFrames[3] = 5;
                mouthFrameTime = 2;

                if (isJustElipses)
                {
                    mouthFrameLength = 1;
                    mouthFrames[0] = 2;
                    mouthFrameTime = 2;
                }

                eyebrowFrameLength = 1;
                eyebrowFrames[0] = 16;
                eyebrowFrameTime = 16;
            }
        }
        else if (msg.expression == "yelling")
        {
            doBlink = false;
            eyesFrame = -1;

            mouthFrameLength = 4;
            mouthFrames[0] = 1;
            mouthFrames[1] = 13;
            mouthFrames[2] = 4;
            mouthFrames[3] = 13;
            mouthFrameTime = 13;

            eyebrowFrameLength = 1;
            eyebrowFrames[0] = 18;
            eyebrowFrameTime = 18;
        }
        else if (msg.expression == "cool")
        {
            doBlink = true;
            eyesFrame = -1;

            mouthFrameLength = 4;
            mouthFrames[0] = 39;
            mouthFrames[1] = 3;
            mouthFrames[2] = 5;
            mouthFrames[3] = 4;
            mouthFrameTime = 39;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 39;
                mouthFrameTime = 39;
            }

            eyebrowFrameLength = 1;
            eyebrowFrames[0] = 36;
            eyebrowFrameTime = 36;
        }
        else if (msg.expression == "hypnotized")
        {
            doBlink = false;
            eyesFrame = -1;

            mouthFrameLength = 4;
            mouthFrames[0] = 1;
            mouthFrames[1] = 3;
            mouthFrames[2] = 4;
            mouthFrames[3] = 5;
            mouthFrameTime = 1;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 1;
                mouthFrameTime = 1;
            }

            eyebrowFrameLength = 1;
            eyebrowFrames[0] = 11;
            eyebrowFrameTime = 11;

            if (face != "Chris") // smog monster eyebrows down
            {
                eyebrowFrames[2] = 9;
            }

            dialogPortraitExtra.enabled = true;
            extraFrameLength = 3;
            extraFrames[0] = 32;
            extraFrames[1] = 33;
            extraFrames[2] = 34;
            extraFrameTime = 32;
        }
        else
        {
            // Default talking: blink on, mouth cycling 1, 3, 4, 5, and eyebrow sprite 11 held.
            doBlink = true;
            eyesFrame = -1;

            mouthFrameLength = 4;
            mouthFrames[0] = 1;
            mouthFrames[1] = 3;
            mouthFrames[2] = 4;
            mouthFrames[3] = 5;
            mouthFrameTime = 1;

            if (isJustElipses)
            {
                mouthFrameLength = 1;
                mouthFrames[0] = 1;
                mouthFrameTime = 1;
            }

            eyebrowFrameLength = 1;
            eyebrowFrames[0] = 11;
            eyebrowFrameTime = 11;

            if (face != "Chris") // smog monster eyebrows down
            {
                eyebrowFrames[2] = 9;
            }
        }

        if (face == "Ute")
        {
            // For this face the mouth layer shows only during frames 4–7 of each 16-frame loop.
            // The animation step skips the mouth while it is disabled.
            if ((msg.currentFrame % (16)) < 4 ||
                (msg.currentFrame % (16)) >= 8)
            {
                dialogPortraitMouth.enabled = false;
            }
        }

        if (face == "Sensei")
        {
            doBlink = false;

            // Eight eyebrow steps over 32 frames: 8, 8, 9, 9, 10, 10, 9, 9, replacing whatever the
            // expression set.
            eyebrowFrameLength = 8;
            for (int i = 0; i < 2; ++i)
            {
                eyebrowFrames[i] = 8;
            }
            for (int i = 2; i < 4; ++i)
            {
                eyebrowFrames[i] = 9;
            }
            for (int i = 4; i < 6; ++i)
            {
                eyebrowFrames[i] = 10;
            }
            for (int i = 6; i < 8; ++i)
            {
                eyebrowFrames[i] = 9;
            }
            eyebrowFrameTime = 8;
        }

        if (face == "SuntahToy")
        {
            // These faces force an extra overlay, sprite 17, that holds still whatever the
            // expression.
            dialogPortraitExtra.enabled = true;
            extraFrameLength = 1;
            extraFrames[0] = 17;
            extraFrameTime = 17;
        }
        if (face == "ChrisInjured")
        {
            dialogPortraitExtra.enabled = true;
            extraFrameLength = 1;
            extraFrames[0] = 17;
            extraFrameTime = 17;
        }

        if (face == "Blue32")
        {
            // While text is still being revealed, the eyes use sprite 14 for the first 28 frames
            // of each 32-frame loop and sprite 13 for the last 4. Once revealed, they hold sprite
            // 14.
            if (msg.currentCharacter >= msg.msg.Length)
            {
                eyesFrame = 14;
            }
            else
            {
                int biggerFrame = (msg.currentFrame % 32) / 4;
                if (biggerFrame <= 6)
                {
                    eyesFrame = 14;
                }
                else
                {
                    eyesFrame = 13;
                }
            }
        }

        if (face == "Baker" ||
            face == "Dave" ||
            face == "Green" ||
            face == "Guard" ||
            face == "Helio" ||
            face == "Kid" ||
            face == "Librarian" ||
            face == "Orange" ||
            face == "Pink" ||
            face == "Purple" ||
            face == "Tailor" ||
            face == "Yellow" ||
            face == "Musician" ||
            face == "BasketballPrep" ||
            face == "Cartographer" ||
            face == "Aerial" ||
            face == "Red" ||
            face == "Dispatcher")
        {
            // Shared-array speakers get eye sprite 17 whenever the expression left no eyes (-1) or
            // chose sprite 0, because <= 0 also catches an explicit 0.
            if (eyesFrame <= 0)
            {
                eyesFrame = 17;
            }
        }

        if (face == "Cartographer")
        {
            // Replaces the expression's eyebrows with an 8-step table: sprite 10 for the first 8
            // frames, then sprite 11 for the next 24.
            eyebrowFrameLength = 8;
            for (int i = 0; i < 2; ++i)
            {
                eyebrowFrames[i] = 10;
            }
            for (int i = 2; i < 4; ++i)
            {
                eyebrowFrames[i] = 11;
            }
            for (int i = 4; i < 6; ++i)
            {
                eyebrowFrames[i] = 11;
            }
            for (int i = 6; i < 8; ++i)
            {
                eyebrowFrames[i] = 11;
            }
            eyebrowFrameTime = 10;
        }

        if (face == "Kyle")
        {
            if (msg.currentCharacter >= msg.msg.Length)
            {
                eyesFrame = 17;
            }
            else
            {
                // Same scheme as the earlier eye swap, with a different split: sprite 17 for
                // frames 0–23 of each 32-frame loop and sprite 16 for frames 24–31.
                int biggerFrame = (msg.currentFrame % 32) / 4;
                if (biggerFrame <= 5)
                {
                    eyesFrame = 17;
                }
                else
                {
                    eyesFrame = 16;
                }
            }
        }

        // middle of phrase
        if (msg.currentCharacter >= msg.msg.Length)
        {
            // stop talking when done
            dialogPortraitMouth.sprite = portraits[mouthFrameTime];

            // After the message is fully revealed, each layer holds its *FrameTime sprite instead
            // of cycling. -1 blanks the layer, and the null checks at the end then disable it.
            if (eyebrowFrameTime == -1)
            {
                dialogPortraitEyebrows.sprite = null;
            }
            else
            {
                dialogPortraitEyebrows.sprite = portraits[eyebrowFrameTime];
            }

            // extras
            if (dialogPortraitExtra.enabled && extraFrameTime == -1)
            {
                dialogPortraitExtra.sprite = null;
            }
            else if (dialogPortraitExtra.enabled)
            {
                dialogPortraitExtra.sprite = portraits[extraFrameTime];
            }
        }
        else
        {
            // draw the mouth
            if (dialogPortraitMouth.enabled)
            {
                // Each table entry lasts 4 frames. Example: length 4 and currentFrame 13 give (13
                // % 16)/4 = 3, so mouthFrames[3].
                int time = ((msg.currentFrame) % (mouthFrameLength * 4)) / 4;
                dialogPortraitMouth.sprite = portraits[mouthFrames[time]];
            }

            // draw the eyebrows
            if (dialogPortraitEyebrows.enabled)
            {
                int time = ((msg.currentFrame) % (eyebrowFrameLength * 4)) / 4;
                int index = eyebrowFrames[time];
                // A -1 entry means no eyebrows for that step. The null sprite is turned into a
                // disabled layer at the end of the method.
                if (index == -1)
                {
                    dialogPortraitEyebrows.sprite = null;
                }
                else
                {
                    dialogPortraitEyebrows.sprite = portraits[index];
                }
            }

            // extras
            if (dialogPortraitExtra.enabled)
            {
                int time = ((msg.currentFrame) % (extraFrameLength * 4)) / 4;
                if (extraFrames[time] == -1)
                {
                    dialogPortraitExtra.sprite = null;
                }
                else
                {
                    dialogPortraitExtra.sprite = portraits[extraFrames[time]];
                }
            }
        }

        // draw the eyes
        if (eyesFrame <= -1)
        {
            // The eye layer is switched off and back on from eyesFrame. A blink below can still
            // turn it back on.
            dialogPortraitEyes.enabled = false;
        }
        else
        {
            dialogPortraitEyes.enabled = true;
            dialogPortraitEyes.sprite = portraits[eyesFrame];
        }

        if (doBlink)
        {
            // A blink lasts 6 frames out of every 64: half-open at 58–59, closed at 60–61,
            // half-open again at 62–63. It overrides the fixed eye sprite and enables the layer
            // even when eyesFrame was -1.
            if (msg.currentFrame % 64 == 58 || msg.currentFrame % 64 == 59 || msg.currentFrame % 64 == 62 || msg.currentFrame % 64 == 63)
            {
                dialogPortraitEyes.sprite = portraits[7]; // half open
                dialogPortraitEyes.enabled = true;
                if (doDoubleBlink)
                {
                    dialogPortraitEyebrows.sprite = portraits[11];
                    dialogPortraitEyebrows.enabled = true;
                }
            }
            else if (msg.currentFrame % 64 == 60 || msg.currentFrame % 64 == 61)
            {
                dialogPortraitEyes.sprite = portraits[8]; // closed
                dialogPortraitEyes.enabled = true;
                if (doDoubleBlink)
                {
                    dialogPortraitEyebrows.sprite = portraits[12];
                    dialogPortraitEyebrows.enabled = true;
                }
            }
        }

        // Any layer whose sprite ended up null is disabled. An enabled Image with no sprite would
        // draw a plain white rectangle.
        if (dialogPortrait.sprite == null)
        {
            dialogPortrait.enabled = false;
        }
        if (dialogPortraitEyes.sprite == null)
        {
            dialogPortraitEyes.enabled = false;
        }
        if (dialogPortraitMouth.sprite == null)
        {
            dialogPortraitMouth.enabled = false;
        }
        if (dialogPortraitEyebrows.sprite == null)
        {
            dialogPortraitEyebrows.enabled = false;
        }
        if (dialogPortraitExtra.sprite == null)
        {
            dialogPortraitExtra.enabled = false;
        }
    }

    private void HandleYukiSquashedSpecialCase(MessageModel msg, Sprite[] portraits)
    {
        // The base sprite alternates between entries 0 and 1 every 4 frames.
        if (msg.currentFrame % 8 < 4)
        {
            dialogPortrait.sprite = portraits[0];
        }
        else
        {
            dialogPortrait.sprite = portraits[1];
        }

        if (msg.expression == "AAA")
        {
            dialogPortraitMouth.sprite = portraits[4];
        }
        else
        {
            if (msg.currentCharacter >= msg.msg.Length)
            {
                dialogPortraitMouth.sprite = portraits[3];
            }
            else
            {
                // While text is being revealed, the mouth walks entries 2–5, one step per 4
                // frames. Once revealed it holds entry 3, and expression "AAA" forces entry 4
                // throughout.
                int frame = ((msg.currentFrame / 4) % 4);
                dialogPortraitMouth.sprite = portraits[frame + 2];
            }
        }

        if (msg.currentFrame % 64 < 4)
        {
            dialogPortraitEyes.sprite = portraits[6];
        }
        else if (msg.currentFrame % 64 < 8)
        {
            dialogPortraitEyes.sprite = portraits[7];
        }
        else if (msg.currentFrame % 64 < 12)
        {
            dialogPortraitEyes.sprite = portraits[8];
        }

        dialogPortraitMouth.enabled = true;
        dialogPortrait.enabled = true;
        // Eyes appear only in the first 12 frames of each 64-frame loop, stepping through entries
        // 6, 7 and 8. For the rest of the loop the eye sprite is stale but hidden.
        dialogPortraitEyes.enabled = msg.currentFrame % 64 < 12;
        dialogPortraitEyebrows.enabled = false;
        dialogPortraitExtra.enabled = false;
    }

    private void HandleKimToySpecialCase(MessageModel msg, Sprite[] portraits)
    {
        // The base sprite walks entries 0–3, one per 4 frames, in a 16-frame loop.
        if (msg.currentFrame % 16 < 4)
        {
            dialogPortrait.sprite = portraits[0];
        }
        else if (msg.currentFrame % 16 < 8)
        {
            dialogPortrait.sprite = portraits[1];
        }
        else if (msg.currentFrame % 16 < 12)
        {
            dialogPortrait.sprite = portraits[2];
        }
        else
        {
            dialogPortrait.sprite = portraits[3];
        }

        // The mouth is drawn only while base entry 0 is on screen. While text is being revealed it
        // picks entries 4–7 by (frame/16) % 4, so it changes once per loop. Once revealed it holds
        // entry 6.
        if (msg.currentFrame % 16 < 4)
        {
            dialogPortraitMouth.enabled = true;
            if (msg.currentCharacter >= msg.msg.Length)
            {
                dialogPortraitMouth.sprite = portraits[6];
            }
            else
            {
                int frame = ((msg.currentFrame / 16) % 4);
                dialogPortraitMouth.sprite = portraits[frame + 4];
            }
        }
        else
        {
            dialogPortraitMouth.enabled = false;
        }

        dialogPortrait.enabled = true;
        dialogPortraitEyes.enabled = false;
        dialogPortraitEyebrows.enabled = false;
        dialogPortraitExtra.enabled = false;
    }

    private void UpdateInstructionText(GameMaster gm)
    {
        // With no instruction, a visible caption fades out at 2.5 alpha per second and is disabled
        // at 0, which takes 0.4 s from full. The timer is reset so the next instruction starts its
        // pulse at the low point.
        if (gm.level.instructionMessage == null || gm.level.instructionMessage == string.Empty)
        {
            if (instructionText.enabled)
            {
                Color c = instructionText.color;
                c.a -= Time.deltaTime * 2.5f;
                instructionText.color = c;
                if (c.a <= 0)
                {
                    instructionText.enabled = false;
                }
            }
            else
            {
                instructionText.enabled = false;
            }

            InstructionTimer = 0;
        }
        else
        {
            instructionText.enabled = true;

            // The timer counts down and wraps to 0.4 when it reaches 0, so the pulse repeats every
            // 0.4 s.
            InstructionTimer -= Time.deltaTime;
            if (InstructionTimer <= 0)
            {
                InstructionTimer = 0.4f;
            }

            // While instructionMessageWait is positive the caption stays enabled but empty, so it
            // keeps pulsing without text.
            if (gm.level.instructionMessageWait <= 0)
            {
                instructionText.text = gm.level.instructionMessage;
            }
            else
            {
                instructionText.text = string.Empty;
            }

            Color instructionColor = instructionText.color;
            // Alpha moves between 0.5 and 1: the timer falling from 0.4 to 0.2 raises it from 0.5
            // to 1, and falling from 0.2 to 0 lowers it back. Example: timer 0.3 gives 1 - 0.25 =
            // 0.75, and timer 0.1 gives 0.5 + 0.25 = 0.75.
            if (InstructionTimer < 0.2f)
            {
                instructionColor.a = 0.5f + (InstructionTimer / 0.20f) / 2;
            }
            else
            {
                instructionColor.a = 1.0f - ((InstructionTimer - 0.2f) / 0.2f) / 2;
            }
            instructionText.color = instructionColor;
        }
    }

    private void UpdateLocationNameText(GameMaster gm)
    {
        // When the name is cleared, the caption fades out at 1 alpha per second and the timer is
        // zeroed. If a name returns before the fade ends, the caption is still enabled, so the
        // timer is not set back to 1 and the name appears at full alpha at once.
        if (gm.level.locationNameMessage == null || gm.level.locationNameMessage == string.Empty)
        {
            if (locationNameText.enabled)
            {
                Color c = locationNameText.color;
                c.a -= Time.deltaTime * 1.0f;
                locationNameText.color = c;
                if (c.a <= 0)
                {
                    locationNameText.enabled = false;
                }
            }
            else
            {
                locationNameText.enabled = false;
            }

            LocationNameTimer = 0;
        }
        else
        {
            // A fresh appearance starts the timer at 1. It loses 0.5 per second, so alpha = 1 -
            // timer rises from 0 to 1 over two seconds and then stays at 1.
            if (locationNameText.enabled == false)
            {
                LocationNameTimer = 1;
            }
            locationNameText.enabled = true;

            LocationNameTimer -= Time.deltaTime * 0.5f;

            locationNameText.text = gm.level.locationNameMessage;
            Color locationNameColor = locationNameText.color;
            if (LocationNameTimer > 0)
            {
                locationNameColor.a = 1.0f - LocationNameTimer;
            }
            else
            {
                locationNameColor.a = 1.0f;
            }
            locationNameText.color = locationNameColor;
        }
    }

    private void UpdateCreditsText(GameMaster gm)
    {
        // The captions hide and reset when credits are off, the index is outside
        // CreditsModule.credits, or the index has changed. A change therefore costs one hidden
        // frame, during which PrevCreditCount catches up and the slide starts over.
        if (gm.gameData.creditsOn == false || gm.gameData.currentCredit < 0 || gm.gameData.currentCredit >= CreditsModule.credits.Count || gm.gameData.currentCredit != PrevCreditCount)
        {
            credits1Text.enabled = false;
            credits2Text.enabled = false;

            CreditsTimer = 0;
            PrevCreditCount = gm.gameData.currentCredit;

            Vector2 p = credits1Text.rectTransform.anchoredPosition;
            p.x = -328;
            credits1Text.rectTransform.anchoredPosition = p;

            p = credits2Text.rectTransform.anchoredPosition;
            p.x = -328;
            credits2Text.rectTransform.anchoredPosition = p;
        }
        else
        {
            credits1Text.enabled = true;
            credits2Text.enabled = true;

            // Entry [1] goes to the first caption and entry [0] to the second.
            credits1Text.text = CreditsModule.credits[gm.gameData.currentCredit][1];
            credits2Text.text = CreditsModule.credits[gm.gameData.currentCredit][0];

            CreditsTimer += Time.deltaTime * 0.5f;

            Color c = credits1Text.color;
            // The timer runs at half speed: alpha ramps 0→1 over the first 2 s, holds until 5 s
            // (timer 2.5), fades to 0 by 7 s (timer 3.5), and stays 0 after that.
            if (CreditsTimer < 1)
            {
                c.a = CreditsTimer;
            }
            else if (CreditsTimer < 2.5f)
            {
                c.a = 1;
            }
            else if (CreditsTimer < 3.5f)
            {
                c.a = 1.0f - (CreditsTimer - 2.5f);
            }
            else
            {
                c.a = 0;
            }

            credits1Text.color = c;
            credits2Text.color = c;

            Vector2 p = credits1Text.rectTransform.anchoredPosition;
            // The two captions drift in opposite directions at 30 units per timer unit and cross
            // at x = -328 when the timer is 1. Example: at 0 they sit at -358 and -298, and at 3.5
            // at -253 and -403.
            p.x = -328 + CreditsTimer * 30 - 30;
            credits1Text.rectTransform.anchoredPosition = p;

            p = credits2Text.rectTransform.anchoredPosition;
            p.x = -328 - CreditsTimer * 30 + 30;
            credits2Text.rectTransform.anchoredPosition = p;
        }
    }

    public void UpdateQueryMenu(GameMaster gm)
    {
        // Level-owned menu panels are hidden each frame before the level menu's view updates. A
        // panel stays visible only if that view update turns it back on.
        levelQueryMenu.SetActive(false);
        libraryMenu.SetActive(false);
        libraryReaderMenu.SetActive(false);
        musicianMenu.SetActive(false);
        slotMachine.SetActive(false);

        if (gm.level.levelMenu != null)
        {
            gm.level.levelMenu.GetView().Update();
        }
    }

    private void UpdateBossHealthMeter(GameMaster gm)
    {
        if (gm.level == null || gm.level.bossHealthBarTarget == null)
        {
            bossHealthMeter.SetActive(false);
        }
        else
        {
            bossHealthMeter.SetActive(true);

            // The portrait index comes from the boss target and indexes
            // spriteManager.bossPortraits directly. Index 10 alone is drawn 20 units lower.
            int portrait = gm.level.bossHealthBarTarget.GetBossPortraitIndex();
            bossHealthMeterPortrait.sprite = gm.spriteManager.bossPortraits[portrait];
            if (portrait == 10) // special case
            {
                bossHealthMeterPortrait.rectTransform.anchoredPosition = new Vector2(bossHealthMeterPortrait.rectTransform.anchoredPosition.x, 130.1006f);
            }
            else
            {
                bossHealthMeterPortrait.rectTransform.anchoredPosition = new Vector2(bossHealthMeterPortrait.rectTransform.anchoredPosition.x, 150.1006f);
            }

            float maxHealthRatio = 100;
            float width = 833;
            float startPixelChris = -592;
            float frameOffset = 0.041f;

            // draw empty farther back if we have a full chris - don't let it be overlapped by the plus sign in the heart busted frame
            float maxHeartRatio = (gm.level.bossHealthBarTarget.maxHp + frameOffset) / (maxHealthRatio + frameOffset);
            // The boss bar uses the player meter's ratio scheme on a 100-point scale across 833
            // pixels, with a 0.041 offset. As on the player meter, hp below 1 drops the offset so
            // 0 hp reads as an empty bar.
            float currentHeartRatio = (gm.level.bossHealthBarTarget.hp + frameOffset) / (maxHealthRatio + frameOffset);
            if (gm.level.bossHealthBarTarget.hp < 1)
            {
                currentHeartRatio = gm.level.bossHealthBarTarget.hp / (maxHealthRatio + frameOffset);
            }

            // Empty and glow share the max-hp ratio. Example: maxHp 100 gives a ratio of 1 and a
            // fill of 1.041. hp 50 gives about 0.5002 and a fill of about 0.541.
            bossHealthMeterEmpty.fillAmount = maxHeartRatio + frameOffset;
            bossHealthMeterGlow.fillAmount = maxHeartRatio + frameOffset;
            bossHealthMeterFull.fillAmount = currentHeartRatio + frameOffset;

            Vector2 position = bossHealthMeterEmpty.rectTransform.anchoredPosition;
            // Unlike the player meter, missing width is added, so a shorter bar shifts right.
            // Example: at ratio 0.5002, x ≈ -592 + 833*0.4998 ≈ -175.7.
            position.x = startPixelChris + width * (1 - maxHeartRatio);
            bossHealthMeterEmpty.rectTransform.anchoredPosition = position;

            position = bossHealthMeterGlow.rectTransform.anchoredPosition;
            position.x = startPixelChris + width * (1 - maxHeartRatio);
            bossHealthMeterGlow.rectTransform.anchoredPosition = position;

            position = bossHealthMeterFull.rectTransform.anchoredPosition;
            position.x = startPixelChris + width * (1 - currentHeartRatio);
            bossHealthMeterFull.rectTransform.anchoredPosition = position;
        }
    }

    public void UpdatePauseMenu(GameMaster gm, MenuModel menuModel)
    {
        // The three menu containers are switched on so their child panels can be active in the
        // hierarchy. Every known panel is then hidden before the menu model's view shows its own.
        gm.MenuSystem.SetActive(true);
        inventoryMenu.SetActive(false);
        pauseMenu.SetActive(false);
        yesNoQueryMenu.SetActive(false);
        videoMenu.SetActive(false);
        audioMenu.SetActive(false);
        controlsMenu.SetActive(false);
        inventoryReaderMenu.SetActive(false);
        gm.WorldMapMenus.SetActive(true);
        gm.TitleScreenMenus.SetActive(true);
        gameModeMenu.SetActive(false);
        difficultyMenu.SetActive(false);
        gameSlotMenu.SetActive(false);
        optionsMenu.SetActive(false);
        logoMenu.SetActive(false);
        worldMapQueryMenu.SetActive(false);

        // With a null menu model the containers stay on but every panel is hidden.
        if (menuModel != null)
        {
            menuModel.GetView().Update();
        }
    }

    private void UpdateHUDVisibility(GameMaster gm)
    {
        // Runs after the individual updaters, so hideHUD overrides all enables they made for the
        // portrait, hearts, cookies, balloons and magic.
        if (gm.level.hideHUD)
        {
            healthPortrait.SetActive(false);
            healthMeter.SetActive(false);
            cookieCounter.enabled = false;
            cookieCounterText.enabled = false;
            for (int i = 0; i < 10; i++)
            {
                balloonMeters[i].SetActive(false);
            }
            magicIcon.SetActive(false);
            magicMeter.SetActive(false);
        }
        else
        {
            // When not hidden, only the portrait and health meter are set here. The other elements
            // keep the state their own updaters gave them.
            healthPortrait.SetActive(gm.SHOW_HUD);
            healthMeter.SetActive(gm.SHOW_HUD);
        }
    }

    public void ActivateInventoryMenuToPreventLaterSlowness()
    {
        // Turning the inventory menu on and off once makes Unity run its components'
        // first-activation work now, at a moment the caller chooses, instead of the first time the
        // player opens it.
        if (!hasInventoryMenuEverBeenActive)
        {
            hasInventoryMenuEverBeenActive = true;
            inventoryMenu.SetActive(true);
            inventoryMenu.SetActive(false);
        }
    }

    //Returns 'true' if we touched or hovering on Unity UI element.
    public static bool IsPointerOverUIObject()
    {
        // Builds a pointer event at the current mouse position on the active EventSystem and asks
        // every raycaster registered with it for hits. EventSystem.current must exist when this is
        // called.
        UnityEngine.EventSystems.PointerEventData eventDataCurrentPosition = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        // Any hit counts, from any registered raycaster, without checking which object or layer
        // was hit.
        return results.Count > 0;
    }
}
