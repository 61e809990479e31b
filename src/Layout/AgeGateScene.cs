using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	/// <summary>
	/// The AgeGate scene: the birth-date panel over the (hidden) menu panel, whose Play button records
	/// the player's consent to the current legal reference, then goes on to the MainMenu scene.
	/// </summary>
	static void BuildAgeGate()
	{
		GameObject canvas = SceneCanvas();
		SceneOpener opener = Node<SceneOpener>("SceneOpener", canvas.transform);

		GameObject menu = Node("Menu", canvas.transform);
		MakeButton("btnPlay", menu.transform, () =>
		{
			GameConfigs.ConsentAccepted = true;
			GameConfigs.LegalReferenceUpdated = false;
			opener.OpenScene("MainMenu");
		}, "PLAY");
		menu.SetActive(false);

		AgeGate gate = Node<AgeGate>("AgeGate", canvas.transform);
		gate.mainMenu = menu;
		gate.mainAgeGateAnimator = gate.gameObject.AddComponent<Animator>();
		gate.lbDay = MakeInput("lbDay", gate.transform);
		gate.lbMonth = MakeInput("lbMonth", gate.transform);
		gate.lbYear = MakeInput("lbYear", gate.transform);
		MakeButton("btnAgeEnter", gate.transform, gate.OnBtnAgeEnterClicked, "ENTER");
	}

	/// <summary>The keypad age gate dialog prefab of the main menu (MainMenuScene.prefabAgeGate).</summary>
	static void BuildAgeGatePrefab(MainMenuScene scene)
	{
		scene.prefabAgeGate = EngineHost.BuildPrefab("AgeGateGG", root =>
		{
			AgeGateGG dialog = root.AddComponent<AgeGateGG>();
			Transform panel = Node("AgeGatePanel", root.transform).transform;
			dialog.inputField = Label("txtAge", panel);
			for (int i = 0; i <= 9; i++)
			{
				AgeGateKey key = MakeButton("btn" + i, panel, null, i.ToString()).gameObject.AddComponent<AgeGateKey>();
				key.dialog = dialog;
				key.digit = i;
				key.GetComponent<Button>().onClick.AddListener(key.OnClick);
			}
			MakeButton("btnx", panel, dialog.DeleteText, "DEL");
			MakeButton("btnEnter", panel, dialog.OnButtonOKClicked, "DONE");
			// A toggle flips on the click, then its button makes the pair exclusive.
			MakeToggle("maleToggle", panel).gameObject.AddComponent<Button>().onClick.AddListener(dialog.OnButtonMaleClicked);
			MakeToggle("femaleToggle", panel).gameObject.AddComponent<Button>().onClick.AddListener(dialog.OnButtonFemaleClicked);
			MakeButton("btnClose", root.transform, dialog.OnCloseButtonClicked, "X");
		}).GetComponent<AgeGateGG>();
	}
}

/// <summary>
/// A key of the keypad age gate: hands its digit to AgeGateGG.AddText, as the prefab's button call
/// with an int argument does in Unity.
/// </summary>
public class AgeGateKey : MonoBehaviour
{
	public AgeGateGG dialog;
	public int digit;

	public void OnClick()
	{
		dialog.AddText(digit);
	}
}
