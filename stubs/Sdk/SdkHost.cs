// Host-side helper with no real counterpart: puts every SDK and Android stand-in back to its start
// state (for tests, after EngineHost.Reset). The container keeps its engine hook; its bindings go.
using UnityEngine;

public static class SdkHost
{
	public static void Reset()
	{
		Zenject.StubContainer.Clear();
		AndroidDevice.Reset();
		MoPubAndroid.HostReset();
		OnePF.OpenIAB.HostReset();
		AppsFlyer.HostReset();
		InControl.InputManager.HostReset();
		GooglePlayGames.PlayGamesPlatform.HostReset();
		Facebook.Unity.FB.HostReset();
		TouchPressureHelper.HostVibrations.Clear();
		PTXPromo.m_fullScreenPlacement = null;
		MediaPlayerCtrl.HostClipSeconds = 1f;
	}
}
