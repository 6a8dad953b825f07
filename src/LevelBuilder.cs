/*
 * Runs an in-game level editor and exports its result. While the game manager's level-builder flag
 * is set, Update tracks the modifier keys, stretches a hotspot being drawn, places or deletes an
 * item on right click, and moves a snapped ghost sprite under the cursor. The mode, category and
 * selection dropdowns filter builderSelections; their handlers set selectionToAdd, deleteMode,
 * positionRound and the ghost sprite, which PerformClick and Update then read. PerformClick edits
 * gm.level's tile grids and its collectable, decoration, hotspot and monster lists, undrawing and
 * redrawing the level view around most changes. WriteOutXMLFile writes that same level state to
 * XML.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

public partial class LevelBuilder : MonoBehaviour {

    /// <summary>
    /// One placeable entry. builderMode and category decide which dropdowns list it, and
    /// PerformClick reads it through builderSelectionsByName[category][name] and copies its
    /// type-specific fields onto the new item.
    /// </summary>
    private class BuilderSelection { 
		public string name {get;set;}
        public string category { get; set; }
		public Sprite ghostSprite {get;set;}
		public BuilderModeEnum builderMode {get;set;}
		/// <summary>
		/// Snapping rate: positions are rounded to multiples of 1/positionRound, and zero or less
		/// turns snapping off. With 2, an x of 3.3 becomes Round(6.6)/2 = 3.5.
		/// </summary>
		public float positionRound {get;set;}
		//specific assignments
		public string type {get;set;} //monster, tile, collectible, decoration
		public bool obstacle{ get; set; } //tile
		public bool flatPlatform{ get; set; } //tile
		public bool shortPlatform { get; set; } //tile
		public bool trap{ get; set; } //tile
		public string sortingLayer{ get; set; } //decoration
		/// <summary>
		/// Comma-separated text that is split into the decoration's filenames.
		/// </summary>
		public string frames{ get; set; } //decoration
		/// <summary>
		/// Comma-separated integers; each piece is parsed with Convert.ToInt16, so it must fit in a
		/// short.
		/// </summary>
		public string animationFramesToChange{ get; set; } //decoration
		public int sortingOrder{ get; set; } //decoration
		public float movementRate { get; set; } //decoration
		/// <summary>
		/// HTML colour text for ColorUtility; when it is null, neither a light colour nor a range
		/// is copied.
		/// </summary>
		public string lightColor { get; set; } //decoration
		public float lightRange { get; set; } //decoration
		public string tag { get; set; } //monster
		public bool flipX { get; set; } //decoration
	}

	/// <summary>
	/// onModeDropdownChanged casts the dropdown index straight to this enum, so the mode options
	/// must sit in this order, at indexes 0 to 4.
	/// </summary>
	public enum BuilderModeEnum { COLLECTABLES, TILES, DECALS, HOTSPOTS, MONSTERS }

	/// <summary>
	/// Fixed corner of the hotspot being dragged; HandleMouseMove spans the rect from here to the
	/// cursor.
	/// </summary>
	private Vector2 drawingHotspotAnchor;

	/// <summary>
	/// Keeps only categories that some selection in the current mode uses, adds them in the order
	/// of categories, keeps the current category if it is still valid and otherwise takes the first
	/// one, then rebuilds the selection list.
	/// </summary>
	private void UpdateCategoriesDropDown() {
        var validCats = new HashSet<string>();
        for (int i = 0; i < builderSelections.Count; i++)
        {
            BuilderSelection sel = builderSelections[i];
            if (sel.builderMode != builderMode)
                continue;
            validCats.Add(sel.category);
        }

        categoryDropdown.options.Clear();
        foreach(var cat in categories)
        {
            if (!validCats.Contains(cat))
                continue;
            categoryDropdown.options.Add(new Dropdown.OptionData(cat));
        }

        if (!validCats.Contains(builderCategory))
        {
            builderCategory = categoryDropdown.options[0].text;
            categoryDropdown.captionText.text = categoryDropdown.options[0].text;
        }

        // The dropdown index is found by matching text, because the option list was just rebuilt
        // and old indexes no longer apply.
        for (int i = 0; i < categoryDropdown.options.Count; i++)
            if (categoryDropdown.options[i].text == builderCategory)
                categoryDropdown.value = i;
	    
        UpdateSelectionDropDown();
	}

	/// <summary>
	/// Lists the names in the current mode and category, then picks the first entry and clears
	/// delete mode, so a change of mode or category always lands on a placeable item.
	/// </summary>
	private void UpdateSelectionDropDown() {
	    selectorDropdown.options.Clear();
	    foreach (var sel in builderSelections)
	    {
	        if (sel.builderMode != builderMode)
	            continue;
	        if (sel.category != builderCategory)
	            continue;
	        selectorDropdown.options.Add(new Dropdown.OptionData(sel.name));
	    }

	    // This entry has to stay last: onSelectorDropdownChanged treats the last index as delete
	    // mode.
	    selectorDropdown.options.Add(new Dropdown.OptionData("{DELETE}"));

	    selectorDropdown.captionText.text = selectorDropdown.options[0].text;
	    selectionToAdd = selectorDropdown.options[0].text;
        deleteMode = false;
        // Snapping and the ghost sprite follow the newly picked first entry.
        positionRound = builderSelectionsByName[builderCategory][selectionToAdd].positionRound;
        ghostRenderer.sprite = builderSelectionsByName[builderCategory][selectionToAdd].ghostSprite;
        for (int i = 0; i < selectorDropdown.options.Count; i++)
	        if (selectorDropdown.options[i].text == selectionToAdd)
                selectorDropdown.value = i;
	}

	/// <summary>
	/// Modifier state is kept in flags set on key down and cleared on key up; PerformClick treats
	/// Shift as delete and Ctrl as flood fill for tiles.
	/// </summary>
	private void HandleKeyboard()
	{
		if (Input.GetKeyDown(KeyCode.LeftShift))
			LeftShiftDown = true;
		if (Input.GetKeyUp(KeyCode.LeftShift))
			LeftShiftDown = false;

		if (Input.GetKeyDown(KeyCode.RightShift))
			RightShiftDown = true;
		if (Input.GetKeyUp(KeyCode.RightShift))
			RightShiftDown = false;

		if (Input.GetKeyDown(KeyCode.LeftControl))
			LeftCtrlDown = true;
		if (Input.GetKeyUp(KeyCode.LeftControl))
			LeftCtrlDown = false;

		if (Input.GetKeyDown(KeyCode.RightControl))
			RightCtrlDown = true;
		if (Input.GetKeyUp(KeyCode.RightControl))
			RightCtrlDown = false;
	}
	 
	private void Update () {
		if (!ready) return;

		if (gm.LEVEL_BUILDER_MODE) {
			HandleKeyboard();
			var mousePos = Input.mousePosition;
			// Strict bounds: the cursor is used only while it is inside the window, not on its
			// edge.
			if (mousePos.x > 0 && mousePos.x < Screen.width && mousePos.y > 0 && mousePos.y < Screen.height)
			{
				HandleMouseMove(gm.camera.ScreenToWorldPoint(mousePos));
			}

			//right click place
			if(Input.GetMouseButtonDown(1) && mousePos.x > 0 && mousePos.x < Screen.width && mousePos.y > 0 && mousePos.y < Screen.height) { 
				PerformClick(gm.camera.ScreenToWorldPoint(mousePos));
			}

			if (deleteMode) {
				ghostRenderer.enabled = false;
			} else {
				ghostRenderer.enabled = true;
				Vector3 pos = ghostRenderer.transform.position;
				Vector3 mPos = gm.camera.ScreenToWorldPoint(Input.mousePosition);
				pos.x = mPos.x;
				pos.y = mPos.y;
				// The same rounding as PerformClick, so the ghost shows exactly where a click
				// would place the item.
				if(positionRound > 0) {
					pos.x = Mathf.Round(mPos.x * positionRound)/positionRound;
					pos.y = Mathf.Round(mPos.y * positionRound)/positionRound;
				}

				ghostRenderer.transform.position = pos;
			}
		}
	}

	public void onModeDropdownChanged()
	{
		builderMode = (BuilderModeEnum)modeDropdown.value;
	    UpdateCategoriesDropDown();
	}

	/// <summary>
	/// The last index is the {DELETE} entry; any other index takes the item name from the caption
	/// text.
	/// </summary>
	public void onSelectorDropdownChanged()
	{
        if (selectorDropdown.value == selectorDropdown.options.Count - 1)
		{
		    deleteMode = true;
            selectionToAdd = null;
        }
		else
		{
            deleteMode = false;
            selectionToAdd = selectorDropdown.captionText.text;
            positionRound = builderSelectionsByName[builderCategory][selectionToAdd].positionRound;
            ghostRenderer.sprite = builderSelectionsByName[builderCategory][selectionToAdd].ghostSprite;
        }
	}

    public void onCategoryDropdownChanged()
    {
        // Rebuilding the selection list also resets the selection to the first entry of the new
        // category.
        builderCategory = categoryDropdown.captionText.text;
        UpdateSelectionDropDown();
    }

    /// <summary>
    /// Keeps the rect's x and y at the lower corner and its size non-negative whichever way the
    /// drag goes. With anchor (5,2) and cursor (3,4) it gives x 3, width 2, y 2, height 2.
    /// </summary>
    private void HandleMouseMove(Vector3 worldPos)
	{
		if (drawingHotspot != null) {
			drawingHotspot.rect.x = Mathf.Min(drawingHotspotAnchor.x, worldPos.x);
			drawingHotspot.rect.width = Mathf.Abs(worldPos.x - drawingHotspotAnchor.x);
			drawingHotspot.rect.y = Mathf.Min(drawingHotspotAnchor.y, worldPos.y);
			drawingHotspot.rect.height = Mathf.Abs(worldPos.y - drawingHotspotAnchor.y);
		}
	}

	private void PerformClick(Vector3 worldPos)
	{
		// Puts the point on the z = 0 plane before any hit test or placement.
		worldPos.z = 0;
		if(positionRound > 0) {
			worldPos.x = Mathf.Round(worldPos.x * positionRound)/positionRound;
			worldPos.y = Mathf.Round(worldPos.y * positionRound)/positionRound;
		}

		bool shift = LeftShiftDown || RightShiftDown;
		bool ctrl = LeftCtrlDown || RightCtrlDown;

		if (builderMode == BuilderModeEnum.COLLECTABLES)
		{
			//delete the one there if delete mode
			if (deleteMode || shift)
			{
				// Removes the first collectable whose hitbox holds the point; break ends the loop
				// right after Remove so enumeration does not go on over the changed collection.
				foreach (var col in gm.level.collectables)
				{
					if (col.getHitbox().Contains(worldPos))
					{
						// Undraw comes before the change and draw after it, so the view is rebuilt
						// from the updated list.
						gm.level.view.UndrawCollectables();
						gm.level.collectables.Remove(col);
						gm.level.view.DrawCollectables();
						break;
					}
				}
			}
			//otherwise add one here.
			else
			{
				gm.level.view.UndrawCollectables();
				var col = new CollectableModel(gm, builderSelectionsByName[builderCategory][selectionToAdd].type);
				col.setX(worldPos.x);
				col.setY(worldPos.y);
				gm.level.collectables.Add(col);
				gm.level.view.DrawCollectables();
			}
		}
		else if (builderMode == BuilderModeEnum.TILES)
		{
			gm.level.view.UndrawTiles();
			// Grid rows grow as world y goes down, hence the negation. With a tile size of 1,
			// (2.7, -3.2) maps to column 2, row 3. The int cast truncates toward zero, so a small
			// negative x such as -0.5 still maps to column 0.
			int x = (int)(worldPos.x / gm.level.tiles.tileWidth);
			int y = (int)(-worldPos.y / gm.level.tiles.tileHeight);
			if (x < 0 || y < 0 || x >= gm.level.tiles.tileCols || y >= gm.level.tiles.tileRows)
			{
				// The tiles were already undrawn, so an out-of-grid click must redraw them before
				// it returns.
				gm.level.view.DrawTiles();
				return;
			}
					
			if (deleteMode || shift)
			{
				// An erased cell is string.Empty, which FillTile and WriteOutXMLFile treat as an
				// empty cell.
				gm.level.tiles.tiles[x][y] = string.Empty;
				gm.level.tiles.obstacles[x][y] = false;
				gm.level.tiles.flatPlatforms[x][y] = false;
				gm.level.tiles.shortPlatforms[x][y] = false;
				gm.level.tiles.traps[x][y] = false;
			}
			else if (ctrl)
			{
				FillTile(x, y); 
			}
			else
			{
				gm.level.tiles.tiles[x][y] = builderSelectionsByName[builderCategory][selectionToAdd].type;
				gm.level.tiles.obstacles[x][y] = builderSelectionsByName[builderCategory][selectionToAdd].obstacle;
				gm.level.tiles.flatPlatforms[x][y] = builderSelectionsByName[builderCategory][selectionToAdd].flatPlatform;
				gm.level.tiles.shortPlatforms[x][y] = builderSelectionsByName[builderCategory][selectionToAdd].shortPlatform;
				gm.level.tiles.traps[x][y] = builderSelectionsByName[builderCategory][selectionToAdd].trap;
			}
			gm.level.view.DrawTiles();
		}
		else if (builderMode == BuilderModeEnum.DECALS)
		{
			if (deleteMode || shift)
			{
				// Scans from the last-added decoration back to the first and hit-tests the bounds
				// of each view's SpriteRenderer, so the newest decoration under the cursor is the
				// one removed.
				for (int i = gm.level.decorations.Count - 1; i >= 0; i--) 
				{
					var dec = gm.level.decorations[i];
					var component = dec.getView();
					var spr = component.GetComponent<SpriteRenderer>();
					if (spr.bounds.Contains(worldPos))
					{
						gm.level.view.UndrawDecorations();
						gm.level.decorations.Remove(dec);
						gm.level.view.DrawDecorations();
						break;
					}
				}
			}
			else
			{
				gm.level.view.UndrawDecorations();
				// Trees in this category and columns in the next are built by factory methods that
				// return several decorations, all added at once; TreeHeight sets the tree's size.
				if (selectionToAdd == "Tree" && builderCategory == "Mexico")
				{
					var decorations = DecorationModel.CreateTree(gm.level, worldPos.x, worldPos.y, TreeHeight);
					gm.level.decorations.AddRange(decorations);
				}
				else if((selectionToAdd == "ColumnLeft" || selectionToAdd == "ColumnRight") && builderCategory == "Transylvania")
				{
					var decorations = DecorationModel.CreateColumn(gm.level, worldPos.x, worldPos.y, selectionToAdd == "ColumnRight");
					gm.level.decorations.AddRange(decorations);
				}
				else { 
					var dec = new DecorationModel(gm.level);
					dec.setX(worldPos.x);
					dec.setY(worldPos.y);
					dec.sortingLayer = builderSelectionsByName[builderCategory][selectionToAdd].sortingLayer;	
					dec.sortingOrder = builderSelectionsByName[builderCategory][selectionToAdd].sortingOrder;
					dec.movementRate = builderSelectionsByName[builderCategory][selectionToAdd].movementRate;
					dec.filenames = new List<string>();
					dec.flipX = builderSelectionsByName[builderCategory][selectionToAdd].flipX;
					// Light data is copied only when a colour is given; the parse result is not
					// checked.
					if (builderSelectionsByName[builderCategory][selectionToAdd].lightColor != null)
					{
						ColorUtility.TryParseHtmlString(builderSelectionsByName[builderCategory][selectionToAdd].lightColor, out dec.lightColor);
						dec.lightRange = builderSelectionsByName[builderCategory][selectionToAdd].lightRange;
					}
					// Each piece is kept as written, so spaces around commas become part of the
					// filename.
					foreach (var f in builderSelectionsByName[builderCategory][selectionToAdd].frames.Split(','))
						dec.filenames.Add(f);
					dec.animationFramesToChange = new List<int>();
					// Convert.ToInt16 throws a FormatException on a non-numeric piece and an
					// OverflowException outside the short range.
					foreach (var f in builderSelectionsByName[builderCategory][selectionToAdd].animationFramesToChange.Split(','))
						dec.animationFramesToChange.Add((int)Convert.ToInt16(f));
					gm.level.decorations.Add(dec);
				}
				gm.level.view.DrawDecorations();
			}
		}
		else if (builderMode == BuilderModeEnum.HOTSPOTS)
		{
			if (deleteMode || shift)
			{
				// Hotspots are removed only from the list; this branch calls no view redraw.
				foreach (var h in gm.level.hotspots)
				{
					if (h.rect.Contains(worldPos))
					{
						gm.level.hotspots.Remove(h);
						break;
					}
				}
			}
			else
			{
				// Drawing takes two clicks: the first adds a 1×1 hotspot at once and records the
				// anchor, mouse moves then resize it, and the second click only stops tracking it.
				if (drawingHotspot == null) { 
					drawingHotspot = new HotspotModel(new List<ScriptModel>(), new Rect(worldPos.x, worldPos.y, 1, 1), true, false);
					drawingHotspotAnchor = new Vector2(worldPos.x, worldPos.y);
					gm.level.hotspots.Add(drawingHotspot);
				} else { 
					drawingHotspot = null;
				}
			}
		}
		else if (builderMode == BuilderModeEnum.MONSTERS)
		{
			if (deleteMode || shift)
			{
				foreach (var mon in gm.level.monsters)
				{
					if (mon.GetHitbox().Contains(worldPos))
					{
						gm.level.view.UndrawMonsters();
						// Each monster's undrawn flag is reset after UndrawMonsters and before the
						// list changes and DrawMonsters runs.
						foreach (var m in gm.level.monsters) { 
							m.undrawn = false;
						}
						gm.level.monsters.Remove(mon);
						gm.level.view.DrawMonsters();
						break;
					}
				}
			}
			else
			{
				gm.level.view.UndrawMonsters();
				foreach (var m in gm.level.monsters) { 
					m.undrawn = false;
				}
				var sel = builderSelectionsByName[builderCategory][selectionToAdd];
				var mon = LevelLoader.getMonsterModel(sel.type, gm.level, worldPos.x, worldPos.y, sel.tag);
				gm.level.monsters.Add(mon);
				gm.level.view.DrawMonsters();
			}
		} 
	}
	
	/// <summary>
	/// Iterative four-way flood fill on an explicit stack. The start cell is always painted, and a
	/// neighbour is pushed only if its tile is exactly string.Empty. Painted cells are no longer
	/// empty, so they stop the spread. Starting at (1,1) in an empty 3×3 grid paints all nine
	/// cells.
	/// </summary>
	private void FillTile(int x, int y)
	{
		var pending = new Stack<KeyValuePair<int, int>>();
		pending.Push(new KeyValuePair<int, int>(x, y));
		while (pending.Count > 0)
		{
			var cell = pending.Pop();
			// The parameters are reused as the current cell.
			x = cell.Key;
			y = cell.Value;
			gm.level.tiles.tiles[x][y] = builderSelectionsByName[builderCategory][selectionToAdd].type;
			gm.level.tiles.obstacles[x][y] = builderSelectionsByName[builderCategory][selectionToAdd].obstacle;
			gm.level.tiles.flatPlatforms[x][y] = builderSelectionsByName[builderCategory][selectionToAdd].flatPlatform;
			gm.level.tiles.shortPlatforms[x][y] = builderSelectionsByName[builderCategory][selectionToAdd].shortPlatform;
			gm.level.tiles.traps[x][y] = builderSelectionsByName[builderCategory][selectionToAdd].trap;

			// Each bounds check comes before the index, so a neighbour lookup never leaves the
			// grid.
			if (x > 0 && gm.level.tiles.tiles[x - 1][y] == string.Empty)
				pending.Push(new KeyValuePair<int, int>(x - 1, y));
			if (y > 0 && gm.level.tiles.tiles[x][y - 1] == string.Empty)
				pending.Push(new KeyValuePair<int, int>(x, y - 1));
			if (x < gm.level.tiles.tileCols - 1 && gm.level.tiles.tiles[x + 1][y] == string.Empty)
				pending.Push(new KeyValuePair<int, int>(x + 1, y));
			if (y < gm.level.tiles.tileRows - 1 && gm.level.tiles.tiles[x][y + 1] == string.Empty)
				pending.Push(new KeyValuePair<int, int>(x, y + 1));
		}
	}

	/// <summary>
	/// Writes level-out.xml, a path relative to the working directory that the file overwrites.
	/// Elements follow in this order: tiles, collectables, decorations, monsters, hotspots.
	/// </summary>
	public void WriteOutXMLFile()
	{
		XmlWriterSettings ws = new XmlWriterSettings();
		ws.Indent = true;
		ws.IndentChars = ("\t");
		using (XmlWriter writer = XmlWriter.Create("level-out.xml", ws))
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("level");

			// Only non-empty cells are written, in column-major order, with grid indexes for x and
			// y rather than world positions.
			for (int i = 0; i < gm.level.tiles.tileCols; i++)
			{
				for (int j = 0; j < gm.level.tiles.tileRows; j++)
				{
					var tile = gm.level.tiles.tiles[i][j];
					if (tile != string.Empty)
					{
						writer.WriteStartElement("tile");
						writer.WriteAttributeString("x", i.ToString());
						writer.WriteAttributeString("y", j.ToString());
						writer.WriteAttributeString("tile", tile);
						// bool.ToString writes True or False.
						writer.WriteAttributeString("obstacle", gm.level.tiles.obstacles[i][j].ToString());
						writer.WriteAttributeString("flatPlatform", gm.level.tiles.flatPlatforms[i][j].ToString());
						// shortPlatform appears only when true; obstacle, flatPlatform and trap
						// are always written.
						if(gm.level.tiles.shortPlatforms[i][j])
							writer.WriteAttributeString("shortPlatform", gm.level.tiles.shortPlatforms[i][j].ToString());
						writer.WriteAttributeString("trap", gm.level.tiles.traps[i][j].ToString());
						writer.WriteEndElement();
					}
				}
			}
			foreach (var c in gm.level.collectables)
			{
				writer.WriteStartElement("collectable");
				writer.WriteAttributeString("type", c.type);
				// float.ToString follows the current culture's decimal separator.
				writer.WriteAttributeString("x", c.x.ToString());
				writer.WriteAttributeString("y", c.y.ToString());
				writer.WriteEndElement();
			}
			foreach (var d in gm.level.decorations)
			{
				if (d.type == DecorationModel.DecorationType.NORMAL)
				{
					writer.WriteStartElement("decoration");
					writer.WriteAttributeString("frames", string.Join(",", d.filenames.ToArray()));
					// Builds text like "1,2,3" by hand; it reads index 0, so the list must have at
					// least one entry.
					string changeString = string.Empty + d.animationFramesToChange[0];
					for (int i = 1; i <= d.animationFramesToChange.Count - 1; i++)
					{
						changeString += "," + d.animationFramesToChange[i];
					}
					writer.WriteAttributeString("animationFramesToChange", changeString);
					writer.WriteAttributeString("sortingLayer", d.sortingLayer);
					writer.WriteAttributeString("sortingOrder", d.sortingOrder.ToString());
					writer.WriteAttributeString("x", d.x.ToString());
					writer.WriteAttributeString("y", d.y.ToString());
					// Optional attributes are left out at their default values.
					if (d.movementRate != 0)
						writer.WriteAttributeString("movementRate", d.movementRate.ToString());
					if (d.flipX)
						writer.WriteAttributeString("flipX", d.flipX.ToString());
					if (d.lightRange > 0)
					{
						writer.WriteAttributeString("lightRange", d.lightRange.ToString());
						// The light colour is written as RGB hex, and only when the range is
						// positive.
						writer.WriteAttributeString("lightColor", Util.ToRGBHex(d.lightColor));
					}
					writer.WriteEndElement();
				}
				else if (d.type == DecorationModel.DecorationType.TREE)
				{
					writer.WriteStartElement("tree");
					writer.WriteAttributeString("x", d.x.ToString());
					writer.WriteAttributeString("y", d.y.ToString());
					writer.WriteAttributeString("height", d.treeHeight.ToString());
					writer.WriteEndElement();
				}
				else if (d.type == DecorationModel.DecorationType.COLUMN)
				{
					writer.WriteStartElement("column");
					writer.WriteAttributeString("x", d.x.ToString());
					writer.WriteAttributeString("y", d.y.ToString());
					writer.WriteAttributeString("flipX", d.flipX.ToString());
					writer.WriteEndElement();
				}
			}
			foreach (var m in gm.level.monsters)
			{
				writer.WriteStartElement("monster");
				writer.WriteAttributeString("x", m.position.x.ToString());
				writer.WriteAttributeString("y", m.position.y.ToString());
				writer.WriteAttributeString("type", m.type);
				// tag and id are written only when they are not null.
				if (m.tag != null)
					writer.WriteAttributeString("tag", m.tag);
				if(m.id != null)
					writer.WriteAttributeString("id", m.id);
				writer.WriteEndElement();
			}
			foreach (var h in gm.level.hotspots)
			{
				writer.WriteStartElement("hotspot");
				writer.WriteAttributeString("x", h.rect.x.ToString());
				writer.WriteAttributeString("y", h.rect.y.ToString());
				writer.WriteAttributeString("width", h.rect.width.ToString());
				writer.WriteAttributeString("height", h.rect.height.ToString());
				writer.WriteAttributeString("seeOnce", h.seeOnce.ToString());
				writer.WriteAttributeString("onPunch", h.onPunch.ToString());
				foreach (var s in h.scripts)
				{
					// Each script writes its own XML, nested inside the hotspot element.
					s.toXML(writer);
				}
				
				writer.WriteEndElement();
			}

			// Closes the level root; disposing the writer at the end of the using block flushes
			// the file.
			writer.WriteEndElement();
			writer.WriteEndDocument();
		}
	}
}
