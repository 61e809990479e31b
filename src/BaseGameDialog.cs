using System;
using UnityEngine;
using Zenject;

/// <summary>
/// Base of every dialog prefab. GameManager.DIALOG_OPENER instantiates the prefab under the scene's
/// canvas, pushes it on the scene's dialog stack and calls OnLoaded, then OnOpen. A closed dialog is
/// taken off the stack and destroyed; it is never reused.
/// </summary>
public class BaseGameDialog : MonoBehaviour
{
	/// <summary>
	/// Action passed to OnCloseClicked when the dialog is closed by the close button or the back key.
	/// </summary>
	public const string BUTTON_ACTION_CLOSE = "BUTTON_ACTION_CLOSE";

	/// <summary>
	/// Appended to the data given to OnOpen so that no open sound is played.
	/// </summary>
	public const string NO_SFX = "#NO_SFX";

	/// <summary>
	/// Data for OnCloseClicked that also closes every dialog beneath this one.
	/// </summary>
	public const string CLOSE_PREVIOUS_DIALOGS = "CLOSE_PREVIOUS_DIALOGS";

	[Inject]
	protected GameManager gameManager;

	/// <summary>
	/// Runs when the dialog is closed by its close button, the back key or OnCloseClicked, not when
	/// one of its own choices (OK, yes, no) closes it.
	/// </summary>
	public Action<string> closeAction;

	/// <summary>
	/// Runs with this dialog's GameObject in the same cases as closeAction.
	/// </summary>
	public Action<GameObject> onClosePopDialogAction;

	/// <summary>
	/// When set, closing this dialog (in any way) also closes the dialogs beneath it.
	/// </summary>
	public bool ClosePreviousDialogs = false;

	/// <summary>
	/// When false the hardware back key does not close this dialog.
	/// </summary>
	public bool CanBeClosedByPhysicalBackBtn = true;

	/// <summary>
	/// When false neither the back key nor a dialog above that closes its previous dialogs closes
	/// this one.
	/// </summary>
	public bool CanBeClosedIndirectly = true;

	// The scene whose stack holds this dialog; null until the opener pushed it.
	internal BaseGameScene ownerScene;
	internal bool isClosed = false;

	public GameManager GameManager
	{
		get
		{
			if (gameManager == null)
			{
				gameManager = FindObjectOfType<GameManager>();
			}
			return gameManager;
		}
	}

	/// <summary>
	/// The GameSceneComponent of the scene this dialog is on.
	/// </summary>
	public GameSceneComponent GameSceneComponent
	{
		get
		{
			BaseGameScene scene = Scene;
			return scene != null ? scene.GameSceneComponent : null;
		}
	}

	/// <summary>
	/// The scene that opened this dialog, else the first scene script among its parents, else the
	/// current scene.
	/// </summary>
	protected BaseGameScene Scene
	{
		get
		{
			if (ownerScene != null)
			{
				return ownerScene;
			}
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				BaseGameScene scene = t.GetComponent<BaseGameScene>();
				if (scene != null)
				{
					return scene;
				}
			}
			return GameManager != null ? GameManager.CurrentScene : null;
		}
	}

	/// <summary>
	/// Receives the data given to OpenDialog, before OnOpen.
	/// </summary>
	public virtual void OnLoaded(string data)
	{
	}

	/// <summary>
	/// Called once the dialog is on the stack; plays the open sound unless data contains NO_SFX.
	/// </summary>
	public virtual void OnOpen(string data)
	{
		if (data != null && data.Contains(NO_SFX))
		{
			return;
		}
		if (GameManager != null && GameManager.SOUND_ENABLE)
		{
			AudioController.PlaySfx(SFX_ID.OPEN);
		}
	}

	/// <summary>
	/// Called every frame while the dialog is open.
	/// </summary>
	public virtual void OnUpdateDialog()
	{
	}

	/// <summary>
	/// Called when the dialog closes, before it is destroyed.
	/// </summary>
	public virtual void OnClose(string data)
	{
	}

	/// <summary>
	/// Called when the dialog above this one has closed and this one is on top again.
	/// </summary>
	public virtual void OnBecomeForeground()
	{
	}

	/// <summary>
	/// Called when another dialog opens above this one.
	/// </summary>
	public virtual void OnBecomeBackground()
	{
	}

	/// <summary>
	/// Closes the dialog and runs closeAction(data) and onClosePopDialogAction.
	/// </summary>
	public void OnCloseClicked(string data)
	{
		if (isClosed)
		{
			return;
		}
		CloseDialog(data);
		if (closeAction != null)
		{
			closeAction(GetCloseActionData(data));
		}
		if (onClosePopDialogAction != null)
		{
			onClosePopDialogAction(gameObject);
		}
	}

	/// <summary>
	/// The close button: OnCloseClicked(BUTTON_ACTION_CLOSE).
	/// </summary>
	public void OnCloseButtonClicked()
	{
		OnCloseClicked(BUTTON_ACTION_CLOSE);
	}

	/// <summary>
	/// Closes the dialog as done, without the close callbacks.
	/// </summary>
	public void OnDoneClicked(string data)
	{
		CloseDialog(data);
	}

	/// <summary>
	/// The argument closeAction receives.
	/// </summary>
	protected virtual string GetCloseActionData(string data)
	{
		return data;
	}

	/// <summary>
	/// Takes the dialog off its scene's stack (with the dialogs beneath it when ClosePreviousDialogs
	/// is set or data is CLOSE_PREVIOUS_DIALOGS) and destroys it. No callbacks are run.
	/// </summary>
	protected void CloseDialog(string data)
	{
		if (isClosed)
		{
			return;
		}
		isClosed = true;
		PhoenixDebug.Log("DIALOG", "close " + name + " (" + data + ")");
		OnClose(data);
		if (ownerScene != null)
		{
			ownerScene.RemoveDialog(this, ClosePreviousDialogs || data == CLOSE_PREVIOUS_DIALOGS);
		}
		Destroy(gameObject);
	}

	internal void SetGameManager(GameManager manager)
	{
		if (gameManager == null)
		{
			gameManager = manager;
		}
	}

	/// <summary>
	/// Closes this dialog because a dialog above it closed its previous dialogs.
	/// </summary>
	internal void CloseIndirectly()
	{
		if (isClosed)
		{
			return;
		}
		isClosed = true;
		OnClose(BUTTON_ACTION_CLOSE);
		Destroy(gameObject);
	}
}
