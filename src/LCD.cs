/*
 * Drives the display panel. Awake looks up five text children and two highlight renderers, Start
 * blanks every text, and each setter writes straight through to its child LCDText. Glow and
 * StopGlow only set colours and a flag, and Update applies that flag every frame.
 */
using UnityEngine;

public class LCD : MonoBehaviour {
	LCDText expression, target, message, speed, stats;
	Renderer highlight, highlightGlow;
	
	bool glow = false;
	
	void Awake ()
	{
		expression = transform.Find("Expression").GetComponent<LCDText>();
		target = transform.Find("Target").GetComponent<LCDText>();
		message = transform.Find("Message").GetComponent<LCDText>();
		speed = transform.Find("Speed").GetComponent<LCDText>();
		stats = transform.Find("StatText").GetComponent<LCDText>();
		highlight = transform.Find("Highlight").renderer;
		highlightGlow = transform.Find("Glow").renderer;
	}
	
	void Start ()
	{
		Reset();
	}
	
	public void Reset ()
	{
		string str = string.Empty;
		message.Text = str;
		target.Text = str;
		expression.Text = str;
		speed.Text = str;
		stats.Text = str;
	}
	
	public string Expression
	{
		set
		{
			expression.Text = value;
		}
	}
	
	public string Target
	{
		set
		{
			target.Text = value;
		}
	}
	
	public string Message
	{
		set
		{
			message.Text = value;
		}
	}
	
	public string Speed
	{
		set
		{
			speed.Text = value;
		}
	}
	
	public string Stats
	{
		set
		{
			stats.Text = value;
		}
	}
	
	public void Glow(Color c)
	{
		highlight.material.SetColor("_TintColor", c);
		// The outer glow takes the same hue at alpha 0.1, fainter than the tint passed in.
		highlightGlow.material.SetColor("_TintColor", new Color(c.r, c.g, c.b, 0.1f));
		glow = true;
	}
	
	public void StopGlow()
	{
		glow = false;
	}
	
	void Update ()
	{
		highlight.gameObject.SetActive(glow);
		highlightGlow.gameObject.SetActive(glow);
		
		// While the highlight shows, the message, target, expression and speed shadows are hidden.
		message.Shadow = target.Shadow = expression.Shadow = speed.Shadow = !glow;
	}
}
