using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Newsletter sign-up: OK hands the typed e-mail address to the callback and leaves the dialog open
/// (the caller closes it when the subscription went through). An empty address, or one without '@',
/// is refused and the invalid-address note is shown.
/// </summary>
public class DialogSubscribeNews : BaseGameDialog
{
	public InputField inputEmail;
	public GameObject goInvalidEmail;

	private Action<string> onSubscribe;

	internal void Setup(Action<string> subscribeAction)
	{
		onSubscribe = subscribeAction;
		if (goInvalidEmail != null)
		{
			goInvalidEmail.SetActive(false);
		}
	}

	public void OnOkClicked()
	{
		if (isClosed)
		{
			return;
		}
		string email = inputEmail != null && inputEmail.text != null ? inputEmail.text.Trim() : string.Empty;
		bool valid = email.Length > 0 && email.IndexOf('@') > 0 && email.IndexOf('@') < email.Length - 1;
		if (goInvalidEmail != null)
		{
			goInvalidEmail.SetActive(!valid);
		}
		if (!valid)
		{
			PhoenixDebug.Log("SUBSCRIBE", "refused e-mail address: '" + email + "'");
			return;
		}
		if (onSubscribe != null)
		{
			onSubscribe(email);
		}
	}
}
