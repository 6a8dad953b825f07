/*
 * Plays one dialogue step of a script: fromXML reads a face and raw message, and start turns that
 * message into display text. start localizes the text, fills in %-variables, strips [bracketed]
 * annotations into a position map, and swaps {brace} names for button names. onFrame then reveals
 * one character every second frame, switching the expression at annotated positions and playing a
 * talk sound pitched by face. onKey either jumps to the full text or, once it is all shown, undoes
 * start's changes to the level and passes control on through nextScriptable. start must run before
 * onFrame and onKey, because they read the msg it builds.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System.Text.RegularExpressions;
using System;
using Rewired;

public class MessageModel : ScriptModel
{
	public string face;
	public string msg;
	public string rawMsg;

	public string expression;

	/// <summary>
	/// Count of revealed characters in msg; equal to msg.Length once the whole message is shown.
	/// </summary>
	public int currentCharacter;
	public int currentFrame;

	/// <summary>
	/// Shared by every instance and built by the first constructor; the lazy match takes the
	/// shortest [...] span, so "[a]x[b]" yields two annotations.
	/// </summary>
	public static Regex rx;
	/// <summary>
	/// Static, so all messages share one map; each start clears and refills it, keyed by character
	/// position in the text with annotations removed.
	/// </summary>
	public static Dictionary<int, string> annotations = new Dictionary<int, string>();

	public const string FACE_CHRIS = "Chris";
	public const string FACE_INJURED_CHRIS = "ChrisInjured";
	public const string FACE_WOE = "Woe";
	public const string FACE_COUNT_JUNIOR = "CountJr";
	public const string FACE_COUNT_JUNIOR_SCARY = "CountJrScary";
	public const string FACE_COUNT_JUNIOR_DYING = "CountJrDying";
	public const string FACE_GANARAJ = "Ganaraj";
	public const string FACE_GANARAJ_TOY = "GanarajToy";
	public const string FACE_JOSH = "Josh";
	public const string FACE_KIM = "Kim";
	public const string FACE_UTE = "Ute";
	public const string FACE_SUNTAH = "Suntah";
	public const string FACE_GUILLERMO = "Guillermo";
	public const string FACE_GUILLERMO_TOY = "GuillermoToy";
	public const string FACE_YUKI = "Yuki";
	public const string FACE_LARGE_URCHIN = "LargeUrchin";
	public const string FACE_DAVE = "Dave";
	public const string FACE_GUARD = "Guard";
	public const string FACE_HELIO = "Helio";
	public const string FACE_YELLOW = "Yellow";
	public const string FACE_GREEN = "Green";
	public const string FACE_PURPLE = "Purple";
	public const string FACE_PINK = "Pink";
	public const string FACE_ORANGE = "Orange";
	public const string FACE_TAILOR = "Tailor";
	public const string FACE_BAKER = "Baker";
	public const string FACE_KID = "Kid";
	public const string FACE_LIBRARIAN = "Librarian";
	public const string FACE_SENSEI = "Sensei";
	public const string FACE_BUZZKILL = "Buzzkill";
	public const string FACE_MUSICIAN = "Musician";
	public const string FACE_SMOG_MONSTER = "SmogMonster";
	public const string FACE_SUNTAH_TOY = "SuntahToy";
	public const string FACE_PINGUINO = "Pinguino";
	public const string FACE_JOSH_TOY = "JoshToy";
	public const string FACE_KIM_TOY = "KimToy";
	public const string FACE_YUKI_SQUASHED = "YukiSquashed";
	public const string FACE_PE_COACH = "PECoach";
	public const string FACE_BASKETBALL_PREP = "BasketballPrep";
	public const string FACE_BLUE_32 = "Blue32";
	public const string FACE_UTE_TOY = "UteToy";
	public const string FACE_CARTOGRAPHER = "Cartographer";
	public const string FACE_KYLE = "Kyle";
	public const string FACE_SELQET = "Selqet";
	public const string FACE_AERIAL = "Aerial";
	public const string FACE_RED = "Red";
	public const string FACE_DISPATCHER = "Dispatcher";
	public const string FACE_NONE = "None";
	public const string FACE_LICH = "Lich";

	private TextGenerator textGenerator;

	public MessageModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
		if(rx == null) {
			rx = new Regex(@"\[(.*?)\]");
		}
	}

	public override void fromXML(XmlElement elem) {
		face = elem.GetAttribute("face");
		msg = elem.GetAttribute("msg");
		// The unprocessed text is kept so toXML writes back what was read and start can rebuild
		// msg from it each time.
		rawMsg = msg;
	}

	private string PopulateAnnotations(string msg)
	{
		annotations.Clear();
		MatchCollection list = rx.Matches(msg);
		int index = 0;
		int prevIndex = 0;
		for (int i = 0; i < list.Count; i++) {
			Match match = list [i];
			string annotation = match.Value;
			// Adds the plain text since the last match, giving the position in the stripped
			// string. For "Hi[a] yo[b]": the first match at 2 gives index 2 and prevIndex 5; the
			// second at 8 adds 3, giving 5, the end of "Hi yo".
			index += (match.Index - prevIndex);
			prevIndex = match.Index + match.Length;
			// Drops the surrounding brackets; two adjacent annotations share one index, so the
			// later one wins.
			string expression = annotation.Substring(1, annotation.Length - 2);
			annotations [index] = expression;
		}
		string ret  = rx.Replace(msg, string.Empty);
		return ret;
	}

	public static string ParseControls(GameMaster gm, string input)
	{
		string ret = input;
		// Scans the original input but edits ret; each '{' needs a later '}' for the Substring
		// length to be valid.
		for (int i = 0; i < input.Length; i++) {
			if(input[i] == '{') {
				int lastIndex = input.IndexOf('}', i);
				string str = input.Substring(i + 1, lastIndex - (i + 1));
				string actionName = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, str));
				// Replace swaps every copy of the token at once.
				ret = ret.Replace("{" + str + "}", actionName);
			}
		}
		return ret;
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("message");
		writer.WriteAttributeString("face", face);
		writer.WriteAttributeString("msg", rawMsg);
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		// Marks the level to swallow punch input while a script runs.
		level.swallowPunchOnScript = true;
		currentCharacter = 0;
		currentFrame = 0;
		// Order of steps: localize, substitute variables, pull out annotations, then insert button
		// names.
		msg = LocalizationHelper.LocalizeMessage(rawMsg);
		msg = ParseVariables(msg, level);
		msg = PopulateAnnotations(msg);
		msg = ParseControls(level.gm, msg);
		// A title card shows its full text at once, so the first key press ends it.
		if(face == "titleCard") {
			currentCharacter = msg.Length;
		}
		expression = GetInitialExpression();
		level.currentMessage = this;
		// Animations freeze only when neither Chris nor monsters may move; each counter raised
		// here is lowered again in onKey.
		if(!level.allowChrisAnimationsDuringMessages && !level.allowMonsterAnimationsDuringMessages){
			level.animationsFrozen = true;
		}
		if(level.allowChrisAnimationsDuringMessages) {
			level.moveChrisDuringScriptCounter++;
		}
		if(level.allowMonsterAnimationsDuringMessages) {
			level.moveMonstersDuringScriptCounter++;
		}
	}

	public string ParseVariables(string input, LevelModel level)
	{
		string ret = input.Replace("%COOKIES", (level.gm.gameData.cookies + level.gm.gameData.provisionalCookies).ToString());
		if(level.gm.gameData.global.ContainsKey("PuppiesLeft")) {
			ret = ret.Replace("%PUPPIES", level.gm.gameData.global["PuppiesLeft"].ToString());
		}
		if(level.gm.gameData.global.ContainsKey("SignatureCount")) {
			ret = ret.Replace("%SIGNATURECOUNT", level.gm.gameData.global["SignatureCount"].ToString());
		}
		return ret;
	}

	public string GetInitialExpression()
	{
		// An empty message has no expression, even if a map entry exists.
		if(msg.Length == 0) {
			return string.Empty;
		}
		if(annotations.ContainsKey(0)) {
			return annotations[0];
		}
		return string.Empty;
	}
		
	public override void onFrame(LevelModel level)
	{
		currentFrame++;
		// One character per two frames: after 10 frames, 5 characters are shown.
		if(currentFrame % 2 == 0 && currentCharacter < msg.Length) {
			if(annotations.ContainsKey(currentCharacter)) {
				expression = annotations[currentCharacter];
			} 
			// On '<' the cursor jumps to the matching '>', and the increment below steps past it,
			// so a tag appears whole instead of letter by letter.
			if(currentCharacter < msg.Length && msg[currentCharacter] == '<') {
				int lastIndex = msg.IndexOf('>', currentCharacter);
				currentCharacter = lastIndex;
			}
			currentCharacter++;
			// No sound for spaces or once the cursor passes the last character.
			if(currentCharacter < msg.Length && msg[currentCharacter] != ' ') {
				float pitch = GetDialogPitch(face);
				level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.chrisTalkSound, 0.8f, 0.8f, pitch, pitch, false);
			}
		}
	}

	public float GetDialogPitch(string face)
	{
		// Maps each face to a talk-sound pitch; any face not listed, including an empty one, gets
		// 1.
		if(face == FACE_COUNT_JUNIOR || face == FACE_COUNT_JUNIOR_SCARY || face == FACE_COUNT_JUNIOR_DYING) {
			return 1.1f;
		} else if(face == FACE_WOE) {
			return 0.8f;
		} else if(face == FACE_LARGE_URCHIN) {
			return 0.6f;
		} else if(face == FACE_NONE || face == FACE_LICH) {
			return 0.55f;
		} else if(face == FACE_SMOG_MONSTER) {
			return 0.65f;
		} else if(face == FACE_YUKI || face == FACE_YUKI_SQUASHED || face == FACE_SELQET) {
			return 0.9f;
		} else if(face == FACE_BUZZKILL) {
			return 1.8f;
		} else if(face == FACE_JOSH || face == FACE_GUILLERMO || face == FACE_SUNTAH || face == FACE_GANARAJ
			 || face == FACE_GANARAJ_TOY || face == FACE_SUNTAH_TOY || face == FACE_JOSH_TOY
			 || face == FACE_BASKETBALL_PREP) {
			return 0.95f;
		} else if(face == FACE_UTE || face == FACE_KIM || face == FACE_KIM_TOY || face == FACE_PE_COACH 
			|| face == FACE_UTE_TOY || face == FACE_KYLE) {
			return 1.05f;
		} else if(face == FACE_PINGUINO) {
			return 1.12f;
		} else if(face == FACE_HELIO || face == FACE_GUARD || face == FACE_DAVE || face == FACE_GREEN 
			|| face == FACE_YELLOW || face == FACE_ORANGE || face == FACE_PINK || face == FACE_PURPLE
			|| face == FACE_BAKER || face == FACE_TAILOR || face == FACE_KID || face == FACE_LIBRARIAN
			|| face == FACE_MUSICIAN || face == FACE_CARTOGRAPHER || face == FACE_AERIAL || face == FACE_RED 
			|| face == FACE_DISPATCHER) {
			return 1.3f;
		} else if(face == FACE_BLUE_32) {
			return 1.5f;
		} else {
			return 1;
		}
	}

	public override void onKey(string key, LevelModel level)
	{
		// A key press while five or fewer characters are shown does nothing; after that, one press
		// reveals the rest and the next one closes the message.
		if(currentCharacter > 5 && currentCharacter < msg.Length) {
			currentCharacter = msg.Length;
		} else if(currentCharacter == msg.Length) {
			// Undoes start: clears the current message, unfreezes animations and lowers the
			// counters start raised.
			level.currentMessage = null;
			level.animationsFrozen = false;
			if(level.allowChrisAnimationsDuringMessages) {
				level.moveChrisDuringScriptCounter--;
			}
			if(level.allowMonsterAnimationsDuringMessages) {
				level.moveMonstersDuringScriptCounter--;
			}
			// Hands control to the next script only after the level state has been restored.
			nextScriptable.nextScript (this);
		}
	}
}
