using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

/// <summary>
/// Base of the scene scripts. It sits on the scene's root canvas (the object tagged "Canvas") and
/// keeps the stack of open dialogs: the scene is in the foreground while no dialog is open.
/// </summary>
public class BaseGameScene : MonoBehaviour
{
	[Inject]
	protected GameManager gameManager;

	[Inject]
	protected ISceneController sceneController;

	public Canvas canvas;
	public AudioSource musicSource;
	public AudioSource sfxSource;

	/// <summary>
	/// Open dialogs, the top one last.
	/// </summary>
	public List<BaseGameDialog> dStack = new List<BaseGameDialog>();

	/// <summary>
	/// True from the moment the force-update dialog is asked for, so it is not opened twice.
	/// </summary>
	public bool isCallingShowDialogUpdate = false;
	public BaseGameDialog dialogForceUpdateNewVersion;

	private bool isInBackground = false;
	// The top dialog as last reported; null while the scene is on top or an open is in progress.
	private BaseGameDialog lastTop;

	public GameSceneComponent GameSceneComponent { get; set; }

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

	public bool IsForeground
	{
		get { return TopDialog == null; }
	}

	internal BaseGameDialog TopDialog
	{
		get
		{
			dStack.RemoveAll(d => d == null);
			return dStack.Count > 0 ? dStack[dStack.Count - 1] : null;
		}
	}

	protected virtual void Awake()
	{
		if (canvas == null)
		{
			canvas = GetComponent<Canvas>();
		}
		if (sceneController == null)
		{
			sceneController = FindObjectOfType<SceneController>();
		}
		if (GameManager != null)
		{
			GameManager.CurrentScene = this;
		}
	}

	/// <summary>
	/// Closes the top dialog when there is one.
	/// </summary>
	public virtual void OnBackButtonPressed()
	{
		if (!IsForeground)
		{
			CloseCurrentDialog(BaseGameDialog.BUTTON_ACTION_CLOSE);
		}
	}

	/// <summary>
	/// Called when the last open dialog has closed.
	/// </summary>
	public virtual void OnBecomeForeground()
	{
	}

	/// <summary>
	/// Called when a dialog opens over the scene, before the dialog is created.
	/// </summary>
	public virtual void OnBecomeBackground()
	{
	}

	/// <summary>
	/// Closes the top dialog with the given action, unless it refuses to be closed by the back key.
	/// </summary>
	public void CloseCurrentDialog(string action)
	{
		BaseGameDialog top = TopDialog;
		if (top != null && top.CanBeClosedByPhysicalBackBtn && top.CanBeClosedIndirectly)
		{
			top.OnCloseClicked(action);
		}
	}

	public void CallActionDelay(Action action, float delaySeconds)
	{
		StartCoroutine(CallActionDelayRoutine(action, delaySeconds));
	}

	private IEnumerator CallActionDelayRoutine(Action action, float delaySeconds)
	{
		yield return new WaitForSeconds(delaySeconds);
		if (action != null)
		{
			action();
		}
	}

	public void PlaySfx(AudioClip clip)
	{
		if (clip == null || sfxSource == null || !GameManager.IsSoundEnabled())
		{
			return;
		}
		sfxSource.clip = clip;
		sfxSource.Play();
	}

	/// <summary>
	/// Sets the background music volume; the music stays silent while sound is off.
	/// </summary>
	public void SetMusicVolume(float volume)
	{
		if (musicSource != null)
		{
			musicSource.volume = GameManager.IsSoundEnabled() ? volume : 0f;
		}
	}

	public void StopMusic()
	{
		if (musicSource != null)
		{
			musicSource.Stop();
		}
	}

	/// <summary>
	/// Opens the force-update dialog once the game manager is there.
	/// </summary>
	public IEnumerator ShowDialogUpdateNewVersion()
	{
		isCallingShowDialogUpdate = true;
		while (GameManager == null)
		{
			yield return null;
		}
		dialogForceUpdateNewVersion = GameManager.CreateForceUpdateDialog();
	}

	#region dialog stack

	/// <summary>
	/// Called by the opener before a dialog is created: the scene, or the dialog on top, goes to
	/// the background.
	/// </summary>
	internal void BeforeDialogOpen()
	{
		BaseGameDialog top = TopDialog;
		lastTop = null;
		if (top != null)
		{
			top.OnBecomeBackground();
		}
		else if (!isInBackground)
		{
			isInBackground = true;
			OnBecomeBackground();
		}
	}

	/// <summary>
	/// Called by the opener when it is done with a dialog (which may have closed itself already).
	/// </summary>
	internal void AfterDialogOpen(BaseGameDialog dialog)
	{
		if (dialog != null && !dialog.isClosed && TopDialog == dialog)
		{
			lastTop = dialog;
			SetNavigationState(dialog.gameObject);
		}
		else
		{
			RefreshTop();
		}
	}

	/// <summary>
	/// Takes a closing dialog off the stack, and the dialogs beneath it when asked (those that may
	/// be closed indirectly).
	/// </summary>
	internal void RemoveDialog(BaseGameDialog dialog, bool closeBeneath)
	{
		int index = dStack.IndexOf(dialog);
		if (index < 0)
		{
			return;
		}
		dStack.RemoveAt(index);
		if (closeBeneath)
		{
			for (int i = index - 1; i >= 0; i--)
			{
				BaseGameDialog below = dStack[i];
				if (below == null || below.CanBeClosedIndirectly)
				{
					dStack.RemoveAt(i);
					if (below != null)
					{
						below.CloseIndirectly();
					}
				}
			}
		}
		RefreshTop();
	}

	/// <summary>
	/// Tells the new top (a dialog, or the scene when none is left) that it is in front.
	/// </summary>
	private void RefreshTop()
	{
		BaseGameDialog top = TopDialog;
		if (top == null)
		{
			lastTop = null;
			if (isInBackground)
			{
				isInBackground = false;
				OnBecomeForeground();
			}
			SetNavigationState(gameObject);
		}
		else if (top != lastTop)
		{
			lastTop = top;
			top.OnBecomeForeground();
			SetNavigationState(top.gameObject);
		}
	}

	/// <summary>
	/// Runs OnUpdateDialog on every open dialog; the game manager calls it each frame.
	/// </summary>
	internal void UpdateDialogs()
	{
		BaseGameDialog[] dialogs = dStack.ToArray();
		for (int i = 0; i < dialogs.Length; i++)
		{
			if (dialogs[i] != null && !dialogs[i].isClosed)
			{
				dialogs[i].OnUpdateDialog();
			}
		}
	}

	/// <summary>
	/// Tells the navigation handler which state is in front now.
	/// </summary>
	internal void RefreshNavigation()
	{
		BaseGameDialog top = TopDialog;
		SetNavigationState(top != null ? top.gameObject : gameObject);
	}

	private void SetNavigationState(GameObject state)
	{
		if (ControlNavigationHandler.Instance != null)
		{
			ControlNavigationHandler.Instance.SetNewStateName(state);
		}
	}

	internal void SetGameManager(GameManager manager)
	{
		if (gameManager == null)
		{
			gameManager = manager;
		}
	}

	internal void PushDialog(BaseGameDialog dialog)
	{
		dialog.ownerScene = this;
		dStack.Add(dialog);
	}

	#endregion
}
