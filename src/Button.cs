/*
 * A grid key that eases its own position and scale in Update toward goals set by AnimTo and
 * ScaleTo, and on Press hands its function to the controller, to its parent Buttons grid or to the
 * calculator input.
 */
using UnityEngine;

public class Button : MonoBehaviour
{
	public Calculator.Function func;
	public int pathID;
	public bool Special;
	public bool Grabbed;

	public Vector3 target { get; private set; }
	public bool Moving { get { return move < 1; } }

	Vector3 from, scale, scaleFrom, scaleTo;
	float move = 1, grow = 1, pulse = 1;
	bool removing;

	void Awake()
	{
		scale = scaleFrom = scaleTo = transform.localScale;
	}

	void Update()
	{
		grow = Mathf.Clamp01(grow + Time.deltaTime / 0.2f);
		scale = Vector3.Lerp(scaleFrom, scaleTo, grow);
		pulse = Mathf.Clamp01(pulse + Time.deltaTime / 0.15f);
		// Press sets pulse to 0, so the key shrinks by up to 20% at the midpoint, where the sine
		// of half pi is 1, and is back to full size after 0.15 s.
		transform.localScale = scale * (1 - 0.2f * Mathf.Sin(pulse * Mathf.PI));
		// Destroyed only once the shrink to zero started by Remove has reached grow 1.
		if (removing && grow == 1)
			Destroy(gameObject);

		// While Grabbed, move does not advance, so the glide toward target pauses.
		if (move < 1 && !Grabbed)
		{
			move = Mathf.Clamp01(move + Time.deltaTime / 0.15f);
			transform.position = Vector3.Lerp(from, target, Mathf.SmoothStep(0, 1, move));
		}
	}

	public void Press()
	{
		pulse = 0;
		ParticleEffect.EmitCircle(renderer.material.color, transform.position, 20);
		if (Special || Controller.mode != Controller.GameMode.InGame)
			Controller.SpecialButton(func);
		else if (func >= Calculator.Function.swap_h && func <= Calculator.Function.rotate_ccw)
			transform.parent.GetComponent<Buttons>().Rearrange(this);
		else
			Calculator.InputData(func);
	}

	public void AnimTo(Vector3 world)
	{
		from = transform.position;
		target = world;
		move = 0;
	}

	public void ScaleTo(Vector3 size)
	{
		scaleFrom = scale;
		scaleTo = size;
		grow = 0;
	}

	public void Remove()
	{
		ScaleTo(Vector3.zero);
		removing = true;
	}
}
