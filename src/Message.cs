/*
 * Shows a two-line on-screen notice that slides down into view, lingers while drifting slowly,
 * then slides out below. One instance registers itself in Awake, and the static Show and
 * AchievementSfx calls go through it, so that Awake must run before either is called. Each Show
 * cancels any running animation and restarts from the top.
 */
using System.Collections;
using UnityEngine;

public class Message : MonoBehaviour
{
    static Message thisobj;
	
    TextMesh main;
    TextMesh sub;
    void Awake()
    {
        thisobj = this;
        main = transform.Find("MainText").GetComponent<TextMesh>();
        sub = transform.Find("SubText").GetComponent<TextMesh>();
        // Starting at y 9 keeps the notice above view until the first Show.
        ypos = 9;
    }
    /// <summary>
    /// Read by ShowCoroutine, and only matters when autoHide is false: setting it true lets the
    /// notice move on and leave.
    /// </summary>
    public static bool hide;
    public static void Show(string type, string hexColor, string name, string description, bool autoHide = true)
    {
        thisobj.StopAllCoroutines();
        thisobj.StartCoroutine(thisobj.ShowCoroutine(type, hexColor, name, description, autoHide));
    }
    public static void AchievementSfx()
    {
        thisobj.audio.Play();
    }
    IEnumerator ShowCoroutine(string type, string hexColor, string name, string description, bool autoHide)
    {
        main.text = "<color=#" + hexColor + ">" + type + ":</color> " + name;
        sub.text = description;
        hide = false;
        ypos = 9;
        // Fast phase at 10 units per second, so the drop from 9 to 2 takes about 0.7 seconds. The
        // clamp at 1 stops a long frame from overshooting.
        while (ypos > 2)
        {
            ypos -= Time.deltaTime * 10;
            ypos = Mathf.Max(1, ypos);
            yield return new WaitForEndOfFrame();
        }
        // Slow drift at 0.15 units per second, so going from 2 to 1 takes about 6.7 seconds. A
        // notice without autoHide stops drifting as soon as hide turns true.
        while (ypos > 1 && (autoHide || !hide))
        {
            ypos -= Time.deltaTime * 0.15f;
            yield return new WaitForEndOfFrame();
        }
        if (!autoHide)
        {
            while (!hide)
                yield return new WaitForEndOfFrame();
        }
        while (ypos > -8)
        {
            ypos -= Time.deltaTime * 10;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// The setter pins x to 0 and z to -9, so only the height is animated.
    /// </summary>
    float ypos
    {
        get
        {
            return transform.position.y;
        }
        set
        {
            transform.position = new Vector3(0, value, -9f);
        }
    }
}
