/*
 * Scene singleton that checks device reachability once per real-time second and tells
 * AnalyticsManager when it changes. On request it also pings fixed DNS server addresses and
 * reports through a callback whether any reply comes before a timeout. Zenject injects
 * AnalyticsManager, and Start looks it up on a named GameObject if injection left it null.
 */
using Zenject;
using System;
using System.Collections;
using UnityEngine;

public class NetworkManager : MonoBehaviour
{
    [Inject]
    AnalyticsManager mAnalyticsManager;

    static NetworkManager mInstance = null;

    /// <summary>
    /// Last reachability seen by the loop; it starts false, so the first reachable pass reports
    /// true.
    /// </summary>
    bool mIsConnected;

    public Action<bool> onRetryCallback;

    readonly string[] GLOBAL_DNS = new string[] {
		"8.8.8.8",
		"208.67.222.222",
		"8.26.56.26",
		"4.2.2.1"
	};

    readonly string[] LOCAL_DNS = new string[] {
		"203.162.4.191",
		"203.113.131.1",
		"210.245.24.20"
	};

    /// <summary>
    /// Reflects only the device's network state; nothing is pinged.
    /// </summary>
    public bool IsConnect { get { return Application.internetReachability != NetworkReachability.NotReachable; } }
    public static NetworkManager Instance { get { return mInstance; } }

    void Awake()
    {
        mInstance = this;
    }

    // Use this for initialization
    void Start()
    {
        mIsConnected = false;
        if (mAnalyticsManager == null) {
            mAnalyticsManager = GameObject.Find("GameCore(Clone)").GetComponent<AnalyticsManager>();
        }
        StartCoroutine(_PingLoop());
    }

    public void CheckConnection(Action<bool> action, float timeout = 5)
    {
        if (action != null)
        {
            StartCoroutine(_Ping(action, timeout));
        }
    }

    /// <summary>
    /// Ignores its argument and reruns the check with onRetryCallback and the default timeout.
    /// </summary>
    public void OnConnectionRetry(string data)
    {
        if (onRetryCallback != null)
        {
            CheckConnection(onRetryCallback);
        }
    }

    IEnumerator _PingLoop()
    {
        while (true)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Reports false only on the change from connected, not on every unreachable
                // second.
                if(mIsConnected) mAnalyticsManager.OnInternetConnectChanged(false);
                mIsConnected = false;
                yield return new WaitForSecondsRealtime(1f);
                continue;
            }
               
            if (!mIsConnected)
            {
                mAnalyticsManager.OnInternetConnectChanged(true);
            }
            mIsConnected = true;
            yield return new WaitForSecondsRealtime(1f);
        }
    }

    /// <summary>
    /// Starts every ping at once and invokes action exactly once. It passes true as soon as any
    /// ping finishes with a non-negative time, and false when the device is unreachable or the
    /// deadline passes.
    /// </summary>
    IEnumerator _Ping(Action<bool> action, float timeout = 5)
    {
        bool isConnect = false;

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Ping[] pings = new Ping[LOCAL_DNS.Length + GLOBAL_DNS.Length];

            for (int i = 0; i < LOCAL_DNS.Length; i++)
            {
                pings[i] = new Ping(LOCAL_DNS[i]);
            }

            for (int i = 0; i < GLOBAL_DNS.Length; i++)
            {
                pings[LOCAL_DNS.Length + i] = new Ping(GLOBAL_DNS[i]);
            }

            // Real time, like the ping loop, so the deadline also passes while timeScale is zero.
            float deadline = Time.realtimeSinceStartup + timeout;

            while (!isConnect && Time.realtimeSinceStartup < deadline)
            {
                for (int i = 0; i < pings.Length; i++)
                {
                    if (pings[i].isDone && pings[i].time >= 0)
                    {
                        isConnect = true;
                        action.Invoke(true);
                        break;
                    }
                }
                // Polls again on the next frame.
                if (!isConnect) yield return null;
            }
        }

        if (!isConnect)
        {
            action.Invoke(false);
        }
    }
}
