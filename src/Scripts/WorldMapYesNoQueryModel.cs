/*
 * A two-option world map menu that sends Yes to one callback, and sends No or a cancel to the
 * other. The model only tracks the selection. Its nested view shows the question and, on each
 * update, places a cursor at one of two fixed positions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapYesNoQueryModel : MenuModel {

	public enum Selection {
		YES,
		NO
	}

	public Selection selection;

	private string query;
	private Action onConfirm;
	private Action onCancel;

	public WorldMapYesNoQueryModel (GameMaster gm, string query, Action onConfirm, Action onCancel) : base (gm) {
		this.query = query;
		this.onConfirm = onConfirm;
		this.onCancel = onCancel;
	}

	public override bool DelayInput () {
		return true;
	}

	public override MenuView GetView () {
		if (view == null) {
			view = new WorldMapYesNoQueryView (this);
		}
		return view;
	}

	public override void OnCancel() {
		// A cancel that arrives while Menu is pressed is ignored, so the Menu button never answers
		// No.
		if (gm.player.GetButtonDown("Menu")) {
			return;
		}
		onCancel();
	}
		
	public override void OnConfirm () {
		if (selection == Selection.YES) {
			onConfirm();
		} else if (selection == Selection.NO) {
			onCancel();
		}
	}

	/// <summary>
	/// Down and Right move toward NO, while Up and Left move toward YES. The selection stops at
	/// either end, and the click only sounds when it actually moves.
	/// </summary>
	public override void OnDownKey () {
		if ((int)selection < (int)Selection.NO) {
			selection += 1;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f);
		}
	}

	public override void OnLeftKey () {
		if ((int)selection > (int)Selection.YES) {
			selection -= 1;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f);
		}
	}

	public override void OnRightKey () {
		if ((int)selection < (int)Selection.NO) {
			selection += 1;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f);
		}
	}

	public override void OnUpKey () {
		if ((int)selection > (int)Selection.YES) {
			selection -= 1;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f);
		}
	}

	public class WorldMapYesNoQueryView : MenuView {
		private Image cursor;
		private Text queryText;
		private WorldMapYesNoQueryModel model;

		public WorldMapYesNoQueryView (WorldMapYesNoQueryModel model) {
			// Both menu objects are activated before the lookups because GameObject.Find only
			// returns active objects.
			model.gm.WorldMapMenus.SetActive(true);
			model.gm.uiManager.worldMapQueryMenu.SetActive(true);
			cursor = GameObject.Find ("WorldMapYesNoQueryCursor").GetComponent<Image>();
			queryText = GameObject.Find("WorldMapYesNoQueryText").GetComponent<Text>();
			this.model = model;
			queryText.text = model.query;
		}

		public override void Update() {
			// Reactivated every update to keep the query visible, after which the cursor snaps to
			// the Yes or No anchor.
			model.gm.WorldMapMenus.SetActive(true);
			model.gm.uiManager.worldMapQueryMenu.SetActive(true);
			Vector2 cursorPos = cursor.rectTransform.anchoredPosition;
			if (model.selection == Selection.YES) {
				cursorPos.x = -470.5f;
				cursorPos.y = -37.5f;
			} else if (model.selection == Selection.NO) {
				cursorPos.x = -223f;
				cursorPos.y = -37.5f;
			}
			cursor.rectTransform.anchoredPosition = cursorPos;
		}
	}
}
