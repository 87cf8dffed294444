/*
 * Plays background music whose pitch eases toward a static target, and whose volume fades in or
 * out when the music setting changes. The instance registers in Start, so Refresh depends on Start
 * having run.
 */
using UnityEngine;
using System.Collections;

public class Music : MonoBehaviour
{
    static Music thisobj;
    public static float pitch;

    float internPitch;

    void Start()
    {
        pitch = internPitch = 1;
        thisobj = this;
        if (!DataManager.Music)
        {
            audio.Stop();
            audio.volume = 0;
        }
    }

    void Update()
    {
        // Moves 0.1 per second toward the target pitch. For example, easing from 1 to 0.8 takes
        // about 2 seconds, and the value snaps to the target once it is within one frame's step.
        internPitch += Mathf.Sign(pitch - internPitch) * Time.deltaTime * 0.1f;
        if (Mathf.Abs(pitch - internPitch) < Time.deltaTime * 0.1f)
            internPitch = pitch;
        audio.pitch = internPitch;
    }

    public static void Refresh()
    {
        thisobj.StopAllCoroutines();
        thisobj.StartCoroutine(thisobj.RefreshCo());
    }

    IEnumerator RefreshCo()
    {
        // Each fade lasts about one second, stepping once per physics tick. Playback stops only
        // after the volume reaches 0.
        if (DataManager.Music)
        {
            audio.Play();
            while (audio.volume < 1)
            {
                audio.volume += Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            audio.volume = 1;
        }
        else
        {
            while (audio.volume > 0)
            {
                audio.volume -= Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            audio.volume = 0;
            audio.Stop();
        }
    }
}
