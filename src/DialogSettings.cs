using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings dialog: a title and one entry object per EnumCollection.SettingsType (each named
/// after its type), of which Preconfigure shows the listed ones. The music toggle writes the
/// sound setting.
/// </summary>
public class DialogSettings : BaseGameDialog
{
	public Text txtTitle;
	public Toggle toggleMusic;
	public GameObject[] entries;

	/// <summary>
	/// Called by the invite entry with this dialog's GameObject.
	/// </summary>
	public Action<GameObject> onBtnFBInvitedClicked;

	private BaseGameScene scene;
	private AudioClip backgroundMusic;

	public void Preconfigure(BaseGameScene ownerScene, AudioClip bgMusic, string title, List<EnumCollection.SettingsType> enabledEntries)
	{
		scene = ownerScene;
		backgroundMusic = bgMusic;
		if (txtTitle != null)
		{
			txtTitle.text = title;
		}
		if (entries != null)
		{
			for (int i = 0; i < entries.Length; i++)
			{
				if (entries[i] != null)
				{
					entries[i].SetActive(IsEntryShown(entries[i].name, enabledEntries));
				}
			}
		}
		if (toggleMusic != null)
		{
			toggleMusic.SetIsOnWithoutNotify(GameManager.IsSoundEnabled());
		}
	}

	/// <summary>
	/// The listed entries are shown.
	/// </summary>
	private static bool IsEntryShown(string entryName, List<EnumCollection.SettingsType> enabledEntries)
	{
		return enabledEntries != null && enabledEntries.Exists(type => type.ToString() == entryName);
	}

	/// <summary>
	/// The music toggle: stores the setting and turns the scene's music up or down.
	/// </summary>
	public void OnMusicToggled(bool isOn)
	{
		PlayerPrefs.SetInt(GameManager.KEY_SOUND_SETTING, isOn ? 1 : 0);
		PlayerPrefs.Save();
		if (scene == null)
		{
			return;
		}
		if (isOn && backgroundMusic != null && scene.musicSource != null && scene.musicSource.clip != backgroundMusic)
		{
			scene.musicSource.clip = backgroundMusic;
			scene.musicSource.Play();
		}
		scene.SetMusicVolume(1f);
	}

	public void OnInviteClicked()
	{
		if (onBtnFBInvitedClicked != null)
		{
			onBtnFBInvitedClicked(gameObject);
		}
	}

	/// <summary>
	/// The game version entry: the ROM language dialog, which closes itself when confirmed.
	/// </summary>
	public void OnGameVersionClicked()
	{
		GameManager.DIALOG_OPENER.OpenDialog(GameManager.mPrefabDialogGameVersion);
	}

	public void OnRestorePurchasesClicked()
	{
		if (GameSceneComponent != null)
		{
			GameSceneComponent.RestorePurchase();
		}
	}
}
