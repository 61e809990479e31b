/*
 * Declares native ad callbacks, whose internal variants take an int uniqueId first, plus a
 * validation callback reporting a bool success.
 */
using UnityEngine;

namespace AudienceNetwork
{
  public delegate void FBNativeAdBridgeCallback ();
  public delegate void FBNativeAdBridgeErrorCallback (string error);

  internal delegate void FBNativeAdBridgeExternalCallback (int uniqueId);
  internal delegate void FBNativeAdBridgeErrorExternalCallback (int uniqueId, string error);

  public delegate void FBNativeAdHandlerValidationCallback(bool success);
}
