/*
 * Models a placed sprite decoration that can cycle through frames and can carry a light whose
 * alpha pulses and may flicker. filenames and animationFramesToChange run in parallel, indexed
 * together by currentSprite. The view must be set before LoadSprites, and LoadSprites must run
 * before Update. Update then runs each frame, advancing a frame counter that also drives the
 * light. The static factories build stacked multi-piece trees and columns out of plain
 * decorations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DecorationModel {

	public LevelModel level;
	public float x;
	public float y;
	public List<string> filenames;
	public List<int> animationFramesToChange;
	public bool initialized;
	public string sortingLayer = "TileDecorations";
	public int sortingOrder = 0;
	public int treeHeight = 0;
	public DecorationType type;
	private List<Sprite> sprites;
	public int currentSprite = 0;
	/// <summary>
	/// The random start frame puts instances at different points of their animation and light
	/// pulse.
	/// </summary>
	public float currentFrame = UnityEngine.Random.Range(0, 40);
	public SpriteRenderer spriteRenderer;
	public string lightFilename;
	public Color lightColor;
	public float lightRange;
	public Component lightView;
	public SpriteRenderer lightRenderer;
	public float lightMinAlpha = 0.25f;
	public bool flickers;
	public float flickerSeed = UnityEngine.Random.Range(0, 40);
	public float movementRate = 0;
	private float curAlpha;
	public float flickerRate = UnityEngine.Random.Range(2.25f, 3.25f);
	public bool flipX;
	public Component view;

	public DecorationModel(LevelModel level) {
		this.level = level;
		this.filenames = new List<string>();
		this.animationFramesToChange = new List<int>();
		movementRate = 0;
	}

	public void setX(float x) {
		this.x = x;
	}

	public void setY(float y) {
		this.y = y;
	}

	public void LoadSprites() {
		spriteRenderer = view.GetComponent<SpriteRenderer>();
		sprites = new List<Sprite>();
		foreach (string filename in filenames) {
			// Everything through the first slash is dropped, so "Mexico/TreeRoots" looks up
			// "TreeRoots". A name without a slash is used whole. A missing key makes the
			// dictionary indexer throw.
			int slash = filename.IndexOf("/");
			string cleanFilename = filename.Substring(slash + 1);
			Sprite sprite = level.spriteManager.spritesByName[cleanFilename];
			sprites.Add(sprite);
		}
	}

	public Component getView() {
		return view;
	}

	public Component getLightView() {
		return lightView;
	}

	public void Update() {
		// Frames are counted in fixed-step units: when a frame takes exactly one fixed step, dt is
		// 1.
		float dt = Time.deltaTime / Time.fixedDeltaTime;
		currentFrame += 1 * dt;
		// The first call always advances because initialized is false. With several sprites, the
		// first one shown is therefore index 1. A threshold of 0 means the sprite never changes
		// after that.
		if ((currentFrame >= animationFramesToChange[currentSprite] &&
			animationFramesToChange[currentSprite] > 0) || !initialized) {
			initialized = true;
			// Subtracting rather than resetting keeps the overshoot. For example, a threshold of
			// 10 at frame 10.4 leaves 0.4.
			currentFrame -= animationFramesToChange[currentSprite];
			currentSprite++;
			if (currentSprite >= filenames.Count) {
				currentSprite = 0;
			}
			spriteRenderer.sprite = sprites[currentSprite];
		}

		if (lightRenderer != null) {
			// Find sprite to show.
			int slash = lightFilename.IndexOf("/");
			string cleanFilename = lightFilename.Substring(slash + 1);
			lightRenderer.sprite = level.spriteManager.spritesByName[cleanFilename];

			// Adjust the light's alpha level.
			curAlpha = GetLightAlpha();
			lightRenderer.color = new Color(1, 1, 1, curAlpha);
		}
	}

	private float GetLightAlpha() {
		float minAlpha = lightMinAlpha;
		float maxAlpha = 1;
		// The alpha cycles over 120 frames, rising from min to max over the first 60 and falling
		// back over the next 60. At frame 30 it is SmoothStep(0.25, 1, 0.5) = 0.625.
		float alpha = currentFrame % 120.0f;
		float curAlpha = alpha < 60 ? Mathf.SmoothStep(minAlpha, maxAlpha, alpha / 60) :
			Mathf.SmoothStep(maxAlpha, minAlpha, (alpha - 60) / 60);

		if (flickers) {
			// Perlin noise near 0..1 is recentred and scaled, adding roughly ±0.2. The result is
			// not clamped.
			curAlpha += (Mathf.PerlinNoise(((Time.time + flickerSeed) * flickerRate), 0) - 0.5f) * 0.4f;
		}
		return curAlpha;
	}

	public Color GetLightColor() {
		return lightColor;
	}

	public float GetLightRange() {
		// The range follows the last computed alpha, which stays 0 until Update has run once.
		if (lightRenderer != null) {
			return lightRange * curAlpha;
		}
		return lightRange;
	}

	/// <summary>
	/// Roots sit at y. Trunk pieces i = 1..height-1 sit at y+1.5i+0.25, the last of them being the
	/// top. Leaves sit at y+1.5*height+1. For height 3 that gives y, y+1.75, y+3.25 and y+5.5. Only
	/// the roots carry type TREE and treeHeight.
	/// </summary>
	public static List<DecorationModel> CreateTree(LevelModel level, float x, float y, int height) {
		List<DecorationModel> decorations = new List<DecorationModel>();

		DecorationModel decoration = new DecorationModel(level);
		decoration.filenames.Add("Mexico/TreeRoots");
		decoration.animationFramesToChange.Add(0);
		decoration.setX(x);
		decoration.setY(y);
		decoration.type = DecorationType.TREE;
		decoration.treeHeight = height;
		decoration.sortingOrder = 100;
		decoration.sortingLayer = "BackgroundDecorations";
		decorations.Add(decoration);

		for (int i = 1; i <= height - 1; i++) {
			decoration = new DecorationModel(level);
			if (i < height - 1) {
				decoration.filenames.Add("Mexico/TreeTrunk1");
			} else {
				decoration.filenames.Add("Mexico/TreeTrunkTop");
			}
			decoration.animationFramesToChange.Add(0);
			decoration.setX(x);
			decoration.setY(y + (1.5f * i) + 0.25f);
			decoration.sortingOrder = i + 100;
			decoration.type = DecorationType.NON_SAVE;
			decoration.sortingLayer = "BackgroundDecorations";
			decorations.Add(decoration);
		}
		decoration = new DecorationModel(level);
		decoration.filenames.Add("Mexico/TreeLeaves");
		decoration.animationFramesToChange.Add(0);
		decoration.setX(x);
		decoration.setY(y + (1.5f * height) + 0.8f + 0.2f);
		decoration.type = DecorationType.NON_SAVE;
		decoration.sortingLayer = "TreeLeaves";
		decorations.Add(decoration);

		// After the reverse, the leaves come first and the roots last.
		decorations.Reverse();

		return decorations;
	}

	public static List<DecorationModel> CreateColumn(LevelModel level, float x, float y, bool flipX) {
		// Find bottom y of column.
		List<DecorationModel> decorations = new List<DecorationModel>();

		// Create top.
		DecorationModel decoration = new DecorationModel(level);
		decoration.filenames.Add("Transylvania/ColumnTop");
		decoration.animationFramesToChange.Add(0);
		decoration.setX(x);
		decoration.setY(y);
		decoration.flipX = flipX;
		decoration.type = DecorationType.COLUMN;
		decorations.Add(decoration);

		// Find bottom.
		float curY = y;
		// The search steps down one unit at a time until it hits an obstacle or passes the level's
		// bottom at -(rows*tileHeight).
		while (curY > -(level.tiles.tileRows * level.tiles.tileHeight) && !level.tiles.getObstacle(x, curY, false, true, false)) {
			curY--;
		}
		curY = Mathf.Floor(curY);

		// Generate middle pieces.
		float middleHeight = 3.58f;
		float middleYMove = 0.85f;
		float offsetFromTop = 3.14f;
		// Middle pieces start at y-2.215 and step down by 0.85 while they stay at or above
		// curY+3.315. The bottom piece sits at curY+0.6.
		for (float i = y - middleHeight / 2 - middleYMove / 2;
			i >= curY + offsetFromTop + 0.6f - middleYMove / 2;
			i -= middleYMove) {
			decoration = new DecorationModel(level);
			decoration.filenames.Add("Transylvania/ColumnMiddle");
			decoration.animationFramesToChange.Add(0);
			decoration.setX(x);
			decoration.setY(i);
			decoration.flipX = flipX;
			decoration.type = DecorationType.NON_SAVE;
			decorations.Add(decoration);
		}

		// Generate bottom.
		decoration = new DecorationModel(level);
		decoration.filenames.Add("Transylvania/ColumnBottom");
		decoration.animationFramesToChange.Add(0);
		decoration.setX(x);
		decoration.setY(curY + 0.6f);
		decoration.flipX = flipX;
		decoration.type = DecorationType.NON_SAVE;
		decorations.Add(decoration);

		return decorations;
	}

	/// <summary>
	/// The factories tag the first piece they build TREE or COLUMN and every other piece they build
	/// NON_SAVE.
	/// </summary>
	public enum DecorationType {NORMAL, TREE, NON_SAVE, COLUMN}
}
