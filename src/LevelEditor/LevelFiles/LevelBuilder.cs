/*
 * Holds the level editor's state and links region names to their sprite managers.
 * GetLevelSpriteManager turns a sprite set name into one of twelve inspector-assigned
 * LevelSpriteManager fields. MakeReady sets the ready flag and creates a half-transparent ghost
 * sprite drawn above other foreground decorations. It then builds the selection dictionary and
 * fills the categories dropdown. The category and selection fields hold what the editor places
 * next, starting at "General" and "Cookie".
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public partial class LevelBuilder : MonoBehaviour
{
	/// <summary>
	/// Matching is exact and case-sensitive. Any other string returns null, including "General"
	/// from the categories list.
	/// </summary>
	public LevelSpriteManager GetLevelSpriteManager(string spriteSet)
	{
		if (spriteSet == "Alabama")
		{
			return this.alabamaSprites;
		}
		if (spriteSet == "Transylvania")
		{
			return this.transylvaniaSprites;
		}
		if (spriteSet == "Mexico")
		{
			return this.mexicoSprites;
		}
		if (spriteSet == "Malaysia")
		{
			return this.malaysiaSprites;
		}
		if (spriteSet == "Cloud Wastelands")
		{
			return this.cloudWastelandSprites;
		}
		if (spriteSet == "Kingdom of Lost Balloons")
		{
			return this.kingdomOfLostBalloonsSprites;
		}
		if (spriteSet == "Los Angeles")
		{
			return this.losAngelesSprites;
		}
		if (spriteSet == "Siberia")
		{
			return this.siberiaSprites;
		}
		if (spriteSet == "Chile")
		{
			return this.chileSprites;
		}
		if (spriteSet == "Japan")
		{
			return this.japanSprites;
		}
		if (spriteSet == "Australia")
		{
			return this.australiaSprites;
		}
		if (spriteSet == "Egypt")
		{
			return this.egyptSprites;
		}
		return null;
	}

	public void MakeReady()
	{
		this.ready = true;
		// gm must be assigned before this runs, because its decal prefab and sprite manager are
		// read here. The ghost starts at the origin.
		this.ghost = Instantiate<Transform>(this.gm.decalPrefab, new Vector3(0f, 0f), Quaternion.identity);
		this.ghostRenderer = this.ghost.GetComponent<SpriteRenderer>();
		this.ghostRenderer.sortingLayerName = "ForegroundDecorations";
		// Order 9999 in the foreground decoration layer keeps the ghost drawn over the other
		// sprites in that layer.
		this.ghostRenderer.sortingOrder = 9999;
		// The first cookie sprite matches the default selection "Cookie". Alpha 0.5 lets what lies
		// under the ghost show through.
		this.ghostRenderer.sprite = this.gm.spriteManager.cookie[0];
		this.ghostRenderer.color = new Color(1f, 1f, 1f, 0.5f);
		this.InitializeSelectionDictionary();
		this.UpdateCategoriesDropDown();
	}

	public bool ready;

	public GameMaster gm;

	public Dropdown modeDropdown;

	public Dropdown categoryDropdown;

	public Dropdown selectorDropdown;

	public int TreeHeight = 4;

	private bool deleteMode;

	private LevelBuilder.BuilderModeEnum builderMode;

	private string builderCategory = "General";

	private string selectionToAdd = "Cookie";

	private Component ghost;

	private SpriteRenderer ghostRenderer;

	private float positionRound = 8f;

	private HotspotModel drawingHotspot;

	/// <summary>
	/// Apart from "General", these names are the same strings GetLevelSpriteManager accepts. For
	/// "General" it returns null.
	/// </summary>
	private List<string> categories = new List<string>
	{
		"General",
		"Mexico",
		"Malaysia",
		"Alabama",
		"Transylvania",
		"Cloud Wastelands",
		"Kingdom of Lost Balloons",
		"Los Angeles",
		"Siberia",
		"Chile",
		"Japan",
		"Australia",
		"Egypt"
	};

	private List<LevelBuilder.BuilderSelection> builderSelections;

	private Dictionary<string, Dictionary<string, LevelBuilder.BuilderSelection>> builderSelectionsByName = new Dictionary<string, Dictionary<string, LevelBuilder.BuilderSelection>>();

	public LevelSpriteManager alabamaSprites;

	public LevelSpriteManager transylvaniaSprites;

	public LevelSpriteManager mexicoSprites;

	public LevelSpriteManager malaysiaSprites;

	public LevelSpriteManager cloudWastelandSprites;

	public LevelSpriteManager kingdomOfLostBalloonsSprites;

	public LevelSpriteManager losAngelesSprites;

	public LevelSpriteManager siberiaSprites;

	public LevelSpriteManager chileSprites;

	public LevelSpriteManager japanSprites;

	public LevelSpriteManager australiaSprites;

	public LevelSpriteManager egyptSprites;

	private bool LeftShiftDown;

	private bool RightShiftDown;

	private bool LeftCtrlDown;

	private bool RightCtrlDown;
}
