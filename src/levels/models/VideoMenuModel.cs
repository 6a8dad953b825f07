/*
 * Runs a video-settings menu. The model keeps pending vsync, windowed, resolution, display and
 * bloom values next to a snapshot taken by InitializeValues, and its nested view reads them each
 * frame to fill text fields and place a cursor. Arrow keys move through the Selection order or
 * step the chosen value with wraparound, and confirm either applies or leaves. ApplySettings
 * pushes changed values to the screen, player prefs and settings data, then starts a three-frame
 * countdown after which the view re-reads everything from the new screen state. Leaving with
 * pending changes swaps a yes/no query into the pause or title menu slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VideoMenuModel : MenuModel {
	public Selection selection = Selection.BACK;
	public Action onBack;
	/// <summary>
	/// Holds 0, 1 or 2; the key handlers wrap it within that range, and the view shows them as off,
	/// every frame and every other frame.
	/// </summary>
	private int vsync;
	private Resolution resolution;
	private bool windowed;
	private int display;
	private bool bloomOn;

	/// <summary>
	/// Snapshot from InitializeValues; ValuesChanged and ApplySettings compare against these fields
	/// to decide what differs.
	/// </summary>
	private int originalVSync;
	private Resolution originalResolution;
	private bool originalWindowed;
	private int originalDisplay;
	private bool originalBloomOn;
	/// <summary>
	/// Frames left before the view reinitializes after an apply; 0 means no reinitialization is
	/// pending.
	/// </summary>
	private int reinitFrameCount;

	/// <summary>
	/// Filled by GetScreenResolutions; resolution stepping indexes into it, so it must not be
	/// empty.
	/// </summary>
	private List<Resolution> resolutions = new List<Resolution>();

	public VideoMenuModel(GameMaster gm, Action onBack) : base(gm) {
		this.onBack = onBack;
	}

	/// <summary>
	/// The list is rebuilt first so that stepping starts from the current mode. The width and
	/// height come from the window, but the refresh rate comes from the monitor's mode, so the pair
	/// may match no list entry, and the index lookup then falls back to 0. Display reads the
	/// "UnitySelectMonitor" pref, which is 0 when unset.
	/// </summary>
	public void InitializeValues() {
		this.GetScreenResolutions();
		this.vsync = gm.settingsData.vsync;
		this.windowed = !Screen.fullScreen;
		this.resolution = new Resolution();
		this.resolution.width = Screen.width;
		this.resolution.height = Screen.height;
		this.resolution.refreshRate = Screen.currentResolution.refreshRate;
		this.display = PlayerPrefs.GetInt("UnitySelectMonitor");
		this.bloomOn = gm.settingsData.bloomOn;
		this.originalVSync = this.vsync;
		this.originalWindowed = this.windowed;
		this.originalResolution = this.resolution;
		this.originalDisplay = this.display;
		this.originalBloomOn = this.bloomOn;
	}

	public override MenuView GetView() {
		if (view == null) {
			view = new VideoMenuView(this);
		}
		return view;
	}

	/// <summary>
	/// With pending changes, the query's yes applies them and then calls onBack, while its no calls
	/// onBack and drops them. The query replaces the pause menu when one is open, otherwise the
	/// title screen's menu.
	/// </summary>
	public void GoBack() {
		gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
		if (ValuesChanged()) {
			YesNoQueryModel confirmBack = new YesNoQueryModel(gm, Util.Localize("APPLY.CHANGES"), ApplyChangesOnCancel, onBack);
			if (gm.pauseMenu != null) {
				gm.pauseMenu = confirmBack;
			}
			else {
				gm.titleScreen.menu = confirmBack;
			}
		}
		else {
			onBack();
		}
	}

	override public void OnCancel() {
		GoBack();
	}

	public bool ValuesChanged() {
		if (vsync != originalVSync) {
			return true;
		}
		if (windowed != originalWindowed) {
			return true;
		}
		// Refresh rate is not compared, so picking a mode that differs only in rate counts as no
		// change.
		if (resolution.width != originalResolution.width || resolution.height != originalResolution.height) {
			return true;
		}
		if (display != originalDisplay) {
			return true;
		}
		if (bloomOn != originalBloomOn) {
			return true;
		}
		return false;
	}

	public void ApplyChangesOnCancel() {
		this.ApplySettings();
		onBack();
	}

	/// <summary>
	/// Each block acts only on a field that differs from the snapshot, and the blocks run in the
	/// order shown. Saving and the countdown always happen.
	/// </summary>
	public void ApplySettings() {
		if (vsync != originalVSync) {
			gm.settingsData.vsync = vsync;
		}

		// Toggling windowed mode rebuilds the list under the new fullscreen flag and sizes the
		// screen to the list's last entry. If the resolution also changed, the next block runs
		// after this one and sets the chosen size instead.
		if (windowed != originalWindowed) {
			Screen.fullScreen = !windowed;
			this.GetScreenResolutions();
			Resolution perfectResolution = resolutions[resolutions.Count - 1];
			Screen.SetResolution(perfectResolution.width, perfectResolution.height, !windowed);
			Screen.fullScreen = !windowed;
			gm.changedMonitor = true;
		}

		// A display change also reapplies the chosen size, keeping whatever fullscreen flag is now
		// set.
		if (resolution.width != originalResolution.width || resolution.height != originalResolution.height || display != originalDisplay) {
			Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
		}

		// The monitor choice is saved to prefs, and a restart query replaces the current menu: yes
		// quits and no calls onBack.
		if (display != originalDisplay) {
			PlayerPrefs.SetInt("UnitySelectMonitor", display);
			this.GetScreenResolutions();
			gm.changedMonitor = true;
			YesNoQueryModel confirm = new YesNoQueryModel(gm, Util.Localize("MUST.RESTART.TO.APPLY.EXIT.GAME.NOW"), QuitGame, onBack);
			if (gm.pauseMenu != null) {
				gm.pauseMenu = confirm;
			}
			else {
				gm.titleScreen.menu = confirm;
			}
		}

		if (bloomOn != originalBloomOn) {
			gm.settingsData.bloomOn = bloomOn;
		}

		gm.settingsData.Apply(this.gm);
		SettingsData.SaveSettingsData(gm.settingsData);
		// The view counts this down over three Update calls. It then enforces the aspect ratio and
		// calls InitializeValues, so the snapshot matches what was applied and ValuesChanged
		// returns false.
		reinitFrameCount = 3;
	}

	public void QuitGame() {
		Application.Quit();
	}

	/// <summary>
	/// AddToValue runs after either branch. It acts only on the five value rows, so on those rows
	/// confirm steps the value forward, just as the right key does.
	/// </summary>
	override public void OnConfirm() {
		if (selection == Selection.APPLY) {
			gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
			this.ApplySettings();
		}
		else if (selection == Selection.BACK) {
			this.GoBack();
		}
		this.AddToValue();
	}

	/// <summary>
	/// Follows enum order and wraps from BACK to VSYNC, so moving down from BLOOM reaches APPLY and
	/// then BACK.
	/// </summary>
	public override void OnDownKey() {
		if (selection < Selection.BACK) {
			selection++;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else {
			selection = Selection.VSYNC;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
	}

	/// <summary>
	/// On BACK the left key moves to APPLY, and on APPLY it does nothing. On a value row it steps
	/// backward with wraparound, for example vsync 0 becomes 2.
	/// </summary>
	public override void OnLeftKey() {
		if (selection == Selection.BACK) {
			selection = Selection.APPLY;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.VSYNC) {
			vsync--;
			if (vsync < 0) {
				vsync = 2;
			}
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.WINDOWED) {
			windowed = !windowed;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.RESOLUTION) {
			// An unmatched resolution gives index 0, which drops to -1 and wraps to the last
			// entry.
			int index = this.GetCurrentResolutionIndex();
			index--;
			if (index < 0) {
				index = resolutions.Count - 1;
			}
			resolution = resolutions[index];
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.DISPLAY) {
			display--;
			if (display < 0) {
				display = Display.displays.Length - 1;
			}
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.BLOOM) {
			bloomOn = !bloomOn;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
	}

	/// <summary>
	/// Linear search matching width, height and refresh rate. It returns the first match, or 0 when
	/// nothing matches, which cannot be told apart from a match at index 0.
	/// </summary>
	public int GetCurrentResolutionIndex() {
		for (int i = 0; i < resolutions.Count; i++) {
			if (resolutions[i].width == resolution.width) {
				if (resolutions[i].height == resolution.height) {
					if (resolutions[i].refreshRate == resolution.refreshRate) {
						return i;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Keeps each mode whose aspect ratio is within 0.001 of the target: the monitor's current
	/// ratio in fullscreen, or 16:9 when windowed. A mode whose width and height are already listed
	/// is skipped, so refresh-rate variants collapse to the first one seen. For example, on a
	/// 2560x1440 monitor, 1920x1080 (1.777…) is kept and 1280x1024 (1.25) is dropped. If nothing
	/// matches, the monitor's current mode alone keeps the list non-empty.
	/// </summary>
	public void GetScreenResolutions() {
		resolutions.Clear();
		float ratio = (float)Screen.currentResolution.width / (float)Screen.currentResolution.height;
		if (!Screen.fullScreen) {
			ratio = 16f / 9f;
		}
		for (int i = 0; i < Screen.resolutions.Length; i++) {
			float r = (float)Screen.resolutions[i].width / (float)Screen.resolutions[i].height;
			if (r > ratio - 0.001 && r < ratio + 0.001) {
				// we don't have this one yet
				bool found = false;
				for (int j = 0; j < resolutions.Count; j++) {
					if (resolutions[j].width == Screen.resolutions[i].width) {
						if (resolutions[j].height == Screen.resolutions[i].height) {
							found = true;
						}
					}
				}
				if (!found) {
					resolutions.Add(Screen.resolutions[i]);
				}
			}
		}
		if (resolutions.Count == 0) {
			resolutions.Add(Screen.currentResolution);
		}
	}

	/// <summary>
	/// From APPLY this moves to BACK, and AddToValue then does nothing because BACK is not a value
	/// row. On BACK the right key does nothing.
	/// </summary>
	override public void OnRightKey() {
		if (selection == Selection.APPLY) {
			selection = Selection.BACK;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		this.AddToValue();
	}

	/// <summary>
	/// Forward counterpart of the left-key steps: vsync wraps from 2 to 0, and resolution and
	/// display wrap past their last index to 0.
	/// </summary>
	void AddToValue() {
		if (selection == Selection.VSYNC) {
			vsync++;
			if (vsync > 2) {
				vsync = 0;
			}
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.WINDOWED) {
			windowed = !windowed;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.RESOLUTION) {
			int index = this.GetCurrentResolutionIndex();
			index++;
			if (index > resolutions.Count - 1) {
				index = 0;
			}
			resolution = resolutions[index];
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.DISPLAY) {
			display++;
			if (display > Display.displays.Length - 1) {
				display = 0;
			}
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.BLOOM) {
			bloomOn = !bloomOn;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
	}

	override public void OnUpKey() {
		if (selection > Selection.VSYNC) {
			selection--;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else {
			selection = Selection.BACK;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
	}

	public enum Selection {
		VSYNC,
		WINDOWED,
		RESOLUTION,
		DISPLAY,
		BLOOM,
		APPLY,
		BACK
	}

	/// <summary>
	/// The constructor shows the menu object and finds its cursor and value texts by object name,
	/// so those objects must exist at that point.
	/// </summary>
	public class VideoMenuView : MenuView {
		Image cursor;
		VideoMenuModel model;
		Text vsyncValue;
		Text windowedValue;
		Text resolutionValue;
		Text displayValue;
		Text bloomOnValue;

		public VideoMenuView(VideoMenuModel model) {
			model.gm.uiManager.videoMenu.SetActive(true);
			cursor = GameObject.Find("VideoMenuCursor").GetComponent<Image>();
			vsyncValue = GameObject.Find("VideoMenuValue1Text").GetComponent<Text>();
			windowedValue = GameObject.Find("VideoMenuValue2Text").GetComponent<Text>();
			resolutionValue = GameObject.Find("VideoMenuValue3Text").GetComponent<Text>();
			displayValue = GameObject.Find("VideoMenuValue4Text").GetComponent<Text>();
			bloomOnValue = GameObject.Find("VideoMenuValue5Text").GetComponent<Text>();
			this.model = model;
		}


		/// <summary>
		/// Runs the post-apply countdown before drawing, so the frame that reinitializes already
		/// shows the refreshed values.
		/// </summary>
		public override void Update() {
			if (model.reinitFrameCount > 0) {
				model.reinitFrameCount--;
				if (model.reinitFrameCount == 0) {
					model.gm.Enforce16x9AspectRatio();
					model.InitializeValues();
				}
			}

			model.gm.uiManager.videoMenu.SetActive(true);
			if (model.vsync == 0) {
				vsyncValue.text = Util.Localize("OFF");
			}
			else if (model.vsync == 1) {
				vsyncValue.text = Util.Localize("EVERY.FRAME");
			}
			else if (model.vsync == 2) {
				vsyncValue.text = Util.Localize("EVERY.OTHER.FRAME");
			}

			if (model.windowed) {
				windowedValue.text = Util.Localize("YES");
			}
			else {
				windowedValue.text = Util.Localize("NO");
			}

			if (model.bloomOn) {
				bloomOnValue.text = Util.Localize("YES");
			}
			else {
				bloomOnValue.text = Util.Localize("NO");
			}

			resolutionValue.text = model.resolution.width + " x " + model.resolution.height;
			// The display index is shown one-based, so display 0 reads as monitor 1.
			displayValue.text = Util.Localize("MONITOR") + " " + (model.display + 1);

			// Each row has a fixed anchored cursor position. The value rows are 75 units apart in
			// one column, and APPLY and BACK share a lower row.
			var pos = cursor.rectTransform.anchoredPosition;
			if (model.selection == Selection.VSYNC) {
				pos.x = -559f;
				pos.y = 150f;
			}
			else if (model.selection == Selection.WINDOWED) {
				pos.x = -559;
				pos.y = 75;
			}
			else if (model.selection == Selection.RESOLUTION) {
				pos.x = -559;
				pos.y = 0;
			}
			else if (model.selection == Selection.DISPLAY) {
				pos.x = -559;
				pos.y = -75;
			}
			else if (model.selection == Selection.BLOOM) {
				pos.x = -559;
				pos.y = -150;
			}
			else if (model.selection == Selection.APPLY) {
				pos.x = -342;
				pos.y = -285;
			}
			else if (model.selection == Selection.BACK) {
				pos.x = 162;
				pos.y = -285;
			}
			cursor.rectTransform.anchoredPosition = pos;
		}
	}
}
