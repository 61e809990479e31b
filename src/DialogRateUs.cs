using System;

/// <summary>
/// The rate-us prompt. Rate, feedback and later each run their action and close it; the close button
/// and the back key run onClosePopDialogAction instead.
/// </summary>
public class DialogRateUs : BaseGameDialog
{
	private Action<string> onRate;
	private Action<string> onFeedback;
	private Action<string> onLater;

	internal void Setup(Action<string> rateAction, Action<string> feedbackAction, Action<string> laterAction)
	{
		onRate = rateAction;
		onFeedback = feedbackAction;
		onLater = laterAction;
	}

	public void OnRateClicked()
	{
		Choose(onRate);
	}

	public void OnFeedbackClicked()
	{
		Choose(onFeedback);
	}

	public void OnLaterClicked()
	{
		Choose(onLater);
	}

	private void Choose(Action<string> action)
	{
		if (isClosed)
		{
			return;
		}
		if (action != null)
		{
			action(null);
		}
		CloseDialog(string.Empty);
	}
}
