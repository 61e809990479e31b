/*
 * Declares banner ad callbacks, whose internal variants take an int uniqueId first, plus three
 * AdSize values named by height.
 */
using UnityEngine;

namespace AudienceNetwork
{
  public delegate void FBAdViewBridgeCallback ();
  public delegate void FBAdViewBridgeErrorCallback (string error);

  internal delegate void FBAdViewBridgeExternalCallback (int uniqueId);
  internal delegate void FBAdViewBridgeErrorExternalCallback (int uniqueId, string error);

  public enum AdSize
  {
    BANNER_HEIGHT_50,
    BANNER_HEIGHT_90,
    RECTANGLE_HEIGHT_250
  }
}
