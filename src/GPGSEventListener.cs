/*
 * An empty MonoBehaviour that declares no fields or handlers.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GPGSEventListener : MonoBehaviour {

}
