using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "Processing..." spinner with a message and an optional button (hidden while a purchase runs).
/// </summary>
public class DialogLoading : BaseGameDialog
{
	public Text txtMessage;
	public GameObject goButton;

	internal void SetMessage(string message)
	{
		if (txtMessage != null)
		{
			txtMessage.text = message;
		}
	}

	/// <summary>
	/// Closes the spinner.
	/// </summary>
	public void FinishedLoading(string data = "")
	{
		CloseDialog(data);
	}

	public void SetActiveButton(bool active)
	{
		if (goButton != null)
		{
			goButton.SetActive(active);
		}
	}

	public override void OnClose(string data)
	{
		base.OnClose(data);
		if (GameManager.mLoadingDialog == this)
		{
			GameManager.mLoadingDialog = null;
		}
	}
}
