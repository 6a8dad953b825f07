/*
 * Script step that unlocks an achievement through the Galaxy API when the current game state meets
 * optional difficulty and completion conditions, then passes control on at once. fromXML records
 * which conditions apply, and start checks them against level.gm.gameData. The achievement is set
 * and stored only if the Galaxy manager is initialized, and Galaxy errors are logged as warnings
 * instead of propagating.
 */
using Galaxy.Api;
using System.Xml;
using UnityEngine;

public class EarnAchievementModel : ScriptModel
{
	public string steamAchievementName;
	public string minDifficulty;
	/// <summary>
	/// True merely when a "minPercent" attribute is present; the attribute's text is never read.
	/// </summary>
	public bool minPercent;

	public EarnAchievementModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem)
	{
		steamAchievementName = elem.GetAttribute("steamAchievementName");
		minDifficulty = null;
		if (elem.HasAttribute ("minDifficulty")) {
			minDifficulty = elem.GetAttribute ("minDifficulty");
		}
		minPercent = false;
		if (elem.HasAttribute ("minPercent")) {
			minPercent = true;
		}
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("earnAchievement");
		writer.WriteAttributeString ("steamAchievementName", steamAchievementName);
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		bool awardAchievement = true;

		if (minDifficulty == "Recommended" && level.gm.gameData.difficulty < GameData.DifficultyEnum.Recommended) {
			awardAchievement = false;
		} 
		if (minDifficulty == "Hard For No Reason" && level.gm.gameData.difficulty < GameData.DifficultyEnum.Hard_For_No_Reason) {
			awardAchievement = false;
		}
		// With minPercent set, a completion percentage above 14 withholds the award, so exactly 14
		// still earns it.
		if (minPercent && level.gm.gameData.GetCompletionPercentage() > 14) {
			awardAchievement = false;
		}

		if (awardAchievement) {
			if (GogGalaxyManager.IsInitialized ()) {
				try {
					GalaxyInstance.Stats ().SetAchievement (steamAchievementName);
					GalaxyInstance.Stats ().StoreStatsAndAchievements ();
				} catch (GalaxyInstance.Error ex) {
					Debug.LogWarning ("Achievement failed for reason " + ex);
				}
			}
		}

		nextScriptable.nextScript (this);
	}

	public override void onFrame(LevelModel level)
	{
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
