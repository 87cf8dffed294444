/*
 * Wraps the object's ParticleSystem; Init must run before SetColor or Emit use it.
 */
using UnityEngine;

public class ParticlesCube : MonoBehaviour
{
	ParticleSystem particles;

	public void Init()
	{
		particles = GetComponent<ParticleSystem>();
	}

	public void SetColor(Color c)
	{
		particles.startColor = c;
	}

	public void Emit(int count)
	{
		particles.Emit(count);
	}
}
