/*
 * Holds two enums whose members take implicit values in declaration order, so inserting or
 * reordering members shifts all later values.
 */
using UnityEngine;

public class EnumCollection{

	public enum SettingsType{
		GameCenter,
		GooglePlus,
		Invite,
		CloudSave,
		RestorePurchases,
		Music,
		GraphicFilter,
		GraphicSetting,	// Card screen or Immersion screen
		ControlSettings, //tap or tilt
		GameVersion,
		Notification,
		Information,		//11
		SendMessage
	}

	public enum SubscribedTopic{
		Under_13, 
		Equal_Or_Greater_Than_13, 
		Payers, 
		Non_Payers, 
		App_Version	
	}
}
