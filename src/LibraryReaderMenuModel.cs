/*
 * Splits a text into pages that fit an on-screen Text box and lets the player flip through them
 * with Prev, Close and Next footer buttons. The model holds the page list, the current page index
 * and the highlighted button. The nested view reads those fields on each Update to fill the title,
 * page text and button colors and to place the cursor. GetPagesFromText reads the view's pageText,
 * so it creates the view through GetView if there is none. It must run before the view's first
 * Update, which indexes curPages at pageIndex and throws on an empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LibraryReaderMenuModel : MenuModel
{
    /// <summary>
    /// The declared order matters: OnLeftKey and OnRightKey step through these values by comparing
    /// and incrementing, and wrap from PREV to NEXT and back.
    /// </summary>
    public enum Selection
    {
        PREV,
        CLOSE,
        NEXT
    }

    public Selection selection = Selection.CLOSE;
    /// <summary>
    /// One localization key per volume; GetSkyBookPages indexes this list directly, so volumeIndex
    /// must be 0 through 7.
    /// </summary>
    public static List<string> skyBook =
        new List<string>()
        {
            "SKYBOOK.WESTON.JAMES",
            "SKYBOOK.JOSEPH.LALONDE",
            "SKYBOOK.SMOG.MONSTER",
            "SKYBOOK.GRIGORIY.PETRESCU",
            "SKYBOOK.EL.DOCTOR.PINGUINO",
            "SKYBOOK.YUKI.SATOKA",
            "SKYBOOK.LARGE.URCHIN",
            "SKYBOOK.ANDREW.WEISS"
        };

    /// <summary>
    /// Page of curPages shown by the view; OnConfirm only moves it within 0 to Count - 1.
    /// </summary>
    private int pageIndex;
    private List<string> curPages = new List<string>();
    private string title;
    /// <summary>
    /// Invoked both on cancel and on confirming CLOSE.
    /// </summary>
    private System.Action onCancel;
    /// <summary>
    /// Created on first pagination and reused by later calls.
    /// </summary>
    private TextGenerator textGenerator;

    public LibraryReaderMenuModel(GameMaster gm, System.Action onCancel, string title) : base(gm)
    {
        this.onCancel = onCancel;
        this.pageIndex = 0;
        this.title = title;
    }

    public void GetSkyBookPages(int volumeIndex)
    {
        string text = Util.Localize(skyBook[volumeIndex]);
        GetPagesFromText(text);
    }

    public void GetPagesFromText(string text)
    {
        var textComponent = ((LibraryReaderMenuView)GetView()).pageText;
        if (textGenerator == null) textGenerator = new TextGenerator();
        curPages.Clear();

        // Each pass lays out all the remaining text in the box and takes whole lines from its
        // start to make one page, then drops those characters and repeats until nothing is left.
        while (text.Length > 0)
        {
            string curText = string.Empty;
            float curHeight = 0f;
            // The box's sizeDelta is passed as the generation extents, so lines wrap at the same
            // width as the displayed text.
            textGenerator.Populate(text, textComponent.GetGenerationSettings(textComponent.rectTransform.sizeDelta));
            for (int i = 0; i < textGenerator.lineCount; i++)
            {
                int start = textGenerator.lines[i].startCharIdx;
                // The last line runs to the end of the text; every other line ends where the next
                // one starts, so trailing spaces and newlines stay in the page.
                int end = text.Length;
                float height = textGenerator.lines[i].height;
                if (i < textGenerator.lineCount - 1)
                {
                    end = textGenerator.lines[i + 1].startCharIdx;
                }
                string line = text.Substring(start, end - start);
                curText += line;
                curHeight += height;
                // The check runs after the line is added, so the line that pushes the height past
                // the box stays on this page, and i >= 7 caps a page at eight lines; for example,
                // 20 laid-out lines that fit by height give pages of 8, 8 and 4 lines.
                if (curHeight > textComponent.rectTransform.sizeDelta.y || i >= 7)
                {
                    break;
                }
            }

            // Removes the characters just paged; when the page took everything, the text is
            // emptied so the loop ends.
            if (text.Length > curText.Length)
            {
                text = text.Substring(curText.Length);
            }
            else
            {
                text = string.Empty;
            }

            curPages.Add(curText);
        }
    }

    /// <summary>
    /// Builds the view once and returns the same instance afterwards.
    /// </summary>
    public override MenuView GetView()
    {
        if (this.view == null)
        {
            this.view = new LibraryReaderMenuView(this);
        }
        return this.view;
    }

    public override void OnCancel()
    {
        onCancel();
    }

    /// <summary>
    /// PREV and NEXT play the confirm sound even at the first or last page, where the index does
    /// not change.
    /// </summary>
    public override void OnConfirm()
    {
        if (selection == Selection.CLOSE)
        {
            onCancel();
        }
        else if (selection == Selection.PREV)
        {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
            if (pageIndex > 0) pageIndex--;
        }
        else if (selection == Selection.NEXT)
        {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
            if (pageIndex < curPages.Count - 1) pageIndex++;
        }
    }

    /// <summary>
    /// Vertical input has no effect in this menu.
    /// </summary>
    public override void OnDownKey()
    {

    }

    /// <summary>
    /// Moves the highlight one button left, wrapping from PREV to NEXT; a click sounds either way.
    /// </summary>
    public override void OnLeftKey()
    {
        if (selection > Selection.PREV)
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

    /// <summary>
    /// Mirror of OnLeftKey: moves right, wrapping from NEXT to PREV.
    /// </summary>
    public override void OnRightKey()
    {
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
    /// The constructor activates the menu root before looking up its children, because
    /// GameObject.Find only returns active objects.
    /// </summary>
    public class LibraryReaderMenuView : MenuView
    {
        LibraryReaderMenuModel model;
        private Image cursor;
        public Text pageText;
        private Text prevText, nextText, titleText, footerText;

        public LibraryReaderMenuView(LibraryReaderMenuModel model)
        {
            model.gm.uiManager.libraryReaderMenu.SetActive(true);
            cursor = GameObject.Find("LibraryReaderMenuCursor").GetComponent<Image>();
            prevText = GameObject.Find("LibraryReaderMenuPrevFooterText").GetComponent<Text>();
            nextText = GameObject.Find("LibraryReaderMenuNextFooterText").GetComponent<Text>();
            footerText = GameObject.Find("LibraryReaderMenuFooterText").GetComponent<Text>();
            titleText = GameObject.Find("LibraryReaderMenuHeaderText").GetComponent<Text>();
            pageText = GameObject.Find("LibraryReaderMenuMainText").GetComponent<Text>();
            this.model = model;
        }

        public override void Update()
        {
            model.gm.uiManager.libraryReaderMenu.SetActive(true);
            Color goldColor;
            // Page buttons that can move are drawn in this parsed color; a button with no page in
            // its direction is grayed.
            ColorUtility.TryParseHtmlString("#C8E7ECFF", out goldColor);

            titleText.text = model.title;
            pageText.text = model.curPages[model.pageIndex];
            prevText.text = Util.Localize("PREV.PAGE");
            nextText.text = Util.Localize("NEXT.PAGE");
            footerText.text = Util.Localize("CLOSE");

            if (model.pageIndex > 0)
            {
                prevText.color = goldColor;
            }
            else
            {
                prevText.color = Color.gray;
            }
            if (model.pageIndex < model.curPages.Count - 1)
            {
                nextText.color = goldColor;
            }
            else
            {
                nextText.color = Color.gray;
            }


            // The cursor starts from its current position, and all three buttons share one y, so
            // only x differs by selection.
            Vector2 cursorPos = cursor.rectTransform.anchoredPosition;

            if (model.selection == Selection.CLOSE)
            {
                cursorPos.x = -161.5f;
                cursorPos.y = -285;
            }
            else if (model.selection == Selection.PREV)
            {
                cursorPos.x = -563;
                cursorPos.y = -285;
            }
            else if (model.selection == Selection.NEXT)
            {
                cursorPos.x = 268;
                cursorPos.y = -285;
            }

            cursor.rectTransform.anchoredPosition = cursorPos;
        }
    }
}
