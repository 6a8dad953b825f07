/*
 * Runs a paged music-player menu. The key handlers and OnConfirm update two pieces of state,
 * selection and pageIndex. MusicianMenuView reads that state on every Update to fill four song
 * labels and place a cursor. The track list comes from GetSongList, which picks the retro list or
 * the standard list from the current outfit in gm.gameData on each call. Confirming a song row
 * passes that entry's second string to the sound manager. Confirming CLOSE, or pressing cancel,
 * hands control back through the onCancel delegate supplied by the creator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MusicianMenuModel : MenuModel
{
    /// <summary>
    /// The view is built on the first request and cached in the inherited view field, so the UI
    /// objects are looked up only once per model instance.
    /// </summary>
    public override MenuView GetView()
    {
        if (this.view == null)
        {
            this.view = new MusicianMenuModel.MusicianMenuView(this);
        }
        return this.view;
    }

    /// <summary>
    /// Starts with the cursor on CLOSE and pageIndex at its default of 0. Both track lists are
    /// built here and never change afterwards.
    /// </summary>
    public MusicianMenuModel(GameMaster gm, Action onCancel) : base(gm)
    {
        this.selection = MusicianMenuModel.Selection.CLOSE;
        // Each entry holds two strings. Index 0 is a localization key that the view turns into the
        // label text, and index 1 is the track name passed to StartSong. The list holds 28
        // entries, so it fills seven pages of four.
        List<List<string>> songNames = new List<List<string>>
        {
            new List<string>(new string[]
            {
                "SONGTITLES.FLYING.HIGH",
                "01-Flying High"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.SOMETHING.IN.THE.BUSHES",
                "02-Something in the Bushes"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.BAMAVANIA",
                "03-Bamavania"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.BOSS.BATTLE",
                "04-Boss Battle"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.COUNT.JUNIORS.THEME",
                "06-Count Junior"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.FLOATING.AWAY",
                "07-Floating Away"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.ON.GUARD",
                "08-On Guard"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.PLANNING",
                "08b-Planning"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.KINGDOM.IN.THE.SKY",
                "09-Kingdom in the Sky"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.JUNGLE.ADVENTURE",
                "10-Jungle Adventure"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.ANCIENT.MASTER",
                "10b-Sensei"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.SHADOWY.TEMPLE",
                "11-Shadowy Temple"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.UNDER.THE.MALAYSIAN.MANGROVES",
                "12-Malaysia"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.SMOKESTACK.FOREST",
                "12b-Smokestack Forest"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.SNEAKING.AROUND.JAPAN",
                "13-Japan"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.TRANS.SIBERIAN.RAILWAY",
                "14-Trans-Siberian Railway"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.ICE.CAVE",
                "15-Ice Cave"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.LA.LUCHA.CONTRA.LOS.PINGUINOS",
                "16-La Lucha Contra Los Pinguinos"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.GREAT.BARRIER.REEF",
                "17-Great Barrier Reef"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.MUMMIES.IN.THE.PYRAMID",
                "18-Mummies in the Pyramid"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.HER.THEME",
                "19-Her Theme"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.THE.PROPHECY",
                "20-The Prophecy"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.NOBODY",
                "21-Nobody"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.INTO.THE.VORTEX",
                "22-Into the Vortex"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.FINAL.BATTLE",
                "23-Final Battle"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.PLANNING.REMIX",
                "24-Planning Remix"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.WHAT.GOES.UP",
                "25-What Goes Up"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.CIRRUS.CLUB",
                "26-Cirrus Club"
            })
        };
        this.songNames = songNames;
        // Same two-string layout as songNames. This list has 16 entries, which makes four pages
        // (indices 0 to 3). The order here is the order the songs appear on screen.
        List<List<string>> retroSongNames = new List<List<string>>
        {
            new List<string>(new string[]
            {
                "SONGTITLES.FLYING.HIGH",
                "01R-Flying High (Chris's Theme)"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.TRANSYLVANIA",
                "03R-Transylvania"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.BOSS.BATTLE",
                "04R-Boss Battle"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.A.STRANGE.CONVERSATION",
                "05R-A Strange Conversation"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.COUNT.JUNIORS.THEME",
                "06R-Count Junior"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.FLOATING.AWAY",
                "07R-Floating Away"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.KINGDOM.IN.THE.SKY",
                "09R-Kingdom in the Sky"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.JUNGLE.ADVENTURE",
                "10R-Jungle Adventure"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.SHADOWY.TEMPLE",
                "11R-Shadowy Temple"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.UNDER.THE.MALAYSIAN.MANGROVES",
                "12R-Malaysia"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.SNEAKING.AROUND.JAPAN",
                "13R-Japan"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.TRANS.SIBERIAN.RAILWAY",
                "14R-Trans-Siberian Railway"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.ICE.CAVE",
                "15R-Ice Cave"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.INTO.THE.VORTEX",
                "17R-Into the Vortex"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.FINAL.BATTLE",
                "18R-Final Battle"
            }),
            new List<string>(new string[]
            {
                "SONGTITLES.FINALE",
                "16R-Finale"
            })
        };
        this.retroSongNames = retroSongNames;
        this.onCancel = onCancel;
    }

    /// <summary>
    /// Called on every confirm and every view update instead of being cached, so a change of outfit
    /// switches lists at once. pageIndex is not reset when that happens.
    /// </summary>
    private List<List<string>> GetSongList()
    {
        if (this.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RETRO)
        {
            return this.retroSongNames;
        }
        return this.songNames;
    }

    /// <summary>
    /// Movement wraps vertically. From anywhere on the bottom button row the cursor jumps to the
    /// last song row, and from the first song row it moves to PREV. Every move plays the click
    /// sound.
    /// </summary>
    public override void OnUpKey()
    {
        if (this.selection == MusicianMenuModel.Selection.CLOSE || this.selection == MusicianMenuModel.Selection.PREV || this.selection == MusicianMenuModel.Selection.NEXT)
        {
            this.selection = MusicianMenuModel.Selection.SONG_4;
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
        if (this.selection == MusicianMenuModel.Selection.SONG_1)
        {
            this.selection = MusicianMenuModel.Selection.PREV;
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
        // This works because SONG_1 to SONG_4 are consecutive enum values. For example, SONG_3
        // minus one gives SONG_2.
        this.selection--;
        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
    }

    /// <summary>
    /// Cycles leftward across the bottom row in the order CLOSE, PREV, NEXT, then back to CLOSE. On
    /// a song row the key does nothing and plays no sound.
    /// </summary>
    public override void OnLeftKey()
    {
        if (this.selection == MusicianMenuModel.Selection.CLOSE)
        {
            this.selection = MusicianMenuModel.Selection.PREV;
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
        if (this.selection == MusicianMenuModel.Selection.PREV)
        {
            this.selection = MusicianMenuModel.Selection.NEXT;
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
        if (this.selection == MusicianMenuModel.Selection.NEXT)
        {
            this.selection = MusicianMenuModel.Selection.CLOSE;
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
    }

    /// <summary>
    /// Mirror of OnUpKey. The bottom row goes to SONG_1, SONG_4 goes to PREV, and any other song
    /// row moves down one slot.
    /// </summary>
    public override void OnDownKey()
    {
        if (this.selection == MusicianMenuModel.Selection.CLOSE || this.selection == MusicianMenuModel.Selection.PREV || this.selection == MusicianMenuModel.Selection.NEXT)
        {
            this.selection = MusicianMenuModel.Selection.SONG_1;
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
        if (this.selection == MusicianMenuModel.Selection.SONG_4)
        {
            this.selection = MusicianMenuModel.Selection.PREV;
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
        this.selection++;
        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
    }

    /// <summary>
    /// Cycles rightward across the bottom row, the reverse of OnLeftKey: CLOSE to NEXT, NEXT to
    /// PREV, PREV to CLOSE. Song rows are unaffected.
    /// </summary>
    public override void OnRightKey()
    {
        if (this.selection == MusicianMenuModel.Selection.CLOSE)
        {
            this.selection = MusicianMenuModel.Selection.NEXT;
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
        if (this.selection == MusicianMenuModel.Selection.PREV)
        {
            this.selection = MusicianMenuModel.Selection.CLOSE;
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
        if (this.selection == MusicianMenuModel.Selection.NEXT)
        {
            this.selection = MusicianMenuModel.Selection.PREV;
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
    }

    /// <summary>
    /// The song on row N of the current page is at list index 4 * pageIndex + (N - 1). For example,
    /// page 2, row 3 gives 4 * 2 + 2 = 10.
    /// </summary>
    public override void OnConfirm()
    {
        // Exits without a confirm sound. Any sound on close depends on the onCancel delegate.
        if (this.selection == MusicianMenuModel.Selection.CLOSE)
        {
            this.onCancel();
            return;
        }
        if (this.selection == MusicianMenuModel.Selection.PREV)
        {
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            // On the first page the confirm sound still plays, but the page stays where it is.
            if (this.pageIndex > 0)
            {
                this.pageIndex--;
                return;
            }
        }
        else if (this.selection == MusicianMenuModel.Selection.NEXT)
        {
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            // The last valid page is ceil(Count / 4) - 1. With the 28-entry list that is ceil(7) -
            // 1 = 6, and with 18 entries it would be ceil(4.5) - 1 = 4. NEXT on the last page only
            // plays the sound.
            if ((double)this.pageIndex < Math.Ceiling((double)this.GetSongList().Count / 4.0) - 1.0)
            {
                this.pageIndex++;
                return;
            }
        }
        else if (this.selection == MusicianMenuModel.Selection.SONG_1)
        {
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            // Needs no bounds check as long as pageIndex stays within the page count for the
            // current list, because every page holds at least one entry at index 4 * pageIndex.
            this.gm.soundManager.StartSong(this.GetSongList()[this.pageIndex * 4][1], 1f);
            return;
        }
        else if (this.selection == MusicianMenuModel.Selection.SONG_2)
        {
            // Rows 2 to 4 can be empty on a short last page. For example, with 18 entries page 4
            // holds only indices 16 and 17, so rows 3 and 4 would buzz instead of playing.
            if (4 * this.pageIndex + 1 >= this.GetSongList().Count)
            {
                this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.buzzSound, 1f, 1f, 1f, 1f, true);
                return;
            }
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            this.gm.soundManager.StartSong(this.GetSongList()[this.pageIndex * 4 + 1][1], 1f);
            return;
        }
        else if (this.selection == MusicianMenuModel.Selection.SONG_3)
        {
            if (4 * this.pageIndex + 2 >= this.GetSongList().Count)
            {
                this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.buzzSound, 1f, 1f, 1f, 1f, true);
                return;
            }
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            this.gm.soundManager.StartSong(this.GetSongList()[this.pageIndex * 4 + 2][1], 1f);
            return;
        }
        else if (this.selection == MusicianMenuModel.Selection.SONG_4)
        {
            if (4 * this.pageIndex + 3 >= this.GetSongList().Count)
            {
                this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.buzzSound, 1f, 1f, 1f, 1f, true);
                return;
            }
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            this.gm.soundManager.StartSong(this.GetSongList()[this.pageIndex * 4 + 3][1], 1f);
            return;
        }
    }

    public override void OnCancel()
    {
        this.onCancel();
    }

    /// <summary>
    /// Public, and read directly by MusicianMenuView to position the cursor.
    /// </summary>
    public MusicianMenuModel.Selection selection;

    private Action onCancel;

    private List<List<string>> songNames;

    private List<List<string>> retroSongNames;

    /// <summary>
    /// Zero-based page of four songs. It changes only through PREV and NEXT in OnConfirm.
    /// </summary>
    private int pageIndex;

    /// <summary>
    /// Arrow navigation depends on this declaration order. The song rows must stay consecutive and
    /// sit directly before PREV, because OnUpKey and OnDownKey use ++ and -- between them.
    /// </summary>
    public enum Selection
    {
        SONG_1,
        SONG_2,
        SONG_3,
        SONG_4,
        PREV,
        CLOSE,
        NEXT
    }

    /// <summary>
    /// Presents the model's state. It keeps a reference to the model and never changes it.
    /// </summary>
    public class MusicianMenuView : MenuView
    {
        public MusicianMenuView(MusicianMenuModel model)
        {
            // The panel is activated before the lookups, because GameObject.Find only returns
            // active objects and the child names below would not be found while the menu is
            // hidden.
            model.gm.uiManager.musicianMenu.SetActive(true);
            this.cursor = GameObject.Find("MusicianMenuCursor").GetComponent<Image>();
            this.song1Text = GameObject.Find("MusicianMenuOption1Text").GetComponent<Text>();
            this.song2Text = GameObject.Find("MusicianMenuOption2Text").GetComponent<Text>();
            this.song3Text = GameObject.Find("MusicianMenuOption3Text").GetComponent<Text>();
            this.song4Text = GameObject.Find("MusicianMenuOption4Text").GetComponent<Text>();
            this.model = model;
        }

        /// <summary>
        /// Runs the whole refresh each time: it reactivates the panel, relabels all four rows from
        /// the current page and list, and then moves the cursor.
        /// </summary>
        public override void Update()
        {
            model.gm.uiManager.musicianMenu.SetActive(true);
            int song1Index = 4 * model.pageIndex;
            int song2Index = 4 * model.pageIndex + 1;
            int song3Index = 4 * model.pageIndex + 2;
            int song4Index = 4 * model.pageIndex + 3;
            // A slot past the end of the list gets an empty label, which hides any title left over
            // from a previous page.
            if (song1Index < model.GetSongList().Count)
            {
                this.song1Text.text = Util.Localize(model.GetSongList()[song1Index][0]);
            }
            else
            {
                this.song1Text.text = string.Empty;
            }
            if (song2Index < model.GetSongList().Count)
            {
                this.song2Text.text = Util.Localize(model.GetSongList()[song2Index][0]);
            }
            else
            {
                this.song2Text.text = string.Empty;
            }
            if (song3Index < model.GetSongList().Count)
            {
                this.song3Text.text = Util.Localize(model.GetSongList()[song3Index][0]);
            }
            else
            {
                this.song3Text.text = string.Empty;
            }
            if (song4Index < model.GetSongList().Count)
            {
                this.song4Text.text = Util.Localize(model.GetSongList()[song4Index][0]);
            }
            else
            {
                this.song4Text.text = string.Empty;
            }
            // Song rows share x = -559 and are 100 units apart vertically, from y = 150 down to
            // -150. The three buttons share y = -285 and differ only in x.
            Vector2 anchoredPosition = this.cursor.rectTransform.anchoredPosition;
            if (model.selection == MusicianMenuModel.Selection.SONG_1)
            {
                anchoredPosition.x = -559f;
                anchoredPosition.y = 150f;
            }
            else if (model.selection == MusicianMenuModel.Selection.SONG_2)
            {
                anchoredPosition.x = -559f;
                anchoredPosition.y = 50f;
            }
            else if (model.selection == MusicianMenuModel.Selection.SONG_3)
            {
                anchoredPosition.x = -559f;
                anchoredPosition.y = -50f;
            }
            else if (model.selection == MusicianMenuModel.Selection.SONG_4)
            {
                anchoredPosition.x = -559f;
                anchoredPosition.y = -150f;
            }
            else if (model.selection == MusicianMenuModel.Selection.CLOSE)
            {
                anchoredPosition.x = -101.5f;
                anchoredPosition.y = -285f;
            }
            else if (model.selection == MusicianMenuModel.Selection.PREV)
            {
                anchoredPosition.x = -563f;
                anchoredPosition.y = -285f;
            }
            else if (model.selection == MusicianMenuModel.Selection.NEXT)
            {
                anchoredPosition.x = 268f;
                anchoredPosition.y = -285f;
            }
            this.cursor.rectTransform.anchoredPosition = anchoredPosition;
        }

        private Image cursor;

        private MusicianMenuModel model;

        private Text song1Text;

        private Text song2Text;

        private Text song3Text;

        private Text song4Text;
    }
}
