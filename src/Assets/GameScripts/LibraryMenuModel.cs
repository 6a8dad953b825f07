/*
 * Runs the library shelf menu: eight book slots in two columns of four, plus a Resume button. A
 * slot opens a reader only when the matching ReturnedSkyBook flag in gameData.global is the string
 * "true". GetLocalizedSelection maps slots to volumes through the localized SKY.BOOK.ORDER list.
 * Both the view's labels and colors and the book opened on confirm go through that mapping, so
 * slot order can differ per language. Opening a book swaps gm.level.levelMenu to a
 * LibraryReaderMenuModel whose cancel callback, ReturnToLibrary, puts this same instance back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LibraryMenuModel : MenuModel
{
    /// <summary>
    /// Called both for Cancel and for confirming Resume.
    /// </summary>
    private Action onCancel;
    /// <summary>
    /// Cursor starts on Resume.
    /// </summary>
    public Selection selection = Selection.RESUME;
    
    public LibraryMenuModel(GameMaster gm, Action onCancel) : base(gm)
    {
        this.onCancel = onCancel;
    }

    public override MenuView GetView()
    {
        if (view == null)
            view = new LibraryMenuView(this);

        return view;
    }

    public override void OnCancel()
    {
        onCancel();
    }
    
    /// <summary>
    /// Passed to each reader as its cancel callback. It reinstalls this same model rather than a
    /// new one, so the cursor position survives a trip into a book.
    /// </summary>
    public void ReturnToLibrary()
    {
        gm.level.levelMenu = this;
        
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
    }

    /// <summary>
    /// SKY.BOOK.ORDER is a comma-separated list of 1-based volume numbers, one per slot in enum
    /// order; the slot's entry minus one is the volume. If the list began "2,1", the VOLUME_J slot
    /// would open VOLUME_L. int.Parse throws on an entry that is not a number, and a slot past the
    /// list's end throws an index error. Only the eight volume slots are ever passed in, never
    /// RESUME.
    /// </summary>
    private Selection GetLocalizedSelection(Selection selection)
    {
        var selectionOrder = Util.Localize("SKY.BOOK.ORDER");
        var sel = selectionOrder.Split(',');
        var index = int.Parse(sel[(int) selection]);
        return (Selection) (index - 1);
    }

    public override void OnConfirm()
    {
        // Resume needs no mapping. Every other slot is translated to a volume first, and all later
        // branches test the translated value, not the cursor slot.
        if (selection == Selection.RESUME)
        {
            onCancel();
        }
        else
        {
            var localizedSelection = GetLocalizedSelection(selection);
            // Each volume branch has the same shape. If its ReturnedSkyBook flag is present and
            // equals "true", it plays the confirm sound, builds a reader titled with the volume's
            // localized name and loads that volume's pages by index (J=0 through W=7, matching the
            // enum). It then makes the reader the level's menu. Otherwise it plays the buzz sound
            // and stays here. A mapped value outside the eight volumes matches no branch, so
            // confirm does nothing.
            if (localizedSelection == Selection.VOLUME_J)
            {
                if (gm.gameData.global.ContainsKey("ReturnedSkyBookJ") && gm.gameData.global["ReturnedSkyBookJ"] == "true")
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
                
                    var libMenu = new LibraryReaderMenuModel(gm, ReturnToLibrary, Util.Localize("VOLUME.J"));
                    libMenu.GetSkyBookPages(0);
                    gm.level.levelMenu = libMenu;
                }
                else
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound);
                }
            }
            else if (localizedSelection == Selection.VOLUME_L)
            {
                if (gm.gameData.global.ContainsKey("ReturnedSkyBookL") && gm.gameData.global["ReturnedSkyBookL"] == "true")
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
                
                    var libMenu = new LibraryReaderMenuModel(gm, ReturnToLibrary, Util.Localize("VOLUME.L"));
                    libMenu.GetSkyBookPages(1);
                    gm.level.levelMenu = libMenu;
                }
                else
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound);
                }
            }
            else if (localizedSelection == Selection.VOLUME_M)
            {
                if (gm.gameData.global.ContainsKey("ReturnedSkyBookM") && gm.gameData.global["ReturnedSkyBookM"] == "true")
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
                
                    var libMenu = new LibraryReaderMenuModel(gm, ReturnToLibrary, Util.Localize("VOLUME.M"));
                    libMenu.GetSkyBookPages(2);
                    gm.level.levelMenu = libMenu;
                }
                else
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound);
                }
                
            }
            else if (localizedSelection == Selection.VOLUME_P1)
            {
                if (gm.gameData.global.ContainsKey("ReturnedSkyBookP1") && gm.gameData.global["ReturnedSkyBookP1"] == "true")
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
                
                    // The two P volumes use range titles (PA-PH, PI-PZ) and page sets 3 and 4.
                    var libMenu = new LibraryReaderMenuModel(gm, ReturnToLibrary, Util.Localize("VOLUME.PA-PH"));
                    libMenu.GetSkyBookPages(3);
                    gm.level.levelMenu = libMenu;
                }
                else
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound);
                }
                
            }
            else if (localizedSelection == Selection.VOLUME_P2)
            {
                if (gm.gameData.global.ContainsKey("ReturnedSkyBookP2") && gm.gameData.global["ReturnedSkyBookP2"] == "true")
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
                
                    var libMenu = new LibraryReaderMenuModel(gm, ReturnToLibrary, Util.Localize("VOLUME.PI-PZ"));
                    libMenu.GetSkyBookPages(4);
                    gm.level.levelMenu = libMenu;
                }
                else
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound);
                }
                
            }
            else if (localizedSelection == Selection.VOLUME_S)
            {
                if (gm.gameData.global.ContainsKey("ReturnedSkyBookS") && gm.gameData.global["ReturnedSkyBookS"] == "true")
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
                
                    var libMenu = new LibraryReaderMenuModel(gm, ReturnToLibrary, Util.Localize("VOLUME.S"));
                    libMenu.GetSkyBookPages(5);
                    gm.level.levelMenu = libMenu;
                }
                else
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound);
                }
                
            }
            else if (localizedSelection == Selection.VOLUME_U)
            {
                if (gm.gameData.global.ContainsKey("ReturnedSkyBookU") && gm.gameData.global["ReturnedSkyBookU"] == "true")
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
                
                    var libMenu = new LibraryReaderMenuModel(gm, ReturnToLibrary, Util.Localize("VOLUME.U"));
                    libMenu.GetSkyBookPages(6);
                    gm.level.levelMenu = libMenu;
                }
                else
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound);
                }
                
            }
            else if (localizedSelection == Selection.VOLUME_W)
            {
                if (gm.gameData.global.ContainsKey("ReturnedSkyBookW") && gm.gameData.global["ReturnedSkyBookW"] == "true")
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
                
                    var libMenu = new LibraryReaderMenuModel(gm, ReturnToLibrary, Util.Localize("VOLUME.W"));
                    libMenu.GetSkyBookPages(7);
                    gm.level.levelMenu = libMenu;
                }
                else
                {
                    gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound);
                }
            }
        }
    }

    /// <summary>
    /// Down walks each column from top to bottom. Resume goes to VOLUME_J without a click, the
    /// bottom of the left column (P1) drops to Resume, and every other slot increments, so VOLUME_W
    /// (7) also reaches Resume (8).
    /// </summary>
    public override void OnDownKey()
    {
        if (selection == Selection.RESUME)
        {
            selection = Selection.VOLUME_J;
        }
        else if (selection == Selection.VOLUME_P1)
        {
            selection = Selection.RESUME;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
        else
        {
            selection++;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
    }

    public override void OnLeftKey()
    {
        // Slots 0 to 3 jump 4 ahead and slots 4 to 7 jump 4 back, toggling between the same row of
        // the two columns; for example, VOLUME_M (2) becomes VOLUME_U (6). Resume ignores the key.
        if (selection >= Selection.VOLUME_J && selection <= Selection.VOLUME_P1)
        {
            selection = (Selection)((int)selection + 4);
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
        else if (selection >= Selection.VOLUME_P2 && selection <= Selection.VOLUME_W)
        {
            selection = (Selection)((int)selection - 4);
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
    }

    /// <summary>
    /// Same column toggle as OnLeftKey, so Left and Right behave identically.
    /// </summary>
    public override void OnRightKey()
    {
        if (selection >= Selection.VOLUME_J && selection <= Selection.VOLUME_P1)
        {
            selection = (Selection)((int)selection + 4);
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
        else if (selection >= Selection.VOLUME_P2 && selection <= Selection.VOLUME_W)
        {
            selection = (Selection)((int)selection - 4);
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
    }

    /// <summary>
    /// Up from the top of either column (J or P2) goes to Resume. Anything else decrements, so
    /// Resume (8) goes to VOLUME_W (7), the bottom of the right column.
    /// </summary>
    public override void OnUpKey()
    {
        if (selection == Selection.VOLUME_J || selection == Selection.VOLUME_P2)
        {
            selection = Selection.RESUME;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
        else
        {
            selection--;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
        }
    }

    /// <summary>
    /// Values 0 to 3 are the left column and 4 to 7 the right, each from top to bottom, with RESUME
    /// last. The ±4 column jumps, the ++/-- row moves and GetLocalizedSelection's list indexing all
    /// depend on this order.
    /// </summary>
    public enum Selection
    {
        VOLUME_J,
        VOLUME_L,
        VOLUME_M,
        VOLUME_P1,
        VOLUME_P2,
        VOLUME_S,
        VOLUME_U,
        VOLUME_W,
        RESUME
    }
    
    public class LibraryMenuView : MenuView
    {
        private Image cursor;
        private LibraryMenuModel model;
        private Text option1Text;
        private Text option2Text;
        private Text option3Text;
        private Text option4Text;
        private Text option5Text;
        private Text option6Text;
        private Text option7Text;
        private Text option8Text;

        /// <summary>
        /// The library panel is activated before the GameObject.Find lookups, since Find returns
        /// only active objects. option1Text to option8Text are the slots in enum order.
        /// </summary>
        public LibraryMenuView(LibraryMenuModel model)
        {
            model.gm.uiManager.libraryMenu.SetActive(true);
            cursor = GameObject.Find("LibraryMenuCursor").GetComponent<Image>();
            option1Text = GameObject.Find("LibraryMenuOption1Text").GetComponent<Text>();
            option2Text = GameObject.Find("LibraryMenuOption2Text").GetComponent<Text>();
            option3Text = GameObject.Find("LibraryMenuOption3Text").GetComponent<Text>();
            option4Text = GameObject.Find("LibraryMenuOption4Text").GetComponent<Text>();
            option5Text = GameObject.Find("LibraryMenuOption5Text").GetComponent<Text>();
            option6Text = GameObject.Find("LibraryMenuOption6Text").GetComponent<Text>();
            option7Text = GameObject.Find("LibraryMenuOption7Text").GetComponent<Text>();
            option8Text = GameObject.Find("LibraryMenuOption8Text").GetComponent<Text>();
            this.model = model;
        }

        /// <summary>
        /// Labels one slot with the name of the volume it maps to. It colors the label blue when
        /// that volume's ReturnedSkyBook flag is "true" and gray otherwise. The flag name starts at
        /// the J flag, so a mapped value outside the eight volumes is colored by the J flag and
        /// keeps its old text.
        /// </summary>
        private void SetSelectionText(Text optionText, Selection selection, Color blue)
        {
            var localizedSelection = model.GetLocalizedSelection(selection);
            var boolName = "ReturnedSkyBookJ";
            if (localizedSelection == Selection.VOLUME_L)
            {
                boolName = "ReturnedSkyBookL";
            }
            else if (localizedSelection == Selection.VOLUME_M)
            {
                boolName = "ReturnedSkyBookM";
            }
            else if (localizedSelection == Selection.VOLUME_P1)
            {
                boolName = "ReturnedSkyBookP1";
            }
            else if (localizedSelection == Selection.VOLUME_P2)
            {
                boolName = "ReturnedSkyBookP2";
            }
            else if (localizedSelection == Selection.VOLUME_S)
            {
                boolName = "ReturnedSkyBookS";
            }
            else if (localizedSelection == Selection.VOLUME_U)
            {
                boolName = "ReturnedSkyBookU";
            }
            else if (localizedSelection == Selection.VOLUME_W)
            {
                boolName = "ReturnedSkyBookW";
            }

            // A missing key counts as not returned, the same as any value other than "true".
            if (model.gm.gameData.global.ContainsKey(boolName) && model.gm.gameData.global[boolName] == "true")
            {
                optionText.color = blue;
            }
            else
            {
                optionText.color = Color.gray;
            }

            if (localizedSelection == Selection.VOLUME_J)
            {
                optionText.text = Util.Localize("VOLUME.J");;
            }
            else if (localizedSelection == Selection.VOLUME_L)
            {
                optionText.text = Util.Localize("VOLUME.L");;
            }
            else if (localizedSelection == Selection.VOLUME_M)
            {
                optionText.text = Util.Localize("VOLUME.M");;
            }
            else if (localizedSelection == Selection.VOLUME_P1)
            {
                optionText.text = Util.Localize("VOLUME.PA-PH");;
            }
            else if (localizedSelection == Selection.VOLUME_P2)
            {
                optionText.text = Util.Localize("VOLUME.PI-PZ");;
            }
            else if (localizedSelection == Selection.VOLUME_S)
            {
                optionText.text = Util.Localize("VOLUME.S");;
            }
            else if (localizedSelection == Selection.VOLUME_U)
            {
                optionText.text = Util.Localize("VOLUME.U");;
            }
            else if (localizedSelection == Selection.VOLUME_W)
            {
                optionText.text = Util.Localize("VOLUME.W");;
            }
        }

        /// <summary>
        /// Each Update re-resolves the mapping, flags and labels for all eight slots, so a flag
        /// changed while the menu is open shows on the next Update.
        /// </summary>
        public override void Update()
        {
            model.gm.uiManager.libraryMenu.SetActive(true);

            Color blue;
            // Same #C8E7ECFF highlight the inventory reader uses, parsed again on each Update.
            ColorUtility.TryParseHtmlString("#C8E7ECFF", out blue);
            SetSelectionText(option1Text, Selection.VOLUME_J, blue);
            SetSelectionText(option2Text, Selection.VOLUME_L, blue);
            SetSelectionText(option3Text, Selection.VOLUME_M, blue);
            SetSelectionText(option4Text, Selection.VOLUME_P1, blue);
            SetSelectionText(option5Text, Selection.VOLUME_P2, blue);
            SetSelectionText(option6Text, Selection.VOLUME_S, blue);
            SetSelectionText(option7Text, Selection.VOLUME_U, blue);
            SetSelectionText(option8Text, Selection.VOLUME_W, blue);

            // Cursor positions follow the grid: x -559 for the left column and 61 for the right,
            // rows at y 150, 50, -50 and -150, and Resume centered below at y -285. The cursor
            // tracks the slot, not the volume it maps to.
            Vector2 pos = cursor.rectTransform.anchoredPosition;
            if (model.selection == Selection.VOLUME_J)
            {
                pos.x = -559;
                pos.y = 150;
            }
            else if (model.selection == Selection.VOLUME_L)
            {
                pos.x = -559;
                pos.y = 50;
            }
            else if (model.selection == Selection.VOLUME_M)
            {
                pos.x = -559;
                pos.y = -50;
            }
            else if (model.selection == Selection.VOLUME_P1)
            {
                pos.x = -559;
                pos.y = -150;
            }
            else if (model.selection == Selection.VOLUME_P2)
            {
                pos.x = 61;
                pos.y = 150;
            }
            else if (model.selection == Selection.VOLUME_S)
            {
                pos.x = 61;
                pos.y = 50;
            }
            else if (model.selection == Selection.VOLUME_U)
            {
                pos.x = 61;
                pos.y = -50;
            }
            else if (model.selection == Selection.VOLUME_W)
            {
                pos.x = 61;
                pos.y = -150;
            }
            else if (model.selection == Selection.RESUME)
            {
                pos.x = -181.5f;
                pos.y = -285;
            }

            cursor.rectTransform.anchoredPosition = pos;
        }
    }
}
