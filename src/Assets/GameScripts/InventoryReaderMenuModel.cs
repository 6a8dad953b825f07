/*
 * Splits the localized description of an inventory item into pages that fit the reader's text box,
 * and lets the player flip through them with a Prev / Close / Next footer. A caller builds the
 * model with a title and a cancel callback, then calls GetInventoryInfoPages. That method picks a
 * key from the shared infoPages list, localizes it, passes it through MessageModel.ParseControls
 * and measures it against the view's main text box to fill curPages. The nested view reads the
 * model's title, curPages, pageIndex and selection on every Update, so pages must be loaded before
 * the first Update. Left and right move the footer cursor with wraparound; confirm either leaves
 * through the callback or steps pageIndex within the page count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryReaderMenuModel : MenuModel
{
    private Action onCancel;

    /// <summary>
    /// Shared by every instance. It is indexed by the integer value of
    /// InventoryMenuModel.Selection, so the entry order must follow that enum's order. Entries 21
    /// and 22 are also read directly for the two upgraded cases in GetInventoryInfoPages.
    /// </summary>
    public static List<string> infoPages; 

    /// <summary>
    /// Footer cursor. It starts on CLOSE, so a confirm with no movement closes the reader.
    /// </summary>
    public Selection selection = Selection.CLOSE;
    /// <summary>
    /// Index into curPages of the page on screen; OnConfirm keeps it between 0 and curPages.Count -
    /// 1.
    /// </summary>
    private int pageIndex;
    /// <summary>
    /// Filled by GetPagesFromText and cleared at the start of each call, so loading another item
    /// replaces the previous pages.
    /// </summary>
    private List<string> curPages = new List<string>();
    private string title;
    /// <summary>
    /// Created on the first measurement and reused for every later page.
    /// </summary>
    private TextGenerator textGenerator;

    /// <summary>
    /// Runs once per type load; entries are localization keys, turned into text only when a page
    /// set is built.
    /// </summary>
    static InventoryReaderMenuModel()
    {
        List<string> startingPages = new List<string>();
        startingPages.Add("");
        startingPages.Add("");
        startingPages.Add("");
        startingPages.Add("MOREINFO.TUFFSTUFF");
        startingPages.Add("MOREINFO.UNPOPPABLE");
        startingPages.Add("MOREINFO.INFLATE.DEFLATE");
        startingPages.Add("MOREINFO.FLOAT.FALL");
        startingPages.Add("MOREINFO.STATIC.CLING");
        startingPages.Add("MOREINFO.SUPER.BOUNCE");
        startingPages.Add("MOREINFO.SONIC.BURST.PUNCH");
        startingPages.Add("MOREINFO.DRAW.MAGIC");
        startingPages.Add("MOREINFO.CHARGE.MAGIC");
        startingPages.Add("MOREINFO.MAGIC.COMPASS");
        startingPages.Add("MOREINFO.BREATH.FORCE");
        startingPages.Add("MOREINFO.PUNCH");
        startingPages.Add("MOREINFO.FIREBALL");
        startingPages.Add("MOREINFO.CRYSTAL");
        startingPages.Add("MOREINFO.DEFENSE");
        startingPages.Add("MOREINFO.THUNDER");
        startingPages.Add("MOREINFO.MASABARUNE");
        startingPages.Add("MOREINFO.PROPULSION.KICK");
        startingPages.Add("MOREINFO.AIRBAG.FIST");
        startingPages.Add("MOREINFO.MASTER.BARUNE");
        infoPages = startingPages;
    }

    public InventoryReaderMenuModel(GameMaster gm, Action onCancel, string title) : base(gm)
    {
        this.onCancel = onCancel;
        this.pageIndex = 0;
        this.title = title;
    }

    public void GetInventoryInfoPages(InventoryMenuModel.Selection sel)
    {
        var text = "";
        // Two selections switch to later entries once game data reports the upgrade is known. For
        // example, AIRBAG_FIST with KnowsAirbagFist true reads index 21 ("MOREINFO.AIRBAG.FIST");
        // in every other case the enum value itself is the index.
        if (sel == InventoryMenuModel.Selection.AIRBAG_FIST && gm.gameData.KnowsAirbagFist())
        {
            text = infoPages[21];
        }
        else if (sel == InventoryMenuModel.Selection.MASABARUNE && gm.gameData.KnowsMasterSword())
        {
            text = infoPages[22];
        }
        else
        {
            text = infoPages[(int)sel];
        }
        
        // Localize first, then run MessageModel.ParseControls, and only then measure, so
        // pagination works on the final text that will be shown.
        text = Util.Localize(text);
        text = MessageModel.ParseControls(gm, text);
        
        GetPagesFromText(text);
    }

    /// <summary>
    /// Repeatedly lays out the remaining text in the main text box and takes lines from the top
    /// until the box height is passed or eight lines are taken. The taken characters become one
    /// page and are cut from the front of the text. Each pass lays out only what remains, so line
    /// wrapping is recomputed for every page.
    /// </summary>
    void GetPagesFromText(string text)
    {
        // GetView builds the view on first use, which also activates the reader panel and binds
        // its Text components.
        Text view = ((InventoryReaderMenuView)GetView()).pageText;

        if (textGenerator == null ) 
        {
            textGenerator = new TextGenerator();
        }

        curPages.Clear();

        while (text.Length > 0)
        {
            string partialString = "";
            float textHeight = 0;

            // Layout uses the box's sizeDelta as its extents, so page breaks depend on the text
            // component's current font settings and rect size.
            TextGenerationSettings genSettings = view.GetGenerationSettings(view.rectTransform.sizeDelta);
            textGenerator.Populate(text, genSettings);

            var lineCount = textGenerator.lineCount;

            for (var i = 0; i < lineCount; i++)
            {
                // Each line runs from its start index to the next line's start, or to the end of
                // the text for the last line. Concatenating the lines reproduces an exact prefix
                // of the text, so its length can be used to cut the text below.
                var currLineIndex = textGenerator.lines[i].startCharIdx;
                int nextLineIndex = text.Length;
                float currHeight = textGenerator.lines[i].height;

                if (i < lineCount - 1)
                {
                    nextLineIndex = textGenerator.lines[i + 1].startCharIdx;
                }
                
                string curLine = text.Substring(currLineIndex, nextLineIndex - currLineIndex);
                
                partialString += curLine;
                textHeight += currHeight;
                
                if (textHeight > view.rectTransform.sizeDelta.y || i >= 7)
                {
                    break;
                }
            }

            // Drop the paged prefix; once everything is consumed, the empty string ends the loop.
            if (text.Length > partialString.Length)
            {
                text = text.Substring(partialString.Length);
            }
            else
            {
                text = "";
            }
            
            curPages.Add(partialString); 
        }
    }

    /// <summary>
    /// Creates the view once and returns that same instance afterward.
    /// </summary>
    public override MenuView GetView()
    {
        if (view == null)
            view = new InventoryReaderMenuView(this);

        return view;
    }

    public override void OnCancel()
    {
        // Cancel always leaves through the callback, whatever the cursor is on.
        onCancel();
    }

    public override void OnConfirm()
    {
        // PREV and NEXT play the confirm sound even on the first or last page; in that case
        // pageIndex simply stays where it is.
        if (selection == Selection.CLOSE)
        {
            onCancel();
        }
        else if (selection == Selection.PREV)
        {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
            if (pageIndex > 0)
            {
                pageIndex--;
            }
        }
        else if (selection == Selection.NEXT)
        {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
            if (pageIndex < curPages.Count - 1)
            {
                pageIndex++;
            }
        }
    }

    public override void OnDownKey()
    {
        
    }

    public override void OnLeftKey()
    {
        // Moving left from PREV (0) wraps to NEXT; any other move steps down the order PREV,
        // CLOSE, NEXT.
        if (selection > 0)
        {
            selection--;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
        else
        {
            selection = Selection.NEXT;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
    }

    public override void OnRightKey()
    {
        // Mirror of OnLeftKey: moving right from NEXT wraps to PREV.
        if (selection < Selection.NEXT)
        {
            selection++;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
        else
        {
            selection = Selection.PREV;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
    }

    public override void OnUpKey()
    {
        
    }

    /// <summary>
    /// Declaration order matches the footer from left to right and is relied on by the increments,
    /// decrements and comparisons in the key handlers.
    /// </summary>
    public enum Selection
    {
        PREV,
        CLOSE,
        NEXT
    }
    
    public class InventoryReaderMenuView : MenuView
    {
        private Image cursor;
        private InventoryReaderMenuModel model;
        private Text prevText;
        private Text nextText;
        private Text titleText;
        public Text pageText;

        /// <summary>
        /// The panel is activated before the GameObject.Find lookups because Find returns only
        /// active objects. The footer, header and body objects must exist under these names.
        /// </summary>
        public InventoryReaderMenuView(InventoryReaderMenuModel model)
        {
            model.gm.uiManager.inventoryReaderMenu.SetActive(true);
            cursor = GameObject.Find("InventoryReaderMenuCursor").GetComponent<Image>();
            prevText = GameObject.Find("InventoryReaderMenuPrevFooterText").GetComponent<Text>();
            nextText = GameObject.Find("InventoryReaderMenuNextFooterText").GetComponent<Text>();
            titleText = GameObject.Find("InventoryReaderMenuHeaderText").GetComponent<Text>();
            pageText = GameObject.Find("InventoryReaderMenuMainText").GetComponent<Text>();
            this.model = model;
        }

        public override void Update()
        {
            // Reasserted on each Update.
            model.gm.uiManager.inventoryReaderMenu.SetActive(true);

            Color blue;
            // Highlight for a direction that has another page; a direction without one is drawn
            // gray.
            ColorUtility.TryParseHtmlString("#C8E7ECFF", out blue);
            titleText.text = model.title;
            pageText.text = model.curPages[model.pageIndex];
            // Prev lights up when an earlier page exists and Next when a later one does; with a
            // single page, both are gray.
            if (model.pageIndex > 0)
            {
                prevText.color = blue;
            }
            else
            {
                prevText.color = Color.gray;
            }

            if (model.pageIndex < model.curPages.Count - 1)
            {
                nextText.color = blue;
            }
            else
            {
                nextText.color = Color.gray;
            }
            
            // Only the cursor's anchored position changes; each footer choice has a fixed spot on
            // the same row (y -285).
            Vector2 pos = cursor.rectTransform.anchoredPosition;
            if (model.selection == Selection.CLOSE)
            {
                pos.x = -161.5f;
                pos.y = -285;
            }
            else if (model.selection == Selection.PREV)
            {
                pos.x = -563;
                pos.y = -285;
            }
            else if (model.selection == Selection.NEXT)
            {
                pos.x = 268;
                pos.y = -285;
            }

            cursor.rectTransform.anchoredPosition = pos;
        }
    }
}
