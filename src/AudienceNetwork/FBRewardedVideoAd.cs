/*
 * Declares rewarded video callbacks; only the error form has an internal uniqueId variant.
 */
using UnityEngine;

namespace AudienceNetwork
{
  public delegate void FBRewardedVideoAdBridgeCallback();
  public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);

  internal delegate void FBRewardedVideoAdBridgeErrorExternalCallback(int uniqueId, string error);
}
