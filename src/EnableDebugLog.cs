/*
 * Turns logging on only on every seventh click (7th, 14th, …); any other click, such as the 8th,
 * turns it off again.
 */
using UnityEngine;
using MyClasses;

public class EnableDebugLog : MonoBehaviour 
{
	private int count = 0;
	public void OnClick ()
	{
		count++;
		if (count % 7 == 0) {
			PhoenixDebug.Log ("ENABLE DEBUG LOG");
			MyLogger.ENABLE_LOG = true;
		} else {
			PhoenixDebug.Log ("disable debug log");
			MyLogger.ENABLE_LOG = false;
		}
	}
}
