/*
 * Backs an audio settings menu that shows and edits music, ambience and effects volumes as whole
 * percentages. Arrow keys move a selection across three volume rows and a back entry, and each
 * volume change is pushed to the sound manager and saved at once. Leaving the menu compares
 * current values against a stored baseline, and if any differ it swaps the active menu for a
 * yes/no query before calling the back callback. A nested view reads the model's fields each
 * update to write the percentage labels and place the cursor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AudioMenuModel : MenuModel
{
	public AudioMenuModel(GameMaster gm, Action onBack) : base(gm)
	{
		this.onBack = onBack;
	}

	public void InitializeValues()
	{
		// Stored volumes are fractions, so 0.7 becomes 70; rounding guards against float error
		// such as 69.99997 truncating to 69.
		musicVolume = (int)Math.Round((double)(gm.settingsData.musicVolume * 100f));
		ambienceVolume = (int)Math.Round((double)(gm.settingsData.ambienceVolume * 100f));
		fxVolume = (int)Math.Round((double)(gm.settingsData.fxVolume * 100f));
		// A muted channel is shown as 0% whatever its stored volume.
		if (gm.soundManager.IsMusicMuted())
		{
			musicVolume = 0;
		}
		if (gm.soundManager.IsAmbienceMuted())
		{
			ambienceVolume = 0;
		}
		// This snapshot is the baseline ValuesChanged compares against.
		originalMusicVolume = musicVolume;
		originalAmbienceVolume = ambienceVolume;
		originalFxVolume = fxVolume;
	}

	public bool ValuesChanged()
	{
		return musicVolume != originalMusicVolume || ambienceVolume != originalAmbienceVolume || fxVolume != originalFxVolume;
	}

	public override MenuView GetView()
	{
		// Created lazily, so one view per model.
		if (view == null)
		{
			view = new AudioMenuModel.AudioMenuView(this);
		}
		return view;
	}

	public void GoBack()
	{
		gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
		if (ValuesChanged())
		{
			YesNoQueryModel yesNoQueryModel = new YesNoQueryModel(gm, Util.Localize("APPLY.CHANGES"), ApplyChangesOnCancel, onBack);
			// The query replaces whichever menu is active: the pause menu if one exists, otherwise
			// the title screen's menu.
			if (gm.pauseMenu != null)
			{
				gm.pauseMenu = yesNoQueryModel;
				return;
			}
			gm.titleScreen.menu = yesNoQueryModel;
			return;
		}
		else
		{
			onBack();
		}
	}

	public override void OnCancel()
	{
		GoBack();
	}

	public void ApplyChangesOnCancel()
	{
		ApplySettings();
		onBack();
	}

	public void ApplySettings()
	{
		gm.soundManager.SetVolumes((float)musicVolume / 100f, (float)ambienceVolume / 100f, (float)fxVolume / 100f);
		// Re-reading here makes the just-applied levels the new baseline, so ValuesChanged reports
		// false right after any adjustment.
		InitializeValues();
		SettingsData.SaveSettingsData(gm.settingsData);
	}

	public override void OnConfirm()
	{
		// AddToValue has no branch for BACK, so confirming there only goes back; on a volume row,
		// confirm steps the value up like the right key.
		if (selection == AudioMenuModel.Selection.BACK)
		{
			GoBack();
		}
		AddToValue();
	}

	public override void OnDownKey()
	{
		// Moves down one row and wraps from BACK to MUSIC_VOLUME.
		if (selection < AudioMenuModel.Selection.BACK)
		{
			selection = selection + 1;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			return;
		}
		selection = AudioMenuModel.Selection.MUSIC_VOLUME;
		gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
	}

	public override void OnLeftKey()
	{
		SubFromValue();
	}

	public void SubFromValue()
	{
		if (selection == AudioMenuModel.Selection.MUSIC_VOLUME)
		{
			// Steps down by 10 and stops at 0 for values on the 10% grid: 10 goes to 0, and 0
			// stays 0.
			if (musicVolume > 0)
			{
				musicVolume -= 10;
			}
			ApplySettings();
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			return;
		}
		if (selection == AudioMenuModel.Selection.AMBIENCE_VOLUME)
		{
			if (ambienceVolume > 0)
			{
				ambienceVolume -= 10;
			}
			ApplySettings();
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			return;
		}
		if (selection == AudioMenuModel.Selection.FX_VOLUME)
		{
			if (fxVolume > 0)
			{
				fxVolume -= 10;
			}
			ApplySettings();
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
		}
	}

	public override void OnRightKey()
	{
		AddToValue();
	}

	private void AddToValue()
	{
		if (selection == AudioMenuModel.Selection.MUSIC_VOLUME)
		{
			// Steps up by 10 to a ceiling of 150, then wraps: 140 goes to 150, and 150 goes to 0.
			if (musicVolume < 150)
			{
				musicVolume += 10;
			}
			else
			{
				musicVolume = 0;
			}
			ApplySettings();
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			return;
		}
		if (selection == AudioMenuModel.Selection.AMBIENCE_VOLUME)
		{
			if (ambienceVolume < 150)
			{
				ambienceVolume += 10;
			}
			else
			{
				ambienceVolume = 0;
			}
			ApplySettings();
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			return;
		}
		if (selection == AudioMenuModel.Selection.FX_VOLUME)
		{
			if (fxVolume < 150)
			{
				fxVolume += 10;
			}
			else
			{
				fxVolume = 0;
			}
			ApplySettings();
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
		}
	}

	public override void OnUpKey()
	{
		// Mirror of OnDownKey: wraps from MUSIC_VOLUME up to BACK.
		if (selection > AudioMenuModel.Selection.MUSIC_VOLUME)
		{
			selection = selection - 1;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			return;
		}
		selection = AudioMenuModel.Selection.BACK;
		gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
	}

	public System.Action onBack;

	private int musicVolume;

	private int ambienceVolume;

	private int fxVolume;

	private int originalMusicVolume;

	private int originalAmbienceVolume;

	private int originalFxVolume;

	/// <summary>
	/// The menu opens with the back entry selected.
	/// </summary>
	public AudioMenuModel.Selection selection = AudioMenuModel.Selection.BACK;

	public enum Selection
	{
		MUSIC_VOLUME,
		AMBIENCE_VOLUME,
		FX_VOLUME,
		BACK
	}

	public class AudioMenuView : MenuView
	{
		public AudioMenuView(AudioMenuModel model)
		{
			// The panel is activated before the lookups because GameObject.Find only returns
			// active objects, so these named objects must exist in that panel.
			model.gm.uiManager.audioMenu.SetActive(true);
			this.cursor = GameObject.Find("AudioMenuCursor").GetComponent<Image>();
			this.musicValue = GameObject.Find("AudioMenuValue1Text").GetComponent<Text>();
			this.ambienceValue = GameObject.Find("AudioMenuValue2Text").GetComponent<Text>();
			this.fxValue = GameObject.Find("AudioMenuValue3Text").GetComponent<Text>();
			this.model = model;
		}

		public override void Update()
		{
			// Reasserted every update so the panel stays visible while this view is current.
			this.model.gm.uiManager.audioMenu.SetActive(true);
			this.musicValue.text = this.model.musicVolume.ToString() + "%";
			this.ambienceValue.text = this.model.ambienceVolume.ToString() + "%";
			this.fxValue.text = this.model.fxVolume.ToString() + "%";
			Vector2 anchoredPosition = this.cursor.rectTransform.anchoredPosition;
			if (this.model.selection == AudioMenuModel.Selection.MUSIC_VOLUME)
			{
				// The three volume rows share an x and sit 100 units apart; BACK uses its own
				// position below them.
				anchoredPosition.x = -559f;
				anchoredPosition.y = 150f;
			}
			else if (this.model.selection == AudioMenuModel.Selection.AMBIENCE_VOLUME)
			{
				anchoredPosition.x = -559f;
				anchoredPosition.y = 50f;
			}
			else if (this.model.selection == AudioMenuModel.Selection.FX_VOLUME)
			{
				anchoredPosition.x = -559f;
				anchoredPosition.y = -50f;
			}
			else if (this.model.selection == AudioMenuModel.Selection.BACK)
			{
				anchoredPosition.x = -100f;
				anchoredPosition.y = -285f;
			}
			this.cursor.rectTransform.anchoredPosition = anchoredPosition;
		}

		private Image cursor;

		private AudioMenuModel model;

		private Text musicValue;

		private Text ambienceValue;

		private Text fxValue;
	}
}
