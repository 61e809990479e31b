/*
 * Lets the player pick the game's ROM language. The first time the dialog is enabled, one button
 * per entry of GameConfigs.romLanguages is cloned from a template, with a tick on the saved
 * language. OnLanguageSelected moves the tick and the current index. Done asks for confirmation
 * when the pick differs from the saved one. Confirming stores the code and hands the data on to
 * confirmAction, or to OnDoneClicked when none is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MyClasses;
using System;

public class DialogSelectGameVersion : BaseGameDialog
{
    public Dropdown romLanguages;
    public GameObject templateBtn;
    public GameObject container;

    public Action<string> confirmAction;

    /// <summary>
    /// The two indices start at different values, so if no language matches the saved code, Done
    /// still asks for confirmation (-2 versus -1).
    /// </summary>
    private int currentLanguageIndex = -1;
    private int previousLanguageIndex = -2;
    private List<LanguageButton> buttonList = new List<LanguageButton>();
    // The data the dialog was opened with ("skip_ads" after the store review), handed to confirmAction.
    private string openData = "";

    public override void OnLoaded(string data)
    {
        openData = data;
    }

    void OnEnable()
    {
        // Buttons are built only once and reused on later enables. The template is hidden after
        // cloning so it does not show as an extra entry.
        if (buttonList.Count < 1)
        {
            for (int i = 0; i < GameConfigs.romLanguages.Length; i ++)
            {
                GameObject btn = GameObject.Instantiate(templateBtn, Vector3.zero, Quaternion.identity);
                btn.transform.SetParent(container.transform);
                btn.transform.localScale = Vector3.one;
                btn.transform.localPosition = Vector3.zero;
                btn.GetComponentInChildren<Text>().text = GameConfigs.GetLanguage(GameConfigs.romLanguages[i], true);

                LanguageButton lb = btn.GetComponent<LanguageButton>();
                // Each button keeps its list position, the same index buttonList uses, which
                // OnLanguageSelected relies on to tick the right entry.
                lb.index = i;
                lb.languageCode = GameConfigs.romLanguages[i];
                lb.languageName = GameConfigs.GetLanguage(GameConfigs.romLanguages[i], false);

                // Case-insensitive match against the saved code; the matching entry becomes both
                // the saved and the current selection.
                bool matched = GameConfigs.ROMLanguageCode.ToLower().Equals(GameConfigs.romLanguages[i].ToLower());

                if (matched)
                {
                    previousLanguageIndex = currentLanguageIndex = i;
                }
                PhoenixDebug.LogErrorFormat("ROM", "previousLanguageIndex = {0} currentLanguageIndex = {1} savedLanguageCode = {2}", previousLanguageIndex, currentLanguageIndex, GameConfigs.ROMLanguageCode);

                lb.tick.SetActive(GameConfigs.ROMLanguageCode.ToLower().Equals(GameConfigs.romLanguages[i].ToLower()));

                buttonList.Add(lb);
            }

            templateBtn.SetActive(false);
        }
    }

    public void OnBtnDonePressed()
    {
        if (previousLanguageIndex != currentLanguageIndex)
        {
            string yesText = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_YES");
            string noText = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_NO");

            string title = MyLocalizationManager.LoadKey("_MULTI_GAME_VERSION_NOTICE");
            string msg = MyLocalizationManager.LoadKey("_MULTI_GAME_VERSION_CONTENT");

            // openData is passed as the yes/no dialog's data, so it travels on to OnConfirm.
            this.GameManager.CreateYesNoDialog(openData, title, msg, yesText, noText, OnConfirm, OnReject);
        }
        else
        {
            OnConfirm(openData);
        }
    }

    public void OnLanguageSelected(int index)
    {
        this.currentLanguageIndex = index;

        for (int i = 0; i < buttonList.Count; i ++)
        {
            buttonList[i].tick.SetActive(i == currentLanguageIndex);
        }
    }

    public void OnConfirm(string data = "")
    {
        // With no language in the list picked, the saved one stays.
        if (currentLanguageIndex >= 0)
        {
            GameManager.MainMenuScene.ChangeRomLanguage(GameConfigs.romLanguages[currentLanguageIndex]);
            // Stored in upper case; OnEnable compares case-insensitively, so the code still
            // matches next time.
            GameConfigs.ROMLanguageCode = GameConfigs.romLanguages[currentLanguageIndex].ToUpper();
        }

        // Forwards the data to the caller's action; with no action set, it falls back to
        // OnDoneClicked with the same data.
        if (confirmAction != null)
        {
            confirmAction(data);
        }
        else
        {
            OnDoneClicked(data);
        }
    }

    public void OnReject(string data = "")
    {

    }
}
