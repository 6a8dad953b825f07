/*
 * Holds a trigger rectangle with its scripts and flags for one-time and punch-triggered use;
 * played starts false.
 */
using System.Collections.Generic;
using UnityEngine;

public class HotspotModel {

	public List<ScriptModel> scripts;
	public Rect rect;
	public bool played;
	public bool seeOnce;
	public bool onPunch;

	public HotspotModel(List<ScriptModel> scripts, Rect rect, bool seeOnce, bool onPunch) {
		this.scripts = scripts;
		this.rect = rect;
		this.seeOnce = seeOnce;
		this.played = false;
		this.onPunch = onPunch;
	}
}
