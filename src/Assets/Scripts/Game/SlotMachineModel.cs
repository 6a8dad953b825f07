/*
 * Runs a three-reel slot-machine minigame where each spin costs 7 cookies and pays cookies when
 * all three reels stop on the same value. SlotMachineModel holds a state machine and three reel
 * positions in the range 0 to 5. Its FixedUpdate moves the reels, slows them one at a time as
 * OnConfirm steps through the states, snaps them onto whole stops, plays sounds and settles the
 * payout. Payment goes through a yes/no query whose accept callback is StartPlay, which takes the
 * cost and gives each reel a random speed. The nested SlotMachineView reads the current and
 * previous reel positions each frame and interpolates them to slide fifteen images into place.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SlotMachineModel : MenuModel
{
    /// <summary>
    /// onCancel is stored and called when the player backs out, declines to pay, or has fewer
    /// cookies than one spin costs.
    /// </summary>
    public SlotMachineModel(GameMaster gm, Action onCancel) : base(gm)
    {
        this.onCancel = onCancel;
    }

    /// <summary>
    /// Creates the view on first request and then reuses it, so the view's scene lookups run only
    /// once per model.
    /// </summary>
    public override MenuView GetView()
    {
        if (this.view == null)
        {
            this.view = new SlotMachineModel.SlotMachineView(this);
        }
        return this.view;
    }

    public override void OnCancel()
    {
        this.onCancel();
    }

    /// <summary>
    /// Each confirm press moves the state one step along Reel1 → Reel2 → Reel3 → Waiting. A reel
    /// starts slowing down in FixedUpdate once the state has moved past its own Reel state, so
    /// three presses stop the reels left to right. Presses in AskToPay, Waiting or Payout do
    /// nothing.
    /// </summary>
    public override void OnConfirm()
    {
        if (this.state == SlotMachineModel.State.Reel1)
        {
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            this.state = SlotMachineModel.State.Reel2;
            return;
        }
        if (this.state == SlotMachineModel.State.Reel2)
        {
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            this.state = SlotMachineModel.State.Reel3;
            return;
        }
        if (this.state == SlotMachineModel.State.Reel3)
        {
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            this.state = SlotMachineModel.State.Waiting;
        }
    }

    public override void OnDownKey()
    {
    }

    public override void OnLeftKey()
    {
    }

    public override void OnRightKey()
    {
    }

    public override void OnUpKey()
    {
    }

    /// <summary>
    /// Runs once per fixed step. It opens the payment query while in AskToPay, plays tick sounds as
    /// reels pass stops, slows and snaps reels that are released, moves and wraps all three reels,
    /// then settles a finished spin or counts down the payout display.
    /// </summary>
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // state is never initialised, so it starts at AskToPay, the first enum value, and the
        // first fixed step shows the payment query. The query's accept callback is StartPlay and
        // its decline callback is onCancel.
        if (this.state == SlotMachineModel.State.AskToPay)
        {
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            string insertCookiesPrompt = Util.Localize("INSERT.COOKIES");
            this.gm.level.levelMenu = new LevelYesNoQueryModel(this.gm, insertCookiesPrompt.Replace("{COOKIES}", COOKIE_COST.ToString()), this.StartPlay, this.onCancel)
            {
                showSlots = true
            };
        }
        // The positions from the end of the previous step are kept so that the view can
        // interpolate between the two steps.
        this.prevReel1 = this.reel1;
        this.prevReel2 = this.reel2;
        this.prevReel3 = this.reel3;
        // A reel plays one click each time it comes within 0.05 of a whole number while still
        // faster than the 0.65 crawl speed. The click flag blocks repeats until the reel leaves
        // that band again.
        int roundedReel1 = (int)Math.Round((double)this.reel1);
        if ((double)Math.Abs((float)roundedReel1 - this.reel1) < 0.05f && this.reel1Speed > 0.65f && !this.reel1Click)
        {
            this.reel1Click = true;
            this.gm.soundManager.PlayGlobalSound2(this.gm.soundManager.clickSound, 0.6f, 0.6f, 1.3f, 1.5f);
        }
        int roundedReel2 = (int)Math.Round((double)this.reel2);
        if ((double)Math.Abs((float)roundedReel2 - this.reel2) < 0.05f && this.reel2Speed > 0.65f && !this.reel2Click)
        {
            this.reel2Click = true;
            this.gm.soundManager.PlayGlobalSound2(this.gm.soundManager.clickSound, 0.6f, 0.6f, 1.3f, 1.5f);
        }
        int roundedReel3 = (int)Math.Round((double)this.reel3);
        if ((double)Math.Abs((float)roundedReel3 - this.reel3) < 0.05f && this.reel3Speed > 0.65f && !this.reel3Click)
        {
            this.reel3Click = true;
            this.gm.soundManager.PlayGlobalSound2(this.gm.soundManager.clickSound, 0.6f, 0.6f, 1.3f, 1.5f);
        }
        // Clearing the flag only after the reel leaves the ±0.05 band re-arms the click for the
        // next stop.
        if ((double)Math.Abs((float)roundedReel1 - this.reel1) >= 0.05f)
        {
            this.reel1Click = false;
        }
        if ((double)Math.Abs((float)roundedReel2 - this.reel2) >= 0.05f)
        {
            this.reel2Click = false;
        }
        if ((double)Math.Abs((float)roundedReel3 - this.reel3) >= 0.05f)
        {
            this.reel3Click = false;
        }
        // Reel 1 slows once the state has passed Reel1. Its speed drops by 0.02 per step and is
        // held at 0.65, so a start speed of 5 needs about (5 − 0.65) / 0.02 ≈ 218 steps to reach
        // the crawl.
        if (this.state == SlotMachineModel.State.Reel2 || this.state == SlotMachineModel.State.Reel3 || this.state == SlotMachineModel.State.Waiting)
        {
            if (this.reel1Speed > 0f)
            {
                this.reel1Speed -= 0.02f;
                if (this.reel1Speed < 0.65f)
                {
                    this.reel1Speed = 0.65f;
                }
                // At crawl speed a reel moves 0.65 × 0.02 = 0.013 per step. That is less than the
                // 0.1-wide snap band around each stop, so the reel can't jump past a stop and ends
                // up snapped to the first stop it reaches.
                if (this.reel1Speed <= 0.65f)
                {
                    if ((double)Math.Abs(this.reel1 - 1f) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel1 = 1f;
                        this.reel1Speed = 0f;
                    }
                    else if ((double)Math.Abs(this.reel1 - 2f) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel1 = 2f;
                        this.reel1Speed = 0f;
                    }
                    else if ((double)Math.Abs(this.reel1 - 3f) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel1 = 3f;
                        this.reel1Speed = 0f;
                    }
                    else if ((double)Math.Abs(this.reel1 - 4f) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel1 = 4f;
                        this.reel1Speed = 0f;
                    }
                    else if ((double)Math.Abs(this.reel1 - 5f) < 0.05f || (double)Math.Abs(this.reel1) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel1 = 5f;
                        this.reel1Speed = 0f;
                    }
                }
            }
        }
        // Reel 2 uses the same slow-and-snap rules as reel 1, but it starts slowing only after the
        // second confirm, when the state is Reel3 or Waiting.
        if (this.state == SlotMachineModel.State.Reel3 || this.state == SlotMachineModel.State.Waiting)
        {
            if (this.reel2Speed > 0f)
            {
                this.reel2Speed -= 0.02f;
                if (this.reel2Speed < 0.65f)
                {
                    this.reel2Speed = 0.65f;
                }
                if (this.reel2Speed <= 0.65f)
                {
                    if ((double)Math.Abs(this.reel2 - 1f) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel2 = 1f;
                        this.reel2Speed = 0f;
                    }
                    else if ((double)Math.Abs(this.reel2 - 2f) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel2 = 2f;
                        this.reel2Speed = 0f;
                    }
                    else if ((double)Math.Abs(this.reel2 - 3f) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel2 = 3f;
                        this.reel2Speed = 0f;
                    }
                    else if ((double)Math.Abs(this.reel2 - 4f) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel2 = 4f;
                        this.reel2Speed = 0f;
                    }
                    else if ((double)Math.Abs(this.reel2 - 5f) < 0.05f || (double)Math.Abs(this.reel2) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel2 = 5f;
                        this.reel2Speed = 0f;
                    }
                }
            }
        }
        // Reel 3 slows only in Waiting, after the third confirm, and then snaps with the same
        // ±0.05 bands.
        if (this.state == SlotMachineModel.State.Waiting)
        {
            if (this.reel3Speed > 0f)
            {
                this.reel3Speed -= 0.02f;
                if (this.reel3Speed < 0.65f)
                {
                    this.reel3Speed = 0.65f;
                }
                if (this.reel3Speed <= 0.65f && this.reel3Speed > 0f)
                {
                    if ((double)Math.Abs(this.reel3 - 1f) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel3 = 1f;
                        this.reel3Speed = 0f;
                    }
                    else if ((double)Math.Abs(this.reel3 - 2f) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel3 = 2f;
                        this.reel3Speed = 0f;
                    }
                    else if ((double)Math.Abs(this.reel3 - 3f) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel3 = 3f;
                        this.reel3Speed = 0f;
                    }
                    else if ((double)Math.Abs(this.reel3 - 4f) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel3 = 4f;
                        this.reel3Speed = 0f;
                    }
                    else if ((double)Math.Abs(this.reel3 - 5f) < 0.05f || (double)Math.Abs(this.reel3) < 0.05f)
                    {
                        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineDingSound, 1f, 1f, 1f, 1f, true);
                        this.reel3 = 5f;
                        this.reel3Speed = 0f;
                    }
                }
            }
        }
        // Reels 1 and 3 run downward and reel 2 runs upward. Each moves speed × 0.02 per step, and
        // a stopped reel with speed 0 stays where it is.
        this.reel1 -= this.reel1Speed * 0.02f;
        this.reel2 += this.reel2Speed * 0.02f;
        this.reel3 -= this.reel3Speed * 0.02f;
        // The strip wraps with period 5. prevReel is reset to the wrapped value so that the view
        // does not interpolate across the whole strip for one frame. Example: 0.01 − 0.05 = −0.04
        // becomes 4.96.
        if (this.reel1 < 0f)
        {
            this.reel1 += 5f;
            this.prevReel1 = this.reel1;
        }
        if (this.reel2 > 5f)
        {
            this.reel2 -= 5f;
            this.prevReel2 = this.reel2;
        }
        if (this.reel3 < 0f)
        {
            this.reel3 += 5f;
            this.prevReel3 = this.reel3;
        }
        // The spin ends only when all three speeds are exactly 0, which is set only by a snap.
        // Snapped reels hold exact whole numbers, so the float equality test for a match is
        // reliable.
        if (this.state == SlotMachineModel.State.Waiting)
        {
            if (this.reel1Speed == 0f && this.reel2Speed == 0f && this.reel3Speed == 0f)
            {
                this.state = SlotMachineModel.State.Payout;
                if (this.reel1 == this.reel2 && this.reel2 == this.reel3)
                {
                    // A winning spin keeps the won-cookies message up for 60 fixed steps before
                    // the next payment query.
                    this.AnimationTimer = 60f;
                    this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.fanfareSound, 1f, 1f, 1f, 1f, true);
                    // Payout by matched stop: 1 → 300, 2 → 400, 3 → 500, 4 → 100, and 5 or 0 →
                    // 200.
                    int payout = 0;
                    if (this.reel1 == 1f)
                    {
                        payout = 300;
                    }
                    if (this.reel1 == 2f)
                    {
                        payout = 400;
                    }
                    if (this.reel1 == 3f)
                    {
                        payout = 500;
                    }
                    if (this.reel1 == 4f)
                    {
                        payout = 100;
                    }
                    if (this.reel1 == 5f || this.reel1 == 0f)
                    {
                        payout = 200;
                    }
                    this.gm.level.instructionMessage = Util.Localize("WON.COOKIES").Replace("{COOKIES}", payout.ToString());
                    this.gm.gameData.cookies += payout;
                    // The total is capped at GameData.MAX_COOKIES. Going past the cap also unlocks
                    // an achievement when the Galaxy SDK is initialised.
                    if (this.gm.gameData.cookies > GameData.MAX_COOKIES)
                    {
                        this.gm.gameData.cookies = GameData.MAX_COOKIES;
                        if (GogGalaxyManager.IsInitialized())
                        {
                            // Galaxy errors are caught and logged as warnings, so a failing
                            // achievement call does not stop the payout.
                            try
                            {
                                Galaxy.Api.GalaxyInstance.Stats().SetAchievement("ACH_COOKIE_COLLECTOR");
                                Galaxy.Api.GalaxyInstance.Stats().StoreStatsAndAchievements();
                            }
                            catch (Galaxy.Api.GalaxyInstance.Error reason)
                            {
                                Debug.LogWarning("Achievement failed for reason " + reason);
                            }
                        }
                    }
                    // Any winning spin also unlocks this achievement, again only with an
                    // initialised SDK.
                    if (GogGalaxyManager.IsInitialized())
                    {
                        try
                        {
                            Galaxy.Api.GalaxyInstance.Stats().SetAchievement("ACH_I_CAN_QUIT_ANYTIME_I_WANT_TO");
                            Galaxy.Api.GalaxyInstance.Stats().StoreStatsAndAchievements();
                        }
                        catch (Galaxy.Api.GalaxyInstance.Error reason2)
                        {
                            Debug.LogWarning("Achievement failed for reason " + reason2);
                        }
                    }
                }
                else
                {
                    // A losing spin sets the timer to 0, so the next step's decrement ends Payout
                    // at once and asks for payment again.
                    this.AnimationTimer = 0f;
                }
            }
        }
        else if (this.state == SlotMachineModel.State.Payout)
        {
            // The timer counts fixed steps. When it runs out, the message is cleared and the game
            // returns to AskToPay, or closes through onCancel if the player can't pay the 7
            // cookies for another spin.
            this.AnimationTimer -= 1f;
            if (this.AnimationTimer <= 0f)
            {
                this.gm.level.instructionMessage = null;
                this.state = SlotMachineModel.State.AskToPay;
                if (this.gm.gameData.cookies < COOKIE_COST)
                {
                    this.onCancel();
                }
            }
        }
    }

    /// <summary>
    /// Accept callback of the payment query. It re-checks the balance, makes this model the active
    /// level menu again and starts all three reels spinning. The cost is subtracted only after the
    /// check passes, so the balance never drops below 0 here.
    /// </summary>
    public void StartPlay()
    {
        if (this.gm.gameData.cookies < COOKIE_COST)
        {
            this.onCancel();
            return;
        }
        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.slotMachineLeverSound, 1f, 1f, 1f, 1f, true);
        this.gm.level.levelMenu = this;
        this.state = SlotMachineModel.State.Reel1;
        // Each reel gets its own random start speed between 3.5 and 5. Different speeds and
        // different slow-down times make the reels land on different stops.
        this.reel1Speed = UnityEngine.Random.Range(3.5f, 5f);
        this.reel2Speed = UnityEngine.Random.Range(3.5f, 5f);
        this.reel3Speed = UnityEngine.Random.Range(3.5f, 5f);
        this.gm.gameData.cookies -= COOKIE_COST;
    }

    /// <summary>
    /// Shown in the payment prompt, checked before a spin and again after each payout, and
    /// subtracted when a spin starts.
    /// </summary>
    private const int COOKIE_COST = 7;

    /// <summary>
    /// The current step of the play cycle. It decides which reels are slowing and what OnConfirm
    /// and FixedUpdate do.
    /// </summary>
    private SlotMachineModel.State state;

    /// <summary>
    /// Reel positions on a strip of period 5. Stop values are 1 to 5, and the start value 3 puts
    /// each shortcake image at x 0 in the view.
    /// </summary>
    private float reel1 = 3f;

    private float reel2 = 3f;

    private float reel3 = 3f;

    /// <summary>
    /// Reel positions from the previous fixed step, used only for frame interpolation in the view.
    /// </summary>
    private float prevReel1 = 3f;

    private float prevReel2 = 3f;

    private float prevReel3 = 3f;

    /// <summary>
    /// Reel speeds in strip units per 50 fixed steps, since each step moves speed × 0.02. A speed
    /// of 0 means the reel has stopped on a stop.
    /// </summary>
    private float reel1Speed;

    private float reel2Speed;

    private float reel3Speed;

    /// <summary>
    /// Per-reel flags that allow only one click sound each time a reel passes through a stop band.
    /// </summary>
    private bool reel1Click;

    private bool reel2Click;

    private bool reel3Click;

    /// <summary>
    /// Counts down fixed steps during Payout: 60 after a win, 0 after a loss.
    /// </summary>
    private float AnimationTimer;

    private Action onCancel;

    /// <summary>
    /// Draws the model's reels by placing five images per reel along x at 900 units per strip unit,
    /// and shows the cookie count.
    /// </summary>
    public class SlotMachineView : MenuView
    {
        public SlotMachineView(SlotMachineModel model)
        {
            // The slot machine UI is activated before the lookups because GameObject.Find only
            // returns active objects. Each reel's symbol images are found by name once and cached.
            model.gm.uiManager.slotMachine.SetActive(true);
            this.shakeTop = GameObject.Find("SlotMachineShakeTop").GetComponent<UnityEngine.UI.Image>();
            this.shakeMiddle = GameObject.Find("SlotMachineShakeMiddle").GetComponent<UnityEngine.UI.Image>();
            this.shakeBottom = GameObject.Find("SlotMachineShakeBottom").GetComponent<UnityEngine.UI.Image>();
            this.balloonTop = GameObject.Find("SlotMachineBalloonTop").GetComponent<UnityEngine.UI.Image>();
            this.balloonMiddle = GameObject.Find("SlotMachineBalloonMiddle").GetComponent<UnityEngine.UI.Image>();
            this.balloonBottom = GameObject.Find("SlotMachineBalloonBottom").GetComponent<UnityEngine.UI.Image>();
            this.shortCakeTop = GameObject.Find("SlotMachineShortcakeTop").GetComponent<UnityEngine.UI.Image>();
            this.shortCakeMiddle = GameObject.Find("SlotMachineShortcakeMiddle").GetComponent<UnityEngine.UI.Image>();
            this.shortCakeBottom = GameObject.Find("SlotMachineShortcakeBottom").GetComponent<UnityEngine.UI.Image>();
            this.keyLimeTop = GameObject.Find("SlotMachineKeyLimeTop").GetComponent<UnityEngine.UI.Image>();
            this.keyLimeMiddle = GameObject.Find("SlotMachineKeyLimeMiddle").GetComponent<UnityEngine.UI.Image>();
            this.keyLimeBottom = GameObject.Find("SlotMachineKeyLimeBottom").GetComponent<UnityEngine.UI.Image>();
            this.floatTop = GameObject.Find("SlotMachineFloatTop").GetComponent<UnityEngine.UI.Image>();
            this.floatMiddle = GameObject.Find("SlotMachineFloatMiddle").GetComponent<UnityEngine.UI.Image>();
            this.floatBottom = GameObject.Find("SlotMachineFloatBottom").GetComponent<UnityEngine.UI.Image>();
            this.cookieCounterText = GameObject.Find("SlotMachineCookieCounterText").GetComponent<Text>();
            this.model = model;
        }

        /// <summary>
        /// Runs once per rendered frame, which can fall between fixed steps. It blends each reel
        /// between its previous and current fixed-step value so the movement stays smooth at any
        /// frame rate.
        /// </summary>
        public override void Update()
        {
            this.model.gm.uiManager.slotMachine.SetActive(true);
            // Time since the last fixed step divided by the fixed step length gives a blend
            // factor. Example: 0.01 s after a 0.02 s step gives 0.5, the midpoint of prevReel and
            // reel.
            float timeSinceFixedStep = Time.time - Time.fixedTime;
            float reel1Position = Mathf.Lerp(this.model.prevReel1, this.model.reel1, timeSinceFixedStep / Time.fixedDeltaTime);
            float reel2Position = Mathf.Lerp(this.model.prevReel2, this.model.reel2, timeSinceFixedStep / Time.fixedDeltaTime);
            float reel3Position = Mathf.Lerp(this.model.prevReel3, this.model.reel3, timeSinceFixedStep / Time.fixedDeltaTime);
            // Every image maps reel position plus its own offset to x = value × 900 − 2700. The
            // value is shifted by 5 whenever it leaves 0 to 5, so every image stays within −2700
            // to 1800. Example: reel 1.5 puts this image at (1.5 + 3) × 900 − 2700 = 1350 instead
            // of −2250.
            float shakeTopX = (reel1Position - 2f) * 900f - 2700f;
            if (reel1Position - 2f < 0f)
            {
                shakeTopX = (reel1Position + 3f) * 900f - 2700f;
            }
            this.shakeTop.rectTransform.anchoredPosition = new Vector2(shakeTopX, this.shakeTop.rectTransform.anchoredPosition.y);
            float shakeMiddleX = (reel2Position - 2f) * 900f - 2700f;
            if (reel2Position - 2f < 0f)
            {
                shakeMiddleX = (reel2Position + 3f) * 900f - 2700f;
            }
            this.shakeMiddle.rectTransform.anchoredPosition = new Vector2(shakeMiddleX, this.shakeMiddle.rectTransform.anchoredPosition.y);
            float shakeBottomX = (reel3Position - 2f) * 900f - 2700f;
            if (reel3Position - 2f < 0f)
            {
                shakeBottomX = (reel3Position + 3f) * 900f - 2700f;
            }
            this.shakeBottom.rectTransform.anchoredPosition = new Vector2(shakeBottomX, this.shakeBottom.rectTransform.anchoredPosition.y);
            // With offset −1 this image is at x 0 when the reel is at 4. With offset −2 the
            // previous image is at x 0 at stop 5, and the shortcake below is at x 0 at stop 3.
            float balloonTopX = (reel1Position - 1f) * 900f - 2700f;
            if (reel1Position - 1f < 0f)
            {
                balloonTopX = (reel1Position + 4f) * 900f - 2700f;
            }
            this.balloonTop.rectTransform.anchoredPosition = new Vector2(balloonTopX, this.balloonTop.rectTransform.anchoredPosition.y);
            float balloonMiddleX = (reel2Position - 1f) * 900f - 2700f;
            if (reel2Position - 1f < 0f)
            {
                balloonMiddleX = (reel2Position + 4f) * 900f - 2700f;
            }
            this.balloonMiddle.rectTransform.anchoredPosition = new Vector2(balloonMiddleX, this.balloonMiddle.rectTransform.anchoredPosition.y);
            float balloonBottomX = (reel3Position - 1f) * 900f - 2700f;
            if (reel3Position - 1f < 0f)
            {
                balloonBottomX = (reel3Position + 4f) * 900f - 2700f;
            }
            this.balloonBottom.rectTransform.anchoredPosition = new Vector2(balloonBottomX, this.balloonBottom.rectTransform.anchoredPosition.y);
            // No wrap is needed here because the reel value itself stays within 0 to 5.
            float shortCakeTopX = reel1Position * 900f - 2700f;
            this.shortCakeTop.rectTransform.anchoredPosition = new Vector2(shortCakeTopX, this.shortCakeTop.rectTransform.anchoredPosition.y);
            float shortCakeMiddleX = reel2Position * 900f - 2700f;
            this.shortCakeMiddle.rectTransform.anchoredPosition = new Vector2(shortCakeMiddleX, this.shortCakeMiddle.rectTransform.anchoredPosition.y);
            float shortCakeBottomX = reel3Position * 900f - 2700f;
            this.shortCakeBottom.rectTransform.anchoredPosition = new Vector2(shortCakeBottomX, this.shortCakeBottom.rectTransform.anchoredPosition.y);
            // With offset +1 this image wraps by −5 at the top end and is at x 0 at stop 2. The
            // float images below, with offset +2, are at x 0 at stop 1.
            float keyLimeTopX = (reel1Position + 1f) * 900f - 2700f;
            if (reel1Position + 1f > 5f)
            {
                keyLimeTopX = (reel1Position - 4f) * 900f - 2700f;
            }
            this.keyLimeTop.rectTransform.anchoredPosition = new Vector2(keyLimeTopX, this.keyLimeTop.rectTransform.anchoredPosition.y);
            float keyLimeMiddleX = (reel2Position + 1f) * 900f - 2700f;
            if (reel2Position + 1f > 5f)
            {
                keyLimeMiddleX = (reel2Position - 4f) * 900f - 2700f;
            }
            this.keyLimeMiddle.rectTransform.anchoredPosition = new Vector2(keyLimeMiddleX, this.keyLimeMiddle.rectTransform.anchoredPosition.y);
            float keyLimeBottomX = (reel3Position + 1f) * 900f - 2700f;
            if (reel3Position + 1f > 5f)
            {
                keyLimeBottomX = (reel3Position - 4f) * 900f - 2700f;
            }
            this.keyLimeBottom.rectTransform.anchoredPosition = new Vector2(keyLimeBottomX, this.keyLimeBottom.rectTransform.anchoredPosition.y);
            float floatTopX = (reel1Position + 2f) * 900f - 2700f;
            if (reel1Position + 2f > 5f)
            {
                floatTopX = (reel1Position - 3f) * 900f - 2700f;
            }
            this.floatTop.rectTransform.anchoredPosition = new Vector2(floatTopX, this.floatTop.rectTransform.anchoredPosition.y);
            float floatMiddleX = (reel2Position + 2f) * 900f - 2700f;
            if (reel2Position + 2f > 5f)
            {
                floatMiddleX = (reel2Position - 3f) * 900f - 2700f;
            }
            this.floatMiddle.rectTransform.anchoredPosition = new Vector2(floatMiddleX, this.floatMiddle.rectTransform.anchoredPosition.y);
            float floatBottomX = (reel3Position + 2f) * 900f - 2700f;
            if (reel3Position + 2f > 5f)
            {
                floatBottomX = (reel3Position - 3f) * 900f - 2700f;
            }
            this.floatBottom.rectTransform.anchoredPosition = new Vector2(floatBottomX, this.floatBottom.rectTransform.anchoredPosition.y);
            // The counter adds provisionalCookies to the saved cookie balance and is redrawn every
            // frame, so a payout or a spin's cost shows at once.
            int cookieCount = this.model.gm.gameData.cookies + this.model.gm.gameData.provisionalCookies;
            this.cookieCounterText.text = cookieCount.ToString() + " x";
        }

        private SlotMachineModel model;

        private UnityEngine.UI.Image shakeTop;

        private UnityEngine.UI.Image shakeMiddle;

        private UnityEngine.UI.Image shakeBottom;

        private UnityEngine.UI.Image balloonTop;

        private UnityEngine.UI.Image balloonMiddle;

        private UnityEngine.UI.Image balloonBottom;

        private UnityEngine.UI.Image shortCakeTop;

        private UnityEngine.UI.Image shortCakeMiddle;

        private UnityEngine.UI.Image shortCakeBottom;

        private UnityEngine.UI.Image keyLimeTop;

        private UnityEngine.UI.Image keyLimeMiddle;

        private UnityEngine.UI.Image keyLimeBottom;

        private UnityEngine.UI.Image floatTop;

        private UnityEngine.UI.Image floatMiddle;

        private UnityEngine.UI.Image floatBottom;

        private Text cookieCounterText;
    }

    /// <summary>
    /// Play cycle: AskToPay shows the payment query. In Reel1, Reel2 and Reel3 the named reel is
    /// the next one a confirm press releases. Waiting lasts until every reel has snapped, and
    /// Payout shows the result until the timer ends.
    /// </summary>
    private enum State
    {
        AskToPay,
        Reel1,
        Reel2,
        Reel3,
        Waiting,
        Payout
    }
}
