/*
 * Runs the rebindable controls screen: a model holds the cursor selection, the label for each
 * action's current binding, and the polling state, and a nested view copies that state onto Unity
 * UI text and a cursor image. Confirming a row calls StartPolling, and FixedUpdate then waits for
 * the confirm press to be released and polls keyboard, mouse and the last active joystick for the
 * first press. That press is bound through ControlsUtil.UpdateButton, the labels are refreshed,
 * and settings are saved. Clear mode sends confirms to ClearBinding instead. Defaults and Back use
 * a yes/no query or the onBack callback.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class ControlsMenuModel : MenuModel
{
	/// <summary>
	/// Navigation does arithmetic on these values, so their order is part of the layout.
	/// LEFT..FLOAT (0–6) form the left column and LOOKUP..SONIC_PUNCH (7–13) the right column, with
	/// BOUNCE (14) an extra row under the right column. DEFAULTS, CLEAR and BACK are the footer
	/// buttons.
	/// </summary>
	public enum Selection
	{
		LEFT,
		RIGHT,
		UP,
		DOWN,
		JUMP,
		PUNCH,
		FLOAT,
		LOOKUP,
		LOOKDN,
		MENU,
		SWITCH_L,
		SWITCH_R,
		CANCEL,
		SONIC_PUNCH,
		BOUNCE,
		DEFAULTS,
		CLEAR,
		BACK
	}

	/// <summary>
	/// Describes which action a menu row rebinds and, for movement, which half of a shared axis the
	/// row controls.
	/// </summary>
	public class ActionInfo
	{
		public int actionId;

		public bool axisType;

		/// <summary>
		/// Left and Right share action 0, and Up and Down share action 1. Only the pole tells each
		/// pair apart: Negative for Left and Down, Positive for Right and Up.
		/// </summary>
		public Pole axisContribution;

		public AxisRange axisRange;

		public ActionInfo(int actionId, Pole axisContribution, AxisRange axisRange)
		{
			this.actionId = actionId;
			this.axisContribution = axisContribution;
			this.axisRange = axisRange;
			this.axisType = true;
		}

		public ActionInfo(int actionId)
		{
			this.actionId = actionId;
			this.axisType = true;
		}
	}

	/// <summary>
	/// Draws the model onto the scene's controls menu. It looks up its widgets once by GameObject
	/// name and rewrites them on every Update.
	/// </summary>
	public class ControlsMenuView : MenuView
	{
		private Image cursor;

		private ControlsMenuModel model;

		private Text leftValue;

		private Text rightValue;

		private Text upValue;

		private Text downValue;

		private Text jumpValue;

		private Text punchValue;

		private Text cameraUpValue;

		private Text cameraDnValue;

		private Text menuValue;

		private Text switchLValue;

		private Text switchRValue;

		private Text cancelValue;

		private Text bounceValue;

		private Text sonicPunchValue;

		private Text floatValue;

		private GameObject pollDialog;

		private Text defaultsText;

		private Text clearText;

		private Text backText;

		public ControlsMenuView(ControlsMenuModel model)
		{
			// The menu root is activated before any lookup because GameObject.Find only returns
			// active objects, so its children would not be found while it is hidden.
			model.gm.uiManager.controlsMenu.SetActive(true);
			this.cursor = GameObject.Find("ControlsMenuCursor").GetComponent<Image>();
			this.leftValue = GameObject.Find("ControlsMenuValue1Text").GetComponent<Text>();
			this.rightValue = GameObject.Find("ControlsMenuValue2Text").GetComponent<Text>();
			this.upValue = GameObject.Find("ControlsMenuValue3Text").GetComponent<Text>();
			this.downValue = GameObject.Find("ControlsMenuValue4Text").GetComponent<Text>();
			this.jumpValue = GameObject.Find("ControlsMenuValue5Text").GetComponent<Text>();
			this.punchValue = GameObject.Find("ControlsMenuValue6Text").GetComponent<Text>();
			this.cameraUpValue = GameObject.Find("ControlsMenuValue7Text").GetComponent<Text>();
			this.cameraDnValue = GameObject.Find("ControlsMenuValue8Text").GetComponent<Text>();
			this.menuValue = GameObject.Find("ControlsMenuValue9Text").GetComponent<Text>();
			this.switchLValue = GameObject.Find("ControlsMenuValue10Text").GetComponent<Text>();
			this.switchRValue = GameObject.Find("ControlsMenuValue11Text").GetComponent<Text>();
			this.cancelValue = GameObject.Find("ControlsMenuValue12Text").GetComponent<Text>();
			this.floatValue = GameObject.Find("ControlsMenuValue13Text").GetComponent<Text>();
			this.sonicPunchValue = GameObject.Find("ControlsMenuValue14Text").GetComponent<Text>();
			this.bounceValue = GameObject.Find("ControlsMenuValue15Text").GetComponent<Text>();
			// Kept as a GameObject rather than a Text because Update only shows and hides it.
			this.pollDialog = GameObject.Find("ControlPollingDialog");
			this.defaultsText = GameObject.Find("ControlsMenuFooterText3").GetComponent<Text>();
			this.clearText = GameObject.Find("ControlsMenuFooterText4").GetComponent<Text>();
			this.backText = GameObject.Find("ControlsMenuFooterText2").GetComponent<Text>();
			this.model = model;
		}

		/// <summary>
		/// Leaves the polling dialog active on exit, so a later ControlsMenuView constructor can
		/// still find it with GameObject.Find.
		/// </summary>
		public void Clean()
		{
			this.pollDialog.SetActive(true);
		}

		public override void Update()
		{
			// The dialog is shown exactly while the model is waiting for a new input, including
			// the phase where it waits for the confirm button to be released.
			model.gm.uiManager.controlsMenu.SetActive(true);
			if (!model.polling)
			{
				pollDialog.SetActive(false);
			}
			else
			{
				pollDialog.SetActive(true);
			}
			// In clear mode the Defaults and Back labels are hidden and the Clear label reads
			// Cancel. Navigation matches this by steering to CLEAR instead of those two buttons.
			if (model.clearMode)
			{
				cursor.sprite = model.gm.spriteManager.blueBalloon[7];
				defaultsText.enabled = false;
				backText.enabled = false;
				clearText.text = Util.Localize("CANCEL");
			}
			else
			{
				cursor.sprite = model.gm.spriteManager.blueBalloon[8];
				defaultsText.enabled = true;
				backText.enabled = true;
				clearText.text = Util.Localize("CLEAR");
			}
			// These read the strings set by InitializeValues. They stay null until that method has
			// run once.
			leftValue.text = model.LeftButton;
			rightValue.text = model.RightButton;
			upValue.text = model.UpButton;
			downValue.text = model.DownButton;
			jumpValue.text = model.JumpButton;
			punchValue.text = model.PunchButton;
			floatValue.text = model.FloatButton;
			cameraUpValue.text = model.CameraUpButton;
			cameraDnValue.text = model.CameraDnButton;
			menuValue.text = model.MenuButton;
			switchLValue.text = model.SwitchLButton;
			switchRValue.text = model.SwitchRButton;
			cancelValue.text = model.CancelButton;
			bounceValue.text = model.BounceButton;
			sonicPunchValue.text = model.SonicPunchButton;
			Vector2 anchoredPosition = cursor.rectTransform.anchoredPosition;
			// Rows are 55 units apart from y 207 down, at x -614 for the left column and x -20 for
			// the right. For example, JUMP is the fifth row, so 207 - 4*55 = -13. SWITCH_R, seven
			// values later, sits on that same y in the right column.
			if (model.selection == Selection.LEFT)
			{
				anchoredPosition.x = -614f;
				anchoredPosition.y = 207f;
			}
			else if (model.selection == Selection.RIGHT)
			{
				anchoredPosition.x = -614f;
				anchoredPosition.y = 152f;
			}
			else if (model.selection == Selection.UP)
			{
				anchoredPosition.x = -614f;
				anchoredPosition.y = 97f;
			}
			else if (model.selection == Selection.DOWN)
			{
				anchoredPosition.x = -614f;
				anchoredPosition.y = 42f;
			}
			else if (model.selection == Selection.JUMP)
			{
				anchoredPosition.x = -614f;
				anchoredPosition.y = -13f;
			}
			else if (model.selection == Selection.PUNCH)
			{
				anchoredPosition.x = -614f;
				anchoredPosition.y = -68f;
			}
			else if (model.selection == Selection.FLOAT)
			{
				anchoredPosition.x = -614f;
				anchoredPosition.y = -123f;
			}
			else if (model.selection == Selection.LOOKUP)
			{
				anchoredPosition.x = -20f;
				anchoredPosition.y = 207f;
			}
			else if (model.selection == Selection.LOOKDN)
			{
				anchoredPosition.x = -20f;
				anchoredPosition.y = 152f;
			}
			else if (model.selection == Selection.MENU)
			{
				anchoredPosition.x = -20f;
				anchoredPosition.y = 97f;
			}
			else if (model.selection == Selection.SWITCH_L)
			{
				anchoredPosition.x = -20f;
				anchoredPosition.y = 42f;
			}
			else if (model.selection == Selection.SWITCH_R)
			{
				anchoredPosition.x = -20f;
				anchoredPosition.y = -13f;
			}
			else if (model.selection == Selection.CANCEL)
			{
				anchoredPosition.x = -20f;
				anchoredPosition.y = -68f;
			}
			else if (model.selection == Selection.SONIC_PUNCH)
			{
				anchoredPosition.x = -20f;
				anchoredPosition.y = -123f;
			}
			else if (model.selection == Selection.BOUNCE)
			{
				anchoredPosition.x = -20f;
				anchoredPosition.y = -178f;
			}
			else if (model.selection == Selection.DEFAULTS)
			{
				// The three footer buttons share one baseline and differ only in x: Defaults at
				// -486, Clear at -100, Back at 252.
				anchoredPosition.x = -486f;
				anchoredPosition.y = -276.5f;
			}
			else if (model.selection == Selection.CLEAR)
			{
				anchoredPosition.x = -100f;
				anchoredPosition.y = -276.5f;
			}
			else if (model.selection == Selection.BACK)
			{
				anchoredPosition.x = 252f;
				anchoredPosition.y = -276.5f;
			}
			cursor.rectTransform.anchoredPosition = anchoredPosition;
		}
	}

	public Selection selection;

	/// <summary>
	/// Called by GoBack after the view has been cleaned up; it decides which menu comes next.
	/// </summary>
	public Action onBack;

	/// <summary>
	/// Display labels for the current bindings, rebuilt as a set by InitializeValues after every
	/// change.
	/// </summary>
	private string LeftButton;

	private string RightButton;

	private string UpButton;

	private string DownButton;

	private string JumpButton;

	private string PunchButton;

	private string FloatButton;

	private string CameraUpButton;

	private string CameraDnButton;

	private string MenuButton;

	private string SwitchLButton;

	private string SwitchRButton;

	private string CancelButton;

	private string BounceButton;

	private string SonicPunchButton;

	/// <summary>
	/// True from StartPolling until some device reports a press. While it is set, base.FixedUpdate
	/// is not called, so normal menu navigation stops.
	/// </summary>
	public bool polling;

	/// <summary>
	/// Set by StartPolling and cleared once Confirm, Jump or Punch is released. This keeps the
	/// press that opened polling from being captured as the new binding.
	/// </summary>
	public bool waitingForConfirmUp;

	/// <summary>
	/// A key into actionInfos. It must be one of the dictionary's strings, or the indexer in
	/// FixedUpdate throws KeyNotFoundException.
	/// </summary>
	public string pollingKey;

	/// <summary>
	/// Counts fixed steps after a binding is stored. While it is above zero, FixedUpdate does
	/// nothing else, so no menu input is read for 10 steps.
	/// </summary>
	public int endPollingCountdown;

	/// <summary>
	/// Swaps confirm behaviour: selecting an action row removes its binding instead of polling for
	/// a new one.
	/// </summary>
	public bool clearMode;

	/// <summary>
	/// Maps the action strings used by StartPolling and ClearBinding to their Rewired action ids.
	/// Every string passed to those two methods must appear here.
	/// </summary>
	private Dictionary<string, ActionInfo> actionInfos;

	public ControlsMenuModel(GameMaster gm, Action onBack)
		: base(gm)
	{
		// The cursor starts on Back. The labels are not filled in here; InitializeValues must be
		// called separately before the view shows text.
		selection = Selection.BACK;
		actionInfos = new Dictionary<string, ActionInfo>
		{
			{
				"Move Horizontal Left",
				new ActionInfo(0, Pole.Negative, AxisRange.Full)
			},
			{
				"Move Horizontal Right",
				new ActionInfo(0, Pole.Positive, AxisRange.Full)
			},
			{
				"Move Vertical Up",
				new ActionInfo(1, Pole.Positive, AxisRange.Full)
			},
			{
				"Move Vertical Down",
				new ActionInfo(1, Pole.Negative, AxisRange.Full)
			},
			{
				"Jump",
				new ActionInfo(2)
			},
			{
				"Punch",
				new ActionInfo(3)
			},
			{
				"Inflate",
				new ActionInfo(4)
			},
			{
				"Menu",
				new ActionInfo(5)
			},
			{
				"Switch Spell Left",
				new ActionInfo(7)
			},
			{
				"Switch Spell Right",
				new ActionInfo(8)
			},
			{
				"Cancel",
				new ActionInfo(11)
			},
			{
				"Camera Up",
				new ActionInfo(15)
			},
			{
				"Camera Down",
				new ActionInfo(16)
			},
			{
				"Super Bounce",
				new ActionInfo(17)
			},
			{
				"Sonic Burst Punch",
				new ActionInfo(18)
			}
		};
		this.onBack = onBack;
	}

	public void InitializeValues()
	{
		// The boolean picks the axis half and matches the poles in actionInfos: false for Left and
		// Down (negative), true for Right and Up (positive).
		LeftButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Move Horizontal", false));
		RightButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Move Horizontal", true));
		UpButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Move Vertical", true));
		DownButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Move Vertical", false));
		JumpButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Jump"));
		PunchButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Punch"));
		FloatButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Inflate"));
		CameraUpButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Camera Up"));
		CameraDnButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Camera Down"));
		MenuButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Menu"));
		SwitchLButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Switch Spell Left"));
		SwitchRButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Switch Spell Right"));
		CancelButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Cancel"));
		BounceButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Super Bounce"));
		SonicPunchButton = ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(gm, "Sonic Burst Punch"));
	}

	/// <summary>
	/// Creates the view lazily and reuses it afterwards. GoBack casts this same view, so GetView
	/// must have run before any cancel or Back confirm.
	/// </summary>
	public override MenuView GetView()
	{
		if (view == null)
		{
			view = new ControlsMenuView(this);
		}
		return view;
	}

	public void GoBack()
	{
		gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
		// The cast succeeds because GetView only ever stores a ControlsMenuView.
		ControlsMenuView controlsMenuView = (ControlsMenuView)view;
		controlsMenuView.Clean();
		onBack();
	}

	public override void OnCancel()
	{
		GoBack();
	}

	public override void OnConfirm()
	{
		// In clear mode every confirm goes to OnConfirmClear, including confirms on the CLEAR row,
		// which is where clear mode is switched off.
		if (clearMode)
		{
			OnConfirmClear();
			return;
		}
		if (selection == Selection.BACK)
		{
			GoBack();
		}
		else if (selection == Selection.CLEAR)
		{
			gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
			clearMode = true;
		}
		else if (selection == Selection.DEFAULTS)
		{
			gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
			// The query replaces this menu in whichever slot currently holds menus. Its two
			// callbacks put this model back into that same slot.
			YesNoQueryModel menu = new YesNoQueryModel(gm, Util.Localize("RESET.ALL.CONTROLS.TO.DEFAULTS"), ResetToDefaults, ReturnToControlsMenu);
			// A non-null pauseMenu is taken to mean the game is paused; otherwise the menu belongs
			// to the title screen.
			if (gm.pauseMenu != null)
			{
				gm.pauseMenu = menu;
			}
			else
			{
				gm.titleScreen.menu = menu;
			}
		}
		else if (selection == Selection.LEFT)
		{
			StartPolling("Move Horizontal Left");
		}
		else if (selection == Selection.RIGHT)
		{
			StartPolling("Move Horizontal Right");
		}
		else if (selection == Selection.UP)
		{
			StartPolling("Move Vertical Up");
		}
		else if (selection == Selection.DOWN)
		{
			StartPolling("Move Vertical Down");
		}
		else if (selection == Selection.JUMP)
		{
			StartPolling("Jump");
		}
		else if (selection == Selection.PUNCH)
		{
			StartPolling("Punch");
		}
		else if (selection == Selection.LOOKUP)
		{
			StartPolling("Camera Up");
		}
		else if (selection == Selection.LOOKDN)
		{
			StartPolling("Camera Down");
		}
		else if (selection == Selection.MENU)
		{
			StartPolling("Menu");
		}
		else if (selection == Selection.SWITCH_L)
		{
			StartPolling("Switch Spell Left");
		}
		else if (selection == Selection.SWITCH_R)
		{
			StartPolling("Switch Spell Right");
		}
		else if (selection == Selection.CANCEL)
		{
			StartPolling("Cancel");
		}
		else if (selection == Selection.BOUNCE)
		{
			StartPolling("Super Bounce");
		}
		else if (selection == Selection.SONIC_PUNCH)
		{
			StartPolling("Sonic Burst Punch");
		}
		else if (selection == Selection.FLOAT)
		{
			StartPolling("Inflate");
		}
	}

	/// <summary>
	/// Handles confirms while in clear mode. DEFAULTS and BACK fall through with no effect, but
	/// navigation does not reach them in this mode.
	/// </summary>
	public void OnConfirmClear()
	{
		if (selection == Selection.CLEAR)
		{
			gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
			clearMode = false;
		}
		else if (selection == Selection.LEFT)
		{
			ClearBinding("Move Horizontal Left");
		}
		else if (selection == Selection.RIGHT)
		{
			ClearBinding("Move Horizontal Right");
		}
		else if (selection == Selection.UP)
		{
			ClearBinding("Move Vertical Up");
		}
		else if (selection == Selection.DOWN)
		{
			ClearBinding("Move Vertical Down");
		}
		else if (selection == Selection.JUMP)
		{
			ClearBinding("Jump");
		}
		else if (selection == Selection.PUNCH)
		{
			ClearBinding("Punch");
		}
		else if (selection == Selection.LOOKUP)
		{
			ClearBinding("Camera Up");
		}
		else if (selection == Selection.LOOKDN)
		{
			ClearBinding("Camera Down");
		}
		else if (selection == Selection.MENU)
		{
			ClearBinding("Menu");
		}
		else if (selection == Selection.SWITCH_L)
		{
			ClearBinding("Switch Spell Left");
		}
		else if (selection == Selection.SWITCH_R)
		{
			ClearBinding("Switch Spell Right");
		}
		else if (selection == Selection.CANCEL)
		{
			ClearBinding("Cancel");
		}
		else if (selection == Selection.BOUNCE)
		{
			ClearBinding("Super Bounce");
		}
		else if (selection == Selection.SONIC_PUNCH)
		{
			ClearBinding("Sonic Burst Punch");
		}
		else if (selection == Selection.FLOAT)
		{
			ClearBinding("Inflate");
		}
	}

	/// <summary>
	/// The "no" answer of the defaults query: it returns to this menu without changing anything.
	/// </summary>
	public void ReturnToControlsMenu()
	{
		gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
		if (gm.pauseMenu != null)
		{
			gm.pauseMenu = this;
		}
		else
		{
			gm.titleScreen.menu = this;
		}
	}

	/// <summary>
	/// The "yes" answer: restores the default bindings, then rebuilds the labels before this menu
	/// is shown again.
	/// </summary>
	public void ResetToDefaults()
	{
		gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
		gm.RestoreDefaultControls();
		InitializeValues();
		if (gm.pauseMenu != null)
		{
			gm.pauseMenu = this;
		}
		else
		{
			gm.titleScreen.menu = this;
		}
	}

	/// <summary>
	/// Only arms polling; FixedUpdate does the actual input capture on later steps.
	/// </summary>
	private void StartPolling(string actionKey)
	{
		pollingKey = actionKey;
		polling = true;
		waitingForConfirmUp = true;
	}

	/// <summary>
	/// Removes the binding for the selected action, then rebuilds all labels so the cleared row
	/// updates. Clear mode stays on afterwards.
	/// </summary>
	private void ClearBinding(string actionKey)
	{
		gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
		ControlsUtil.RemoveButton(gm, actionInfos[actionKey]);
		InitializeValues();
	}

	/// <summary>
	/// Runs in this order each step: cooldown, then normal menu input when not polling, then
	/// release wait, then device polling. Each earlier stage returns before the later ones can run.
	/// </summary>
	public override void FixedUpdate()
	{
		if (endPollingCountdown > 0)
		{
			endPollingCountdown--;
		}
		else
		{
			// polling is checked again after base.FixedUpdate because that call can confirm a row
			// and start polling within the same step.
			if (!polling)
			{
				base.FixedUpdate();
			}
			if (!polling)
			{
				return;
			}
			if (waitingForConfirmUp)
			{
				if (gm.player.GetButtonUp("Confirm") || gm.player.GetButtonUp("Jump") || gm.player.GetButtonUp("Punch"))
				{
					waitingForConfirmUp = false;
				}
				return;
			}
			// Devices are polled in priority order. A keyboard key wins; otherwise a mouse element
			// is tried; only when the mouse reports nothing is the joystick checked.
			ControllerPollingInfo controllerPollingInfo = ReInput.controllers.Keyboard.PollForFirstKeyDown();
			if (controllerPollingInfo.success)
			{
				// The cooldown, stopping polling, saving the binding, refreshing labels and
				// persisting settings are the same five steps in every device branch.
				endPollingCountdown = 10;
				polling = false;
				ControlsUtil.UpdateButton(gm, actionInfos[pollingKey], controllerPollingInfo);
				InitializeValues();
				SettingsData.SaveSettingsData(gm.settingsData);
				return;
			}
			controllerPollingInfo = ReInput.controllers.Mouse.PollForFirstElementDown();
			if (controllerPollingInfo.success)
			{
				// This is true when the element is Mouse Horizontal or Mouse Vertical. Cursor
				// movement is ignored and polling continues, and the joystick is not checked on
				// this step.
				if (!(controllerPollingInfo.elementIdentifierName != "Mouse Horizontal") || !(controllerPollingInfo.elementIdentifierName != "Mouse Vertical"))
				{
					return;
				}
				endPollingCountdown = 10;
				polling = false;
				ControlsUtil.UpdateButton(gm, actionInfos[pollingKey], controllerPollingInfo);
				InitializeValues();
				SettingsData.SaveSettingsData(gm.settingsData);
			}
			else
			{
				// Only the controller most recently used by this player is polled, so the new
				// binding comes from the device the player is holding.
				int id = gm.player.controllers.GetLastActiveController().id;
				controllerPollingInfo = gm.player.controllers.polling.PollControllerForFirstElementDown(ControllerType.Joystick, id);
				if (controllerPollingInfo.success)
				{
					endPollingCountdown = 10;
					polling = false;
					ControlsUtil.UpdateButton(gm, actionInfos[pollingKey], controllerPollingInfo);
					InitializeValues();
					SettingsData.SaveSettingsData(gm.settingsData);
				}
			}
		}
	}

	/// <summary>
	/// Moves down within a column, with the column ends and footer buttons handled first. In clear
	/// mode the bottom of either column leads to CLEAR, because Defaults and Back are hidden.
	/// </summary>
	public override void OnDownKey()
	{
		if (selection == Selection.BACK)
		{
			selection = Selection.LOOKUP;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.DEFAULTS || selection == Selection.CLEAR)
		{
			selection = Selection.LEFT;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.FLOAT)
		{
			if (!clearMode)
			{
				selection = Selection.DEFAULTS;
			}
			else
			{
				selection = Selection.CLEAR;
			}
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.BOUNCE)
		{
			if (!clearMode)
			{
				selection = Selection.BACK;
			}
			else
			{
				selection = Selection.CLEAR;
			}
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else
		{
			// Reached only inside a column, where the next enum value is the row below. For
			// example, SONIC_PUNCH (13) + 1 = BOUNCE (14).
			selection += 1;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
	}

	/// <summary>
	/// With only two columns, moving left swaps columns by adding or subtracting 7, keeping the
	/// same row. For example, JUMP (4) becomes SWITCH_R (11).
	/// </summary>
	public override void OnLeftKey()
	{
		if (selection >= Selection.LOOKUP && selection <= Selection.SONIC_PUNCH)
		{
			selection -= 7;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection >= Selection.LEFT && selection <= Selection.FLOAT)
		{
			selection += 7;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.BOUNCE)
		{
			selection = Selection.FLOAT;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.BACK)
		{
			selection = Selection.CLEAR;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.DEFAULTS)
		{
			selection = Selection.BACK;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.CLEAR)
		{
			if (!clearMode)
			{
				selection = Selection.DEFAULTS;
			}
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
	}

	/// <summary>
	/// Moves the same way as OnLeftKey between the two columns. In the footer it cycles the other
	/// way: Back → Defaults → Clear → Back.
	/// </summary>
	public override void OnRightKey()
	{
		if (selection >= Selection.LOOKUP && selection <= Selection.SONIC_PUNCH)
		{
			selection -= 7;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection >= Selection.LEFT && selection <= Selection.FLOAT)
		{
			selection += 7;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.BOUNCE)
		{
			selection = Selection.FLOAT;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.BACK)
		{
			selection = Selection.DEFAULTS;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.DEFAULTS)
		{
			selection = Selection.CLEAR;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.CLEAR)
		{
			if (!clearMode)
			{
				selection = Selection.BACK;
			}
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
	}

	/// <summary>
	/// The reverse of OnDownKey: from the top of a column it goes to the footer button under that
	/// column, or to CLEAR in clear mode. From the footer it goes to the bottom of the column
	/// above.
	/// </summary>
	public override void OnUpKey()
	{
		if (selection == Selection.BACK)
		{
			selection = Selection.BOUNCE;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.DEFAULTS || selection == Selection.CLEAR)
		{
			selection = Selection.FLOAT;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.LEFT)
		{
			if (!clearMode)
			{
				selection = Selection.DEFAULTS;
			}
			else
			{
				selection = Selection.CLEAR;
			}
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else if (selection == Selection.LOOKUP)
		{
			if (!clearMode)
			{
				selection = Selection.BACK;
			}
			else
			{
				selection = Selection.CLEAR;
			}
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
		else
		{
			// Only reached for rows below the top of a column, so the previous enum value is
			// always the row above it in the same column.
			selection -= 1;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		}
	}
}
