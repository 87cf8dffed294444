/*
 * Makes a light flicker. Awake records both lights' base scales and picks a random path colour.
 * Update rescales them each frame by up to 3% either way and redraws their tint with a random
 * alpha.
 */
using UnityEngine;

public class LEDie : MonoBehaviour {

	Transform backLight;
	Transform frontLight;
	
	Vector3 backLightScale, frontLightScale;
	
	 /// <summary>
	 /// Static, so all instances share one colour, and each Awake overwrites it.
	 /// </summary>
	 public static Color lightColor;
		
	void Awake ()
	{
		backLight = transform.Find("BackLight");
		frontLight = transform.Find("FrontLight");
		
		backLightScale = backLight.localScale;
		frontLightScale = frontLight.localScale;
		
		lightColor = PathControl.GetPathColor(Random.Range(0, PathControl.maxPaths));
	}
	
	void Update ()
	{
		backLight.localScale = backLightScale * Random.Range(0.97f, 1.03f);
		frontLight.localScale = frontLightScale * Random.Range(0.97f, 1.03f);
		
		backLight.renderer.material.SetColor("_TintColor", new Color(lightColor.r, lightColor.g, lightColor.b, Random.Range(0.5f, 0.7f)));
		frontLight.renderer.material.SetColor("_TintColor", new Color(lightColor.r, lightColor.g, lightColor.b, Random.Range(0.3f, 0.5f)));
	}
}
