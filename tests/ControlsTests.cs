/*
 * Drives the main menu through simulated clicks, key presses and console drags. It checks how the
 * remapping dialog changes ControllerConfig and writes controller_config.txt on close, how the
 * touch layout is saved through TouchMapping, and how ControlNavigationHandler selects and
 * highlights. The constructor resets the controller config, starts the MainMenu scene and waits
 * for the Controls button, so each test begins on a ready menu.
 */
using System.IO;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Button remapping, the touch layout and gamepad navigation, from the main menu.</summary>
public class ControlsTests : GameTest
{
	static string ConfigFile
	{
		get { return GameConfigs.SETTING_PATH + "/controller_config.txt"; }
	}

	public ControlsTests()
	{
		// Called with null before the scene starts; every test then expects the default mapping: A
		// on Action1, B on Action2, Z on RightBumper.
		ControllerConfig.Instance.Deserialize(null);
		GameConfigs.FirstLaunch = false;
		Start("MainMenu");
		Assert.True(RunUntil(() => GameObject.Find("Controls") != null, 5));
		EngineHost.Frame(0.1f);
	}

	static void Press(KeyCode key)
	{
		// Two 0.1 s frames follow each press, so both the press and its reaction have run before
		// the caller checks.
		InputHost.PressKey(key);
		EngineHost.Frame(0.1f);
		EngineHost.Frame(0.1f);
	}

	static DialogControlSettingGG OpenRemapping()
	{
		Click("Controls");
		return UnityEngine.Object.FindObjectOfType<DialogControlSettingGG>();
	}

	static string Message(Component dialog)
	{
		return dialog.transform.Find("Message_2").GetComponent<Text>().text;
	}

	static GameObject Selected
	{
		get { return EventSystemV2.ESV2.currentSelectedGameObject; }
	}

	static Transform Highlight(string button)
	{
		// A selected button gets a Highlight(Clone) child; null means that button is not
		// highlighted.
		return GameObject.Find(button).transform.Find("Highlight(Clone)");
	}

	[Fact]
	public void PickedButtonTakesTheGamepadControlAndIsSavedOnClose()
	{
		DialogControlSettingGG dialog = OpenRemapping();
		Click("ButtonA");
		Assert.Contains("You clicked on <color=#00FF00FF>A</color>. Current input is <color=#00FF00FF>Action1", Message(dialog));
		// JoystickButton3 arrives as Action4 on the Gamepad profile.
		Press(KeyCode.JoystickButton3);

		ControllerProfile profile = ControllerConfig.Instance.CurrentController;
		Assert.Equal("Gamepad", profile.Name);
		Assert.Equal(InputControlType.Action4, profile.A);
		Assert.Equal("Change input from <color=#00FF00FF>Action1</color> to <color=#00FF00FF>Action4</color>", Message(dialog));
		// Nothing is written until the dialog closes.
		Assert.False(File.Exists(ConfigFile));

		Click("Canvas/DialogControlSettingGG/Close");
		// The saved line starts with the profile name, followed by A, B and C in that order.
		Assert.StartsWith("Gamepad=Action4,Action2,Action3,", File.ReadAllText(ConfigFile));
	}

	[Fact]
	public void StickIsRefusedAndThePickKeptForTheNextPress()
	{
		DialogControlSettingGG dialog = OpenRemapping();
		Click("ButtonB");
		// JoystickButton8 is the left stick button, which is refused. B stays unchanged and the
		// pick stays open, so the next press sets B to Action3.
		Press(KeyCode.JoystickButton8);
		Assert.Contains("LeftStickButton</color> <color=#AA0000FF>is invalid input!", Message(dialog));
		Assert.Equal(InputControlType.Action2, ControllerConfig.Instance.CurrentController.B);

		Press(KeyCode.JoystickButton2);
		Assert.Equal(InputControlType.Action3, ControllerConfig.Instance.CurrentController.B);
	}

	[Fact]
	public void PressWithoutAPickChangesNothingAndSavesNothing()
	{
		DialogControlSettingGG dialog = OpenRemapping();
		Press(KeyCode.JoystickButton3);
		// Even after OnClickButton("Z"), the later press changes no mapping, and closing writes no
		// file.
		dialog.OnClickButton("Z");
		Press(KeyCode.JoystickButton3);

		Assert.Equal(InputControlType.Action1, ControllerConfig.Instance.CurrentController.A);
		Assert.Equal(InputControlType.RightBumper, ControllerConfig.Instance.CurrentController.Z);
		Click("Canvas/DialogControlSettingGG/Close");
		Assert.False(File.Exists(ConfigFile));
	}

	[Fact]
	public void PressFromAnotherDeviceChangesThatDevicesProfile()
	{
		OpenRemapping();
		Click("ButtonC");
		// The Backspace key comes from the keyboard, so it changes the Keyboard/Mouse profile's C
		// to Action2, not the gamepad's.
		Press(KeyCode.Backspace);
		Click("ButtonC");
		Press(KeyCode.JoystickButton4);
		Click("Canvas/DialogControlSettingGG/Close");

		string[] lines = File.ReadAllLines(ConfigFile);
		// The gamepad line comes first; the keyboard line may be anywhere after it.
		Assert.Equal("Gamepad=Action1,Action2,LeftBumper,Action4,LeftBumper,RightBumper,Start", lines[0]);
		Assert.Contains("Keyboard/Mouse=Action1,Action2,Action2,Action4,LeftBumper,RightBumper,Start", lines);
	}

