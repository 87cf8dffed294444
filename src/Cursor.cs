/*
 * Keeps the cursor's particles in step with `DataManager.CursorParticles` and the cursor's scale.
 * `Refresh` reaches the instance stored in `Awake`. `Update` stops the particles while the cursor
 * is shrunk, with squared scale below 0.05, and restarts them once it grows.
 */
using UnityEngine;

public class Cursor : MonoBehaviour
{
    ParticleSystem particles;
    private static Cursor thisobj;

    void Awake(){
        thisobj = this;

        particles = transform.GetComponent<ParticleSystem>();

        if(!DataManager.CursorParticles)
        particles.Stop();
    }

    public static void Refresh(){
        if(DataManager.CursorParticles){
            thisobj.particles.Play();
        }else{
            thisobj.particles.Stop();
        }
    }

    void Update()
    {
        if (transform.localScale.sqrMagnitude < 0.05f)
        {
            particles.Stop();
        }
        else if (particles.isStopped && DataManager.CursorParticles)
        {
                particles.Play();
        }
    }
}
