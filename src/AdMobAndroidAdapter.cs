/*
 * Declares an empty MonoBehaviour component that adds no behaviour.
 */
using UnityEngine;
using System;

/// <summary>
/// Passing false makes each use of this type a compiler warning, not an error.
/// </summary>
[Obsolete("Use AdIds_AndroidDemo instead", false)]
[AddComponentMenu("AdMob/Android/AdMob Android Adapter")]
public class AdMobAndroidAdapter : MonoBehaviour {
}
