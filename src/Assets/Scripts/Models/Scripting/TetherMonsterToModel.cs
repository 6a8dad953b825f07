/*
 * Script step that attaches a tether from one monster's view to a fixed point, or to an anchor
 * that is another monster's view or level.chris's view, through TetherUtil.InitializeTether, then
 * advances at once. The tether data is written into the tethered monster's tetherInfo, which
 * UntetherMonsterModel later releases.
 */
using System.Xml;
using UnityEngine;

public class TetherMonsterToModel : ScriptModel
{
	public Vector2 tetherPoint;
	public string tetherId;
	public string anchorId;

	public TetherMonsterToModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}
		
	public override void fromXML(XmlElement elem)
	{
		tetherPoint.x = Util.ParseFloat(elem.GetAttribute("tetherX"));
		tetherPoint.y = Util.ParseFloat(elem.GetAttribute("tetherY"));
		tetherId = elem.GetAttribute("tetherId");

		if (elem.HasAttribute("anchorId")) {
			anchorId = elem.GetAttribute("anchorId");
		} else {
			anchorId = null;
		}
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("tetherMonsterTo");
		writer.WriteAttributeString ("tetherX", tetherPoint.x.ToString());
		writer.WriteAttributeString ("tetherY", tetherPoint.y.ToString());
		writer.WriteAttributeString ("tetherId", tetherId);

		if (anchorId != null) {
			writer.WriteAttributeString ("anchorId", anchorId);
		}
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		Color tetherTintColor = new Color (0.2f, 0.2f, 0.2f);
		// A dark grey base is multiplied channel by channel by the level's chrisAmbientLightColor.
		// Ambient (1, 0.5, 0.5) gives (0.2, 0.1, 0.1).
		tetherTintColor *= level.chrisAmbientLightColor;

		MonsterModel tetherMonster = level.monsterMap[tetherId];

		MonsterModel anchorMonster = null;
		// An anchorId of "Chris" is not looked up in monsterMap. With no anchorId, anchorPrefab
		// stays null and tetherPoint is passed on its own.
		if (anchorId != null && anchorId != "Chris") {
			anchorMonster = level.monsterMap[anchorId];
		}

		GameObject anchorPrefab = null;
		if (anchorMonster != null) {
			anchorPrefab = anchorMonster.view.monsterPrefab.gameObject;
		}

		if (anchorId == "Chris") {
			anchorPrefab = level.chris.chrisView.chrisPrefab.gameObject;
		}

		TetherUtil.InitializeTether (tetherTintColor, tetherMonster.view.monsterPrefab.gameObject, 
			new Vector2(0, 0), 
			anchorPrefab,
			tetherPoint, 2.1f, tetherMonster.GetHitbox().width/2f,
			tetherMonster.view.audioSource, out tetherMonster.tetherInfo, level.underwater);

		nextScriptable.nextScript (this);
	}

	public override void onFrame(LevelModel level)
	{
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
