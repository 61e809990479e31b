/*
 * Shows a two-choice prompt. Setup stores one data string that is passed to every callback. Yes
 * and no each run their own action with it, then close the dialog unless Setup turned closing off
 * for that button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two-button dialog. Yes runs yesAction(data), no runs noAction(data); the close button and the back
/// key run closeAction(data).
/// </summary>
public class Dialog2Buttons : BaseGameDialog
{
	public Text txtTitle;
	public Text txtContent;
	public Text txtYes;
	public Text txtNo;
	public GameObject goButtonClose;

	public Action<string> yesAction;
	public Action<string> noAction;

	private string data;
	/// <summary>
	/// Both flags default to true, so a dialog that never gets Setup closes after either button.
	/// </summary>
	private bool closeOnYes = true;
	private bool closeOnNo = true;

	internal void Setup(string dialogData, string title, string content, string yesText, string noText,
		Action<string> onYes, Action<string> onNo, bool closeAfterYes, bool closeAfterNo, Action<string> onClose, bool canBeClosed)
	{
		data = dialogData;
		SetText(txtTitle, title);
		SetText(txtContent, content);
		SetText(txtYes, yesText);
		SetText(txtNo, noText);
		yesAction = onYes;
		noAction = onNo;
		closeOnYes = closeAfterYes;
		closeOnNo = closeAfterNo;
		closeAction = onClose;
		CanBeClosedIndirectly = canBeClosed;
		if (goButtonClose != null)
		{
			goButtonClose.SetActive(canBeClosed);
		}
	}

	public void OnYesClicked()
	{
		// Clicks that arrive after the dialog is closed are ignored, so the yes action does not
		// run after the close.
		if (isClosed)
		{
			return;
		}
		if (yesAction != null)
		{
			yesAction(data);
		}
		if (closeOnYes)
		{
			CloseDialog(data);
		}
	}

	public void OnNoClicked()
	{
		if (isClosed)
		{
			return;
		}
		if (noAction != null)
		{
			noAction(data);
		}
		if (closeOnNo)
		{
			CloseDialog(data);
		}
	}

	/// <summary>
	/// The close button and back key pass their own data, which is dropped here, so closeAction
	/// always receives the data string given to Setup.
	/// </summary>
	protected override string GetCloseActionData(string closeData)
	{
		return data;
	}

	private static void SetText(Text field, string value)
	{
		if (field != null)
		{
			field.text = value;
		}
	}
}
