/*
 * Shows a one-button message. Setup stores the texts, the confirm callback and one data string,
 * which OK and the indirect ways of closing both hand on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One-button message dialog. OK runs confirmAction(confirmData) and closes it; the close button and
/// the back key run closeAction(confirmData).
/// </summary>
public class DialogConfirmation : BaseGameDialog
{
	public Text txtTitle;
	public Text txtContent;
	public GameObject goButtonClose;

	public Action<string> confirmAction;
	public string confirmData;

	internal void Setup(string title, string content, Action<string> onConfirm, string data, bool canBeClosed)
	{
		if (txtTitle != null)
		{
			txtTitle.text = title;
		}
		if (txtContent != null)
		{
			txtContent.text = content;
		}
		confirmAction = onConfirm;
		confirmData = data;
		// The back key and the close button's visibility both follow the same canBeClosed flag.
		CanBeClosedIndirectly = canBeClosed;
		if (goButtonClose != null)
		{
			goButtonClose.SetActive(canBeClosed);
		}
	}

	public void OnOkClicked()
	{
		if (isClosed)
		{
			return;
		}
		if (confirmAction != null)
		{
			confirmAction(confirmData);
		}
		CloseDialog(confirmData);
	}

	/// <summary>
	/// The caller's data is used only when confirmData is null; an empty string from Setup still
	/// wins.
	/// </summary>
	protected override string GetCloseActionData(string data)
	{
		return confirmData != null ? confirmData : data;
	}
}
