/*
 * Builds and maintains the Unity scene objects for one LevelModel. DrawLevel creates the
 * backdrops, tile sprites with their neighbour-dependent decals, collectables, monsters,
 * decorations, the player view and shadows, and keeps the created components in lists and model
 * fields so the Undraw methods can destroy them later. DrawTiles walks the grid cell by cell.
 * Special tile names first draw extra decals and are then either renamed to a plain base tile or
 * hidden, and sprite variants come from grid position modulo 2, 3 or 4. Update runs every frame
 * and moves the camera, parallax backdrops and other views, but only after DrawLevel has created
 * chrisView, tileViews and shadowViews. It also computes a lighting tint from nearby light sources
 * and can add or remove static colliders on obstacle tiles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

/// <summary>
/// Plain C# class, not a MonoBehaviour, so Unity never calls Update on it; the owner must call
/// DrawLevel once and then Update each frame.
/// </summary>
public class LevelView  {
	/// <summary>
	/// Supplies the prefabs, shared materials, camera, post effects, HUD manager and the
	/// LEVEL_BUILDER_MODE and SHOW_DEBUG flags read throughout.
	/// </summary>
	private GameMaster gm;
	/// <summary>
	/// Drawing reads this model, and some draw steps also write back into it: allowsLight,
	/// leftTraps, rightTraps, monsters and spriteManager.
	/// </summary>
	private LevelModel level;

	/// <summary>
	/// Created in DrawLevel; UpdateCamera and DrawShadows read its chrisPrefab, so both fail if
	/// they run first.
	/// </summary>
	public ChrisView chrisView;

	/// <summary>
	/// Every tile GameObject made by DrawTile and DrawShaftTile; DrawTiles replaces the list and
	/// UndrawTiles destroys its contents.
	/// </summary>
	public List<Component> tileViews;
	/// <summary>
	/// Subset of tileViews whose grid cell is an obstacle; ActivateCollisionPhysics attaches
	/// colliders only to these.
	/// </summary>
	public List<Component> obstacleTileViews;
	/// <summary>
	/// Decals created while drawing tiles. DrawDecal does not add to this list itself, so each
	/// caller adds the returned component, or UndrawTiles will never destroy it.
	/// </summary>
	public List<Component> decalViews;

	/// <summary>
	/// First entry is the player's shadow, followed by one shadow per monster that had a view when
	/// DrawShadows ran.
	/// </summary>
	public List<ShadowView> shadowViews;
	/// <summary>
	/// Shadows queued by UndrawShadow. They are removed in CleanRemovedShadows after UpdateShadows
	/// finishes, so shadowViews is never changed while it is being iterated.
	/// </summary>
	private List<ShadowView> shadowsToRemove = new List<ShadowView>();

	/// <summary>
	/// Given only to the renderers of the first backdrop (sorting order 0).
	/// </summary>
	private Material nontransparentMaterial;

	/// <summary>
	/// Counts elapsed time in fixed-timestep units and wraps at 150; UpdateBackdrop uses it to time
	/// the lightning flashes.
	/// </summary>
	private float lightningFrame;
	/// <summary>
	/// Cache keyed by scroll speed. It is cleared before each backdrop in UpdateBackdrop, so all
	/// repeated views of one backdrop share a single advance of its scrollOffset per frame instead
	/// of advancing it once per view.
	/// </summary>
	private Dictionary<float, float> scrollOffsets = new Dictionary<float, float>();


	/// <summary>
	/// Only stores references and caches one material; nothing appears in the scene until DrawLevel
	/// is called.
	/// </summary>
	public LevelView(GameMaster gm,LevelModel level) {
		this.gm = gm;
		this.level = level;
		nontransparentMaterial = gm.spriteManager.materials.nonTransparent;
	}

	#region DRAWING METHODS
	/// <summary>
	/// The order matters. The sprite set must exist before any spritesByName lookup. Tiles must be
	/// drawn before monsters, because DrawJackInTheBox appends monsters that DrawMonsters then
	/// draws. chrisView must exist before DrawShadows and UpdateCamera use it.
	/// </summary>
	public void DrawLevel() {
		// Each level sets its own bloom threshold when drawn.
		gm.bloomEffect.threshold = level.bloomThreshold;


		// Must come first: every later draw step looks sprites up in level.spriteManager.
		InitializeSpriteSet();

		DrawBackdrops();
		DrawTiles();
		DrawCollectables();
		DrawMonsters();
		DrawDecorations();

		// The player model and its view hold references to each other.
		chrisView = new ChrisView(level.chris);
		level.chris.chrisView = chrisView;

		// Runs after monsters are drawn, because a monster only gets a shadow if its view already
		// exists.
		DrawShadows();

		// smooth is false, so the camera jumps straight to its clamped target instead of damping
		// in from wherever it was before.
		UpdateCamera(false);
	}


	/// <summary>
	/// In play mode the sprite manager comes from a scene object found by name. Its name dictionary
	/// is built here before any lookup. GameObject.Find returns null when no object has that name,
	/// and the GetComponent call then throws. In level builder mode, the manager matching
	/// level.spriteSet is taken from the level builder instead.
	/// </summary>
	private void InitializeSpriteSet() {
		if(!gm.LEVEL_BUILDER_MODE) {
			// The lookup is by exact object name, so renaming the scene object breaks level
			// loading.
			GameObject levelSpriteManagerObj = GameObject.Find("LevelSpriteManager");
			level.spriteManager = levelSpriteManagerObj.GetComponent<LevelSpriteManager>();
			level.spriteManager.BuildSpritesByNameDictionary();
		} else {
			// No dictionary build happens in this branch; the level builder hands back the manager
			// for the chosen sprite set.
			level.spriteManager = gm.levelBuilder.GetLevelSpriteManager(level.spriteSet);
		}
	}

	/// <summary>
	/// Each backdrop gets one view, plus extra copies when it repeats. Views and renderers are
	/// appended in step to backdrop.views and backdrop.renderers so UpdateBackdrop can index both
	/// with the same j. A backdrop's sorting order is its position in level.backdrops, so later
	/// entries draw over earlier ones.
	/// </summary>
	private void DrawBackdrops() {
		int order = 0;
		

		// order counts backdrops, starting at 0 for the first one.
		foreach(BackdropModel backdrop in level.backdrops) {
			List<Component> views = new List<Component>();
			backdrop.views = views;
			
			List<SpriteRenderer> renderers = new List<SpriteRenderer>();
			backdrop.renderers = renderers;
			
			Component view = Object.Instantiate(gm.backdropPrefab,new Vector3(0,0),Quaternion.identity);
			SpriteRenderer renderer = view.GetComponent<SpriteRenderer>();
			// The sprite key is the text after the first slash. With no slash, IndexOf returns -1
			// and Substring(0) keeps the whole name.
			int slashIndex = backdrop.filename.IndexOf("/");

			string spriteName = backdrop.filename.Substring(slashIndex + 1);
			
			// The dictionary indexer throws KeyNotFoundException if the sprite set has no sprite
			// with that name.
			Sprite backdropSprite = level.spriteManager.spritesByName[spriteName];
			renderer.sprite = backdropSprite;
			renderer.sortingOrder = order;
			if(backdrop.isForeground) {
				renderer.sortingLayerName = "ForegroundAtmosphere";
			}
			// The tint is an HTML-style colour string such as "#RRGGBB". Without a tint, the
			// renderer keeps the prefab's colour.
			if(backdrop.tint != null) {
				Color tint;
				ColorUtility.TryParseHtmlString(backdrop.tint,out tint);
				renderer.color = tint;
			}
			
			views.Add(view);
			renderers.Add(renderer);

			// Only the first backdrop, which sorts behind all others, gets the nontransparent
			// material.
			if(order == 0) {
				renderer.material = nontransparentMaterial;
			}

			// width is how much level distance one copy covers once parallax slows it, and reps
			// copies span the level. Example: a 20-unit sprite at movementRate 0.5 covers 40. A
			// 64-unit level then needs ceil(1.6) = 2 extra copies. A movementRate of 0 gives an
			// infinite width and no extra copies.
			if(backdrop.repeat) {
				float width = renderer.bounds.size.x / backdrop.movementRate;

				float levelAreaWidth = level.tiles.tileWidth * level.tiles.tileCols;

				// The cast truncates a value that Ceil has already rounded up, so the copies
				// always reach at least the level's full width.
				int reps = (int) Mathf.Ceil(levelAreaWidth / width);

				// Scrolling backdrops get one more copy because UpdateBackdrop shifts their index
				// by -1. That places one copy left of the camera edge, and it fills the gap as the
				// scroll offset slides the row right.
				if(backdrop.scrollspeed != 0) {
					reps++;
				}

				// The loop runs from 1, so together with the original there are reps + 1 views.
				for(int i = 1; i <= reps; i++) {
					view = Object.Instantiate(gm.backdropPrefab,new Vector3(0,0),Quaternion.identity);
					renderer = view.GetComponent<SpriteRenderer>();

					renderer.sprite = backdropSprite;
					// Copies take the first renderer's final colour, so a tint carries over
					// without parsing the string again.
					renderer.color = renderers[0].color;
					renderer.sortingOrder = order;
					if(backdrop.isForeground) {
						renderer.sortingLayerName = "ForegroundAtmosphere";
					}

					if(order == 0) {
						renderer.material = nontransparentMaterial;
					}
					

					views.Add(view);
					renderers.Add(renderer);
				}
			}

			
			// The counter rises once per backdrop, so repeated copies share their backdrop's
			// sorting order.
			order++;
		}
	}

	/// <summary>
	/// Replaces the three view lists, then visits every cell column by column. Empty names and
	/// names that parse as integers produce nothing. The first if-chain handles special names: it
	/// draws their extra pieces, then either renames the cell to a base tile or sets drawNormalTile
	/// to false. The second chain adds sprite-variant suffixes and edge decals to textured tiles.
	/// Pink placeholders are hidden outside the level builder, and whatever remains is drawn with
	/// DrawTile.
	/// </summary>
	public void DrawTiles() {
		// New lists rather than cleared ones, so anything still holding the old lists keeps the
		// previous level's components.
		tileViews = new List<Component>();
		obstacleTileViews = new List<Component>();
		decalViews = new List<Component>();

		int tile;
		// x is the column and y the row; row 0 is the top of the level.
		for(int x = 0; x < level.tiles.tileCols; x++) {
			for(int y = 0; y < level.tiles.tileRows; y++) {
				string tileName = level.tiles.tiles[x][y];
				
				// Only string.Empty counts as an empty cell here.
				if(tileName != string.Empty) {
					
					float tileX = level.tiles.tileWidth * x;
					// World y falls as rows increase: with tileHeight 1, row 3 sits at y = -3.
					float tileY = level.tiles.tileHeight * -y;

					// Names that parse as an integer are skipped completely; tile is used only as
					// the TryParse target.
					if(!int.TryParse(tileName, out tile)) {
						bool drawNormalTile = true;

						// Spikes draw a spike decal facing whichever neighbour is open. Floor
						// spike cells draw nothing else, while wall spike cells are renamed so
						// that a wall tile is also drawn under the spikes.
						if(tileName == "Transylvania/Spikes" || tileName == "Alabama/Spikes" || tileName == "Transylvania/WallSpikes" || tileName == "Australia/Spikes" || tileName == "Australia/WallSpikes") {
							DrawSpikes(x, y, tileX, tileY,"Spikes", false);

							if(tileName == "Transylvania/Spikes") drawNormalTile = false;
							if(tileName == "Alabama/Spikes") drawNormalTile = false;
							if(tileName == "Australia/Spikes") drawNormalTile = false;

							// The renamed WallTile falls into the 3x3 textured branch below and
							// gets its suffix there.
							if(tileName == "Transylvania/WallSpikes") tileName = "Transylvania/WallTile";
							if(tileName == "Australia/WallSpikes") tileName = "Australia/RockWallTile";
						} else if(tileName == "Mexico/TempleSpikes" || tileName == "Mexico/Spikes" || tileName == "Mexico/ClearSpikes") {
							DrawSpikes(x, y, tileX, tileY, "TempleSpikes", false);
							if(tileName == "Mexico/Spikes") tileName = "Mexico/CaveWallTile";
							if(tileName == "Mexico/TempleSpikes") tileName = "Mexico/TempleWallTile";
							if(tileName == "Mexico/ClearSpikes") drawNormalTile = false;
						} else if(tileName == "Chile/Spikes") {
							DrawSpikes(x, y, tileX, tileY, "Spikes", false);
							tileName = "Chile/RockWallTile";
						} else if(tileName == "Cloud Wastelands/Icicles" || tileName == "Kingdom of Lost Balloons/Icicles") {
							DrawSpikes(x, y, tileX, tileY, "Icicles", true, false);
							drawNormalTile = false;
						} else if(tileName == "Siberia/Icicles" || tileName == "Siberia/IciclesSide") {
							DrawSpikes(x, y, tileX, tileY, "Icicles", false, true, -0.05f);
							drawNormalTile = false;
						} else if(tileName == "Egypt/Spikes") {
							DrawSpikes(x, y, tileX, tileY, "Spikes", false, true, -0.05f);
							drawNormalTile = false;
						} else if(tileName == "Mexico/SpikesDown") {
							DrawSpikesDown(x, y, tileX, tileY);
							tileName = "Mexico/CaveWallTile";
						} else if(tileName == "Transylvania/TableTile" || tileName == "Transylvania/TableClothTile") {
							DrawTable(x,y,tileX,tileY,tileName);
							tileName = "Transylvania/WallTile";
						} else if(tileName == "Transylvania/JackInTheBoxLeft" || tileName == "Transylvania/JackInTheBoxRight" || tileName == "Transylvania/JackInTheBoxUp" || tileName == "Transylvania/JackInTheBoxDown" || tileName == "Transylvania/JackInTheBoxAll" || 
								  tileName == "Transylvania/JackInTheBoxLeftN" || tileName == "Transylvania/JackInTheBoxRightN" || tileName == "Transylvania/JackInTheBoxUpN" || tileName == "Transylvania/JackInTheBoxDownN" || tileName == "Transylvania/JackInTheBoxAllN") {
							// A trailing "N" marks a variant whose wall tile is not drawn. The N
							// is stripped first so DrawJackInTheBox receives the base name. Every
							// variant marks its cell as letting light through.
							bool levelBuilderOnly = tileName.EndsWith("N");
							if(levelBuilderOnly) tileName = tileName.Substring(0,tileName.Length - 1);
							DrawJackInTheBox(x,y,tileX,tileY,tileName);
							tileName = "Transylvania/WallTile";
							if(levelBuilderOnly) drawNormalTile = false;
							level.tiles.allowsLight[x][y] = true;
						} else if(tileName == "Japan/ShaftTile") {
							// DrawShaftTile draws the shaft sprite itself. Its result decides
							// whether a wood wall tile is also drawn in the same cell.
							if(DrawShaftTile(x,y,tileX,tileY)) {
								tileName = "Japan/WoodWallTile";
							} else {
								drawNormalTile = false;
							}
						} else if(tileName == "Japan/Vase") {
							DrawJapanVase(x,y,tileX,tileY);
							tileName = "Japan/WoodWallTile";
						}
						
						// Families textured in a 3x3 repeating pattern. They get the suffix from
						// Get3x3Suffix and then edge or top decals for their family.
						if(tileName == "Mexico/RockTile" || tileName == "Alabama/RockTile" || tileName == "Transylvania/RockTile" || tileName == "Transylvania/StoneTile" || tileName == "Transylvania/WallTile" || tileName == "Mexico/TempleGroundTile" || tileName == "Siberia/RockTile" || tileName == "Chile/RockTile" || tileName == "Chile/RockWallTile" || tileName == "Japan/RockTile" || tileName == "Japan/RedBrickTile" || tileName == "Japan/RedBrickBackTile" || tileName == "Japan/GrayBrickTile" || tileName == "Japan/GrayBrickBackTile" || tileName == "Japan/WoodFloorTile" || tileName == "Japan/WoodWallTile" || tileName == "Transylvania/RockWallTile" || tileName == "Australia/RockTile" || tileName == "Australia/RockWallTile" || tileName == "Australia/PortholeTile" || tileName == "Egypt/BrickTile") {
							bool redBrickShadow = false;
							if(tileName == "Japan/RedBrickTile" || tileName == "Japan/GrayBrickTile") {
								redBrickShadow = true;
							}
							// RedBrickBackTile uses the front brick sprites, but redBrickShadow
							// stays false, so DrawJapanWallEdges still treats it as a back wall.
							if(tileName == "Japan/RedBrickBackTile") {
								tileName = "Japan/RedBrickTile";
							}
							// The suffix depends only on grid position, so the texture pattern
							// lines up across neighbouring tiles.
							string suffix = Get3x3Suffix(x,y);

							// Example: "Japan/RockTile" at (4,7) gives 4%3 = 1 and 7%3 = 1, so
							// suffix "4" and the name "Japan/RockTile_4".
							tileName = tileName + "_" + suffix;

							// The checks below use StartsWith because the name now ends with the
							// suffix.
							if(tileName.StartsWith("Mexico/RockTile") || tileName.StartsWith("Alabama/RockTile") || 
								tileName.StartsWith("Chile/RockTile") || tileName.StartsWith("Japan/RockTile")) {
								DrawGrassTops(x,y,tileX,tileY,tileName);
							}
							if(tileName.StartsWith("Transylvania/RockTile")) {
								DrawRockTops(x,y,tileX,tileY,tileName);
							}
							if(tileName.StartsWith("Transylvania/StoneTile")) {
								DrawCastleFloorTops(x,y,tileX,tileY,tileName);
							}
							if(tileName.StartsWith("Mexico/TempleGroundTile")) {
								DrawTempleFloorTops(x,y,tileX,tileY,tileName);
							}
							if(tileName.StartsWith("Siberia/RockTile") || tileName.StartsWith("Australia/RockTile")) {
								DrawSnowTops(x,y,tileX,tileY,tileName);
							}
							if(tileName.StartsWith("Chile/RockWallTile") || tileName.StartsWith("Transylvania/RockWallTile") || tileName.StartsWith("Australia/RockWallTile")) {
								DrawRockWallEdges(x,y,tileX,tileY);
							}
							if(tileName.StartsWith("Japan/RedBrickTile") || tileName.StartsWith("Japan/GrayBrickTile") || tileName.StartsWith("Japan/GrayBrickBackTile")) {
								DrawJapanWallEdges(x,y,tileX,tileY,redBrickShadow,tileName);
							}
							if(tileName.StartsWith("Japan/WoodFloorTile")) {
								DrawJapanFloorTops(x,y,tileX,tileY,tileName);
							}
							if(tileName.StartsWith("Egypt/BrickTile")) {
								DrawEgyptBrickTops(x,y,tileX,tileY,tileName);
							}
						} else if(tileName == "Mexico/TempleWallTile" || tileName == "Mexico/TempleWindowTile") {
							// Temple wall and window cells get side edge decals from
							// DrawTempleWallEdge after the suffix is added.
							string suffix = "0";
							if(x % 2 == 0 && y % 2 == 0)	suffix = "0";
							if(x % 2 == 1 && y % 2 == 0) 	suffix = "1";
							if(x % 2 == 0 && y % 2 == 1)	suffix = "2";
							if(x % 2 == 1 && y % 2 == 1)	suffix = "3";

							tileName = tileName + "_" + suffix;

							DrawTempleWallEdge(x,y,tileX,tileY,tileName);
						} else if(tileName == "Mexico/CaveWallTile" || tileName == "Mexico/Spikes" || tileName == "Mexico/SpikesDown") {
							string suffix = "0";
							// Rows more than nine above the bottom use band 0 (suffixes 0 to 8);
							// the last nine rows are split into three bands of three rows each.
							if(y < level.tiles.tileRows - 9) {
								if(x % 3 == 0 && y % 3 == 0)	suffix = "0";
								if(x % 3 == 1 && y % 3 == 0)	suffix = "1";
								if(x % 3 == 2 && y % 3 == 0)	suffix = "2";
								if(x % 3 == 0 && y % 3 == 1) 	suffix = "3";
								if(x % 3 == 1 && y % 3 == 1) 	suffix = "4";
								if(x % 3 == 2 && y % 3 == 1) 	suffix = "5";
								if(x % 3 == 0 && y % 3 == 2)	suffix = "6";
								if(x % 3 == 1 && y % 3 == 2)	suffix = "7";
								if(x % 3 == 2 && y % 3 == 2)	suffix = "8";
							} else if(y < level.tiles.tileRows - 6) {
								if(x % 3 == 0 && y % 3 == 0)	suffix = "9";
								if(x % 3 == 1 && y % 3 == 0)	suffix = "10";
								if(x % 3 == 2 && y % 3 == 0)	suffix = "11";
								if(x % 3 == 0 && y % 3 == 1) 	suffix = "12";
								if(x % 3 == 1 && y % 3 == 1) 	suffix = "13";
								if(x % 3 == 2 && y % 3 == 1) 	suffix = "14";
								if(x % 3 == 0 && y % 3 == 2)	suffix = "15";
								if(x % 3 == 1 && y % 3 == 2)	suffix = "16";
								if(x % 3 == 2 && y % 3 == 2)	suffix = "17";
							} else if(y < level.tiles.tileRows - 3) {
								if(x % 3 == 0 && y % 3 == 0)	suffix = "18";
								if(x % 3 == 1 && y % 3 == 0)	suffix = "19";
								if(x % 3 == 2 && y % 3 == 0)	suffix = "20";
								if(x % 3 == 0 && y % 3 == 1) 	suffix = "21";
								if(x % 3 == 1 && y % 3 == 1) 	suffix = "22";
								if(x % 3 == 2 && y % 3 == 1) 	suffix = "23";
								if(x % 3 == 0 && y % 3 == 2)	suffix = "24";
								if(x % 3 == 1 && y % 3 == 2)	suffix = "25";
								if(x % 3 == 2 && y % 3 == 2)	suffix = "26";
							} else {
								if(x % 3 == 0 && y % 3 == 0)	suffix = "27";
								if(x % 3 == 1 && y % 3 == 0)	suffix = "28";
								if(x % 3 == 2 && y % 3 == 0)	suffix = "29";
								if(x % 3 == 0 && y % 3 == 1) 	suffix = "30";
								if(x % 3 == 1 && y % 3 == 1) 	suffix = "31";
								if(x % 3 == 2 && y % 3 == 1) 	suffix = "32";
								if(x % 3 == 0 && y % 3 == 2)	suffix = "33";
								if(x % 3 == 1 && y % 3 == 2)	suffix = "34";
								if(x % 3 == 2 && y % 3 == 2)	suffix = "35";
							}

							tileName = tileName + "_" + suffix;

							DrawCaveWallEdge(x,y,tileX,tileY);
						} else if(tileName == "Malaysia/BridgeTile" || tileName == "Australia/BridgeTile") {
							DrawMalaysianBridge(x,y,tileX,tileY);
							drawNormalTile = false;
						} else if(tileName == "Mexico/MexicoTreeBranchTileLeft" || tileName == "Mexico/MexicoTreeBranchTileRight") {
							DrawMexicanBranch(x,y,tileX,tileY,tileName == "Mexico/MexicoTreeBranchTileLeft");
							drawNormalTile = false;
						} else if(tileName == "Cloud Wastelands/Cloud") {
							DrawCloudEdge(x,y,tileX,tileY);
							tileName = "Cloud Wastelands/CloudTile";
						} else if(tileName == "Kingdom of Lost Balloons/Cloud") {
							DrawCloudEdge(x,y,tileX,tileY);
							tileName = "Kingdom of Lost Balloons/CloudTile";
						} else if(tileName == "Los Angeles/Bus" || tileName == "Los Angeles/PickupTruck" || tileName == "Los Angeles/RedCar" || tileName == "Los Angeles/BlackCar" || tileName == "Los Angeles/Taxi" || tileName == "Los Angeles/WhiteCar" || tileName == "Los Angeles/BlueCar") {
							DrawFreewayCar(x,y,tileX,tileY,tileName);
							tileName = "Los Angeles/PinkSquare";
						} else if(tileName == "Siberia/TrainLeft" || tileName == "Siberia/TrainMid1" || tileName == "Siberia/TrainMid2" || tileName == "Siberia/TrainMid3" || tileName == "Siberia/TrainMid4" || tileName == "Siberia/TrainRight" || tileName == "Siberia/TrainConnector") {
							DrawSiberiaTrain(x,y,tileX,tileY,tileName);
							// The connector uses a half-height placeholder; the other train pieces
							// use a full square.
							if(tileName == "Siberia/TrainConnector") {
								tileName = "Siberia/PinkHalfSquare";
							} else {
								tileName = "Siberia/PinkSquare";
							}
						} else if(tileName == "Los Angeles/Scaffolding") {
							DrawScaffoldingTops(x,y,tileX,tileY);
							tileName = "Los Angeles/ScaffoldingTile";
						} else if(tileName == "Los Angeles/Smokestack") {
							DrawSmokestack(x,y,tileX,tileY);
							drawNormalTile = false;
						} else if(tileName == "Japan/Roof" || tileName == "Japan/RoofBack") {
							DrawJapanRoof(x,y,tileX,tileY);
							drawNormalTile = false;
						} else if(tileName == "Japan/BlindsTile") {
							DrawJapanBlinds(x,y,tileX,tileY);
						} else if(tileName == "Egypt/PillarTile") {
							DrawEgyptPillars(x,y,tileX,tileY);
							drawNormalTile = false;
						} else if(tileName == "Egypt/WallTile") {
							DrawEgyptWallEdges(x,y,tileX,tileY);
						}

						// Pink placeholders show the editor that a cell is occupied. In play only
						// the vehicle decal is visible.
						if(tileName == "Los Angeles/PinkSquare" || tileName == "Los Angeles/PinkHalfSquare" || 
							tileName == "Siberia/PinkSquare" || tileName == "Siberia/PinkHalfSquare") {
							if(!gm.LEVEL_BUILDER_MODE) {
								drawNormalTile = false;
							}
						}

						// A cell reaching this point unchanged, for example a name no branch
						// recognises, is still drawn as a tile under its own name.
						if(drawNormalTile) {
							DrawTile(x,y,tileX,tileY,tileName);
						}
					}


				}
			}
		}
	}

	/// <summary>
	/// Returns x%3 + 3*(y%3) as a string from "0" to "8". Example: (5,4) gives 2 + 3 = "5".
	/// Negative coordinates would give negative remainders, match no case, and return "0".
	/// </summary>
	private string Get3x3Suffix(int x, int y) {
		string suffix = "0";
		if(x % 3 == 0 && y % 3 == 0)	suffix = "0";
		if(x % 3 == 1 && y % 3 == 0)	suffix = "1";
		if(x % 3 == 2 && y % 3 == 0)	suffix = "2";
		if(x % 3 == 0 && y % 3 == 1) 	suffix = "3";
		if(x % 3 == 1 && y % 3 == 1) 	suffix = "4";
		if(x % 3 == 2 && y % 3 == 1) 	suffix = "5";
		if(x % 3 == 0 && y % 3 == 2)	suffix = "6";
		if(x % 3 == 1 && y % 3 == 2)	suffix = "7";
		if(x % 3 == 2 && y % 3 == 2)	suffix = "8";

		return suffix;
	}

	/// <summary>
	/// Instantiates one tile prefab at the cell's world position. Its sprite key is the part of the
	/// name after the first slash, suffix included.
	/// </summary>
	private void DrawTile(int x, int y, float tileX, float tileY, string tileName) {
		Component view = Object.Instantiate(gm.tilePrefab,new Vector3(tileX,tileY),Quaternion.identity);
		
		// Example: "Japan/GrayBrickTile_5" looks up the sprite "GrayBrickTile_5".
		int slashIndex = tileName.IndexOf("/");
		string spriteName = tileName.Substring(slashIndex + 1);

		Sprite tileSprite = level.spriteManager.spritesByName[spriteName];
		SpriteRenderer renderer = view.GetComponent<SpriteRenderer>();
		renderer.sprite = tileSprite;
		// x + y*cols is unique per cell and grows row by row, so lower rows draw over upper ones
		// and right over left. Example: with 50 columns, (3,2) gets order 103.
		renderer.sortingOrder = x + (y * level.tiles.tileCols);
		// These tiles switch to the shared default sprite material; all other tiles keep the
		// prefab's material.
		if(tileName.StartsWith("Mexico/TempleWindowTile") || tileName == "Siberia/PinkHalfSquare" || 
			tileName == "Los Angeles/PinkHalfSquare" || tileName == "Los Angeles/ScaffoldingTile" || 
			tileName == "Japan/BlindsTile" || tileName.StartsWith("Australia/PortholeTile")) {
			renderer.material = gm.spriteManager.materials.defaultSprite;
		}

		// Moved to the Default layer at order 0, so Default-layer decals with higher orders, such
		// as grass tops at 10 and 11, draw over them.
		if(tileName.StartsWith("Chile/RockTile") || tileName.StartsWith("Japan/RockTile")) {
			renderer.sortingLayerName = "Default";
			renderer.sortingOrder = 0;
		}

		// Scaling each tile to 1.01 of its cell makes adjacent tiles overlap slightly.
		var newScale = renderer.transform.localScale;
		newScale.x = 1.01f;
		newScale.y = 1.01f;
		// Suffixes 0, 1, 3, 4, 6 and 7 are the first two columns of the 3x3 porthole, and they
		// keep an x scale of 1. Only the right column keeps the 1.01 overlap horizontally.
		if(tileName == "Australia/PortholeTile_0" || tileName == "Australia/PortholeTile_1" || tileName == "Australia/PortholeTile_3" || 
			tileName == "Australia/PortholeTile_4" || tileName == "Australia/PortholeTile_6" || tileName == "Australia/PortholeTile_7") {
			newScale.x = 1.0f;
		}
		// Suffixes 0 to 5 are the top two rows, and they keep a y scale of 1, so only the bottom
		// row overlaps vertically.
		if(tileName == "Australia/PortholeTile_0" || tileName == "Australia/PortholeTile_1" || tileName == "Australia/PortholeTile_2" || 
			tileName == "Australia/PortholeTile_3" || tileName == "Australia/PortholeTile_4" || tileName == "Australia/PortholeTile_5") {
			newScale.y = 1.0f;
		}

		renderer.transform.localScale = newScale;

		// Obstacle cells are recorded separately so ActivateCollisionPhysics can give them
		// colliders.
		if(level.tiles.obstacles[x][y]) {
			obstacleTileViews.Add(view);
		}

		tileViews.Add(view);
	}

	/// <summary>
	/// Each hasSolid flag here is true when that neighbour is not an obstacle, and false when it is
	/// an obstacle or lies outside the grid. Decals therefore face open space. Open above gives
	/// grass corners or a grass strip, open below gives rock bottoms and corners, open sides give
	/// rock sides, and the diagonal checks add inside corners where two obstacle neighbours meet an
	/// open diagonal.
	/// </summary>
	private void DrawGrassTops(int x, int y,float tileX, float tileY, string tileName) {
		// Every bounds check comes before the indexing, so cells on the grid border read nothing
		// out of range.
		bool hasSolidBelow = y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x][y+1] : false;
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] : false;
		bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] : false;
		bool hasSolidBelowLeft = x > 0 && y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x-1][y+1] : false;
		bool hasSolidBelowRight = x < level.tiles.tileCols - 1 && y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x+1][y+1] : false;
		bool hasSolidAboveLeft = x > 0 && y > 0 ? !level.tiles.obstacles[x-1][y-1] : false;
		bool hasSolidAboveRight = x < level.tiles.tileCols - 1 && y > 0 ? !level.tiles.obstacles[x+1][y-1] : false;

		Component firstTopSprite = null;
		// Grass is drawn only on tops that face open space.
		if(hasSolidAbove) {
			if(hasSolidLeft) {
				Sprite grassCornerSprite = level.spriteManager.spritesByName["GrassCorner"];
				Component decal = DrawDecal(tileX,tileY + 0.3f,false,grassCornerSprite,"Default",11,1,true);
				decalViews.Add(decal);
				firstTopSprite = decal;
			}

			if(hasSolidRight) {
				Sprite grassCornerSprite = level.spriteManager.spritesByName["GrassCorner"];
				Component decal = DrawDecal(tileX + 1.1f,tileY + 0.3f,true,grassCornerSprite,"Default",11,1,true);
				decalViews.Add(decal);
				firstTopSprite = decal;
			}
			// With obstacles on both sides, one strip covers the whole top. It becomes an edge
			// piece where the diagonal cell above is an obstacle; right is checked first and wins.
			if(!hasSolidRight && !hasSolidLeft) {
				Sprite grassTileSprite = level.spriteManager.spritesByName["GrassTile"];
				bool isFlipped = false;
				float drawTileX = tileX;

				// The edge sprite is flipped and moved 1.2 right when the obstacle is up-left
				// instead.
				if(!hasSolidAboveRight && x < level.tiles.tileCols - 1) {
					grassTileSprite = level.spriteManager.spritesByName["GrassTileEdge"];
				} else if(!hasSolidAboveLeft && x > 0) {
					grassTileSprite = level.spriteManager.spritesByName["GrassTileEdge"];
					isFlipped = true;
					drawTileX += 1.2f;
				}
				

				Component decal = DrawDecal(drawTileX,tileY + 0.3f,isFlipped,grassTileSprite,"Default",10,1,true);
				decalViews.Add(decal);
				firstTopSprite = decal;
			}
		}

		// "RockBottom_" + x%3 cycles through three variants along a horizontal run.
		if(hasSolidBelow) {
			// Example: x = 7 uses "RockBottom_1".
			Sprite rockBottomSprite = level.spriteManager.spritesByName["RockBottom_" + (x % 3)];
			Component decal = DrawDecal(tileX,tileY - 0.7f,false,rockBottomSprite,"Default",2);
			decalViews.Add(decal);

			if(hasSolidLeft) {
				rockBottomSprite = level.spriteManager.spritesByName["RockCorner"];
				decal = DrawDecal(tileX - 0.15f,tileY - 1.09f,false,rockBottomSprite,"Default",3);
				decalViews.Add(decal);
			}
			if(hasSolidRight) {
				rockBottomSprite = level.spriteManager.spritesByName["RockCorner"];
				decal = DrawDecal(tileX + 1.15f,tileY - 1.09f,true,rockBottomSprite,"Default",3);
				decalViews.Add(decal);
			}
		}

		// The left side uses y%3 and the right side (y+1)%3, so the two faces of a one-tile-wide
		// column show different variants in the same row.
		if(hasSolidLeft) {
			Sprite rockSideSprite = level.spriteManager.spritesByName["RockSide_" + (y % 3)];
			Component decal = DrawDecal(tileX + 0.1f,tileY - 0.1f,false,rockSideSprite,"Default",2);
			decalViews.Add(decal);
		}
		if(hasSolidRight) {
			// Flipped and placed near the right edge so it mirrors the left face.
			Sprite rockSideSprite = level.spriteManager.spritesByName["RockSide_" + ((y + 1) % 3)];
			Component decal = DrawDecal(tileX + 1.01f,tileY - 0.1f,true,rockSideSprite,"Default",2);
			decalViews.Add(decal);
		}

		// Inner corner: obstacles to the left and below, with the diagonal between them open.
		if(!hasSolidLeft && !hasSolidBelow && hasSolidBelowLeft) {
			Sprite rockInsideCornerSprite = level.spriteManager.spritesByName["RockInsideCorner"];
			Component decal = DrawDecal(tileX,tileY - 0.9f,false,rockInsideCornerSprite,"Default",3);
			decalViews.Add(decal);
		}
		if(!hasSolidRight && !hasSolidBelow && hasSolidBelowRight) {
			Sprite rockInsideCornerSprite = level.spriteManager.spritesByName["RockInsideCorner"];
			Component decal = DrawDecal(tileX + 1.1f,tileY - 1.0f,true,rockInsideCornerSprite,"Default",3);
			decalViews.Add(decal);
		}
		
		// Outer corner at the foot of a face: open to the right, with obstacles below and
		// below-right.
		if(hasSolidRight && !hasSolidBelow && !hasSolidBelowRight) {
			Sprite rockInsideCornerSprite = level.spriteManager.spritesByName["RockInsideCorner"];
			Component decal = DrawDecal(tileX + 1.0f,tileY - 1.1f,true,rockInsideCornerSprite,"Default",3);
			decalViews.Add(decal);
		}
		if(hasSolidLeft && !hasSolidBelow && !hasSolidBelowLeft) {
			Sprite rockInsideCornerSprite = level.spriteManager.spritesByName["RockInsideCorner"];
			Component decal = DrawDecal(tileX,tileY - 1.1f,false,rockInsideCornerSprite,"Default",3);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// Here a neighbour counts as open when its name is null or empty; obstacle flags are not
	/// consulted. Only the top edge is drawn, with six variants chosen by x%6.
	/// </summary>
	private void DrawCaveWallEdge(int x, int y, float tileX, float tileY) {
		// Row 0 never gets a top edge because there is nothing above it to test.
		bool hasSolidAbove = y > 0 ? level.tiles.tiles[x][y-1] == null || level.tiles.tiles[x][y-1] == string.Empty : false;

		if(hasSolidAbove) {
			// Example: x = 8 uses "CaveWallEdge_2".
			Sprite cogClusterSprite = level.spriteManager.spritesByName["CaveWallEdge_" + (x  % 6)];
			Component decal = DrawDecal(tileX,tileY + 0.2f,false,cogClusterSprite,"Default",1);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// Same open-neighbour test as DrawGrassTops. Each open side adds one puff, whose variant 1 to
	/// 3 comes from x%3+1 for the top and bottom and y%3+1 for the sides.
	/// </summary>
	private void DrawCloudEdge(int x, int y, float tileX, float tileY) {
		bool hasSolidBelow = y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x][y+1] : false;
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] : false;
		bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] : false;
		bool hasSolidBelowLeft = x > 0 && y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x-1][y+1] : false;
		bool hasSolidBelowRight = x < level.tiles.tileCols - 1 && y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x+1][y+1] : false;
		bool hasSolidAboveLeft = x > 0 && y > 0 ? !level.tiles.obstacles[x-1][y-1] : false;
		bool hasSolidAboveRight = x < level.tiles.tileCols - 1 && y > 0 ? !level.tiles.obstacles[x+1][y-1] : false;

		if(hasSolidAbove) {
			// Example: x = 5 gives variant 3, i.e. "CloudTop3".
			int variant = (x % 3) + 1;
			if(variant == 0) variant = Random.Range(1,3);
			Sprite cloudSprite = level.spriteManager.spritesByName["CloudTop" + variant];
			// Each cell owns four consecutive sort orders starting at (x + y*cols)*4: the right
			// puff takes +0, top +1, bottom +2, left +3. Example: with 40 columns, (2,1) uses 168
			// to 171.
			Component decal = DrawDecal(tileX,tileY,false,cloudSprite,"Default",(x + y * level.tiles.tileCols) * 4 + 1);
			decalViews.Add(decal);
		}

		if(hasSolidBelow) {
			int variant = (x % 3) + 1;
			if(variant == 0) variant = Random.Range(1,3);
			Sprite cloudSprite = level.spriteManager.spritesByName["CloudBottom" + variant];
			Component decal = DrawDecal(tileX,tileY - 1.0f,false,cloudSprite,"Default",(x + y * level.tiles.tileCols) * 4 + 2);
			decalViews.Add(decal);
		}

		if(hasSolidLeft) {
			int variant = (y % 3) + 1;
			if(variant == 0) variant = Random.Range(1,3);
			Sprite cloudSprite = level.spriteManager.spritesByName["CloudLeft" + variant];
			Component decal = DrawDecal(tileX,tileY,false,cloudSprite,"Default",(x + y * level.tiles.tileCols) * 4 + 3);
			decalViews.Add(decal);
		}
		if(hasSolidRight) {
			int variant = (y % 3) + 1;
			if(variant == 0) variant = Random.Range(1,3);
			Sprite cloudSprite = level.spriteManager.spritesByName["CloudRight" + variant];
			Component decal = DrawDecal(tileX + 1.0f,tileY,false,cloudSprite,"Default",(x + y * level.tiles.tileCols) * 4);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// Same open-neighbour test as DrawGrassTops, for Transylvania rock. The flipping is the
	/// reverse of the grass strip: an obstacle up-right gives a flipped edge moved 1.2 right, while
	/// an obstacle up-left gives an unflipped edge nudged 0.1 left.
	/// </summary>
	private void DrawRockTops(int x, int y,float tileX, float tileY, string tileName) {
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] : false;
		bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] : false;
		bool hasSolidAboveLeft = x > 0 && y > 0 ? !level.tiles.obstacles[x-1][y-1] : false;
		bool hasSolidAboveRight = x < level.tiles.tileCols - 1 && y > 0 ? !level.tiles.obstacles[x+1][y-1] : false;
		bool hasSolidBelow = y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x][y+1] : false;
		bool hasSolidBelowLeft = x > 0 && y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x-1][y+1] : false;
		bool hasSolidBelowRight = x < level.tiles.tileCols - 1 && y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x+1][y+1] : false;

		// A rock top is drawn only where the cell above is open.
		if(hasSolidAbove) {
			if(hasSolidLeft) {
				Sprite rockTopSprite = level.spriteManager.spritesByName["RockTopEdge"];
				Component decal = DrawDecal(tileX - 0.1f,tileY + 0.5f,false,rockTopSprite,"Default",10,1,true);
				decalViews.Add(decal);
			}
			if(hasSolidRight) {
				Sprite rockTopSprite = level.spriteManager.spritesByName["RockTopEdge"];
				Component decal = DrawDecal(tileX + 1.2f,tileY + 0.5f,true,rockTopSprite,"Default",10,1,true);
				decalViews.Add(decal);
			}
			// With obstacles on both sides, one piece covers the top, switching to an edge piece
			// beside a diagonal obstacle.
			if(!hasSolidRight && !hasSolidLeft) {
				Sprite rockTopSprite = level.spriteManager.spritesByName["RockTop"];
				bool isFlipped = false;
				float drawTileX = tileX;
				// Right is tested first, so with obstacles on both diagonals the flipped
				// right-hand edge is used.
				if(!hasSolidAboveRight && x < level.tiles.tileCols - 1) {
					rockTopSprite = level.spriteManager.spritesByName["RockTopEdge"];
					isFlipped = true;
					drawTileX += 1.2f;
				} else if(!hasSolidAboveLeft && x > 0) {
					rockTopSprite = level.spriteManager.spritesByName["RockTopEdge"];
					drawTileX -= 0.1f;
				}

				Component decal = DrawDecal(drawTileX,tileY + 0.5f,isFlipped,rockTopSprite,"Default",10,1,true);
				decalViews.Add(decal);
			}
		}

		if(hasSolidLeft) {
			Sprite rockSideSprite = level.spriteManager.spritesByName["RockSide_" + (y % 3)];
			Component decal = DrawDecal(tileX + 0.1f,tileY - 0.1f,false,rockSideSprite,"Default",2);
			decalViews.Add(decal);
		}
		if(hasSolidRight) {
			Sprite rockSideSprite = level.spriteManager.spritesByName["RockSide_" + ((y + 1) % 3)];
			Component decal = DrawDecal(tileX + 1.01f,tileY - 0.1f,true,rockSideSprite,"Default",2);
			decalViews.Add(decal);
		}

		// Open below gives a bottom piece. It is a centre piece by default and an edge piece when
		// a lower diagonal is open.
		if(hasSolidBelow) {
			string bottomSprite = "RockBottomCenter";
			float drawTileX = tileX;
			bool isFlipped = false;

			// The open diagonal is the side the bottom edge sprite faces.
			if(hasSolidBelowLeft || hasSolidBelowRight) {
				bottomSprite = "RockBottomEdge";
			}
			if(hasSolidBelowLeft) {
				drawTileX = tileX - 0.05f;
			}
			// Checked after the left case, so with both lower diagonals open the flipped right
			// placement wins.
			if(hasSolidBelowRight) {
				drawTileX = tileX + 1.2f;
				isFlipped = true;
			}

			Sprite rockBottomSprite = level.spriteManager.spritesByName[bottomSprite];
			Component decal = DrawDecal(drawTileX,tileY - 1.05f,isFlipped,rockBottomSprite,"Default",3);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// Castle floors treat more neighbours as open than the basic test does. Jack-in-the-box cells
	/// count as open beside, and tables or jack-in-the-boxes count as open above, so the floor
	/// strip still shows under them. A ceiling shadow is added only when the two cells below are
	/// both open.
	/// </summary>
	private void DrawCastleFloorTops(int x, int y,float tileX, float tileY, string tileName) {
		// Below counts as open only when it is not an obstacle and its name is not empty, so empty
		// cells below add no shadow.
		bool hasSolidBelow = y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x][y+1] && level.tiles.tiles[x][y+1] != string.Empty : false;
		bool hasSolidBelow2 = y < level.tiles.tileRows - 2 ? !level.tiles.obstacles[x][y+2] : false;
		// The names are tested as stored in level.tiles, before any renaming in DrawTiles, so
		// "Transylvania/Jack" still matches every jack variant.
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] || level.tiles.tiles[x-1][y].StartsWith("Transylvania/Jack") : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] || level.tiles.tiles[x+1][y].StartsWith("Transylvania/Jack") : false;
		// Table and jack names are matched on the original level data.
		bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] || level.tiles.tiles[x][y-1] == "Transylvania/TableTile" || level.tiles.tiles[x][y-1] == "Transylvania/TableClothTile" || level.tiles.tiles[x][y-1].StartsWith("Transylvania/Jack") : false;

		if(hasSolidAbove) {
			Sprite floorTileSprite = level.spriteManager.spritesByName["FloorTile"];
			bool isFlipped = false;
			float drawTileX = tileX;
			Component decal = DrawDecal(drawTileX,tileY + 0.4f,isFlipped,floorTileSprite,"Default",10,1,true);
			decalViews.Add(decal);
		}

		if(hasSolidLeft) {
			Sprite wallEdgeSprite = level.spriteManager.spritesByName["WallEdge_" + (y % 3)];
			Component decal = DrawDecal(tileX + 0.29f,tileY,false,wallEdgeSprite,"Default",2);
			decalViews.Add(decal);
		}
		if(hasSolidRight) {
			Sprite wallEdgeSprite = level.spriteManager.spritesByName["WallEdge_" + ((y + 1) % 3)];
			Component decal = DrawDecal(tileX + 0.85f,tileY,true,wallEdgeSprite,"Default",2);
			decalViews.Add(decal);
		}

		// The shadow is 70% opaque on the TileDecorations layer. Left-open picks the left variant
		// first, then right-open the right variant.
		if(hasSolidBelow && hasSolidBelow2) {
			Sprite shadowCeilingSprite = level.spriteManager.spritesByName["ShadowCeiling"];
			if(hasSolidLeft) {
				shadowCeilingSprite = level.spriteManager.spritesByName["ShadowCeilingLeft"];
			} else if(hasSolidRight) {
				shadowCeilingSprite = level.spriteManager.spritesByName["ShadowCeilingRight"];
			}
			Component decal = DrawDecal(tileX,tileY - 1.0f,false,shadowCeilingSprite,"TileDecorations",20,.7f);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// Uses the basic open-neighbour test, then treats any open neighbour whose stored name is
	/// TempleGroundTile as closed, so no edges appear between adjacent temple ground cells. The
	/// name lookups are safe because each flag can only be true when its index is inside the grid.
	/// </summary>
	private void DrawTempleFloorTops(int x, int y,float tileX, float tileY, string tileName) {
		bool hasSolidBelow = y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x][y+1] : false;
		bool hasSolidBelow2 = y < level.tiles.tileRows - 2 ? !level.tiles.obstacles[x][y+2] : false;
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] : false;
		bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] : false;

		// Only runs when y+1 is known to be a valid row.
		if(hasSolidBelow) {
			if(level.tiles.tiles[x][y+1] == "Mexico/TempleGroundTile") hasSolidBelow = false;
		}
		if(hasSolidBelow2) {
			if(level.tiles.tiles[x][y+2] == "Mexico/TempleGroundTile") hasSolidBelow2 = false;
		}
		if(hasSolidLeft) {
			if(level.tiles.tiles[x-1][y] == "Mexico/TempleGroundTile") hasSolidLeft = false;
		}
		if(hasSolidRight) {
			if(level.tiles.tiles[x+1][y] == "Mexico/TempleGroundTile") hasSolidRight = false;
		}
		if(hasSolidAbove) {
			if(level.tiles.tiles[x][y-1] == "Mexico/TempleGroundTile") hasSolidAbove = false;
		}

		// Tops are drawn over the tile on the Default layer at order 10 with the mask material.
		if(hasSolidAbove) {
			Sprite topSprite = level.spriteManager.spritesByName["TempleGroundTop"];
			bool isFlipped = false;
			float drawTileX = tileX;
			Component decal = DrawDecal(drawTileX,tileY + 0.02f,isFlipped,topSprite,"Default",10,1,true);
			decalViews.Add(decal);
		}

		// Open sides get an edge piece, plus a second piece 0.215 higher at order 12 when the top
		// is also open.
		if(hasSolidLeft) {
			Sprite edgeSprite = level.spriteManager.spritesByName["TempleGroundEdge1"];
			Component decal = DrawDecal(tileX,tileY,true,edgeSprite,"Default",11);
			decalViews.Add(decal);
			if(hasSolidAbove) {
				Sprite edgeSprite2 = level.spriteManager.spritesByName["TempleGroundEdge2"];
				Component decal2 = DrawDecal(tileX,tileY + 0.215f,true,edgeSprite2,"Default",12,1,true);
				decalViews.Add(decal2);
			}
		}
		if(hasSolidRight) {
			Sprite edgeSprite = level.spriteManager.spritesByName["TempleGroundEdge1"];
			Component decal = DrawDecal(tileX + 1.15f,tileY,false,edgeSprite,"Default",11);
			decalViews.Add(decal);
			if(hasSolidAbove) {
				Sprite edgeSprite2 = level.spriteManager.spritesByName["TempleGroundEdge2"];
				Component decal2 = DrawDecal(tileX + 1.15f,tileY + 0.215f,false,edgeSprite2,"Default",12,1,true);
				decalViews.Add(decal2);
			}
		}
		// The bottom alternates between two variants by x%2.
		if(hasSolidBelow) {
			Sprite bottomSprite = level.spriteManager.spritesByName["TempleGroundBottom_" + (x % 2)];
			Component decal = DrawDecal(tileX,tileY - 0.7f,false,bottomSprite,"Default",10);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// Here a neighbour counts as open only when its name is exactly string.Empty. Edges go only on
	/// open left and right sides, with the sprite cycling every four rows.
	/// </summary>
	private void DrawTempleWallEdge(int x, int y,float tileX, float tileY, string tileName) {
		// The below flags computed here are not read by the drawing steps that follow.
		bool hasSolidBelow = y < level.tiles.tileRows - 1 ? level.tiles.tiles[x][y+1] == string.Empty : false;
		bool hasSolidBelow2 = y < level.tiles.tileRows - 2 ? level.tiles.tiles[x][y+2] == string.Empty : false;
		bool hasSolidLeft = x > 0 ? level.tiles.tiles[x-1][y] == string.Empty : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? level.tiles.tiles[x+1][y] == string.Empty : false;
		bool hasSolidAbove = y > 0 ? level.tiles.tiles[x][y-1] == string.Empty : false;

		
		// y%4 selects Edge1_0, Edge1_1, Edge2_0 or Edge2_1 in that order. Example: y = 6 gives 2,
		// so "TempleWallEdge2_0".
		string wallEdgeName = "TempleWallEdge1_0";
		if(y % 4 == 0) {
			wallEdgeName = "TempleWallEdge1_0";
		} else if(y % 4 == 1) {
			wallEdgeName = "TempleWallEdge1_1";
		} else if(y % 4 == 2) {
			wallEdgeName = "TempleWallEdge2_0";
		} else if(y % 4 == 3) {
			wallEdgeName = "TempleWallEdge2_1";
		}
		
		// The left edge is flipped; the right edge sits 1.15 to the right, unflipped.
		if(hasSolidLeft) {
			Sprite edgeSprite = level.spriteManager.spritesByName[wallEdgeName];
			Component decal = DrawDecal(tileX,tileY,true,edgeSprite,"Default",1);
			decalViews.Add(decal);
		}
		if(hasSolidRight) {
			Sprite edgeSprite = level.spriteManager.spritesByName[wallEdgeName];
			Component decal = DrawDecal(tileX + 1.15f,tileY,false,edgeSprite,"Default",1);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// Chooses the table piece from same-row neighbours: the middle by default, left when the left
	/// neighbour isn't a table, and right when the right neighbour isn't. The right check runs
	/// last, so a lone table gets TableRight. Cells at the grid border skip the check on the
	/// missing side. Cloth tiles add a cloth layer at order 4 over the table at order 3.
	/// </summary>
	private void DrawTable(int x, int y,float tileX, float tileY,string origTileName) {
		string spriteName = "TableMiddle";
		// Both table names count as table, so cloth and plain table cells join into one table.
		if(x > 0) {
			if(level.tiles.tiles[x-1][y] != "Transylvania/TableTile" && level.tiles.tiles[x-1][y] != "Transylvania/TableClothTile") {
				spriteName = "TableLeft";
			}
		}
		// Evaluated after the left check and overrides it.
		if(x < level.tiles.tileCols - 1) {
			if(level.tiles.tiles[x+1][y] != "Transylvania/TableTile" && level.tiles.tiles[x+1][y] != "Transylvania/TableClothTile") {
				spriteName = "TableRight";
			}
		}
		
		Sprite sprite = level.spriteManager.spritesByName[spriteName];
		Component decal = DrawDecal(tileX,tileY + 0.2f,false,sprite,"TileDecorations",3,1,true);
		decalViews.Add(decal);
		
		// Cloth runs are detected separately: only cloth cells continue the cloth, so cloth can
		// end partway along a longer table.
		if(origTileName == "Transylvania/TableClothTile") {
			spriteName = "TableClothMiddle";
			if(x > 0) {
				if(level.tiles.tiles[x-1][y] != "Transylvania/TableClothTile") {
					spriteName = "TableClothLeft";
				}
			}
			if(x < level.tiles.tileCols - 1) {
				if(level.tiles.tiles[x+1][y] != "Transylvania/TableClothTile") {
					spriteName = "TableClothRight";
				}
			}
			
			sprite = level.spriteManager.spritesByName[spriteName];
			decal = DrawDecal(tileX,tileY + 0.2f,false,sprite,"TileDecorations",4,1,true);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// In the level builder only a marker sprite is drawn. In play, JackInTheBoxModel monsters are
	/// appended to level.monsters; DrawMonsters draws them later in DrawLevel.
	/// </summary>
	private void DrawJackInTheBox(int x, int y,float tileX, float tileY, string tileName) {
		// The negative order -(x + y*cols)*4 + 1 places each marker lower in sort order the
		// further along the grid its cell is.
		if(gm.LEVEL_BUILDER_MODE) {
			Sprite sprite = level.gm.spriteManager.jackInTheBox[0];
			
			Component decal = DrawDecal(tileX + 0.575f-0.03f,tileY - 0.5f + .1f,false,sprite,"Default",-(x + y * level.tiles.tileCols) * 4 + 1,1,true);
			decalViews.Add(decal);
		}

		// Uses the basic open-neighbour test. A fixed-direction name always spawns one monster.
		// "All" spawns one monster per open side, so anything from none to four.
		if(!gm.LEVEL_BUILDER_MODE) {
			bool hasSolidBelow = y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x][y+1] : false;
			bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] : false;
			bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] : false;
			bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] : false;

			// All spawned monsters share one position offset inside the cell. The last argument is
			// true when the cell above is an obstacle or the cell is in row 0.
			if(tileName == "Transylvania/JackInTheBoxLeft" || (tileName == "Transylvania/JackInTheBoxAll" && hasSolidLeft)) {
				// The monster is added to level.monsters while DrawTiles is still running; the
				// grid loop does not iterate that list.
				JackInTheBoxModel monster = new JackInTheBoxModel(level,tileX + 0.575f,tileY - 0.5f + .1f,JackInTheBoxModel.Orientations.LEFT,!hasSolidAbove);
				level.monsters.Add(monster);
			}
			if(tileName == "Transylvania/JackInTheBoxRight" ||  (tileName == "Transylvania/JackInTheBoxAll" && hasSolidRight)) {
				JackInTheBoxModel monster = new JackInTheBoxModel(level,tileX + 0.575f,tileY - 0.5f + .1f,JackInTheBoxModel.Orientations.RIGHT,!hasSolidAbove);
				level.monsters.Add(monster);
			}
			if(tileName == "Transylvania/JackInTheBoxUp" ||  (tileName == "Transylvania/JackInTheBoxAll" && hasSolidAbove)) {
				JackInTheBoxModel monster = new JackInTheBoxModel(level,tileX + 0.575f,tileY - 0.5f + .1f,JackInTheBoxModel.Orientations.UP,!hasSolidAbove);
				level.monsters.Add(monster);
			}
			if(tileName == "Transylvania/JackInTheBoxDown" ||  (tileName == "Transylvania/JackInTheBoxAll" && hasSolidBelow)) {
				JackInTheBoxModel monster = new JackInTheBoxModel(level,tileX + 0.575f,tileY - 0.5f + .1f,JackInTheBoxModel.Orientations.DOWN,!hasSolidAbove);
				level.monsters.Add(monster);
			}
		}
	}

	/// <summary>
	/// Uses the open-neighbour test on left and right only. A bridge end facing open space uses the
	/// end sprites, left taking priority. Each piece has a back layer on Default and a front layer
	/// on ForegroundDecorations.
	/// </summary>
	private void DrawMalaysianBridge(int x, int y,float tileX, float tileY) {
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] : false;
		
		Sprite mainBridgeSprite = level.spriteManager.spritesByName["BridgeTile"];
		Sprite frontBridgeSprite = level.spriteManager.spritesByName["BridgeTileFront"];
		// A one-tile bridge open on both sides gets the left-end sprites.
		if(hasSolidLeft) {
			mainBridgeSprite = level.spriteManager.spritesByName["BridgeTileLeft"];
			frontBridgeSprite = level.spriteManager.spritesByName["BridgeTileLeftFront"];
		} else if(hasSolidRight) {
			mainBridgeSprite = level.spriteManager.spritesByName["BridgeTileRight"];
			frontBridgeSprite = level.spriteManager.spritesByName["BridgeTileRightFront"];
		}
		
		Component decal = DrawDecal(tileX,tileY + 0.35f,false,mainBridgeSprite,"Default",3,1,true);
		decalViews.Add(decal);
		decal = DrawDecal(tileX,tileY + 0.35f,false,frontBridgeSprite,"ForegroundDecorations",3,1,true);
		decalViews.Add(decal);
		
		// Supports are drawn only when the column below the bridge has no obstacle all the way to
		// the bottom row.
		bool hasBottom = true;
		for(int newY = y + 1; newY < level.tiles.tileRows; newY++) {
			if(level.tiles.obstacles[x][newY]) {
				hasBottom = false;
				break;
			}
		}
		// The left end gets a pole on its left, the right end a pole on its right, and middle
		// pieces just a cross board.
		if(hasBottom) {
			if(hasSolidLeft) {
				float poleX = tileX + 0.5f;
				float poleY = tileY - 0.855f;
				
				Sprite poleSprite = level.spriteManager.spritesByName["BridgePoleLeft"];
				decal = DrawDecal(poleX,poleY,false,poleSprite,"ForegroundDecorations",2);
				decalViews.Add(decal);
				
				poleY -= poleSprite.bounds.size.y / 2;
				Sprite poleLowerSprite = level.spriteManager.spritesByName["BridgePoleLeftLower"];
				// Lower segments stack downward, each one sprite-height below the last, until the
				// pole passes one row beyond the bottom of the level. Example: with 15 rows of
				// height 1, stacking stops once poleY reaches -16.
				while(-poleY < ((level.tiles.tileRows + 1) * level.tiles.tileHeight)) {
					decal = DrawDecal(poleX+0.08f,poleY - poleLowerSprite.bounds.size.y / 2,false,poleLowerSprite,"ForegroundDecorations",1);
					decalViews.Add(decal);
					
					poleY -= poleLowerSprite.bounds.size.y;
				}
				
				Sprite poleBackSprite = level.spriteManager.spritesByName["BridgePoleBack"];
				poleY = tileY - 0.25f;
				
				// The back pole starts higher and stacks on the background layer with the same
				// stopping rule.
				while(-poleY < ((level.tiles.tileRows + 1) * level.tiles.tileHeight)) {
					decal = DrawDecal(poleX+0.24f,poleY - poleBackSprite.bounds.size.y / 2,false,poleBackSprite,"BackgroundDecorations",2);
					decalViews.Add(decal);
					
					poleY -= poleBackSprite.bounds.size.y;
				}
			} else if(hasSolidRight) {
				float poleX = tileX + 0.5f;
				float poleY = tileY - 0.82f;
				
				Sprite poleSprite = level.spriteManager.spritesByName["BridgePoleRight"];
				decal = DrawDecal(poleX,poleY,false,poleSprite,"ForegroundDecorations",2);
				decalViews.Add(decal);
				
				poleY -= poleSprite.bounds.size.y / 2;
				Sprite poleLowerSprite = level.spriteManager.spritesByName["BridgePoleRightLower"];
				while(-poleY < ((level.tiles.tileRows + 1) * level.tiles.tileHeight)) {
					decal = DrawDecal(poleX-0.215f,poleY - poleLowerSprite.bounds.size.y / 2,false,poleLowerSprite,"ForegroundDecorations",1);
					decalViews.Add(decal);
					
					poleY -= poleLowerSprite.bounds.size.y;
				}
				
				Sprite poleBackSprite = level.spriteManager.spritesByName["BridgePoleBack"];
				poleY = tileY - 0.25f;
				
				while(-poleY < ((level.tiles.tileRows + 1) * level.tiles.tileHeight)) {
					decal = DrawDecal(poleX-0.35f,poleY - poleBackSprite.bounds.size.y / 2,false,poleBackSprite,"BackgroundDecorations",2);
					decalViews.Add(decal);
					
					poleY -= poleBackSprite.bounds.size.y;
				}
			} else {
				float crossBoardX = tileX + 0.5f;
				float crossBoardY = tileY - 0.7f;
				
				Sprite crossBoardSprite = level.spriteManager.spritesByName["BridgeCrossBoard"];
				decal = DrawDecal(crossBoardX,crossBoardY,false,crossBoardSprite,"ForegroundDecorations",1);
				decalViews.Add(decal);
			}
		}
	}

	/// <summary>
	/// flip is true for the Left variant, and then the drawing anchor shifts 1.15 right. Each piece
	/// has a TileDecorations back layer and a ForegroundDecorations front layer at order 50. Uses
	/// the open-neighbour test on left and right only.
	/// </summary>
	private void DrawMexicanBranch(int x, int y,float tileX, float tileY,bool flip) {
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] : false;

		// The flipped sprite is mirrored around its new anchor, so the shift keeps it within the
		// cell.
		if(flip) tileX += 1.15f;

		// The tip goes on the open side at the far end of the branch: right when unflipped, left
		// when flipped.
		if((hasSolidLeft && flip) || (hasSolidRight && !flip)) {
			float edgeX = (tileX + 1.15f);
			if(flip) edgeX = (tileX - 1.15f);
			
			Sprite branchTipSprite = level.spriteManager.spritesByName["MexicoTreeBranchTip"];
			Component decal = DrawDecal(edgeX,tileY + 0.1f,flip,branchTipSprite,"TileDecorations",50,1,true);
			decalViews.Add(decal);
			
			Sprite branchFrontSprite = level.spriteManager.spritesByName["MexicoTreeBranchFrontTip"];
			decal = DrawDecal(edgeX,tileY + 0.1f,flip,branchFrontSprite,"ForegroundDecorations",50,1,true);
			decalViews.Add(decal);
		}
		// The base goes on the open side at the other end. The else belongs to this test alone, so
		// a cell that gets a tip but no base still draws the middle tile.
		if((hasSolidLeft && !flip) || (hasSolidRight && flip)) {
			float edgeX = (tileX + 1.15f);
			if(flip) edgeX = (tileX - 1.15f);
			
			Sprite branchBaseSprite = level.spriteManager.spritesByName["MexicoTreeBranchBase"];
			Component decal = DrawDecal(edgeX,tileY + 0.1f,flip,branchBaseSprite,"TileDecorations",50,1,true);
			decalViews.Add(decal);
			
			Sprite branchBackSprite = level.spriteManager.spritesByName["MexicoTreeBranchFrontBase"];
			decal = DrawDecal(edgeX,tileY + 0.1f,flip,branchBackSprite,"ForegroundDecorations",50,1,true);
			decalViews.Add(decal);
		} else {
			Sprite branchSprite = level.spriteManager.spritesByName["MexicoTreeBranchTile"];
			Component decal = DrawDecal(tileX,tileY + 0.1f,flip,branchSprite,"TileDecorations",50,1,true);
			decalViews.Add(decal);
			
			Sprite branchFrontSprite = level.spriteManager.spritesByName["MexicoTreeBranchFrontTile"];
			decal = DrawDecal(tileX,tileY + 0.1f,flip,branchFrontSprite,"ForegroundDecorations",50,1,true);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// Sticks spikes to the first side that is an obstacle or outside the grid, in the order below,
	/// above, left, right. randomizeY adds jitter of up to 0.1 along the surface-normal axis. Side
	/// spikes are rotated, shrunk to 0.86 in their local y, and mark the cell in leftTraps or
	/// rightTraps.
	/// </summary>
	private void DrawSpikes(int x, int y,float tileX, float tileY,string tileName, bool randomizeY, bool maskMaterial = true, float xOffset = 0) {
		bool hasSolidBelow = y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x][y+1] : false;
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] : false;
		// Tables above count as open, so spikes under a table are not hung from it.
		bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] || level.tiles.tiles[x][y-1] == "Transylvania/TableTile" || level.tiles.tiles[x][y-1] == "Transylvania/TableClothTile" : false;
		
		Sprite spikeSprite = level.spriteManager.spritesByName[tileName];
		float randomY = 0;
		// Random.Range with floats includes both ends, so the jitter lies in [-0.1, 0.1].
		if(randomizeY) {
			randomY = Random.Range(-.1f,.1f);
		}
		
		// Obstacle (or grid edge) below means floor spikes pointing up. Cells in the bottom row
		// always land here.
		if(!hasSolidBelow) {
			Component decal = DrawDecal(tileX + 0.575f,tileY - 0.9f + randomY,false,spikeSprite,"TileDecorations",3,1,maskMaterial);
			decalViews.Add(decal);
		} else if(!hasSolidAbove) {
			Component decal = DrawDecal(tileX + 0.575f,tileY + randomY,false,spikeSprite,"TileDecorations",3,1,maskMaterial,true);
			decalViews.Add(decal);
		} else if(!hasSolidLeft) {
			Component decal = DrawDecal(tileX + randomY + xOffset,tileY - 0.5f,false,spikeSprite,"TileDecorations",3,1,maskMaterial,false,270,0.86f);
			decalViews.Add(decal);
			
			level.tiles.leftTraps[x][y] = true;
		} else {
			Component decal = DrawDecal(tileX + 1.15f + randomY - xOffset,tileY - 0.5f,false,spikeSprite,"TileDecorations",3,1,maskMaterial,false,90,0.86f);
			decalViews.Add(decal);

			level.tiles.rightTraps[x][y] = true;
		}
	}

	/// <summary>
	/// The spike sprite hangs centred in the cell, over the cave wall tile that DrawTiles draws
	/// there.
	/// </summary>
	private void DrawSpikesDown(int x, int y,float tileX, float tileY) {
		Sprite spikeSprite = level.spriteManager.spritesByName["SpikesDown"];
		
		Component decal = DrawDecal(tileX + .5f,tileY - 0.5f,false,spikeSprite,"TileDecorations",3,1,true);
		decalViews.Add(decal);
	}

	/// <summary>
	/// The sprite name is the vehicle name after the slash, drawn on the background layer with the
	/// mask material.
	/// </summary>
	private void DrawFreewayCar(int x, int y,float tileX, float tileY, string tileName) {
		int slashIndex = tileName.IndexOf("/");
		string spriteName = tileName.Substring(slashIndex + 1);
		Sprite spikeSprite = level.spriteManager.spritesByName[spriteName];
		Component decal = DrawDecal(tileX,tileY,false,spikeSprite,"BackgroundDecorations",3,1,true);
		decalViews.Add(decal);

		// The bus also gets a lights overlay at the same spot, without the mask material.
		if(tileName == "Los Angeles/Bus") {
			Sprite lightsSprite = level.spriteManager.spritesByName["BusLights"];
			Component lightsDecal = DrawDecal(tileX,tileY,false,lightsSprite,"BackgroundDecorations",3,1);
			decalViews.Add(lightsDecal);
		}
	}

	/// <summary>
	/// Train pieces go on the Tiles layer, 1.1 below the cell's top edge.
	/// </summary>
	private void DrawSiberiaTrain(int x, int y, float tileX, float tileY, string tileName) {
		int slashIndex = tileName.IndexOf("/");
		string spriteName = tileName.Substring(slashIndex + 1);
		Sprite spikeSprite = level.spriteManager.spritesByName[spriteName];

		float drawX = tileX;
		float drawY = tileY - 1.0f - 0.1f;
		int layer = 3;
		// The connector sits further left and lower, at order 4, so it draws over the cars at
		// order 3.
		if(tileName == "Siberia/TrainConnector") {
			drawX = tileX - 0.27f;
			drawY = tileY - 1.0f - 0.3f;
			layer = 4;
		}

		Component decal = DrawDecal(drawX,drawY,false,spikeSprite,"Tiles",layer,1,true);
		decalViews.Add(decal);
	}

	/// <summary>
	/// Uses the open-neighbour test and draws only when open above: a flipped corner shifted 1.15
	/// right when open left, an unflipped corner when open right, otherwise a plain platform.
	/// </summary>
	private void DrawScaffoldingTops(int x, int y,float tileX, float tileY) {
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] : false;
		bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] : false;

		if(hasSolidAbove) {
			Sprite platformSprite = level.spriteManager.spritesByName["PlatformTile"];
			bool isFlipped = false;
			float drawTileX = tileX;

			// Left is checked first, so a single scaffold open on both sides gets the flipped
			// corner.
			if(hasSolidLeft) {
				platformSprite = level.spriteManager.spritesByName["PlatformCorner"];
				isFlipped = true;
				drawTileX += 1.15f;
			} else if(hasSolidRight) {
				platformSprite = level.spriteManager.spritesByName["PlatformCorner"];
			}
			
			Component decal = DrawDecal(drawTileX,tileY + 0.3f,isFlipped,platformSprite,"Default",10,1,true);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// Picks one smokestack piece per cell. The middle piece is the default, the top when open
	/// above, and the base when the cell below is open or holds scaffolding.
	/// </summary>
	private void DrawSmokestack(int x, int y,float tileX, float tileY) {
		bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] : false;
		// Scaffolding counts as open below, so a stack standing on scaffolding ends with a base
		// piece.
		bool hasSolidBelow = y < level.tiles.tileRows - 1 ? (!level.tiles.obstacles[x][y+1] || level.tiles.tiles[x][y+1] == "Los Angeles/Scaffolding") : false;

		string spriteName = "SmokestackTile";
		float drawY = tileY - 0.21f;
		int depth = 10;

		// The top piece is raised 0.41.
		if(hasSolidAbove) {
			spriteName = "SmokestackTop";
			drawY += 0.41f;
		}
		// Checked after the top case, so a one-cell stack gets the base sprite but keeps the 0.41
		// raise, and gets no front piece.
		if(hasSolidBelow) {
			spriteName = "SmokestackBase";
			depth = 11;
		}

		Sprite spikeSprite = level.spriteManager.spritesByName[spriteName];

		Component decal = DrawDecal(tileX - 0.255f,drawY,false,spikeSprite,"Default",depth,1,true);
		decalViews.Add(decal);

		// Only a top piece gets the extra front layer at order 12.
		if(spriteName == "SmokestackTop") {
			Sprite smokestackFrontSprite = level.spriteManager.spritesByName["SmokestackTopFront"];
			decal = DrawDecal(tileX - 0.255f,drawY,false,smokestackFrontSprite,"Default",12,1,true);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// Same layout and neighbour rules as DrawGrassTops with slightly different offsets. The top
	/// sprites come from the "Snow" set, or "Sand" for Australia tiles; the rock bottom, side and
	/// corner pieces are shared.
	/// </summary>
	private void DrawSnowTops(int x, int y,float tileX, float tileY, string tileName) {
		bool hasSolidBelow = y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x][y+1] : false;
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] : false;
		bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] : false;
		bool hasSolidBelowLeft = x > 0 && y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x-1][y+1] : false;
		bool hasSolidBelowRight = x < level.tiles.tileCols - 1 && y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x+1][y+1] : false;
		bool hasSolidAboveLeft = x > 0 && y > 0 ? !level.tiles.obstacles[x-1][y-1] : false;
		bool hasSolidAboveRight = x < level.tiles.tileCols - 1 && y > 0 ? !level.tiles.obstacles[x+1][y-1] : false;

		// The prefix is joined to "Corner", "Tile" or "TileEdge" to form sprite keys.
		string snowType = "Snow";
		if(tileName.StartsWith("Australia")) {
			snowType = "Sand";
		}

		if(hasSolidAbove) {
			if(hasSolidLeft) {
				Sprite snowCornerSprite = level.spriteManager.spritesByName[snowType + "Corner"];
				Component decal = DrawDecal(tileX,tileY + 0.24f,false,snowCornerSprite,"Default",10,1,true);
				decalViews.Add(decal);
			}

			if(hasSolidRight) {
				Sprite snowCornerSprite = level.spriteManager.spritesByName[snowType + "Corner"];
				Component decal = DrawDecal(tileX + 1.07f,tileY + 0.24f,true,snowCornerSprite,"Default",10,1,true);
				decalViews.Add(decal);
			}
			if(!hasSolidRight && !hasSolidLeft) {
				Sprite snowTileSprite = level.spriteManager.spritesByName[snowType + "Tile"];
				bool isFlipped = false;
				float drawTileX = tileX;

				if(!hasSolidAboveRight && x < level.tiles.tileCols - 1) {
					snowTileSprite = level.spriteManager.spritesByName[snowType + "TileEdge"];
				} else if(!hasSolidAboveLeft && x > 0) {
					snowTileSprite = level.spriteManager.spritesByName[snowType + "TileEdge"];
					isFlipped = true;
					drawTileX += 1.2f;
				}
				

				Component decal = DrawDecal(drawTileX,tileY + 0.2f,isFlipped,snowTileSprite,"Default",10,1,true);
				decalViews.Add(decal);
			}
		}

		if(hasSolidBelow) {
			Sprite rockBottomSprite = level.spriteManager.spritesByName["RockBottom_" + (x % 3)];
			Component decal = DrawDecal(tileX,tileY - 0.7f,false,rockBottomSprite,"Default",2);
			decalViews.Add(decal);

			if(hasSolidLeft) {
				rockBottomSprite = level.spriteManager.spritesByName["RockCorner"];
				decal = DrawDecal(tileX - 0.15f,tileY - 1.09f,false,rockBottomSprite,"Default",3);
				decalViews.Add(decal);
			}
			if(hasSolidRight) {
				rockBottomSprite = level.spriteManager.spritesByName["RockCorner"];
				decal = DrawDecal(tileX + 1.15f,tileY - 1.09f,true,rockBottomSprite,"Default",3);
				decalViews.Add(decal);
			}
		}

		if(hasSolidLeft) {
			Sprite rockSideSprite = level.spriteManager.spritesByName["RockSide_" + (y % 3)];
			Component decal = DrawDecal(tileX + 0.1f,tileY - 0.1f,false,rockSideSprite,"Default",2);
			decalViews.Add(decal);
		}
		if(hasSolidRight) {
			Sprite rockSideSprite = level.spriteManager.spritesByName["RockSide_" + ((y + 1) % 3)];
			Component decal = DrawDecal(tileX + 1.01f,tileY - 0.1f,true,rockSideSprite,"Default",2);
			decalViews.Add(decal);
		}

		if(!hasSolidLeft && !hasSolidBelow && hasSolidBelowLeft) {
			Sprite rockInsideCornerSprite = level.spriteManager.spritesByName["RockInsideCorner"];
			Component decal = DrawDecal(tileX,tileY - 0.9f,false,rockInsideCornerSprite,"Default",3);
			decalViews.Add(decal);
		}
		if(!hasSolidRight && !hasSolidBelow && hasSolidBelowRight) {
			Sprite rockInsideCornerSprite = level.spriteManager.spritesByName["RockInsideCorner"];
			Component decal = DrawDecal(tileX + 1.1f,tileY - 1.0f,true,rockInsideCornerSprite,"Default",3);
			decalViews.Add(decal);
		}
		
		if(hasSolidRight && !hasSolidBelow && !hasSolidBelowRight) {
			Sprite rockInsideCornerSprite = level.spriteManager.spritesByName["RockInsideCorner"];
			Component decal = DrawDecal(tileX + 1.0f,tileY - 1.1f,true,rockInsideCornerSprite,"Default",3);
			decalViews.Add(decal);
		}
		if(hasSolidLeft && !hasSolidBelow && !hasSolidBelowLeft) {
			Sprite rockInsideCornerSprite = level.spriteManager.spritesByName["RockInsideCorner"];
			Component decal = DrawDecal(tileX,tileY - 1.1f,false,rockInsideCornerSprite,"Default",3);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// Counts the unbroken run of non-empty cells directly above (x,y), not counting the cell
	/// itself, and stops at the first null or empty cell or at row 0. Example: rows 2 to 5 filled
	/// and row 1 empty, called with y = 5, gives 3.
	/// </summary>
	private int GetYTilesFromTop(int x, int y,bool checkLeft) {
		int height = 0;

		// Starts at y-1, so a cell in row 0 always returns 0.
		for(int newY = y - 1; newY >= 0; newY--) {
			if(level.tiles.tiles[x][newY] == null || level.tiles.tiles[x][newY] == string.Empty) {
				break;
			}

			height++;
		}

		return height;
	}

	/// <summary>
	/// A neighbour counts as open here when its name is null or empty. The side variant comes from
	/// how far the cell is below the top of its wall run, so the pattern restarts at the top of
	/// each wall. The negative orders keep these edges behind Default-layer pieces at 0 and above.
	/// </summary>
	private void DrawRockWallEdges(int x, int y,float tileX, float tileY) {
		// Row 0 never gets a top edge.
		bool hasSolidAbove = y > 0 ? level.tiles.tiles[x][y-1] == null || level.tiles.tiles[x][y-1] == string.Empty : false;
		bool hasSolidLeft = x > 0 ? level.tiles.tiles[x-1][y] == null || level.tiles.tiles[x-1][y] == string.Empty : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? level.tiles.tiles[x+1][y] == null || level.tiles.tiles[x+1][y] == string.Empty : false;

		if(hasSolidAbove) {
			Sprite rockWallEdgeSprite = level.spriteManager.spritesByName["RockWallTop_" + (x % 3)];
			Component decal = DrawDecal(tileX,tileY + 0.42f,false,rockWallEdgeSprite,"Default",-5);
			decalViews.Add(decal);
		}
		if(hasSolidLeft) {
			// Both sides read the same height, so a wall's two faces use the same variant in each
			// row.
			int heightFromTop = GetYTilesFromTop(x,y,true);
			string spriteString = "RockWallSide_" + (heightFromTop % 3);
			Sprite rockWallSpritesSprite = level.spriteManager.spritesByName[spriteString];
			Component decal = DrawDecal(tileX + 0.2f,tileY,true,rockWallSpritesSprite,"Default",-4);
			decalViews.Add(decal);
		}
		if(hasSolidRight) {
			int heightFromTop = GetYTilesFromTop(x,y,true);
			string spriteString = "RockWallSide_" + (heightFromTop % 3);
			Sprite rockWallSpritesSprite = level.spriteManager.spritesByName[spriteString];
			Component decal = DrawDecal(tileX + 0.95f,tileY,false,rockWallSpritesSprite,"Default",-4);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// isFront is true for front red and gray bricks. Back walls use back-side sprites and sort
	/// behind. Gray tiles get a bottom edge over open space or red brick below. Sides get edges
	/// beside empty cells, and front walls also beside any cell that is not a front brick. A
	/// BuildingShadow is added where the neighbour holds the top back-brick tile of its column run.
	/// </summary>
	private void DrawJapanWallEdges(int x, int y,float tileX, float tileY, bool isFront, string tileName) {
		// A red brick tile below also counts as open, so gray walls standing on red brick show a
		// bottom edge.
		bool hasSolidBelow = y < level.tiles.tileRows - 1 ? (level.tiles.tiles[x][y+1] == null || level.tiles.tiles[x][y+1] == string.Empty || level.tiles.tiles[x][y+1].StartsWith("Japan/Red")) : false;
		bool hasSolidLeft = x > 0 ? level.tiles.tiles[x-1][y] == null || level.tiles.tiles[x-1][y] == string.Empty : false;
		bool hasSolidBackLeft = x > 0 ? IsJapanBackWallTile(x-1,y) : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? level.tiles.tiles[x+1][y] == null || level.tiles.tiles[x+1][y] == string.Empty : false;
		bool hasSolidBackRight = x < level.tiles.tileCols - 1 ? IsJapanBackWallTile(x+1,y) : false;

		// Only gray walls get a bottom edge; red brick never does.
		if(hasSolidBelow && tileName.StartsWith("Japan/Gray")) {
			string spriteString = "GrayBrickBottom_" + (x % 3);
			if(!isFront) spriteString = "GrayBrickBackBottom_" + (x % 3);
			Sprite wallSprite = level.spriteManager.spritesByName[spriteString];
			Component decal = DrawDecal(tileX,tileY - 1.0f,false,wallSprite,"Default",isFront ? -4 : -7);
			decalViews.Add(decal);
		}
		// IsJapanBackWallTile is true for empty cells too, so for front walls the second test
		// covers every neighbour except another front brick.
		if(hasSolidLeft || (hasSolidBackLeft && isFront)) {
			int heightFromTop = GetYTilesFromTop(x,y,true);
			string spriteString = "";
			if(tileName.StartsWith("Japan/RedBrickTile")) {
				spriteString = "RedBrickSide_" + (heightFromTop % 3);
			} else if(tileName.StartsWith("Japan/GrayBrickTile")) {
				spriteString = "GrayBrickSide_" + (heightFromTop % 3);
			} else {
				spriteString = "GrayBrickBackSide_" + (heightFromTop % 3);
			}
			Sprite wallSprite = level.spriteManager.spritesByName[spriteString];
			Component decal = DrawDecal(tileX,tileY,false,wallSprite,"Default",isFront ? -5 : -8);
			decalViews.Add(decal);

			// The shadow is drawn only when the neighbour's run of back bricks counted from row y
			// upward is exactly 1, i.e. the neighbour is a back brick and the cell above it is
			// not.
			if(GetYTilesFromTopJapan(x-1,y,true) == 1) {
				wallSprite = level.spriteManager.spritesByName["BuildingShadow"];
				decal = DrawDecal(tileX,tileY,false,wallSprite,"Default",-6);
				decalViews.Add(decal);
			}
		}
		if(hasSolidRight || (hasSolidBackRight && isFront)) {
			int heightFromTop = GetYTilesFromTop(x,y,true);
			string spriteString = "";
			if(tileName.StartsWith("Japan/RedBrickTile")) {
				spriteString = "RedBrickSide_" + (heightFromTop % 3);
			} else if(tileName.StartsWith("Japan/GrayBrickTile")) {
				spriteString = "GrayBrickSide_" + (heightFromTop % 3);
			} else {
				spriteString = "GrayBrickBackSide_" + (heightFromTop % 3);
			}
			Sprite wallSprite = level.spriteManager.spritesByName[spriteString];
			Component decal = DrawDecal(tileX + 1.145f,tileY,true,wallSprite,"Default",isFront ? -5 : -8);
			decalViews.Add(decal);

			if(GetYTilesFromTopJapan(x+1,y,true) == 1) {
				wallSprite = level.spriteManager.spritesByName["BuildingShadow"];
				decal = DrawDecal(tileX + 1.145f,tileY,true,wallSprite,"Default",-6);
				decalViews.Add(decal);
			}
		}
	}

	/// <summary>
	/// Counts back-brick cells from (x,y) upward, including the cell itself, and stops at the first
	/// other name. Example: a back brick with a front gray brick above it returns 1, and a non-back
	/// cell returns 0.
	/// </summary>
	private int GetYTilesFromTopJapan(int x, int y,bool checkLeft) {
		int height = 0;

		// Starts at y itself, unlike GetYTilesFromTop which starts one row above.
		for(int newY = y; newY >= 0; newY--) {
			if(level.tiles.tiles[x][newY] != "Japan/GrayBrickBackTile" && level.tiles.tiles[x][newY] != "Japan/RedBrickBackTile") {
				break;
			}

			height++;
		}


		return height;
	}

	/// <summary>
	/// True for null, empty, or any name other than the two front bricks, so open space and every
	/// non-front tile count as back wall.
	/// </summary>
	private bool IsJapanBackWallTile(int x, int y) {
		return level.tiles.tiles[x][y] == null || level.tiles.tiles[x][y] == string.Empty || 
			((level.tiles.tiles[x][y] != "Japan/GrayBrickTile") && (level.tiles.tiles[x][y] != "Japan/RedBrickTile"));
	}

	/// <summary>
	/// Draws a roof piece. Back roofs always use the plain back sprite, lower and behind at order
	/// -6. Front roofs pick an edge sprite from open cells one or two columns away, and hasEdge
	/// doubles as the flip flag. The row below then decides whether a roof shadow, and possibly the
	/// brick wall itself, is drawn.
	/// </summary>
	private void DrawJapanRoof(int x, int y,float tileX, float tileY) {
		// Reads the original level data, because DrawTiles never renames roof cells.
		bool isBack = level.tiles.tiles[x][y] == "Japan/RoofBack";

		bool hasSolidLeft = x > 0 ? level.tiles.tiles[x-1][y] == null || level.tiles.tiles[x-1][y] == string.Empty : false;
		bool hasSolidLeft2 = x > 1 ? level.tiles.tiles[x-2][y] == null || level.tiles.tiles[x-2][y] == string.Empty : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? level.tiles.tiles[x+1][y] == null || level.tiles.tiles[x+1][y] == string.Empty : false;
		bool hasSolidRight2 = x < level.tiles.tileCols - 2 ? level.tiles.tiles[x+2][y] == null || level.tiles.tiles[x+2][y] == string.Empty : false;
		
		bool hasEdge = false;

		Sprite sprite = level.spriteManager.spritesByName[isBack ? "RoofBack" : "Roof"];
		// Left is checked before right, so a roof open on both sides uses the flipped left-edge
		// sprites.
		if(!isBack && hasSolidLeft) {
			sprite = level.spriteManager.spritesByName["RoofEdge2"];
			hasEdge = true;
		} else if(!isBack && !hasSolidLeft && hasSolidLeft2) {
			sprite = level.spriteManager.spritesByName["RoofEdge1"];
			hasEdge = true;
		} else if(!isBack && hasSolidRight) {
			sprite = level.spriteManager.spritesByName["RoofEdge2"];
			hasEdge = false;
		} else if(!isBack && !hasSolidRight && hasSolidRight2) {
			sprite = level.spriteManager.spritesByName["RoofEdge1"];
			hasEdge = false;
		}

		// Front roofs are raised 0.7 relative to back roofs.
		float drawY = isBack ? 0 : .7f;

		Component decal = DrawDecal(tileX + 0.575f,tileY - 1.16f + drawY,hasEdge,sprite,"Default",isBack ? -6 : 3,1,true);
		decalViews.Add(decal);

		// The bottom row has no row below to check for walls.
		if(y >= level.tiles.tileRows - 1) return;

		// Over a gray wall the roof casts a shadow. A front roof also draws the gray brick tile
		// and its side edges in its own cell, so the wall continues up under the roof.
		if(level.tiles.tiles[x][y+1] == "Japan/GrayBrickTile" || level.tiles.tiles[x][y+1] == "Japan/GrayBrickBackTile") {
			sprite = level.spriteManager.spritesByName["RoofShadow"];
			decal = DrawDecal(tileX,tileY - 0.8f + drawY,false,sprite,"Default",isBack ? -7 : 2,1,true);
			decalViews.Add(decal);

			// The brick drawn here goes through DrawTile, so it is also added to tileViews, and to
			// obstacleTileViews if the roof cell is an obstacle.
			if(!isBack) {
				string suffix = Get3x3Suffix(x,y);

				DrawTile(x,y,tileX,tileY, "Japan/GrayBrickTile_" + suffix);
				DrawJapanWallEdges(x,y,tileX,tileY,true,"Japan/GrayBrickTile");
			}
		} else if(x < level.tiles.tileCols - 1 && level.tiles.tiles[x+1][y+1] == "Japan/GrayBrickTile") {
			sprite = level.spriteManager.spritesByName["RoofShadow"];
			decal = DrawDecal(tileX + 1.012f,tileY - 0.8f + drawY,false,sprite,"Default",isBack ? -7 : 2,1,true,false,0,1,0.12f);
			decalViews.Add(decal);
		} else if(x > 0 && level.tiles.tiles[x-1][y+1] == "Japan/GrayBrickTile") {
			sprite = level.spriteManager.spritesByName["RoofShadow"];
			decal = DrawDecal(tileX,tileY - 0.8f + drawY,false,sprite,"Default",isBack ? -7 : 2,1,true,false,0,1,0.12f);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// Wood floors get a top strip when the cell above is open or holds a vase, and a ceiling
	/// shadow when two cells below are open. Next to a shaft, a wall piece is drawn on that side.
	/// It is the bottom piece in front at order 11 when this cell is open below or the diagonal
	/// toward the shaft is an obstacle, otherwise a side piece behind at -4.
	/// </summary>
	private void DrawJapanFloorTops(int x, int y,float tileX, float tileY, string tileName) {
		bool hasSolidBelow = y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x][y+1] : false;
		bool hasSolidBelow2 = y < level.tiles.tileRows - 2 ? !level.tiles.obstacles[x][y+2] : false;
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] : false;
		// Vase cells are not obstacles by this check alone, but counting them keeps the floor top
		// visible under a vase.
		bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] || level.tiles.tiles[x][y-1] == "Japan/Vase" : false;

		if(hasSolidAbove) {
			Sprite floorTileSprite = level.spriteManager.spritesByName["WoodFloorTop"];
			bool isFlipped = false;
			float drawTileX = tileX;
			Component decal = DrawDecal(drawTileX,tileY + 0.4f,isFlipped,floorTileSprite,"Default",10,1,true);
			decalViews.Add(decal);
		}

		// The same 70% ceiling shadow as castle floors, preferring the left then the right
		// variant.
		if(hasSolidBelow && hasSolidBelow2) {
			Sprite shadowCeilingSprite = level.spriteManager.spritesByName["ShadowCeiling"];
			if(hasSolidLeft) {
				shadowCeilingSprite = level.spriteManager.spritesByName["ShadowCeilingLeft"];
			} else if(hasSolidRight) {
				shadowCeilingSprite = level.spriteManager.spritesByName["ShadowCeilingRight"];
			}
			Component decal = DrawDecal(tileX,tileY - 1.0f,false,shadowCeilingSprite,"TileDecorations",20,.7f);
			decalViews.Add(decal);
		}

		bool hasShaftLeft = x > 0 ? level.tiles.tiles[x-1][y] == "Japan/ShaftTile" : false;
		bool hasShaftRight = x < level.tiles.tileCols - 1 ? level.tiles.tiles[x+1][y] == "Japan/ShaftTile" : false;

		bool hasSolidBelowLeft = x > 0 && y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x-1][y+1] : false;
		bool hasSolidBelowRight = x < level.tiles.tileCols - 1 && y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x+1][y+1] : false;

		// Shaft neighbours are matched on the original name, before DrawTiles renames anything.
		if(hasShaftLeft) {
			string wallName = "ShaftWallSide";
			int depth = -4;
			// Example: an obstacle below this floor and an open cell below-left keep the side
			// piece; an obstacle below-left switches to the bottom piece.
			if(hasSolidBelow || !hasSolidBelowLeft) {
				wallName = "ShaftWallBottom";
				depth = 11;
			}
			Sprite wallSprite = level.spriteManager.spritesByName[wallName];
			Component decal = DrawDecal(tileX + 0.01f,tileY,false,wallSprite,"Default",depth);
			decalViews.Add(decal);

			if(hasSolidAbove) {
				wallSprite = level.spriteManager.spritesByName["ShaftWallTop"];
				decal = DrawDecal(tileX + 0.01f,tileY - 0.07f,false,wallSprite,"Default",10,1,true);
				decalViews.Add(decal);
			}
		}
		if(hasShaftRight) {
			string wallName = "ShaftWallSide";
			int depth = -4;
			if(hasSolidBelow || !hasSolidBelowRight) {
				wallName = "ShaftWallBottom";
				depth = 11;
			}
			Sprite wallSprite = level.spriteManager.spritesByName[wallName];
			Component decal = DrawDecal(tileX + 1.15f,tileY,true,wallSprite,"Default",depth);
			decalViews.Add(decal);

			if(hasSolidAbove) {
				wallSprite = level.spriteManager.spritesByName["ShaftWallTop"];
				decal = DrawDecal(tileX + 1.15f,tileY - 0.07f,true,wallSprite,"Default",10,1,true);
				decalViews.Add(decal);
			}
		}
	}

	/// <summary>
	/// Creates the shaft tile directly rather than through DrawTile. Returns true at the bottom row
	/// or when a wood wall lies below; DrawTiles then also draws a wood wall tile in this cell.
	/// </summary>
	private bool DrawShaftTile(int x, int y,float tileX, float tileY) {
		// Unlike the other methods, this flag is true when the cell above is an obstacle. When it
		// is false, including in row 0, the shaft is raised 0.4.
		bool hasSolidAbove = y > 0 ? level.tiles.obstacles[x][y-1] : false;
		if(!hasSolidAbove) {
			tileY += .4f;
		}
		Component view = Object.Instantiate(gm.tilePrefab,new Vector3(tileX,tileY),Quaternion.identity);
		
		Sprite tileSprite = level.spriteManager.spritesByName["ShaftTile"];
		SpriteRenderer renderer = view.GetComponent<SpriteRenderer>();
		renderer.sprite = tileSprite;
		// Its sort order is 999 higher than a normal tile in the same cell would get, so it draws
		// over nearby tiles.
		renderer.sortingOrder = x + (y * level.tiles.tileCols) + 999;
		
		var newScale = renderer.transform.localScale;
		newScale.x = 1.01f;
		newScale.y = 1.01f;
		renderer.transform.localScale = newScale;
		
		if(level.tiles.obstacles[x][y]) {
			obstacleTileViews.Add(view);
		}
		tileViews.Add(view);

		// The y < tileRows - 1 test guarantees that y+1 is a valid row before it is indexed.
		if(y >= level.tiles.tileRows - 1 || (y < level.tiles.tileRows - 1 && level.tiles.tiles[x][y+1] == "Japan/WoodWallTile")) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Both halves share one position. The top is masked on TileDecorations and the bottom unmasked
	/// on the TreeLeaves layer, so the two halves sort in different layers.
	/// </summary>
	private void DrawJapanVase(int x, int y,float tileX, float tileY) {
		Sprite sprite = level.spriteManager.spritesByName["VaseTop"];
		Component decal = DrawDecal(tileX + 0.575f,tileY - 1.1f,false,sprite,"TileDecorations",4,1,true);
		decalViews.Add(decal);

		// The bottom half is drawn without the mask material.
		sprite = level.spriteManager.spritesByName["VaseBottom"];
		decal = DrawDecal(tileX + 0.575f,tileY - 1.1f,false,sprite,"TreeLeaves",4);
		decalViews.Add(decal);
	}

	/// <summary>
	/// Draws one panel above the cell and one below it, alternating two variants by x%2; the blinds
	/// tile itself is drawn afterwards by DrawTile.
	/// </summary>
	private void DrawJapanBlinds(int x, int y,float tileX, float tileY) {
		Sprite sprite = level.spriteManager.spritesByName["WoodHorizontalPanel_" + (x % 2)];
		Component decal = DrawDecal(tileX,tileY + 0.29f,false,sprite,"Default",10,1,true);
		decalViews.Add(decal);

		sprite = level.spriteManager.spritesByName["WoodHorizontalPanel_" + (x % 2)];
		decal = DrawDecal(tileX,tileY - 1.0f,false,sprite,"Default",10,1,true);
		decalViews.Add(decal);
	}

	/// <summary>
	/// Open-neighbour test, with pillar cells also counting as open at the sides. Open sides get a
	/// main side piece at order 11, plus a raised piece at 9 when the top is open too. Open above
	/// adds a top, and open below a bottom.
	/// </summary>
	private void DrawEgyptBrickTops(int x, int y, float tileX, float tileY, string tileName) {
		bool hasSolidBelow = y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x][y+1] : false;
		bool hasSolidBelow2 = y < level.tiles.tileRows - 2 ? !level.tiles.obstacles[x][y+2] : false;
		// StartsWith matches the stored pillar name, whatever follows it.
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] || level.tiles.tiles[x-1][y].StartsWith("Egypt/PillarTile") : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] || level.tiles.tiles[x+1][y].StartsWith("Egypt/PillarTile") : false;
		bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] : false;
		
		if(hasSolidAbove) {
			Sprite floorTileSprite = level.spriteManager.spritesByName["BrickTop"];
			bool isFlipped = false;
			float drawTileX = tileX;
			Component decal = DrawDecal(drawTileX,tileY + 0.46f,isFlipped,floorTileSprite,"Default",10,1,true);
			decalViews.Add(decal);
		}
		
		if(hasSolidLeft) {
			Sprite wallEdgeSprite = level.spriteManager.spritesByName["BrickSide"];
			Component decal = DrawDecal(tileX - 0.02f,tileY,false,wallEdgeSprite,"Default",11);
			decalViews.Add(decal);

			// The raised side piece at order 9 sorts under the top strip at order 10.
			if(hasSolidAbove) {
				Sprite wallEdgeSprite2 = level.spriteManager.spritesByName["BrickSide"];
				Component decal2 = DrawDecal(tileX - 0.02f,tileY + 0.32f,false,wallEdgeSprite2,"Default",9);
				decalViews.Add(decal2);
			}
		}
		if(hasSolidRight) {
			Sprite wallEdgeSprite = level.spriteManager.spritesByName["BrickSide"];
			Component decal = DrawDecal(tileX + 1.19f,tileY,true,wallEdgeSprite,"Default",11);
			decalViews.Add(decal);

			if(hasSolidAbove) {
				Sprite wallEdgeSprite2 = level.spriteManager.spritesByName["BrickSide"];
				Component decal2 = DrawDecal(tileX + 1.19f,tileY + 0.32f,true,wallEdgeSprite2,"Default",9);
				decalViews.Add(decal2);
			}
		}

		if(hasSolidBelow) {
			Sprite shadowCeilingSprite = level.spriteManager.spritesByName["BrickBottom"];
			Component decal = DrawDecal(tileX,tileY - 0.73f,false,shadowCeilingSprite,"Default",10);
			decalViews.Add(decal);
		}
	}

	/// <summary>
	/// Pillars are decals only. The _0 set is used when the left cell is open or brick, _1
	/// otherwise, and the top piece, raised 0.45, when the cell above is open or brick.
	/// </summary>
	private void DrawEgyptPillars(int x, int y,float tileX, float tileY) {
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] || level.tiles.tiles[x-1][y].StartsWith("Egypt/BrickTile") : false;
		bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] || level.tiles.tiles[x][y-1].StartsWith("Egypt/BrickTile") : false;
		
		if(hasSolidLeft) {
			if(hasSolidAbove) {
				Sprite pillarTopSprite = level.spriteManager.spritesByName["PillarTop_0"];
				Component decal = DrawDecal(tileX,tileY + .45f,false,pillarTopSprite,"Default",11,1,true);
				decalViews.Add(decal);
			} else {
				Sprite pillarTileSprite = level.spriteManager.spritesByName["PillarTile_0"];
				Component decal = DrawDecal(tileX,tileY,false,pillarTileSprite,"Default",12);
				decalViews.Add(decal);
			}
		} else {
			if(hasSolidAbove) {
				Sprite pillarTopSprite = level.spriteManager.spritesByName["PillarTop_1"];
				Component decal = DrawDecal(tileX,tileY + .45f,false,pillarTopSprite,"Default",11,1,true);
				decalViews.Add(decal);
			} else {
				Sprite pillarTileSprite = level.spriteManager.spritesByName["PillarTile_1"];
				Component decal = DrawDecal(tileX,tileY,false,pillarTileSprite,"Default",12);
				decalViews.Add(decal);
			}
		}
	}
	
	/// <summary>
	/// Background wall platforms. An open top gets a platform top, which uses the edge sprite when
	/// either side is open; shadows and side pieces follow the open-neighbour test.
	/// </summary>
	private void DrawEgyptWallEdges(int x, int y,float tileX, float tileY) {
		bool hasSolidBelow = y < level.tiles.tileRows - 1 ? !level.tiles.obstacles[x][y+1] : false;
		bool hasSolidBelow2 = y < level.tiles.tileRows - 2 ? !level.tiles.obstacles[x][y+2] : false;
		bool hasSolidLeft = x > 0 ? !level.tiles.obstacles[x-1][y] : false;
		bool hasSolidRight = x < level.tiles.tileCols - 1 ? !level.tiles.obstacles[x+1][y] : false;
		bool hasSolidAbove = y > 0 ? !level.tiles.obstacles[x][y-1] : false;
		
		if(hasSolidAbove) {
			string spriteNameString = "PlatformTop";
			// With both sides open the edge sprite is used unflipped and unscaled.
			if(hasSolidLeft || hasSolidRight) spriteNameString = "PlatformTopEdge";
			Sprite bgPlatformTopSprite = level.spriteManager.spritesByName[spriteNameString];
			bool isFlipped = false;
			
			if(hasSolidRight && !hasSolidLeft) isFlipped = true;
			
			float drawTileX = tileX;
			if(hasSolidRight && !hasSolidLeft) drawTileX += 1.15f;
			
			float yScale = 1.0f;

			// With exactly one side open, the top is stretched by 5% and shifted 0.05 outward.
			if(hasSolidLeft && !hasSolidRight) {
				yScale = 1.05f;
				drawTileX -= .05f;
			} else if(hasSolidRight && !hasSolidLeft) {
				yScale = 1.05f;
				drawTileX += .05f;
			}


			// The 1.05 stretch is passed as the last argument, which DrawDecal uses as the x
			// scale.
			Component decal = DrawDecal(drawTileX,tileY + 0.56f,isFlipped,bgPlatformTopSprite,"Default",10,1,true,false,0,1,yScale);
			decalViews.Add(decal);
		}
		
		if(hasSolidBelow) {
			Sprite bgShadowCeilingSprite = level.spriteManager.spritesByName["PlatformBottom"];
			Component decal = DrawDecal(tileX,tileY - 0.73f,false,bgShadowCeilingSprite,"Default",10);
			decalViews.Add(decal);
		}
		
		if(hasSolidBelow && hasSolidBelow2) {
			Sprite shadowCeilingSprite = level.spriteManager.spritesByName["ShadowCeiling"];
			if(hasSolidLeft) {
				shadowCeilingSprite = level.spriteManager.spritesByName["ShadowCeilingLeft"];
			} else if(hasSolidRight) {
				shadowCeilingSprite = level.spriteManager.spritesByName["ShadowCeilingRight"];
			}
			Component decal = DrawDecal(tileX,tileY - 1.0f,false,shadowCeilingSprite,"TileDecorations",20,.7f);
			decalViews.Add(decal);
		}
		
		if(hasSolidLeft) {
			Sprite wallEdgeSprite = level.spriteManager.spritesByName["PlatformSide"];
			Component decal = DrawDecal(tileX,tileY ,false,wallEdgeSprite,"Default",9);
			decalViews.Add(decal);
		}
		if(hasSolidRight) {
			Sprite wallEdgeSprite = level.spriteManager.spritesByName["PlatformSide"];
			Component decal = DrawDecal(tileX + 1.02f,tileY ,false,wallEdgeSprite,"Default",9);
			decalViews.Add(decal);
		}
	}
	
	/// <summary>
	/// Creates a view for every collectable, then hides and destroys those whose index is listed
	/// for this level in the saved found or provisionally found data. An index is a position in
	/// level.collectables, so reordering that list changes which collectables are hidden.
	/// Out-of-range indices are skipped.
	/// </summary>
	public void DrawCollectables() {
		foreach(CollectableModel collectable in level.collectables) {
			CollectableView view = new CollectableView(collectable,collectable.x,collectable.y);
			collectable.view = view;
		}

		// Nothing is hidden when gameData is null or has no entry under this level's name.
		if(level.gm.gameData != null && level.gm.gameData.cookiesFound.ContainsKey(level.levelName)) {
			for(int i = 0; i < level.gm.gameData.cookiesFound[level.levelName].Count; i++) {
				int collectableIndex = level.gm.gameData.cookiesFound[level.levelName][i];
				// The range check skips saved indices that no longer match a collectable in this
				// level.
				if(collectableIndex >= 0 && collectableIndex < level.collectables.Count) {
					level.collectables[collectableIndex].collected = true;
					level.collectables[collectableIndex].GetView().spriteRenderer.enabled = false;
					GameObject.Destroy(level.collectables[collectableIndex].GetView().collectablePrefab.gameObject);
				}
			}
		}

		// Provisional finds are handled exactly like saved ones, so they are hidden too.
		if(level.gm.gameData != null && level.gm.gameData.provisionalCookiesFound.ContainsKey(level.levelName)) {
			for(int i = 0; i < level.gm.gameData.provisionalCookiesFound[level.levelName].Count; i++) {
				int collectableIndex = level.gm.gameData.provisionalCookiesFound[level.levelName][i];
				if(collectableIndex >= 0 && collectableIndex < level.collectables.Count) {
					level.collectables[collectableIndex].collected = true;
					level.collectables[collectableIndex].GetView().spriteRenderer.enabled = false;
					GameObject.Destroy(level.collectables[collectableIndex].GetView().collectablePrefab.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Monsters flagged undrawn are left without a view, so DrawShadows gives them no shadow.
	/// </summary>
	public void DrawMonsters() {
		foreach(MonsterModel monster in level.monsters) {
			if(!monster.undrawn) monster.Draw();
		}
	}

	/// <summary>
	/// Each decoration gets a decal prefab at its position with its own layer and flip. A
	/// sortingOrder of 0 leaves the prefab's order unchanged. Decorations with a light file get a
	/// second view one order above, which UpdateBackdrop moves together with the decoration.
	/// </summary>
	public void DrawDecorations() {
		foreach(DecorationModel decoration in level.decorations) {
			Component view = Object.Instantiate(gm.decalPrefab,new Vector3(decoration.x,decoration.y),Quaternion.identity);
			SpriteRenderer renderer = view.GetComponent<SpriteRenderer>();
			renderer.sortingLayerName = decoration.sortingLayer;
			// Zero means "keep the prefab default", so a decoration cannot force order 0 if the
			// prefab's order differs.
			if(decoration.sortingOrder != 0) {
				renderer.sortingOrder = decoration.sortingOrder;
			}
			renderer.flipX = decoration.flipX;
			decoration.view = view;

			decoration.LoadSprites();

			// Only the light's view and renderer are created here; nothing in this method assigns
			// it a sprite.
			if(decoration.lightFilename != null) {
				Component lightView = Object.Instantiate(gm.decalPrefab,new Vector3(decoration.x,decoration.y),Quaternion.identity);
				SpriteRenderer lightRenderer = lightView.GetComponent<SpriteRenderer>();
				lightRenderer.sortingLayerName = decoration.sortingLayer;
				// One order above the decoration, so the light draws over it.
				lightRenderer.sortingOrder = renderer.sortingOrder + 1;
				lightRenderer.flipX = decoration.flipX;
				decoration.lightView = lightView;
				decoration.lightRenderer = lightRenderer;
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the shadow list: the player first at scale 1 with no monster, then each monster
	/// that has a view at its own shadowScale, and finally draws them all.
	/// </summary>
	public void DrawShadows() {
		shadowViews = new List<ShadowView>();
		ShadowView playerShadow = new ShadowView(this,level,chrisView.chrisPrefab,1.0f,null);
		shadowViews.Add(playerShadow);

		// Monsters without a view, such as undrawn ones, get no shadow.
		foreach(MonsterModel monster in level.monsters) {
			if(monster.view != null) {
				ShadowView monsterShadow = new ShadowView(this,level,monster.view.monsterPrefab,monster.shadowScale,monster);
				shadowViews.Add(monsterShadow);
			}
		}

		foreach(ShadowView view in shadowViews) {
			view.Draw();
		}
	}

	/// <summary>
	/// Drawing a spell consists only of calling its GetView.
	/// </summary>
	public void DrawSpell(SpellModel spell) {
		spell.GetView();
	}

	/// <summary>
	/// Instantiates one decal and applies only non-default settings, so prefab values survive when
	/// defaults are passed. rotate sets the z Euler angle in degrees, and scaleY or scaleX replace
	/// the whole local scale with z = 1. The caller must add the result to decalViews for it to be
	/// destroyed with the tiles.
	/// </summary>
	public Component DrawDecal(float x, float y, bool flip, Sprite sprite, string sortingLayerName = "Default", int sortingOrder = 1, float alpha = 1, bool maskMaterial = false, bool flipY = false, float rotate = 0, float scaleY = 1, float scaleX = 1) {
		Component view = Object.Instantiate(gm.decalPrefab,new Vector3(x,y),Quaternion.identity);
		SpriteRenderer renderer = view.GetComponent<SpriteRenderer>();
		renderer.sprite = sprite;
		if(flip) {
			renderer.flipX = true;
		}
		if(flipY) {
			renderer.flipY = true;
		}
		renderer.sortingLayerName = sortingLayerName;
		renderer.sortingOrder = sortingOrder;
		// An alpha of exactly 1 leaves the prefab colour untouched.
		if(alpha != 1) {
			Color tempColor = renderer.color;
			tempColor.a = alpha;
			renderer.color = tempColor;
		}
		// Uses the shared mask material; decals without it keep the prefab's material.
		if(maskMaterial) {
			view.GetComponent<SpriteRenderer>().material = level.gm.spriteManager.materials.mask;
		}
		// Overwrites the Euler angles rather than adding to them.
		if(rotate != 0) {
			view.transform.eulerAngles = new Vector3(0,0,rotate);
		}
		// Both axes are written whenever either differs from 1, so scaleX alone still resets y to
		// scaleY.
		if(scaleY != 1 || scaleX != 1) {
			view.transform.localScale = new Vector3(scaleX,scaleY,1);
		}
		return view;
	}
	#endregion

	#region UNDRAWING METHODS
	/// <summary>
	/// Destroys everything DrawLevel and gameplay created, shadows last. Physics is switched off at
	/// the end so the collider lists are emptied too.
	/// </summary>
	public void UndrawLevel() {
		chrisView.Undraw();

		UndrawBackdrops();
		UndrawCollectables();
		UndrawDecorations();
		UndrawTiles();
		UndrawMonsters();
		UndrawSpells();
		UndrawParticles();
		UndrawShadows();

		// Without this, the tracked colliders and bodies would stay in the lists after their tiles
		// are destroyed.
		if(IsCollisionPhysicsActive()) DeactivateCollisionPhysics();
	}
	
	/// <summary>
	/// Destroys every copy of every backdrop, including repeats.
	/// </summary>
	public void UndrawBackdrops() {
		foreach(BackdropModel backdrop in level.backdrops) {
			foreach(Component view in backdrop.views) {
				GameObject.Destroy(view.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Collected items are skipped; DrawCollectables already destroyed the ones loaded as found.
	/// </summary>
	public void UndrawCollectables() {
		foreach(CollectableModel collectable in level.collectables) {
			if(!collectable.isCollected()) GameObject.Destroy(collectable.GetView().collectablePrefab.gameObject);
		}
	}
	
	/// <summary>
	/// The lists are not cleared here; DrawTiles replaces them on the next draw.
	/// </summary>
	public void UndrawTiles() {
		foreach(Component tileView in tileViews) {
			GameObject.Destroy(tileView.gameObject);
		}
		
		foreach(Component decalView in decalViews) {
			GameObject.Destroy(decalView.gameObject);
		}
	}
	
	/// <summary>
	/// Resets initialized so a later draw treats the decoration as new, and destroys its light view
	/// as well.
	/// </summary>
	public void UndrawDecorations() {
		foreach(DecorationModel decoration in level.decorations) {
			if(decoration.getView() != null) {
				// Cleared before the view is destroyed.
				decoration.initialized = false;
				GameObject.Destroy(decoration.getView().gameObject);
			}
			if(decoration.getLightView() != null) {
				GameObject.Destroy(decoration.getLightView().gameObject);
			}
		}
	}

	/// <summary>
	/// Leaves the teardown to each monster's own Undraw, and only for monsters that have a view.
	/// </summary>
	public void UndrawMonsters() {
		foreach(MonsterModel monster in level.monsters) {
			if(monster.view != null) {
				monster.Undraw();
			}
		}
	}

	/// <summary>
	/// A spell that collided or is still playing sound is hidden at once and destroyed after twice
	/// its clip length; otherwise it is destroyed immediately. A spell with no view is ignored.
	/// </summary>
	public void UndrawSpell(SpellModel spell) {
		if(spell.view == null) return;
		// Collided spells always take the delayed path, whether or not their sound is currently
		// playing.
		if(spell.collided) {
			spell.view.spriteRenderer.enabled = false;
			GameObject.Destroy(spell.view.spellPrefab.gameObject, spell.view.audioSource.clip.length * 2);
		} else if(spell.view.audioSource.isPlaying) {
			spell.GetView().spriteRenderer.enabled = false;
			//*2 because it gets cut off before the level ends w/o this!
			GameObject.Destroy(spell.view.spellPrefab.gameObject, spell.view.audioSource.clip.length * 2);
		} else {
			// Nothing is audible, so there is no delay.
			GameObject.Destroy(spell.view.spellPrefab.gameObject);
		}
	}

	/// <summary>
	/// Destroys the particle's GameObject immediately; a particle with no view is ignored.
	/// </summary>
	public void UndrawParticle(ParticleModel particle) {
		if(particle.view == null) return;
		GameObject.Destroy(particle.view.particlePrefab.gameObject);
	}
	
	/// <summary>
	/// Unlike UndrawSpell, this destroys spell objects at once, whatever their audio is doing.
	/// </summary>
	public void UndrawSpells() {
		foreach(SpellModel spell in level.spells) {
			if(spell.view != null) {
				GameObject.Destroy(spell.view.spellPrefab.gameObject);
			}
		}
	}

	/// <summary>
	/// Every particle that has a view is destroyed.
	/// </summary>
	public void UndrawParticles() {
		foreach(ParticleModel particle in level.particles) {
			if(particle.view != null) {
				GameObject.Destroy(particle.GetView().particlePrefab.gameObject);
			}
		}
	}

	/// <summary>
	/// Undraws every shadow and starts a new empty list; shadows still queued in shadowsToRemove
	/// are undrawn again the next time CleanRemovedShadows runs.
	/// </summary>
	public void UndrawShadows() {
		foreach(ShadowView view in shadowViews) {
			view.Undraw();
		}
		// A new list rather than Clear, so a loop still holding the old list is not disturbed.
		shadowViews = new List<ShadowView>();
	}

	/// <summary>
	/// Only queues the shadow. Removal happens in CleanRemovedShadows after the per-frame shadow
	/// loop, so the list isn't changed while it is iterated.
	/// </summary>
	public void UndrawShadow(ShadowView view) {
		shadowsToRemove.Add(view);
	}
	#endregion

	#region UPDATE METHODS
	/// <summary>
	/// Per-frame driver. Settings and the darkness effect are handled first. When animations are
	/// frozen, all scene motion is skipped, but the HUD, level-builder hotspots and debug boxes are
	/// still drawn.
	/// </summary>
	public void Update() {
		// Writes the bloom flag only when it differs from the setting, so a settings change takes
		// effect on the next frame.
		if(level.gm.bloomEffect.enabled != level.gm.settingsData.bloomOn) {
			level.gm.bloomEffect.enabled = level.gm.settingsData.bloomOn;
		}

		// Punch-out circles are cleared at the start of every frame on dark levels.
		if(level.dark) {
			level.gm.darknessPunchOutEffect.ClearPunchOutCircles();
		}

		// The camera follows the player view after it is updated this frame, so it tracks the
		// current position.
		if(!level.animationsFrozen) {
			chrisView.UpdateChrisView();
			UpdateCamera(true);
			UpdateMonsters();
			UpdateSpells();
			UpdateBackdrop();
			UpdateDecorations();
			UpdateCollectables();
			UpdateParticles();
			UpdateShadows();
			// Runs after UpdateShadows, so removals requested during this frame's updates are
			// applied in the same frame.
			CleanRemovedShadows();
		}
		// The HUD updates even while animations are frozen.
		gm.uiManager.UpdateHUD(gm);

		if(gm.LEVEL_BUILDER_MODE) {
			DrawHotspots();
		}

	
		if(gm.SHOW_DEBUG) {
			DrawDebugInfo();
		}
	}

	/// <summary>
	/// Removes each queued shadow from the active list, undraws it, then empties the queue.
	/// </summary>
	private void CleanRemovedShadows() {
		for(int i = 0; i < shadowsToRemove.Count; i++) {
			shadowViews.Remove(shadowsToRemove[i]);
			shadowsToRemove[i].Undraw();
		}
		shadowsToRemove.Clear();
	}

	/// <summary>
	/// Debug overlay: the player hitbox in green, monster hitboxes and their attack rectangles in
	/// blue, and the level's pows in yellow.
	/// </summary>
	private void DrawDebugInfo() {
		DrawBox(level.chris.GetHitbox(false),Color.green);

		foreach(MonsterModel monster in level.monsters) {
			DrawBox(monster.GetHitbox(),Color.blue);
			List<Rect> monsterPows = monster.GetMonsterPows();
			if(monsterPows != null) {
				foreach(Rect hitbox in monsterPows) {
					DrawBox(hitbox,Color.blue);
				}
			}
		}

		foreach(Pow pow in level.pows) {
			DrawBox(pow.rect,Color.yellow);
		}
	}

	/// <summary>
	/// Outlines every hotspot in red; only called in level builder mode.
	/// </summary>
	private void DrawHotspots() {
		foreach(HotspotModel hotspot in level.hotspots) {
			DrawBox(hotspot.rect,Color.red);
		}
	}

	/// <summary>
	/// Builds the four corners from the rect and joins them in order.
	/// </summary>
	private void DrawBox(Rect rect, Color color) {
		var p1 = new Vector3(rect.x,rect.y,0);
        var p2 = new Vector3(rect.x + rect.width,rect.y,0);
        var p3 = new Vector3(rect.x + rect.width,rect.y + rect.height,0);
        var p4 = new Vector3(rect.x,rect.y + rect.height,0);
        
        // Each line lives for two frames' worth of time, so a box redrawn every frame stays
        // visible without lines piling up.
        DrawLine(p1,p2,color,Time.deltaTime * 2);
        DrawLine(p2,p3,color,Time.deltaTime * 2);
        DrawLine(p3,p4,color,Time.deltaTime * 2);
        DrawLine(p4,p1,color,Time.deltaTime * 2);
	}

	/// <summary>
	/// Each call creates a new GameObject with a LineRenderer and destroys it after duration
	/// seconds, so each debug box costs four objects per frame.
	/// </summary>
	private void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0.3f) {
        GameObject myLine = new GameObject();
        myLine.transform.position = start;
        myLine.AddComponent<LineRenderer>();
        LineRenderer lr = myLine.GetComponent<LineRenderer>();
        lr.material = gm.spriteManager.materials.particleAlphaPremultiply;
        lr.startColor = color;
        lr.endColor = color;
        lr.startWidth = 0.01f;
        lr.endWidth = 0.01f;
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        lr.sortingLayerName = "Debug";
        // Destroy with a delay removes the object on its own; nothing else keeps a reference to
        // it.
        GameObject.Destroy(myLine, duration);
    }

	/// <summary>
	/// Added to the followed position in UpdateCamera, in world units.
	/// </summary>
	public float xCameraOffset = 0;
	public float yCameraOffset = 0;
	public float defaultYCameraOffset = 0;

	/// <summary>
	/// Current shake radius in world units; 0 or less means no shake.
	/// </summary>
	public float shakeCameraAmount = 0;
	/// <summary>
	/// Amount subtracted from the shake per fixed-timestep's worth of elapsed time.
	/// </summary>
	public float shakeCameraDecay = 1;
	/// <summary>
	/// SmoothDamp's velocity state; it must persist between frames for the damping to be
	/// continuous.
	/// </summary>
	private Vector3 cameraVelocity = Vector3.zero;
	/// <summary>
	/// Finds a goal position, clamps it so the view stays within the level, optionally adds shake,
	/// then either snaps there or damps toward it. The level spans x from 0 to cols*tileWidth and y
	/// from 0 down to -rows*tileHeight. Example: with a 16x9 view and a 40x12 level of unit tiles,
	/// x stays in [8, 32] and y in [-7.5, -4.5].
	/// </summary>
	public void UpdateCamera(bool smooth) {
		var goalCamPos = gm.camera.transform.position;
		Rect cameraRect = gm.GetCameraRect();

		// In play the camera centres one unit above the player, or above level.cameraTarget when
		// one is set.
		if(!gm.LEVEL_BUILDER_MODE) {
			float x = chrisView.chrisPrefab.transform.position.x + xCameraOffset;
			float y = chrisView.chrisPrefab.transform.position.y + 1.0f + yCameraOffset;

			// A set camera target replaces the player as the followed point.
			if(level.cameraTarget != null) {
				x = level.cameraTarget.transform.position.x + xCameraOffset;
				y = level.cameraTarget.transform.position.y + 1.0f + yCameraOffset;
			}

			goalCamPos.x = x;
			goalCamPos.y = y;
		} else {
			// Level builder mode pans the camera when the mouse is near a screen edge.
			Vector3 mousePos = Input.mousePosition;
			// Nothing happens while the mouse is outside the window.
			if(mousePos.x > 0 && mousePos.x < Screen.width && mousePos.y > 0 && mousePos.y < Screen.height ) {
				// Panning is suppressed in the top 15 pixels to the left of x = 704.
				if(mousePos.y < Screen.height - 15 || mousePos.x > 704) {
					// Within 10 pixels of an edge the camera moves 0.1 per frame, between 10 and
					// 15 pixels 0.05.
					if(mousePos.x < 10) {
						goalCamPos.x -= .1f;
					} else if(mousePos.x > Screen.width - 10) {
						goalCamPos.x += .1f;
					} else if(mousePos.x < 15) {
						goalCamPos.x -= .05f;
					} else if(mousePos.x > Screen.width - 15) {
						goalCamPos.x += .05f;
					}

					if(mousePos.y < 10) {
						goalCamPos.y -= .1f;
					} else if(mousePos.y > Screen.height - 10) {
						goalCamPos.y += .1f;
					} else if(mousePos.y < 15) {
						goalCamPos.y -= .05f;
					} else if(mousePos.y > Screen.height - 15) {
						goalCamPos.y += .05f;
					}
				}
			}
		}

		// The right and bottom clamps run after the left and top ones, so in a level smaller than
		// the view they decide the final position.
		if(goalCamPos.x < cameraRect.width / 2) {
			goalCamPos.x = cameraRect.width / 2;
		}
		if(goalCamPos.y > -cameraRect.height / 2) {
			goalCamPos.y = -cameraRect.height / 2;
		}

		// Keeps the right edge of the view at or before the last column.
		if(goalCamPos.x + cameraRect.width / 2 > level.tiles.tileCols * level.tiles.tileWidth) {
			goalCamPos.x = level.tiles.tileCols * level.tiles.tileWidth - cameraRect.width / 2;
		}
		if(goalCamPos.y - cameraRect.height / 2 < -(level.tiles.tileRows * level.tiles.tileHeight)) {
			goalCamPos.y = -(level.tiles.tileRows * level.tiles.tileHeight - cameraRect.height / 2);
		}

		// The shake adds a random offset within a circle of radius shakeCameraAmount. The amount
		// then shrinks by decay per fixed step's worth of time. Example: amount 0.5, decay 0.1, 60
		// fps and a fixed step of 0.02 lose about 0.083 per frame, so the shake lasts six frames.
		if(shakeCameraAmount > 0) {
			goalCamPos += (Vector3)Random.insideUnitCircle * shakeCameraAmount;
			// Scaling by deltaTime/fixedDeltaTime makes the decay rate independent of frame rate.
			shakeCameraAmount -= shakeCameraDecay * Time.deltaTime / Time.fixedDeltaTime;

			if(goalCamPos.x < cameraRect.width / 2) {
				goalCamPos.x = cameraRect.width / 2;
			}
			if(goalCamPos.y > -cameraRect.height / 2) {
				goalCamPos.y = -cameraRect.height / 2;
			}

			if(goalCamPos.x + cameraRect.width / 2 > level.tiles.tileCols * level.tiles.tileWidth) {
				goalCamPos.x = level.tiles.tileCols * level.tiles.tileWidth - cameraRect.width / 2;
			}
			if(goalCamPos.y - cameraRect.height / 2 < -(level.tiles.tileRows * level.tiles.tileHeight)) {
				goalCamPos.y = -(level.tiles.tileRows * level.tiles.tileHeight - cameraRect.height / 2);
			}
		}
		
		// The level builder and non-smooth calls move the camera straight to the goal.
		if(!smooth || gm.LEVEL_BUILDER_MODE) {
			gm.camera.transform.position = goalCamPos;
		} else {
			// Measures how far the goal is from the world point currently at the viewport centre,
			// at the goal's depth, and damps the camera by that offset over about 0.1 seconds.
			var screenPoint = gm.camera.WorldToViewportPoint(goalCamPos);
			var delta = goalCamPos - gm.camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, screenPoint.z));
			var destination = gm.camera.transform.position + delta;
			float dampTime = 0.1f;
			gm.camera.transform.position = Vector3.SmoothDamp (gm.camera.transform.position, destination, ref cameraVelocity, dampTime);
		}
	}
	
	/// <summary>
	/// Positions parallax layers relative to the camera. Viewport (0,0) is the bottom-left corner
	/// and (1,1) the top-right. A layer with movementRate 1 stays fixed in the world, and one with
	/// 0 moves with the camera. The method also runs the lightning timer and moves decorations that
	/// have a positive movementRate.
	/// </summary>
	private void UpdateBackdrop() {
		// Only its x is used, as the camera's left edge.
		Vector3 topLeftCamPos = gm.camera.ViewportToWorldPoint(new Vector3(0, 0,gm.camera.nearClipPlane));
		Vector3 bottomRightCamPos = gm.camera.ViewportToWorldPoint(new Vector3(1, 1,gm.camera.nearClipPlane));
		Vector3 camCenter = gm.camera.transform.position;
		
		// The timer advances by fixed-step units and wraps at 150, so the lightning repeats every
		// 150 steps.
		lightningFrame += Time.deltaTime / Time.fixedDeltaTime;
		if(lightningFrame > 150) {
			lightningFrame -= 150;
		}
		
		for(int i = 0; i < level.backdrops.Count; i++) {
			BackdropModel backdrop = level.backdrops[i];
			
			List<Component> views = backdrop.views;
			// Cleared for each backdrop, so cached offsets are shared only among that backdrop's
			// own views.
			scrollOffsets.Clear();
			for(int j = 0; j < views.Count; j++) {
				Component view = views[j];
				SpriteRenderer renderer = backdrop.renderers[j];
			
				float width = renderer.bounds.size.x;

				//Position
				Vector3 pos = view.transform.position;

				// Scrolling backdrops start at index -1, so the first copy sits one width left of
				// the row.
				int index = j;
				if(backdrop.scrollspeed != 0) {
					index--;
				}
				
				// Example: width 20, j = 2, rate 0.25 and camera left edge at 40 give 40 + 0.75*40
				// = 70.
				pos.x = width * index + (1 - backdrop.movementRate) * topLeftCamPos.x;
				// A negative yMovementRate means the vertical parallax uses movementRate scaled by
				// yRatio; otherwise yMovementRate is used directly.
				if(backdrop.yMovementRate < 0) {
					pos.y = -backdrop.y + (1 - backdrop.movementRate) * backdrop.yRatio * bottomRightCamPos.y;
				} else {
					pos.y = -backdrop.y + (1 - backdrop.yMovementRate) * bottomRightCamPos.y;
				}

				// Only the first view advances scrollOffset. Later views reuse the cached value,
				// so one frame moves the whole row once.
				if(backdrop.scrollspeed != 0) {
					if(scrollOffsets.ContainsKey(backdrop.scrollspeed)) {
						backdrop.scrollOffset = scrollOffsets[backdrop.scrollspeed];
					} else {
						// The offset wraps into [0, 1) of a sprite width. Copies slide right by up
						// to one width, and the wrap puts them back where the next copy used to
						// be.
						backdrop.scrollOffset = Mathf.Repeat(backdrop.scrollOffset + (backdrop.scrollspeed * Time.deltaTime), 1);
						scrollOffsets[backdrop.scrollspeed] = backdrop.scrollOffset;
					}
					pos.x += backdrop.scrollOffset * width;
				}

				view.transform.position = pos;
				
				// Lightning layers flash twice per cycle and are hidden the rest of the time.
				if(backdrop.isLightning) {
					// First flash: alpha fades linearly from 1 to 0 over steps 5 to 10. Example:
					// step 7.5 gives alpha 0.5.
					if(lightningFrame >= 5 && lightningFrame < 10) {
						renderer.enabled = true;
					
						Color tempColor = renderer.color;
						tempColor.a = 1.0f - ((lightningFrame - 5.0f) / 5.0f);
						renderer.color = tempColor;
					} else if(lightningFrame >= 10 && lightningFrame < 25) {
						renderer.enabled = true;
					
						Color tempColor = renderer.color;
						tempColor.a = 1.0f - ((lightningFrame - 10.0f) / 15.0f);
						renderer.color = tempColor;
					} else {
						renderer.enabled = false;
					}
				}
			}
		}


		// Decorations with a positive movementRate use the same horizontal parallax, with a
		// quarter of the vertical factor; their light view is moved to the same spot.
		for(int i = 0; i < level.decorations.Count; i++) {
			DecorationModel decoration = level.decorations[i];
			if(decoration.movementRate > 0) {
				Component view = decoration.getView();

				Vector3 pos = view.transform.position;

				// Anchored at the decoration's stored position, so its drift depends only on the
				// camera position.
				pos.x = decoration.x + (1 - decoration.movementRate) * topLeftCamPos.x;
				pos.y = decoration.y + (1 - decoration.movementRate) * .25f * bottomRightCamPos.y;

				view.transform.position = pos;


				if(decoration.getLightView() != null) {
					decoration.getLightView().transform.position = pos;
				}
			}
		}
	}

	/// <summary>
	/// An index loop tolerates entries appended to the list during Update calls, which a foreach
	/// would reject with an exception.
	/// </summary>
	private void UpdateDecorations() {
		for(int i = 0; i < level.decorations.Count; i++) {
			DecorationModel decoration = level.decorations[i];
			decoration.Update();
		}
	}
	
	private void UpdateSpells() {
		// Calls each spell's GetView().Update(), so every spell in the list is expected to have a
		// view.
		for(int i = 0; i < level.spells.Count; i++) {
			SpellModel spell = level.spells[i];
			spell.GetView().Update();
		}
	}

	private void UpdateCollectables() {
		for(int i = 0; i < level.collectables.Count; i++) {
			CollectableModel collectable = level.collectables[i];
			collectable.GetView().Update();
		}
	}

	private void UpdateParticles() {
		for(int i = 0; i < level.particles.Count; i++) {
			ParticleModel particle = level.particles[i];
			particle.GetView().Update();
		}
	}

	private void UpdateShadows() {
		for(int i = 0; i < shadowViews.Count; i++) {
			ShadowView shadow = shadowViews[i];
			shadow.Update();
		}
	}

	private void UpdateMonsters() {
		for(int i = 0; i < level.monsters.Count; i++) {
			MonsterModel monster = level.monsters[i];
			if(monster.view != null) {
				monster.view.Update();
			}
		}
	}
	#endregion

	#region OTHER METHODS

	/// <summary>
	/// Adds up light from decorations, spells and monsters, skipping the caller itself. A source
	/// counts when it is within range and the tiles do not block the line. Its colour is scaled
	/// from full at its centre to zero at its range. If any RGB channel of the sum exceeds 1, all
	/// three are scaled so the largest is 1, which keeps the hue.
	/// </summary>
	public Color GetLightingTint(Vector3 pos,MovingModel me) {
		// new Color(0,0,0) has alpha 1, so the alpha sum starts at 1 and is capped at 1 below.
		Color brightness = new Color(0,0,0);

		for(int i = 0; i < level.decorations.Count; i++) {
			DecorationModel decoration = level.decorations[i];
			// The cutoff uses the lightRange field, while the fade below uses GetLightRange().
			if(decoration.lightRange <= 0) continue;
			Vector3 center = decoration.spriteRenderer.bounds.center;
			float distanceFromDecoration = Vector3.Distance(center,pos);
			if(distanceFromDecoration < decoration.lightRange && !gm.level.tiles.IsLineObstructedToLight(center,pos)) {
				float range = decoration.GetLightRange();
				Color decorationColor = decoration.GetLightColor();
				// Color.Lerp clamps t to [0, 1], so the contribution fades linearly from the
				// source colour at distance 0 toward black at range.
				brightness += Color.Lerp(new Color(0,0,0),decorationColor,1 - (distanceFromDecoration / range));
			}
		}
		
		for(int i = 0; i < level.spells.Count; i++) {
			SpellModel spell = level.spells[i];
			if(spell == me) continue;
			if(spell.GetLightRange() <= 0) continue;
			Vector3 center = spell.GetView().spellPrefab.transform.position;
			float distanceFromDecoration = Vector3.Distance(center,pos);
			if(distanceFromDecoration < spell.GetLightRange() && !gm.level.tiles.IsLineObstructedToLight(center,pos)) {
				float range = spell.GetLightRange();
				Color decorationColor = spell.GetLightColor();
				brightness += Color.Lerp(new Color(0,0,0),decorationColor,1 - (distanceFromDecoration / range));
			}
		}
		
		for(int i = 0; i < level.monsters.Count; i++) {
			MonsterModel monster = level.monsters[i];
			if(monster == me) continue;
			if(monster.GetLightRange() <= 0) continue;
			Vector3 center = monster.GetLightCenter();
			float distanceFromDecoration = Vector3.Distance(center,pos);
			if(distanceFromDecoration < monster.GetLightRange() && !gm.level.tiles.IsLineObstructedToLight(center,pos)) {
				float range = monster.GetLightRange();
				Color decorationColor = monster.GetLightColor();
				brightness += Color.Lerp(new Color(0,0,0),decorationColor,1 - (distanceFromDecoration / range));
			}
		}
		// Only the alpha is clamped; RGB overflow is handled by the rescale below.
		if(brightness.a > 1) {
			brightness.a = 1;
		}

		// Example: (2, 1, 0) normalises to about (0.894, 0.447, 0), and dividing by the 0.894
		// maximum gives (1, 0.5, 0).
		if(brightness.r > 1 || brightness.g > 1 || brightness.b > 1) {
			Vector3 br = new Vector3(brightness.r,brightness.g,brightness.b);
			br.Normalize();
			float origMax = Mathf.Max(br.x,Mathf.Max(br.y,br.z));
			br *= 1 / origMax;

			brightness.r = br.x;
			brightness.g = br.y;
			brightness.b = br.z;
		}
		return brightness;
	}

	/// <summary>
	/// Components added by ActivateCollisionPhysics, kept so they can be destroyed again later.
	/// </summary>
	private List<Rigidbody2D> tileRigidBodies = new List<Rigidbody2D>();
	private List<BoxCollider2D> tileBoxColliders = new List<BoxCollider2D>();
	private bool _CollisionPhysicsActive = false;
	/// <summary>
	/// Gives every obstacle tile a static Rigidbody2D and a BoxCollider2D the size of one tile, and
	/// records both.
	/// </summary>
	public void ActivateCollisionPhysics() {
		_CollisionPhysicsActive = true;
		for(int i = 0; i < obstacleTileViews.Count; i++) {
			Rigidbody2D rigidBody = obstacleTileViews[i].gameObject.AddComponent<Rigidbody2D>();
			rigidBody.bodyType = RigidbodyType2D.Static;
			tileRigidBodies.Add(rigidBody);


			// The collider is added to the same GameObject as the body, so the two stay together.
			BoxCollider2D boxCollider = rigidBody.gameObject.AddComponent<BoxCollider2D>();
			boxCollider.size = new Vector2(level.tiles.tileWidth,level.tiles.tileHeight);
			tileBoxColliders.Add(boxCollider);
		}
	}

	/// <summary>
	/// Destroys only the added components, not the tiles, and empties both lists.
	/// </summary>
	public void DeactivateCollisionPhysics() {
		_CollisionPhysicsActive = false;
		// Colliders are destroyed before bodies.
		for(int i = 0; i < tileBoxColliders.Count; i++) {
			GameObject.Destroy(tileBoxColliders[i]);
		}
		for(int i = 0; i < tileRigidBodies.Count; i++) {
			GameObject.Destroy(tileRigidBodies[i]);
		}
		tileRigidBodies.Clear();
		tileBoxColliders.Clear();
	}

	public bool IsCollisionPhysicsActive() {
		return _CollisionPhysicsActive;
	}

	/// <summary>
	/// Starts a new shake, replacing any shake in progress, and calls Util.Rumble with half the
	/// decay and an eighth of the amount.
	/// </summary>
	public void ShakeCamera(float amount,float decay) {
		shakeCameraAmount = amount;
		shakeCameraDecay = decay;
		Util.Rumble(decay / 2,amount / 8);
	}
	#endregion
}
