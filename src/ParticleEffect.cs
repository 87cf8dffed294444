/*
 * Emits bursts of particles in a chosen colour at a given point, using either a regular particle
 * system or a cube-based emitter. One instance registers in Awake, and the static calls move that
 * shared object to each emit position. Nothing is emitted while particle effects are turned off in
 * the setting cached from DataManager.
 */
using UnityEngine;

public class ParticleEffect : MonoBehaviour
{
	static ParticleEffect thisobj;
    static bool particlesEnabled;
	ParticleSystem particles;
    ParticlesCube particlesSphere;

    void Awake()
    {
		thisobj = this;
        // The setting is cached once here, so Refresh must be called to pick up a change.
        particlesEnabled = DataManager.ParticleEffects;
		particles = transform.Find("Particles").GetComponent<ParticleSystem>();
        particlesSphere = transform.Find("ParticlesSphere").GetComponent<ParticlesCube>();
        particlesSphere.Init();
    }

    public static void Refresh()
    {
        particlesEnabled = DataManager.ParticleEffects;
    }

	public static void Gravity(bool on) {
		thisobj.particles.gravityModifier = on ? 0.1f : 0;
	}

    public static void EmitCircle(Color c, Vector3 position, float count)
    {
        if (!particlesEnabled)
            return;
        // A count below 1 acts as a chance: 0.3 emits one particle about 30% of the time. Counts
        // of 1 or more round up, so 2.4 emits 3.
        if (count < 1 && Random.Range(0, 1f) > count)
            return;
        thisobj.transform.position = position;
        thisobj.particles.startColor = c;
        thisobj.particles.Emit((int)Mathf.Ceil(count));
    }

    public static void EmitSquare(Color c, Vector3 position, float count, bool rotated)
    {
        if (!particlesEnabled)
            return;
        if (count < 1 && Random.Range(0, 1f) > count)
            return;
        thisobj.transform.position = position;
        // The 45 degree tilt is undone after emitting, so later emits start unrotated.
        if (rotated)
            thisobj.transform.eulerAngles = new Vector3(0, 0, 45f);
        thisobj.particlesSphere.SetColor(c);
		thisobj.particlesSphere.Emit((int)Mathf.Ceil(count));
        thisobj.transform.eulerAngles = Vector3.zero;
    }
}
