/*
 * Shows a yes/no prompt with a query string and moves a two-position cursor with the arrow keys.
 * On confirm it runs the yes or no callback; cancel always runs the no callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelYesNoQueryModel : MenuModel
{
    /// <summary>
    /// Defaults to NO, so confirming straight away takes the no path.
    /// </summary>
    public Selection selection = Selection.NO;
    
    private string query;
    
    private Action onConfirm;
    private Action onCancel;

    /// <summary>
    /// When set, the view also activates the slot machine object on each Update; this class never
    /// turns it off.
    /// </summary>
    public bool showSlots;
    
    public LevelYesNoQueryModel(GameMaster gm, string query, Action onConfirm, Action onCancel) : base(gm)
    {
        this.query = query;
        this.onConfirm = onConfirm;
        this.onCancel = onCancel;
    }

    public override bool DelayInput()
    {
        return true;
    }

    public override MenuView GetView()
    {
        if (view == null)
            view = new LevelYesNoQueryView(this);

        return view;
    }

    public override void OnCancel()
    {
        onCancel();
    }

    public override void OnConfirm()
    {
        if (selection == Selection.YES)
        {
            onConfirm();
        }
        else if (selection == Selection.NO)
        {
            onCancel();
        }
    }

    /// <summary>
    /// Down and Right move toward NO, Up and Left toward YES. There is no wraparound, and the click
    /// sound plays only when the cursor actually moves.
    /// </summary>
    public override void OnDownKey()
    {
        if (selection < Selection.NO)
        {
            selection++;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
    }

    public override void OnLeftKey()
    {
        if (selection > Selection.YES)
        {
            selection--;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
    }

    public override void OnRightKey()
    {
        if (selection < Selection.NO)
        {
            selection++;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
    }

    public override void OnUpKey()
    {
        if (selection > Selection.YES)
        {
            selection--;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
    }

    /// <summary>
    /// YES must come before NO, because the key handlers compare and step these enum values.
    /// </summary>
    public enum Selection
    {
        YES,
        NO
    }
    
    public class LevelYesNoQueryView : MenuView
    {
        private Image cursor;
        private Text queryText;
        private LevelYesNoQueryModel model;

        /// <summary>
        /// The panel is activated before the GameObject.Find lookups, since Find returns only
        /// active objects. The query text is set once here, because query is assigned only in the
        /// model's constructor.
        /// </summary>
        public LevelYesNoQueryView(LevelYesNoQueryModel model)
        {
            model.gm.uiManager.levelQueryMenu.SetActive(true);
            cursor = GameObject.Find("LevelYesNoQueryCursor").GetComponent<Image>();
            queryText = GameObject.Find("LevelYesNoQueryText").GetComponent<Text>();
            this.model = model;
            queryText.text = model.query;
        }

        public override void Update()
        {
            model.gm.uiManager.levelQueryMenu.SetActive(true);

            if (model.showSlots)
            {
                model.gm.uiManager.slotMachine.SetActive(true);
            }
            
            // The cursor switches between two fixed anchored positions on the same row.
            Vector2 pos = cursor.rectTransform.anchoredPosition;
            if (model.selection == Selection.YES)
            {
                pos.x = -470.5f;
                pos.y = -37.5f;
            }
            else if (model.selection == Selection.NO)
            {
                pos.x = -223;
                pos.y = -37.5f;
            }

            cursor.rectTransform.anchoredPosition = pos;
        }
    }
}
