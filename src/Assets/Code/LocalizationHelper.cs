using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Builds a pipe-separated table of script text for translation, and at runtime swaps English text
/// for entries loaded from a translated table.
/// </summary>
public static class LocalizationHelper {
	private class MessageInfo {
		public string msg;
		public string type;
		public string other;
		public List<String> filenames = new List<String>();
	}
	/// <summary>
	/// Static and never cleared here, so a second export in the same session keeps the entries from
	/// the first.
	/// </summary>
	private static Dictionary<String, MessageInfo> UsedMessages = new Dictionary<string, MessageInfo>();

	public static void OutputLocalizationCSVs () {
		LevelLoader levelLoader = new LevelLoader();

		// Load all levels
		string levelDirectory = @"C:\Users\prinerel\Workspace\Adventures of Chris\Adventures of Chris\Assets\Resources\Levels\Game1";
		string[] filenames = Directory.GetFiles(levelDirectory, "*.xml", SearchOption.AllDirectories);
		HashSet<String> levelDisplayNames = new HashSet<string>();
		foreach (String f in filenames) {
			// Strips the directory prefix and the ".xml" extension, for example
			// "...\Game1\World1\Level3.xml" becomes "/World1/Level3". The leading slash stays so
			// it can be appended to "Levels/Game1".
			string relativePath = f.Substring(levelDirectory.Length).Replace(@"\",@"/");
			relativePath = relativePath.Substring(0, relativePath.Length - 4);
			TextAsset xmlTextAsset = (TextAsset) Resources.Load("Levels/Game1" + relativePath);
			XmlDocument document = new XmlDocument ();
			document.LoadXml (xmlTextAsset.text);
			LevelModel levelModel = levelLoader.LoadLevel (Singleton<GameMaster>.Instance, document, true, 0f, 0f, true, ChrisModel.FloatStateEnum.NORMAL, relativePath);

			// The HashSet keeps one row for a display name that several levels share.
			levelDisplayNames.Add (levelModel.displayName);
		}

		// Output Level Display Names:

		string section = "TAG|FILENAME|DESCRIPTION|ENGLISH TEXT\n";
		List<String> levelDisplayNamesList = new List<String>();
		levelDisplayNamesList.AddRange (levelDisplayNames);
		// Sorted so this section comes out in a stable order from run to run.
		levelDisplayNamesList.Sort ();
		foreach (String f in levelDisplayNamesList) {
			section += "LevelDisplayName||Display name of one or more levels|" + f + "\n";
		}

		foreach (String f in filenames) {
			string relativePath = f.Substring(levelDirectory.Length).Replace(@"\",@"/");
			relativePath = relativePath.Substring(0, relativePath.Length - 4);
			TextAsset xmlTextAsset = (TextAsset) Resources.Load("Levels/Game1" + relativePath);
			XmlDocument document = new XmlDocument ();
			document.LoadXml (xmlTextAsset.text);
			LevelModel levelModel = levelLoader.LoadLevel (Singleton<GameMaster>.Instance, document, true, 0f, 0f, true, ChrisModel.FloatStateEnum.NORMAL, relativePath);

			AddMessagesForScript (levelModel.mainScript, relativePath);
			AddMessagesForScript (levelModel.customScript1, relativePath);
			AddMessagesForScript (levelModel.customScript2, relativePath);
			AddMessagesForScript (levelModel.onDeathScript, relativePath);
			AddMessagesForScript (levelModel.onFinalDeathScript, relativePath);
			AddMessagesForScript (levelModel.onVictoryScript, relativePath);

			foreach (HotspotModel hotspot in levelModel.hotspots) {
				AddMessagesForScript (hotspot, relativePath);
			}
		}

		// Dictionary enumeration order is not a sort order, so these rows are not sorted like the
		// display names.
		foreach (MessageInfo messageInfo in UsedMessages.Values) {
			// The loader splits rows on '|' and newlines, and splits column 1 on ','. Text
			// containing either separator would shift the columns when read back.
			section += messageInfo.type + "|" + String.Join(",", messageInfo.filenames.ToArray()) + "|" + messageInfo.other + "|" + messageInfo.msg + "\n";
		}

		using (StreamWriter writer = new StreamWriter(@"C:\Users\prinerel\Workspace\AoCScriptLocalization.csv")) {
			writer.Write(section);
		}
	}

	/// <summary>
	/// A level without this script passes null, and nothing is collected for it.
	/// </summary>
	private static void AddMessagesForScript (HotspotModel script, string filename) {
		if (script == null) {
			return;
		}

		AddMessagesForScripts (script.scripts, filename);
	}

	private static void AddMessagesForScripts (List<ScriptModel> scripts, string filename) {
		if (scripts == null) {
			return;
		}

		foreach (ScriptModel scriptModel in scripts) {
			// Matches the exact type only, so subclasses of these models are not collected.
			if (scriptModel.GetType() == typeof(MessageModel)) {
				if (filename.Contains("DevCommentary")) {
					// Do not send the dev commentary for translation.
					continue;
				}

				MessageModel messageModel = (MessageModel) scriptModel;
				// The speaker's face is part of the key, so the same words said by different faces
				// give separate rows.
				String messageInfoKey = "MSG|" + messageModel.face + "|" + messageModel.rawMsg;

				if (UsedMessages.ContainsKey (messageInfoKey)) {
					MessageInfo usedMessage = UsedMessages [messageInfoKey];
					// Each file is listed once per entry, even when the text appears several times
					// in it.
					if (!usedMessage.filenames.Contains (filename)) {
						usedMessage.filenames.Add (filename);
					}
				} else {
					MessageInfo usedMessage = new MessageInfo ();
					usedMessage.filenames.Add (filename);
					usedMessage.type = "MessageText";
					usedMessage.other = "Text spoken by " + messageModel.face;
					usedMessage.msg = messageModel.rawMsg;
					UsedMessages [messageInfoKey] = usedMessage;
				}
			} else if (scriptModel.GetType () == typeof(QueryModel)) {
				QueryModel queryModel = (QueryModel) scriptModel;
				String messageInfoKey = "QUERY|" + queryModel.msg;

				if (UsedMessages.ContainsKey (messageInfoKey)) {
					MessageInfo usedMessage = UsedMessages [messageInfoKey];
					if (!usedMessage.filenames.Contains (filename)) {
						usedMessage.filenames.Add (filename);
					}
				} else {
					MessageInfo usedMessage = new MessageInfo ();
					usedMessage.filenames.Add (filename);
					usedMessage.type = "QueryText";
					usedMessage.other = "Yes-no query asked in script";
					usedMessage.msg = queryModel.msg;
					UsedMessages [messageInfoKey] = usedMessage;
				}

				// Both branches are walked, so text nested inside queries is collected too.
				AddMessagesForScripts (queryModel.onYesBlock, filename);
				AddMessagesForScripts (queryModel.onNoBlock, filename);
			} else if (scriptModel.GetType () == typeof(SetInstructionTextModel)) {
				SetInstructionTextModel instructionTextModel = (SetInstructionTextModel) scriptModel;
				String messageInfoKey = "INSTRUCTION|" + instructionTextModel.text;

				if (UsedMessages.ContainsKey (messageInfoKey)) {
					MessageInfo usedMessage = UsedMessages [messageInfoKey];
					if (!usedMessage.filenames.Contains (filename)) {
						usedMessage.filenames.Add (filename);
					}
				} else {
					MessageInfo usedMessage = new MessageInfo ();
					usedMessage.filenames.Add (filename);
					usedMessage.type = "InstructionText";
					usedMessage.other = "Blinking instruction text";
					usedMessage.msg = instructionTextModel.text;
					UsedMessages [messageInfoKey] = usedMessage;
				}
			} else if (scriptModel.GetType () == typeof(IfModel)) {
				IfModel ifModel = (IfModel) scriptModel;
				AddMessagesForScripts (ifModel.thenBlock, filename);
				AddMessagesForScripts (ifModel.elseBlock, filename);
			} else if (scriptModel.GetType () == typeof(SimultaneousModel)) {
				SimultaneousModel simultaneousModel = (SimultaneousModel) scriptModel;
				foreach (List<ScriptModel> part in simultaneousModel.parts) {
					AddMessagesForScripts (part, filename);
				}
			}
		}
	}

	/// <summary>
	/// Per-level tables are keyed first by the level path from column 1, then by English text. The
	/// other tables are keyed by English text alone.
	/// </summary>
	public class LocalizationKey {
		public string languageCode;
		public Dictionary<String, Dictionary<String, String>> messageTexts = new Dictionary<string, Dictionary<String, String>>();
		public Dictionary<String, Dictionary<String, String>> instructionTexts = new Dictionary<string, Dictionary<String, String>>();
		public Dictionary<String, Dictionary<String, String>> queryTexts = new Dictionary<string, Dictionary<String, String>>();
		public Dictionary<String, String> locationNameTexts = new Dictionary<string, string> ();
		public Dictionary<String, String> instructionTextsForKeyboard = new Dictionary<string, string> ();
		public Dictionary<String, String> levelDisplayNames = new Dictionary<string, string> ();
		public Dictionary<String, String> controls = new Dictionary<string, string> ();
		public String bookTitle;
		public String bookText;
	}
	public static LocalizationKey CurrentLocalizationKey = null;

	/// <summary>
	/// Returns early for English or an unset language and leaves any earlier key in place. The
	/// Localize methods check the language themselves, so that key is then not used.
	/// </summary>
	public static void LoadLocalizationKey () {
		if (Singleton<GameMaster>.Instance.settingsData.languageCode == null || Singleton<GameMaster>.Instance.settingsData.languageCode == "en") {
			return;
		}
		// Skips re-reading the file when this language is already loaded.
		if (CurrentLocalizationKey != null && CurrentLocalizationKey.languageCode == Singleton<GameMaster>.Instance.settingsData.languageCode) {
			return;
		}

		// The key is assigned before parsing. If a row throws, the partial key stays with this
		// language code, and later calls take the early return above.
		CurrentLocalizationKey = new LocalizationKey ();
		CurrentLocalizationKey.languageCode = Singleton<GameMaster>.Instance.settingsData.languageCode;

		// Any code other than fr, de, ru or pt-BR uses the Spanish file.
		String filename = "AoCLocalization.Spanish";
		if (CurrentLocalizationKey.languageCode == "fr") {
			filename = "AoCLocalization.French";
		} else if (CurrentLocalizationKey.languageCode == "de") {
			filename = "AoCLocalization.German";
		} else if (CurrentLocalizationKey.languageCode == "ru") {
			filename = "AoCLocalization.Russian";
		} else if (CurrentLocalizationKey.languageCode == "pt-BR") {
			filename = "AoCLocalization.Portuguese";
		}

		// The asset must exist. If it is missing, Resources.Load returns null and reading its text
		// throws.
		TextAsset textAsset = (TextAsset) Resources.Load ("LocalizationKeys/" + filename);

		using (StringReader stringReader = new StringReader (textAsset.text)) {
			var first = true;
			for (var line = stringReader.ReadLine (); line != null; line = stringReader.ReadLine ()) {
				// The first line is the header row.
				if (first) {
					first = false;
					continue;
				}
				// The columns are: 0 tag, 1 comma-separated level paths, 2 description, 3 English,
				// 4 translation. Known tags need all five columns. Unknown tags are ignored.
				var parts = line.Split ('|');
				String tag = parts [0];
				if (tag == "MessageText") {
					String levels = parts [1];
					String englishText = parts [3];
					String localizedText = parts [4];

					// One row fills the table of every level it lists.
					String[] levelParts = levels.Split (',');
					foreach (String levelName in levelParts) {
						if (!CurrentLocalizationKey.messageTexts.ContainsKey (levelName)) {
							CurrentLocalizationKey.messageTexts [levelName] = new Dictionary<string, string> ();
						}
						// A later row with the same level and English text overwrites an earlier
						// one.
						CurrentLocalizationKey.messageTexts [levelName] [englishText] = localizedText;
					}
				} else if (tag == "LevelDisplayName") {
					String englishText = parts [3];
					String localizedText = parts [4];

					CurrentLocalizationKey.levelDisplayNames [englishText] = localizedText;
				} else if (tag == "Control") {
					String englishText = parts [3];
					String localizedText = parts [4];

					CurrentLocalizationKey.controls [englishText] = localizedText;
				} else if (tag == "LocationNameText") {
					String englishText = parts [3];
					String localizedText = parts [4];

					CurrentLocalizationKey.locationNameTexts [englishText] = localizedText;
				} else if (tag == "InstructionTextForKeyboard") {
					String englishText = parts [3];
					String localizedText = parts [4];

					CurrentLocalizationKey.instructionTextsForKeyboard [englishText] = localizedText;
				} else if (tag == "InstructionText") {
					String levels = parts [1];
					String englishText = parts [3];
					String localizedText = parts [4];

					String[] levelParts = levels.Split (',');
					foreach (String levelName in levelParts) {
						if (!CurrentLocalizationKey.instructionTexts.ContainsKey (levelName)) {
							CurrentLocalizationKey.instructionTexts [levelName] = new Dictionary<string, string> ();
						}
						CurrentLocalizationKey.instructionTexts [levelName] [englishText] = localizedText;
					}
				} else if (tag == "QueryText") {
					String levels = parts [1];
					String englishText = parts [3];
					String localizedText = parts [4];

					String[] levelParts = levels.Split (',');
					foreach (String levelName in levelParts) {
						if (!CurrentLocalizationKey.queryTexts.ContainsKey (levelName)) {
							CurrentLocalizationKey.queryTexts [levelName] = new Dictionary<string, string> ();
						}
						CurrentLocalizationKey.queryTexts [levelName] [englishText] = localizedText;
					}
				} else if (tag == "BookTitle") {
					String localizedText = parts [4];

					CurrentLocalizationKey.bookTitle = localizedText;
				} else if (tag == "BookText") {
					String localizedText = parts [4];

					CurrentLocalizationKey.bookText = localizedText;
				}
			}
		}
	}

	public static String LocalizeMessage (String messageText) {
		// Nothing is translated until LoadLocalizationKey has loaded a non-English language.
		if (CurrentLocalizationKey == null || Singleton<GameMaster>.Instance.settingsData.languageCode == null || Singleton<GameMaster>.Instance.settingsData.languageCode == "en") {
			return messageText;
		}

		String levelName = Singleton<GameMaster>.Instance.level.levelName;
		// Drops the first five characters and looks the rest up against the level paths from
		// column 1. A name shorter than five characters throws.
		levelName = levelName.Substring (5);
		if (CurrentLocalizationKey.messageTexts.ContainsKey (levelName) && CurrentLocalizationKey.messageTexts [levelName].ContainsKey (messageText)) {
			return CurrentLocalizationKey.messageTexts [levelName] [messageText];
		}
		// Falls back to the English text when there is no entry.
		return messageText;
	}

	public static String LocalizeLevelDisplayName (String levelDisplayName) {
		if (CurrentLocalizationKey == null || Singleton<GameMaster>.Instance.settingsData.languageCode == null || Singleton<GameMaster>.Instance.settingsData.languageCode == "en") {
			return levelDisplayName;
		}

		if (CurrentLocalizationKey.levelDisplayNames.ContainsKey (levelDisplayName)) {
			return CurrentLocalizationKey.levelDisplayNames [levelDisplayName];
		}
		return levelDisplayName;
	}

	public static String LocalizeControl (String control) {
		if (CurrentLocalizationKey == null || Singleton<GameMaster>.Instance.settingsData.languageCode == null || Singleton<GameMaster>.Instance.settingsData.languageCode == "en") {
			return control;
		}

		if (CurrentLocalizationKey.controls.ContainsKey (control)) {
			return CurrentLocalizationKey.controls [control];
		}
		return control;
	}

	public static String LocalizeLocationNameText (String locationName) {
		if (CurrentLocalizationKey == null || Singleton<GameMaster>.Instance.settingsData.languageCode == null || Singleton<GameMaster>.Instance.settingsData.languageCode == "en") {
			return locationName;
		}

		if (CurrentLocalizationKey.locationNameTexts.ContainsKey (locationName)) {
			return CurrentLocalizationKey.locationNameTexts [locationName];
		}
		return locationName;
	}

	public static String LocalizeInstructionTextForKeyboard (String instructionText) {
		if (CurrentLocalizationKey == null || Singleton<GameMaster>.Instance.settingsData.languageCode == null || Singleton<GameMaster>.Instance.settingsData.languageCode == "en") {
			return instructionText;
		}

		if (CurrentLocalizationKey.instructionTextsForKeyboard.ContainsKey (instructionText)) {
			return CurrentLocalizationKey.instructionTextsForKeyboard [instructionText];
		}
		return instructionText;
	}

	public static String LocalizeInstructionText (String instructionText) {
		if (CurrentLocalizationKey == null || Singleton<GameMaster>.Instance.settingsData.languageCode == null || Singleton<GameMaster>.Instance.settingsData.languageCode == "en") {
			return instructionText;
		}

		String levelName = Singleton<GameMaster>.Instance.level.levelName;
		levelName = levelName.Substring (5);
		if (CurrentLocalizationKey.instructionTexts.ContainsKey (levelName) && CurrentLocalizationKey.instructionTexts [levelName].ContainsKey (instructionText)) {
			return CurrentLocalizationKey.instructionTexts [levelName] [instructionText];
		}
		return instructionText;
	}

	public static String LocalizeQueryText (String queryText) {
		if (CurrentLocalizationKey == null || Singleton<GameMaster>.Instance.settingsData.languageCode == null || Singleton<GameMaster>.Instance.settingsData.languageCode == "en") {
			return queryText;
		}

		String levelName = Singleton<GameMaster>.Instance.level.levelName;
		levelName = levelName.Substring (5);
		if (CurrentLocalizationKey.queryTexts.ContainsKey (levelName) && CurrentLocalizationKey.queryTexts [levelName].ContainsKey (queryText)) {
			return CurrentLocalizationKey.queryTexts [levelName] [queryText];
		}
		return queryText;
	}
}
