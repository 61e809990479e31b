using System.IO;
using UnityEngine;

/// <summary>
/// The save slots of the game: one file a slot under persistentDataPath/Saves. Slot -1 is the
/// local save kept for a reconnect.
/// </summary>
public class GameSave
{
	public const int MAX_SLOTS = 10;
	private const string SAVE_FOLDER = "Saves";

	private static GameSave instance;

	public static GameSave Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameSave();
			}
			return instance;
		}
	}

	/// <summary>
	/// Language code of the ROM that the save belongs to; sent with cloud saves.
	/// </summary>
	public string CurrentSaveLanguage;

	/// <summary>
	/// Whether cheats were used in the current game; sent with cloud saves.
	/// </summary>
	public bool CheatEnabled = false;

	/// <summary>
	/// The save file that the next game loads; null starts a new game.
	/// </summary>
	public string CurFilePath;

	private GameSave()
	{
		CurrentSaveLanguage = GameConfigs.ROMLanguageCode;
	}

	private static string SaveFolder
	{
		get { return Application.persistentDataPath + "/" + SAVE_FOLDER; }
	}

	public string GetSlotPath(int slot)
	{
		if (slot < 0)
		{
			return SaveFolder + "/reconnect.sav";
		}
		return SaveFolder + "/slot_" + slot + ".sav";
	}

	/// <summary>
	/// The number of slots (0 to MAX_SLOTS - 1) that hold a save.
	/// </summary>
	public int CountSave
	{
		get
		{
			int count = 0;
			for (int i = 0; i < MAX_SLOTS; i++)
			{
				if (File.Exists(GetSlotPath(i)))
				{
					count++;
				}
			}
			return count;
		}
	}

	public void Delete(int slot)
	{
		string path = GetSlotPath(slot);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		if (CurFilePath == path)
		{
			CurFilePath = null;
		}
	}
}