	[Fact]
	public void TouchLayoutIsSavedOnCloseReadBackToTheSameItemsAndReset()
	{
		OpenRemapping();
		Click("DPad");
		DialogButtonCustomizeGG layout = UnityEngine.Object.FindObjectOfType<DialogButtonCustomizeGG>();
		CustomControlItem[] items = { layout.itemDpad, layout.itemBtnA, layout.itemBtnB, layout.itemBtnC };
		Vector3[] moved = new Vector3[4];
		for (int i = 0; i < 4; i++)
		{
			// Item i is dragged by 30(i+1), −20(i+1): button A (i = 1) moves 60, −40 from its
			// reset spot (1700, 200) to (1760, 160).
			Program.Execute("drag Canvas/DialogButtonCustomizeGG/" + items[i].name + " " + 30 * (i + 1) + " " + -20 * (i + 1), null);
			moved[i] = items[i].transform.position;
		}
		Assert.Equal(new Vector3(1760, 160, 0), moved[1]);
		Click("Canvas/DialogButtonCustomizeGG/Close");
		// Positions are saved as fractions of 1920×1080: 1760/1920 and 160/1080.
		Assert.Equal(new Vector2(moved[1].x / 1920f, moved[1].y / 1080f), TouchMapping.LoadTouchMap(TouchMapping.TOUCH_MAP.BUTTON_A));

		Click("DPad");
		layout = UnityEngine.Object.FindObjectOfType<DialogButtonCustomizeGG>();
		items = new[] { layout.itemDpad, layout.itemBtnA, layout.itemBtnB, layout.itemBtnC };
		for (int i = 0; i < 4; i++)
		{
			// Reopening places every item where it was saved.
			Assert.Equal(moved[i], items[i].transform.position);
		}

		Click("Reset");
		Assert.Equal(new Vector3(1700, 200, 0), layout.itemBtnA.transform.position);
		Click("Canvas/DialogButtonCustomizeGG/Close");
		// After Reset and close, B is saved at its default (1500, 260), again as a fraction of the
		// screen.
		Assert.Equal(new Vector2(1500 / 1920f, 260 / 1080f), TouchMapping.LoadTouchMap(TouchMapping.TOUCH_MAP.BUTTON_B));
	}

	[Fact]
	public void HighlightFollowsTheSelectionOfEachStateAndHidesForTouch()
	{
		Assert.Equal(Camera.main, ControlNavigationHandler.Instance.GetComponent<Canvas>().worldCamera);
		Assert.Null(Selected);
		// Nothing is selected at start, though Start is set as the first selection.
		Assert.Equal("Start", EventSystemV2.ESV2.firstSelectedGameObject.name);

		// The first DownArrow selects Start rather than moving past it, and plays the SELECT
		// sound.
		Press(KeyCode.DownArrow);
		Assert.Equal("Start", Selected.name);
		Assert.NotNull(Highlight("Start"));
		Assert.Contains("[Audio] SELECT", EngineHost.Log);
		Press(KeyCode.DownArrow);
		Assert.NotNull(Highlight("Settings"));

		OpenRemapping();
		// Opening the remapping dialog selects ButtonA, and the customize dialog selects Close.
		Assert.Equal("ButtonA", Selected.name);
		Press(KeyCode.DownArrow);
		Assert.NotNull(Highlight("Canvas/DialogControlSettingGG/ButtonB"));
		Click("DPad");
		Assert.Equal("Close", Selected.name);
		Click("Canvas/DialogButtonCustomizeGG/Close");
		Click("Canvas/DialogControlSettingGG/Close");
		// Closing both dialogs returns the selection to Start.
		Assert.Equal("Start", Selected.name);

		// A mouse click clears the selection and hides the handler's highlight.
		Press(KeyCode.Mouse0);
		Assert.Null(Selected);
		Assert.False(ControlNavigationHandler.Instance.transform.Find("Highlight(Clone)").gameObject.activeSelf);
	}

	[Fact]
	public void StateWithMinusOneClearsTheSelectionAndUnknownStateKeepsIt()
	{
		Press(KeyCode.DownArrow);
		GameObject state = GameLayout.Node("Game");
		GameLayout.MakeButton("Pause", state.transform);
		GameObject unknown = GameLayout.Node("NoSuchDialog");
		GameLayout.MakeButton("Ok", unknown.transform);

		// A state name the handler does not know keeps the current selection.
		ControlNavigationHandler.Instance.SetNewStateName(unknown);
		Assert.Equal("Start", Selected.name);
		ControlNavigationHandler.Instance.SetNewStateName(state);
		Assert.Null(Selected);
		Assert.Null(EventSystemV2.ESV2.firstSelectedGameObject);
	}

	[Fact]
	public void EmptyNavigationConfigTurnsTheHandlerOff()
	{
		string folder = Path.Combine(EngineHost.PersistentDataPath, "Resources");
		Directory.CreateDirectory(Path.Combine(folder, "Configs"));
		// An empty navigation config is placed in a separate Resources folder; finally restores
		// the default folder for later tests.
		File.WriteAllText(Path.Combine(folder, "Configs", "controlnavigationfile.json"), string.Empty);
		EngineHost.ResourcesFolder = folder;
		try
		{
			GameObject go = new GameObject("Navigation");
			go.AddComponent<ControlNavigationHandler>();
			// Adding the handler with that config deactivates its own GameObject.
			Assert.False(go.activeSelf);
		}
		finally
		{
			EngineHost.ResourcesFolder = null;
		}
	}
}
