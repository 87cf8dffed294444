/*
 * Empty MonoBehaviour: only its menu path, not an Obsolete attribute, marks it obsolete.
 */
using UnityEngine;
using System;

[AddComponentMenu("AdMob/Obsolete/Android/AdMob Android Manager")]
public class AdMobAndroidManager : MonoBehaviour
{
}
