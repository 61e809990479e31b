/*
 * Blocks the main menu until the player enters a birth date that works out to an age of at least
 * four, then remembers the pass in PlayerPrefs. Start skips the gate when the stored flag is
 * already set. Otherwise OnBtnAgeEnterClicked parses the three fields and checks the date with
 * IsValidDate before building it. It then either stores the date, opens the menu and plays the
 * close animation, or clears the fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AgeGate : MonoBehaviour
{
    public GameObject mainMenu;
    private const string key_age_avaliable = "key_age_avaliable";
    private const string key_age_day = "key_age_day";
    private const string key_age_month = "key_age_month";
    private const string key_age_year = "key_age_year";
    public InputField lbDay;
    public InputField lbMonth;
    public InputField lbYear;
    public Animator mainAgeGateAnimator;
    /// <summary>
    /// Stored as an int because PlayerPrefs has no bool; any positive value reads as true and a
    /// missing key as false.
    /// </summary>
    public static bool IsAgeAvaliable
    {
        get { return PlayerPrefs.GetInt(key_age_avaliable, 0) > 0; }
        set
        {
            PlayerPrefs.SetInt(key_age_avaliable, value ? 1 : 0);
        }
    }

    // Use this for initialization
    void Start()
    {

        if (IsAgeAvaliable)
        {
            gameObject.SetActive(false);
            mainMenu.SetActive(true);
        }
    }
    void SetActiveFalse()
    {
        gameObject.SetActive(false);
    }

    public void OnBtnAgeEnterClicked()
    {
        bool VALID_AGE = false;
        int iDay = 0, iMonth = 0, iYear = 0;
        // IsValidDate runs last so the DateTime constructor below never gets an out-of-range day
        // or month, which would throw.
        if (Int32.TryParse(lbDay.text, out iDay)
            && Int32.TryParse(lbMonth.text, out iMonth)
            && Int32.TryParse(lbYear.text, out iYear)
            && IsValidDate(iYear, iMonth, iDay))
        {
            DateTime selectedDay = new DateTime(iYear, iMonth, iDay);
            int NumOfDay = (int)(DateTime.Now - selectedDay).TotalDays;
            // Whole years come from integer division of days, with no leap-day correction: 1500
            // days gives 4 and passes, 1459 gives 3 and fails. A future date gives a negative day
            // count and also fails.
            int age = NumOfDay / 365;
            if (age >= 4)
            {
                VALID_AGE = true;
            }
        }
        if (VALID_AGE)
        {
            PlayerPrefs.SetInt(key_age_day, iDay);
            PlayerPrefs.SetInt(key_age_month, iMonth);
            PlayerPrefs.SetInt(key_age_year, iYear);
            IsAgeAvaliable = true;
            mainMenu.SetActive(true);
            mainAgeGateAnimator.Play("Close");
            // Deactivation waits 0.3 s so the Close animation can start before the object is
            // switched off.
            Invoke("SetActiveFalse", 0.3f);

        }
        else
        {
            PhoenixDebug.Log("clear");
            lbDay.text = string.Empty;
            lbMonth.text = string.Empty;
            lbYear.text = string.Empty;
        }
    }
    public bool IsValidDate(int year, int month, int day)
    {
        if (year < DateTime.MinValue.Year || year > DateTime.MaxValue.Year)
            return false;
        if (month < 1 || month > 12)
            return false;
        if (day <= 0 || day > DateTime.DaysInMonth(year, month))
            return false;

        return true;

    }
}
