/*
 * Holds the settings for one backdrop layer as public fields, plus lists for the Unity components
 * and sprite renderers tied to that layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackdropModel {
	public string filename;
	public float movementRate;
	public float yRatio;
	public float yMovementRate;
	public float y;
	public bool repeat;
	public float scrollspeed;
	public float scrollOffset;
	public string tint;
	public bool isLightning;
	public bool repeatY;
	public bool isForeground;

	public List<Component> views = new List<Component>();
	public List<SpriteRenderer> renderers = new List<SpriteRenderer>();
}
