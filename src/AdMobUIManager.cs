/*
 * Empty MonoBehaviour with no members; the menu path alone groups it under Obsolete.
 */
using System;
using UnityEngine;

[AddComponentMenu("AdMob/Obsolete/AdMob UI Manager")]
public class AdMobUIManager : MonoBehaviour
{
}
