/*
 * Remaps physical controller inputs to the game's A, B, C and Start actions. While the dialog is
 * enabled, GameInputController runs in mapping mode and passes devices to UpdateControl.
 * OnClickButton picks the action to rebind, and the next valid press rebinds it. OnDisable leaves
 * mapping mode and saves the configuration only if something changed. Update repeats the mapping
 * setup once per opening after the account is seen as authenticated.
 */
using InControl;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogControlSettingGG : BaseGameDialog
{
    public GameInputController mInputController;
    public AccountManager mAccountManager;
    public DialogButtonCustomizeGG prefabCtlCustomizeGG;

    private Text mMessage;

    private bool mIsCheckLogin;
    private bool mIsButtonChanged;
    private string mCurrentButton;

    private void Awake()
    {
        mMessage = MyClasses.MyUtilities.FindObject(gameObject, "Message_2").GetComponent<Text>();
        mAccountManager = AccountManager.Instance;
        mInputController = GameInputController.Instance;
    }

    /// <summary>
    /// Each opening resets the per-session flags, so an earlier selection or change does not carry
    /// over.
    /// </summary>
    private void OnEnable()
    {
        mInputController.enabled = true;
        mInputController.SetMappingMode(UpdateControl);
        mMessage.text = "Tap button A/B/C to set input";

        mIsButtonChanged = false;
        mIsCheckLogin = false;
        mCurrentButton = null;
    }

    private void OnDisable()
    {
        mInputController.enabled = false;
        mInputController.SetMappingMode(null);

        // Closing without a rebind saves nothing.
        if (mIsButtonChanged)
        {
            mAccountManager.SaveControllerConfig();
        }
    }

    private void Update()
    {
        // Runs once per opening, on the first frame the account is authenticated, and re-enters
        // mapping mode with the prompt text reset.
        if (!mIsCheckLogin && mAccountManager.IsAuthenticated == true)
        {
            mIsCheckLogin = true;
            mInputController.enabled = true;
            mInputController.SetMappingMode(UpdateControl);
            mMessage.text = "Tap button A/B/C to set input";
        }
    }

    /// <summary>
    /// Does nothing until OnClickButton has chosen an action. It then scans every InputControlType
    /// on the device and binds the first pressed one in enum order. Before that, it switches
    /// ControllerConfig to this device if its name differs from the current controller.
    /// </summary>
    private void UpdateControl(int playerIndex, InputDevice inputDevice)
    {
        if (mCurrentButton == null)
        {
            return;
        }

        foreach (InputControlType control in Enum.GetValues(typeof(InputControlType)))
        {
            if (inputDevice.GetControl(control).WasPressed)
            {
                if (inputDevice.Name != ControllerConfig.Instance.CurrentController.Name)
                {
                    ControllerConfig.Instance.SetController(inputDevice.Name);
                }

                Debug.LogError("[Control] press " + control + "(" + (int)control + ")");
                // Sticks and d-pad directions are refused by name. The selection stays and the
                // scan continues, so another control pressed in the same frame, or a later press,
                // can still be bound.
                if (control.ToString().Contains("Stick") || control.ToString().Contains("DPad"))
                {
                    mMessage.text = "<color=#00FF00FF>" + control + "</color> <color=#AA0000FF>is invalid input! Please choose another key!</color>";
                }
                else
                {
                    // The message shows the old binding, read before the assignment, followed by
                    // the new one.
                    mMessage.text = "Change input from <color=#00FF00FF>";

                    if (mCurrentButton == "A")
                    {
                        mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.A;
                        mAccountManager.ControllerConfigManager.CurrentController.A = control;
                    }
                    else if (mCurrentButton == "B")
                    {
                        mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.B;
                        mAccountManager.ControllerConfigManager.CurrentController.B = control;
                    }
                    else if (mCurrentButton == "C")
                    {
                        mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.C;
                        mAccountManager.ControllerConfigManager.CurrentController.C = control;
                    }
                    else if (mCurrentButton == "Start")
                    {
                        mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.Start;
                        mAccountManager.ControllerConfigManager.CurrentController.Start = control;
                    }
                    else if (mCurrentButton == "X")
                    {
                        mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.X;
                        mAccountManager.ControllerConfigManager.CurrentController.X = control;
                    }
                    else if (mCurrentButton == "Y")
                    {
                        mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.Y;
                        mAccountManager.ControllerConfigManager.CurrentController.Y = control;
                    }
                    else if (mCurrentButton == "Z")
                    {
                        mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.Z;
                        mAccountManager.ControllerConfigManager.CurrentController.Z = control;
                    }

                    mMessage.text += "</color> to <color=#00FF00FF>" + control + "</color>";
                    mIsButtonChanged = true;

                    // Clearing the selection and leaving the loop means one press changes one binding.
                    mCurrentButton = null;
                    break;
                }
            }
        }
    }

    #region button method
    /// <summary>
    /// Opens the position editor for the on-screen d-pad and buttons from the prefab.
    /// </summary>
    public void OnClickDPad()
    {
        gameManager.DIALOG_OPENER.OpenDialog(prefabCtlCustomizeGG, null);
    }

    /// <summary>
    /// Selects the action for the next press and shows its current binding. Only A, B, C and Start
    /// are accepted; any other name, X, Y and Z included, clears the selection and leaves the
    /// message as it was.
    /// </summary>
    public void OnClickButton(string button)
    {
        mCurrentButton = button;
        string message = "You clicked on <color=#00FF00FF>" + button + "</color>. Current input is <color=#00FF00FF>";

        if(button == "A")
        {
            message += mAccountManager.ControllerConfigManager.CurrentController.A;
        }
        else if(button == "B")
        {
            message += mAccountManager.ControllerConfigManager.CurrentController.B;
        }
        else if (button == "C")
        {
            message += mAccountManager.ControllerConfigManager.CurrentController.C;
        }
        else if (button == "Start")
        {
            message += mAccountManager.ControllerConfigManager.CurrentController.Start;
        }
        else
        {
            mCurrentButton = null;
            return;
        }

        message += "</color>.\nPress a key on your device to change input.";
        mMessage.text = message;

        

    }
    #endregion
}
