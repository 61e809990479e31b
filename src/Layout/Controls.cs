/*
 * Builds, through EngineHost.BuildPrefab, the navigation highlight and the control dialog prefabs,
 * and wires them into ControlNavigationHandler, GameCore's event system and audio, and
 * MainMenuScene. BuildNavigation needs EventSystemV2 and AudioController on the handler or one of
 * its parents.
 */
using System.Reflection;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	/// <summary>The navigation highlight of ControlNavigationHandler on GameCore, the input module that
	/// moves the selection, and the UI sounds (blank clips, by SFX_ID).</summary>
	static void BuildNavigation(ControlNavigationHandler handler)
	{
		GameObject highlight = EngineHost.BuildPrefab("Highlight", go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<Image>();
		});
		// The field is private, so it is set by reflection; the name must match it exactly or
		// GetField returns null and SetValue throws.
		typeof(ControlNavigationHandler).GetField("perfabHighlight", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(handler, highlight);
		handler.GetComponentInParent<EventSystemV2>().gameObject.AddComponent<InControl.InControlInputModule>();
		// The clips are looked up by SFX_ID, so their order in this array is what ties each name
		// to its sound.
		handler.GetComponentInParent<AudioController>().sfxClips = new AudioClip[] { BlankClip("Select"), BlankClip("Open"), BlankClip("Close"), BlankClip("Pop") };
	}

	/// <summary>The menu's control dialog prefabs (prefabDialogControl, prefabDialogControllerMapping):
	/// both are the remapping dialog, whose D-pad button opens the touch layout editor.</summary>
	static void BuildControlPrefabs(MainMenuScene scene)
	{
		// Built first so the control dialog below can refer to it.
		DialogButtonCustomizeGG customize = EngineHost.BuildPrefab("DialogButtonCustomizeGG", root =>
		{
			root.AddComponent<RectTransform>();
			DialogButtonCustomizeGG dialog = root.AddComponent<DialogButtonCustomizeGG>();
			dialog.itemDpad = ControlItem("Dpad", root.transform, 240, 240);
			dialog.itemBtnA = ControlItem("ButtonA", root.transform, 1700, 200);
			dialog.itemBtnB = ControlItem("ButtonB", root.transform, 1500, 260);
			dialog.itemBtnC = ControlItem("ButtonC", root.transform, 1700, 400);
			MakeButton("Reset", root.transform, dialog.OnResetMappingBtnClick, "RESET");
			MakeButton("Close", root.transform, dialog.OnCloseButtonClicked, "X");
		}).GetComponent<DialogButtonCustomizeGG>();

		scene.prefabDialogControl = EngineHost.BuildPrefab("DialogControlSettingGG", root =>
		{
			root.AddComponent<RectTransform>();
			DialogControlSettingGG dialog = root.AddComponent<DialogControlSettingGG>();
			Label("Message_2", root.transform);
			foreach (string name in new[] { "A", "B", "C", "Start" })
			{
				// The button's name is stored as a persistent string argument, so each button
				// calls OnClickButton with its own "A", "B", "C" or "Start".
				UnityEventTools.AddStringPersistentListener(MakeButton("Button" + name, root.transform, null, name).onClick, dialog.OnClickButton, name);
			}
			MakeButton("DPad", root.transform, dialog.OnClickDPad, "D-PAD");
			MakeButton("Close", root.transform, dialog.OnCloseButtonClicked, "X");
			dialog.prefabCtlCustomizeGG = customize;
		}).GetComponent<DialogControlSettingGG>();
		// Both fields hold the same prefab object.
		scene.prefabDialogControllerMapping = scene.prefabDialogControl;
	}

	static CustomControlItem ControlItem(string name, Transform parent, float x, float y)
	{
		CustomControlItem item = Node<CustomControlItem>(name, parent);
		item.gameObject.AddComponent<Image>();
		// The position is local to the dialog root.
		item.transform.localPosition = new Vector3(x, y, 0);
		return item;
	}
}
