/*
 * Declares an empty MonoBehaviour with no fields or methods, which is still selectable from the
 * AdMob component menu.
 */
using System;
using UnityEngine;

/// <summary>
/// The Obsolete flag is false, so references only produce compile-time warnings.
/// </summary>
[AddComponentMenu("AdMob/Event Listener (Dummy, Obsolete)")]
[Obsolete("Use C# events under AdMobAndroid (for Android) or AdMobIOS (for iOS) singleton classes instead", false)]
public class AdMobAndroidEventListener : MonoBehaviour {
}
