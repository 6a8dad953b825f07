/*
 * Runs a five-question multiple-choice quiz menu. The constructor picks five question indices from
 * a shuffled index array, using the normal deck or the mean deck depending on the game's mean
 * mode. FixedUpdate then runs a countdown for each question, followed by a short answer-reveal
 * phase. OnConfirm, called from a key or when the countdown hits zero, scores the current
 * selection and starts the reveal timer; when that timer runs out, FixedUpdate loads the next
 * question or, after the fifth, stores the percentage score and calls the onCancel callback. The
 * nested view reads the model's fields on every Update to draw the question, the colored answers
 * and a cursor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class GeographyTriviaMenuModel : MenuModel {

    /// <summary>
    /// Order matters: OnUpKey and OnDownKey step through these with -- and ++ and wrap at ANSWER_1
    /// and ANSWER_4, and the view maps each value to a cursor row 50 units apart.
    /// </summary>
    public enum Selection { ANSWER_1, ANSWER_2, ANSWER_3, ANSWER_4 };
    public Selection selection;
    private System.Action onCancel;

    /// <summary>
    /// Five indices into deck or meanDeck, read in order through questionIndex 0 to 4.
    /// </summary>
    private int[] selectedQuestions = new int[5];
    /// <summary>
    /// Filled with 0 to 29 and then shuffled, so its length limits which deck positions can be
    /// chosen.
    /// </summary>
    private int[] shuffleDeck = new int[30];
    /// <summary>
    /// Holds 0 to 20, one entry per meanDeck question.
    /// </summary>
    private int[] meanShuffleDeck = new int[21];

    /// <summary>
    /// Static, so both decks are built once by the static constructor and shared by every instance.
    /// </summary>
    public static List<Question> deck;
    public static List<Question> meanDeck;
    private Question curQuestion;
    private int questionIndex;
    private int correctAnswers;

    /// <summary>
    /// Pairs a localization key for the question text with a key whose localized value must hold
    /// four comma-separated answers, plus which of the four is correct.
    /// </summary>
    public class Question {
        public string questionKey;
        public string answerKey;
        public Selection correctAnswer;

        public Question(string questionKey, string answerKey, Selection correctAnswer) {
            this.questionKey = questionKey;
            this.answerKey = answerKey;
            this.correctAnswer = correctAnswer;
        }
    }

    /// <summary>
    /// List position is the index that the shuffle arrays refer to, so reordering or inserting
    /// entries changes which question each index selects.
    /// </summary>
    static GeographyTriviaMenuModel() {
        deck = new List<Question>();
        deck.Add(new Question("GEOTRIVIA.Q1", "GEOTRIVIA.Q1.ANSWERS", Selection.ANSWER_2));
        deck.Add(new Question("GEOTRIVIA.Q2", "GEOTRIVIA.Q2.ANSWERS", Selection.ANSWER_1));
        deck.Add(new Question("GEOTRIVIA.Q3", "GEOTRIVIA.Q3.ANSWERS", Selection.ANSWER_4));
        deck.Add(new Question("GEOTRIVIA.Q4", "GEOTRIVIA.Q4.ANSWERS", Selection.ANSWER_1));
        deck.Add(new Question("GEOTRIVIA.Q5", "GEOTRIVIA.Q5.ANSWERS", Selection.ANSWER_3));
        deck.Add(new Question("GEOTRIVIA.Q6", "GEOTRIVIA.Q6.ANSWERS", Selection.ANSWER_4));
        deck.Add(new Question("GEOTRIVIA.Q7", "GEOTRIVIA.Q7.ANSWERS", Selection.ANSWER_2));
        deck.Add(new Question("GEOTRIVIA.Q8", "GEOTRIVIA.Q8.ANSWERS", Selection.ANSWER_3));
        deck.Add(new Question("GEOTRIVIA.Q9", "GEOTRIVIA.Q9.ANSWERS", Selection.ANSWER_1));
        deck.Add(new Question("GEOTRIVIA.Q10", "GEOTRIVIA.Q10.ANSWERS", Selection.ANSWER_2));
        deck.Add(new Question("GEOTRIVIA.Q11", "GEOTRIVIA.Q11.ANSWERS", Selection.ANSWER_3));
        deck.Add(new Question("GEOTRIVIA.Q12", "GEOTRIVIA.Q12.ANSWERS", Selection.ANSWER_4));
        deck.Add(new Question("GEOTRIVIA.Q13", "GEOTRIVIA.Q13.ANSWERS", Selection.ANSWER_1));
        deck.Add(new Question("GEOTRIVIA.Q14", "GEOTRIVIA.Q14.ANSWERS", Selection.ANSWER_2));
        deck.Add(new Question("GEOTRIVIA.Q15", "GEOTRIVIA.Q15.ANSWERS", Selection.ANSWER_3));
        deck.Add(new Question("GEOTRIVIA.Q16", "GEOTRIVIA.Q16.ANSWERS", Selection.ANSWER_4));
        deck.Add(new Question("GEOTRIVIA.Q17", "GEOTRIVIA.Q17.ANSWERS", Selection.ANSWER_1));
        deck.Add(new Question("GEOTRIVIA.Q18", "GEOTRIVIA.Q18.ANSWERS", Selection.ANSWER_2));
        deck.Add(new Question("GEOTRIVIA.Q19", "GEOTRIVIA.Q19.ANSWERS", Selection.ANSWER_3));
        deck.Add(new Question("GEOTRIVIA.Q20", "GEOTRIVIA.Q20.ANSWERS", Selection.ANSWER_4));
        deck.Add(new Question("GEOTRIVIA.Q21", "GEOTRIVIA.Q21.ANSWERS", Selection.ANSWER_1));
        deck.Add(new Question("GEOTRIVIA.Q22", "GEOTRIVIA.Q22.ANSWERS", Selection.ANSWER_2));
        deck.Add(new Question("GEOTRIVIA.Q23", "GEOTRIVIA.Q23.ANSWERS", Selection.ANSWER_3));
        deck.Add(new Question("GEOTRIVIA.Q24", "GEOTRIVIA.Q24.ANSWERS", Selection.ANSWER_4));
        deck.Add(new Question("GEOTRIVIA.Q25", "GEOTRIVIA.Q25.ANSWERS", Selection.ANSWER_1));
        deck.Add(new Question("GEOTRIVIA.Q26", "GEOTRIVIA.Q26.ANSWERS", Selection.ANSWER_2));
        deck.Add(new Question("GEOTRIVIA.Q27", "GEOTRIVIA.Q27.ANSWERS", Selection.ANSWER_3));
        deck.Add(new Question("GEOTRIVIA.Q28", "GEOTRIVIA.Q28.ANSWERS", Selection.ANSWER_4));
        deck.Add(new Question("GEOTRIVIA.Q29", "GEOTRIVIA.Q29.ANSWERS", Selection.ANSWER_1));
        deck.Add(new Question("GEOTRIVIA.Q30", "GEOTRIVIA.Q30.ANSWERS", Selection.ANSWER_2));
        deck.Add(new Question("GEOTRIVIA.Q31", "GEOTRIVIA.Q31.ANSWERS", Selection.ANSWER_3));
    
      meanDeck = new List<Question>();
      meanDeck.Add(new Question("GEOTRIVIA.MQ1", "GEOTRIVIA.MQ1.ANSWERS", Selection.ANSWER_2));
      meanDeck.Add(new Question("GEOTRIVIA.MQ2", "GEOTRIVIA.MQ2.ANSWERS", Selection.ANSWER_1));
      meanDeck.Add(new Question("GEOTRIVIA.MQ3", "GEOTRIVIA.MQ3.ANSWERS", Selection.ANSWER_4));
      meanDeck.Add(new Question("GEOTRIVIA.MQ4", "GEOTRIVIA.MQ4.ANSWERS", Selection.ANSWER_1));
      meanDeck.Add(new Question("GEOTRIVIA.MQ5", "GEOTRIVIA.MQ5.ANSWERS", Selection.ANSWER_3));
      meanDeck.Add(new Question("GEOTRIVIA.MQ6", "GEOTRIVIA.MQ6.ANSWERS", Selection.ANSWER_4));
      meanDeck.Add(new Question("GEOTRIVIA.MQ7", "GEOTRIVIA.MQ7.ANSWERS", Selection.ANSWER_2));
      meanDeck.Add(new Question("GEOTRIVIA.MQ8", "GEOTRIVIA.MQ8.ANSWERS", Selection.ANSWER_3));
      meanDeck.Add(new Question("GEOTRIVIA.MQ9", "GEOTRIVIA.MQ9.ANSWERS", Selection.ANSWER_1));
      meanDeck.Add(new Question("GEOTRIVIA.MQ10", "GEOTRIVIA.MQ10.ANSWERS", Selection.ANSWER_2));
      meanDeck.Add(new Question("GEOTRIVIA.MQ11", "GEOTRIVIA.MQ11.ANSWERS", Selection.ANSWER_3));
      meanDeck.Add(new Question("GEOTRIVIA.MQ12", "GEOTRIVIA.MQ12.ANSWERS", Selection.ANSWER_4));
      meanDeck.Add(new Question("GEOTRIVIA.MQ13", "GEOTRIVIA.MQ13.ANSWERS", Selection.ANSWER_1));
      meanDeck.Add(new Question("GEOTRIVIA.MQ14", "GEOTRIVIA.MQ14.ANSWERS", Selection.ANSWER_2));
      meanDeck.Add(new Question("GEOTRIVIA.MQ15", "GEOTRIVIA.MQ15.ANSWERS", Selection.ANSWER_3));
      meanDeck.Add(new Question("GEOTRIVIA.MQ16", "GEOTRIVIA.MQ16.ANSWERS", Selection.ANSWER_4));
      meanDeck.Add(new Question("GEOTRIVIA.MQ17", "GEOTRIVIA.MQ17.ANSWERS", Selection.ANSWER_1));
      meanDeck.Add(new Question("GEOTRIVIA.MQ18", "GEOTRIVIA.MQ18.ANSWERS", Selection.ANSWER_2));
      meanDeck.Add(new Question("GEOTRIVIA.MQ19", "GEOTRIVIA.MQ19.ANSWERS", Selection.ANSWER_3));
      meanDeck.Add(new Question("GEOTRIVIA.MQ20", "GEOTRIVIA.MQ20.ANSWERS", Selection.ANSWER_4));
      meanDeck.Add(new Question("GEOTRIVIA.MQ21", "GEOTRIVIA.MQ21.ANSWERS", Selection.ANSWER_1));
    }

    /// <summary>
    /// Seconds left to answer the current question; FixedUpdate resets it to 10 when a new question
    /// loads.
    /// </summary>
    private float countDownSecs = 10;
    string title;
    private TextGenerator textGenerator;

    public GeographyTriviaMenuModel(GameMaster gm, System.Action onCancel)
    : base(gm) {
        this.onCancel = onCancel;
        correctAnswers = 0;
        questionIndex = 0;

        // The mode is read here and read again whenever the next question loads, so both reads
        // must agree for selectedQuestions to index the right deck.
        if (gm.gameData.IsMeanMode())
        {
          // Fills the array with 0 to 20 so that, once shuffled, its first five entries serve as
          // question indices.
          for (int i = 0; i < meanShuffleDeck.Length; ++i)
          {
              meanShuffleDeck[i] = i;
          }
          Util.Shuffle<int>(meanShuffleDeck);
          for (int i = 0; i < 5; ++i) selectedQuestions[i] = meanShuffleDeck[i];

          curQuestion = meanDeck[selectedQuestions[0]];
        }
        else
        {
          for (int i = 0; i < shuffleDeck.Length; ++i) {
              shuffleDeck[i] = i;
          }
          Util.Shuffle<int>(shuffleDeck);
          for (int i = 0; i < 5; ++i) selectedQuestions[i] = shuffleDeck[i];

            curQuestion = deck[selectedQuestions[0]];
        }
        UpdateTitle();
    }

    private void UpdateTitle() {
        // The +0.99 makes the shown seconds round up: 9.3 gives 10, 9.0 gives 9, and only values
        // below 0.01 show 0.
        title = Util.Localize("QUESTION") + " " + (questionIndex + 1) + " - " + ((int)(countDownSecs + 0.99));
    }

    public override MenuView GetView() {
        if (view == null) {
            view = new GeographyTriviaMenuView(this);
        }
        return view;
    }

    public override void OnCancel() {
        // We could close out of this menu, but it could cause problems.
    }

    public override void OnConfirm() {
        // While answers are being revealed, further confirms are ignored, so a question is scored
        // only once.
        if (ShowAnswerTimer > 0) return;

        if (selection == curQuestion.correctAnswer) {
            correctAnswers++;
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1, 1, 1.1f, 1.1f);
        }
        else {
            gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound, 1, 1, 0.8f, 0.8f);
        }

        // Starts the reveal phase; the value is counted down in fixed-step units by FixedUpdate.
        ShowAnswerTimer = 20;
    }

    public override void OnDownKey() {
        // selection is never reset between questions, so the cursor stays where the player left
        // it.
        if (selection == Selection.ANSWER_4) {
            selection = Selection.ANSWER_1;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1, 1, 1, 1);
        } else {
            selection++;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1, 1, 1, 1);
        }
    }

    public override void OnLeftKey() {
        // Do nothing.
    }

    public override void OnRightKey() {
        // Do nothing.
    }

    public override void OnUpKey() {
        if (selection == Selection.ANSWER_1) {
            selection = Selection.ANSWER_4;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1, 1, 1, 1);
        } else {
            selection--;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1, 1, 1, 1);
        }
    }

    /// <summary>
    /// A positive value means the answers are being revealed. It also gates OnConfirm and switches
    /// the view into colored mode.
    /// </summary>
    private float ShowAnswerTimer = 0;
    public override void FixedUpdate() {
        base.FixedUpdate();

        if (ShowAnswerTimer > 0) {
            // Dividing by fixedDeltaTime turns elapsed time into fixed steps, so a call spanning
            // one fixed step removes 1 and 20 lasts about twenty steps.
            ShowAnswerTimer -= Time.deltaTime / Time.fixedDeltaTime;
            if (ShowAnswerTimer <= 0) {
                // The title is not refreshed in this branch, so it keeps its last countdown value
                // until the next countdown tick.
                countDownSecs = 10;
                questionIndex++;
                // Indices 0 to 4 are the five selected questions, so reaching 5 ends the quiz.
                if (questionIndex <= 4)
                {
                  if(gm.gameData.IsMeanMode()) curQuestion = meanDeck[selectedQuestions[questionIndex]];
                  else curQuestion = deck[selectedQuestions[questionIndex]];
                }
                else {
                    // The score is a percentage of five: 3 correct gives 0.6 * 100 = 60, stored as
                    // the string "60".
                    gm.gameData.global["GeographyTriviaScore"] = ((correctAnswers / 5f) * 100f).ToString("G7");
                    onCancel();
                }
            }

        } else {
            // Compares the rounded-up seconds before and after this tick so the click plays once
            // per displayed second, such as when 9.01 drops to 8.98 (10 to 9).
            int prevSecs = (int)(countDownSecs + 0.99f);
            countDownSecs -= Time.deltaTime;
            int currentSecs = (int)(countDownSecs + 0.99f);
            if (currentSecs != prevSecs) {
                gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1, 1, 0.7f, 0.7f);
            }
            // On timeout the value is clamped to 0 and whatever answer the cursor is on is
            // submitted as the player's choice.
            if (countDownSecs <= 0) {
                countDownSecs = 0;
                OnConfirm();
            }

            UpdateTitle();
        }
    }

    /// <summary>
    /// Reuses the library reader menu's UI objects, looked up by name, to display the quiz.
    /// </summary>
    public class GeographyTriviaMenuView : MenuView {
        private Image cursor;
        private Text prevText;
        private Text nextText;
        private Text titleText;
        private Text footerText;
        public Text pageText;
        private GeographyTriviaMenuModel model;
        private TextGenerator textGenerator;

        public GeographyTriviaMenuView(GeographyTriviaMenuModel model) {
            // There's no easy way to get this to stop being active.
            model.gm.uiManager.libraryReaderMenu.SetActive(true);

            // GameObject.Find only returns active objects, so the menu must be activated first or
            // these lookups return null.
            cursor = GameObject.Find("LibraryReaderMenuCursor").GetComponent<Image>();
            prevText = GameObject.Find("LibraryReaderMenuPrevFooterText").GetComponent<Text>();
            nextText = GameObject.Find("LibraryReaderMenuNextFooterText").GetComponent<Text>();
            footerText = GameObject.Find("LibraryReaderMenuFooterText").GetComponent<Text>();
            titleText = GameObject.Find("LibraryReaderMenuHeaderText").GetComponent<Text>();
            pageText = GameObject.Find("LibraryReaderMenuMainText").GetComponent<Text>();
            this.model = model;

            textGenerator = new TextGenerator();
        }

        public override void Update() {
            // There's no easy way to get this to stop being active.
            model.gm.uiManager.libraryReaderMenu.SetActive(true);

            Color gray;
            ColorUtility.TryParseHtmlString("#C8E7ECFF", out gray);

            string OGquestion = Util.Localize(model.curQuestion.questionKey);
            // Splitting on commas requires at least four parts, or the indexing below throws; an
            // answer containing a comma would be split in two.
            string[] answers = Util.Localize(model.curQuestion.answerKey).Split(new char[] { ',' });

            string question = OGquestion
              + "\n\n  " + answers[0].Trim()
              + "\n  " + answers[1].Trim()
              + "\n  " + answers[2].Trim()
              + "\n  " + answers[3].Trim();

            // During the reveal phase each answer is wrapped in a rich-text color tag, green for
            // the correct one and red for the rest, whatever the player chose.
            if (model.ShowAnswerTimer > 0) {
                string color1 = "red";
                string color2 = "red";
                string color3 = "red";
                string color4 = "red";
                if (model.curQuestion.correctAnswer == Selection.ANSWER_1) {
                    color1 = "green";
                }
                if (model.curQuestion.correctAnswer == Selection.ANSWER_2) {
                    color2 = "green";
                }
                if (model.curQuestion.correctAnswer == Selection.ANSWER_3) {
                    color3 = "green";
                }
                if (model.curQuestion.correctAnswer == Selection.ANSWER_4) {
                    color4 = "green";
                }
                question = OGquestion
                  + "\n\n  <color=" + color1 + ">" + answers[0].Trim()  + "</color>"
                  + "\n  <color=" + color2 + ">" + answers[1].Trim()  + "</color>"
                  + "\n  <color=" + color3 + ">" + answers[2].Trim()  + "</color>"
                  + "\n  <color=" + color4 + ">" + answers[3].Trim()  + "</color>";
            }

            titleText.text = model.title;
            pageText.text = question;
            prevText.text = string.Empty;
            nextText.text = string.Empty;
            footerText.text = string.Empty;

            // Scroll the cursor whenever the text scrolls.
            textGenerator.Populate(question, pageText.GetGenerationSettings(pageText.rectTransform.sizeDelta));
            // Populate lays out the text with pageText's own settings to count its lines. Six
            // lines (one-line question, blank line, four answers) give offset 0, and each extra
            // wrapped line shifts the cursor down 50: eight lines give -100.
            float textScrolledY = (textGenerator.lineCount - 6) * (-50);

            Vector2 cursorPos = cursor.rectTransform.anchoredPosition;

            // The rows start at 50 and drop 50 per answer, matching one text line each, before
            // adding the scroll offset.
            if (model.selection == Selection.ANSWER_1) {
                cursorPos.x = -559;
                cursorPos.y = 50 + textScrolledY;
            } else if (model.selection == Selection.ANSWER_2) {
                cursorPos.x = -559;
                cursorPos.y = 0 + textScrolledY;
            } else if (model.selection == Selection.ANSWER_3) {
                cursorPos.x = -559;
                cursorPos.y = -50 + textScrolledY;
            } else if (model.selection == Selection.ANSWER_4) {
                cursorPos.x = -559;
                cursorPos.y = -100 + textScrolledY;
            }

            cursor.rectTransform.anchoredPosition = cursorPos;
        }
    }

}
