/*
 * Turns the player's axis and button input into calls to a subclass's direction, confirm, cancel
 * and OnY handlers. FixedUpdate must be called every fixed step. Each of the four directions fires
 * once on press, then repeats every 5 steps once it has been held for more than 20. Directions
 * already pushed when the menu is built are blocked until released, so a held stick from the
 * previous screen does not act on the new menu. Subclasses can override DelayInput to hold back
 * input while DelayTimer counts down.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public abstract class MenuModel
{
    public GameMaster gm;
    
    /// <summary>
    /// Per direction, pressed marks that the press was already handled, held counts steps since
    /// then, and blocked ignores a push carried in from construction.
    /// </summary>
    bool downPressed = false;
    bool upPressed = false;
    bool leftPressed = false;
    bool rightPressed = false;
    int downHeld = 0;
    int upHeld = 0;
    int leftHeld = 0;
    int rightHeld = 0;
    bool downBlocked = false;
    bool upBlocked = false;
    bool leftBlocked = false;
    bool rightBlocked = false;

    protected MenuView view;

    public MenuModel(GameMaster gameMaster)
    {
        gm = gameMaster;

        // The gameplay and menu axes are both read, and either beyond ±0.5 counts as a push.
        float v = gm.player.GetAxisRaw("Move Vertical");
        float vMenu = gm.player.GetAxisRaw("Move Vertical Menu");
        float h = gm.player.GetAxisRaw("Move Horizontal");
        float hMenu = gm.player.GetAxisRaw("Move Horizontal Menu");
        
        if (h > 0.5f || hMenu > 0.5f)
        {
            rightBlocked = true;
        }
        if (h < -0.5f || hMenu < -0.5f)
        {
            leftBlocked = true;
        }
        if (v > 0.5f || vMenu > 0.5f)
        {
            upBlocked = true;
        }
        if (v < -0.5f || vMenu < -0.5f)
        {
            downBlocked = true;
        }
    }

    public abstract MenuView GetView();

    public abstract void OnUpKey();

    public abstract void OnDownKey();

    public abstract void OnLeftKey();

    public abstract void OnRightKey();
    
    public abstract void OnConfirm();

    public abstract void OnCancel();

    /// <summary>
    /// Counts down only while DelayInput returns true, in fixed steps: called from FixedUpdate,
    /// Time.deltaTime equals fixedDeltaTime, so each step subtracts 1 and 10 means ten steps.
    /// </summary>
    float DelayTimer = 10;
    public virtual void FixedUpdate()
    {
        if (DelayInput())
        {
            DelayTimer -= Time.deltaTime / Time.fixedDeltaTime;
        }

        #region Key Inputs
        float v = gm.player.GetAxisRaw("Move Vertical");
        float vMenu = gm.player.GetAxisRaw("Move Vertical Menu");
        float h = gm.player.GetAxisRaw("Move Horizontal");
        float hMenu = gm.player.GetAxisRaw("Move Horizontal Menu");

        if (h > 0.5f || hMenu > 0.5f)
        {
            if (!rightBlocked)
            {
                if (!rightPressed)
                {
                    rightPressed = true;
                    // While delayed, a fresh press fires only if the timer has reached zero; the
                    // press is still marked, so it will not fire later unless released and pushed
                    // again.
                    if (!DelayInput() || DelayTimer <= 0)
                        OnRightKey();
                }
                else
                {
                    rightHeld += 1;

                    // held is 1 on the second step, so the first repeat comes at 25 (the first
                    // multiple of 5 above 20), then at 30, 35 and so on; repeats stay off whenever
                    // DelayInput is true, whatever the timer.
                    if (rightHeld > 20 && rightHeld % 5 == 0 && !DelayInput())
                    {
                        OnRightKey();
                    }
                }
            }
        }
        else
        {
            // Releasing clears the block, so the next push counts as a fresh press.
            rightBlocked = false;
            rightPressed = false;
            rightHeld = 0;
        }
        if (h < -0.5f || hMenu < -0.5f)
        {
            if (!leftBlocked)
            {
                if (!leftPressed)
                {
                    leftPressed = true;
                    if (!DelayInput() || DelayTimer <= 0)
                        OnLeftKey();
                }
                else
                {
                    leftHeld += 1;

                    if (leftHeld > 20 && leftHeld % 5 == 0 && !DelayInput())
                    {
                        OnLeftKey();
                    }
                }
            }
        }
        else
        {
            leftBlocked = false;
            leftPressed = false;
            leftHeld = 0;
        }
        if (v > 0.5f || vMenu > 0.5f)
        {
            if (!upBlocked)
            {
                if (!upPressed)
                {                
                    upPressed = true;
                    if (!DelayInput() || DelayTimer <= 0)
                        OnUpKey();
                }
                else
                {
                    upHeld += 1;

                    if (upHeld > 20 && upHeld % 5 == 0 && !DelayInput())
                    {
                        OnUpKey();
                    }
                }
            }
        }
        else
        {
            upBlocked = false;
            upPressed = false;
            upHeld = 0;
        }
        if (v < -0.5f || vMenu < -0.5f)
        {
            if (!downBlocked)
            {
                if (!downPressed)
                {
                    downPressed = true;
                    if (!DelayInput() || DelayTimer <= 0)
                        OnDownKey();
                }
                else
                {
                    downHeld += 1;

                    if (downHeld > 20 && downHeld % 5 == 0 && !DelayInput())
                    {
                        OnDownKey();
                    }
                }
            }
        }
        else
        {
            downBlocked = false;
            downPressed = false;
            downHeld = 0;
        }
        // With mouse control and the pointer over UI, the method returns before the buttons are
        // read, so confirm, cancel and OnY are ignored; direction handling above has already run.
        if (ControlsUtil.GetControllerType(gm, true) == ControllerType.Mouse && UIManager.IsPointerOverUIObject())
        {
            return;
        }
        // Confirm and cancel are checked separately, so both can fire in one step, confirm first.
        if (gm.player.GetButtonDown("Confirm") || gm.player.GetButtonDown("Jump") || gm.player.GetButtonDown("Punch"))
        {
            OnConfirm();
        }
        if (gm.player.GetButtonDown("Cancel") || gm.player.GetButtonDown("Menu"))
        {
            OnCancel();
        }

        if (gm.player.GetButtonDown("Sonic Burst Punch"))
        {
            OnY();
        }

        #endregion
    }

    public virtual void OnY(){
    
    }

    /// <summary>
    /// The base returns false, so DelayTimer is never used unless a subclass overrides this.
    /// </summary>
    public virtual bool DelayInput()
    {
        return false;
    }
}
