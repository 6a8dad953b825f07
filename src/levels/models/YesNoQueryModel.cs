/*
 * Asks a question with yes and no choices and runs one of two callbacks. The selection starts on
 * NO, and the arrow keys move between the two without wrapping, clicking only when the selection
 * actually moves. Confirm runs onConfirm on YES and onCancel on NO, and cancel always runs
 * onCancel. The nested view sets the question text once, and each Update reactivates the menu
 * object and moves the cursor to the chosen option.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class YesNoQueryModel : MenuModel {
	/// <summary>
	/// Starting on NO means an immediate confirm takes the cancel path.
	/// </summary>
	public YesNoQueryModel.Selection selection = YesNoQueryModel.Selection.NO;
	private string query;
	private Action onConfirm;
	private Action onCancel;

	public YesNoQueryModel(GameMaster gm, string query, Action onConfirm, Action onCancel) : base(gm) {
		this.query = query;
		this.onConfirm = onConfirm;
		this.onCancel = onCancel;
	}

	public override MenuView GetView() {
		if (view == null) {
			view = new YesNoQueryView(this);
		}
		return view;
	}

	override public void OnCancel() {
		onCancel();
	}

	override public void OnConfirm() {
		if (selection == Selection.YES) {
			onConfirm();
		}
		else if (selection == Selection.NO) {
			onCancel();
		}
	}

	override public void OnDownKey() {
		if (selection < Selection.NO) {
			selection++;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
	}

	override public void OnLeftKey() {
		if (selection > Selection.YES) {
			selection--;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
	}

	override public void OnRightKey() {
		if (selection < Selection.NO) {
			selection++;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
	}

	override public void OnUpKey() {
		if (selection > Selection.YES) {
			selection--;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
	}

	public enum Selection {
		YES,
		NO
	}

	public class YesNoQueryView : MenuView {
		YesNoQueryModel model;
		Image cursor;
		Text queryText;

		/// <summary>
		/// The question text is set only here, so a view keeps the text it was built with.
		/// </summary>
		public YesNoQueryView(YesNoQueryModel model) {
			model.gm.uiManager.yesNoQueryMenu.SetActive(true);
			cursor = GameObject.Find("YesNoQueryCursor").GetComponent<Image>();
			queryText = GameObject.Find("YesNoQueryText").GetComponent<Text>();
			this.model = model;
			queryText.text = model.query;
		}

		public override void Update() {
			model.gm.uiManager.yesNoQueryMenu.SetActive(true);

			var pos = cursor.rectTransform.anchoredPosition;
			if (model.selection == Selection.YES) {
				pos.x = -470.5f;
				pos.y = -37.5f;
			}
			else if (model.selection == Selection.NO) {
				pos.x = -223f;
				pos.y = -37.5f;
			}
			cursor.rectTransform.anchoredPosition = pos;
		}
	}
}
