/*
 * Declares interstitial ad callbacks in plain and error-string forms, each with an internal
 * variant taking an int uniqueId first.
 */
using UnityEngine;

namespace AudienceNetwork
{
  public delegate void FBInterstitialAdBridgeCallback ();
  public delegate void FBInterstitialAdBridgeErrorCallback (string error);

  internal delegate void FBInterstitialAdBridgeExternalCallback (int uniqueId);
  internal delegate void FBInterstitialAdBridgeErrorExternalCallback (int uniqueId, string error);
}
