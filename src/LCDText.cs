/*
 * Shows one string twice, through a normal and a shadow TextMesh child, each wrapped in a
 * rich-text colour tag.
 */
using UnityEngine;

public class LCDText : MonoBehaviour {
	TextMesh textNormal, textShadow;
	
	void Awake ()
	{
		textNormal = transform.Find("Normal").GetComponent<TextMesh>();
		textShadow = transform.Find("Shadow").GetComponent<TextMesh>();
	}
	
	/// <summary>
	/// Colours are RRGGBBAA hex: dark grey fully opaque for the text, and black at about a third
	/// opacity for the shadow.
	/// </summary>
	const string textColor = "222222FF";
	const string shadowColor = "00000055";
	
	public string Text
	{
		set
		{
			textNormal.text = "<color=#" + textColor + ">" + value + "</color>";
			textShadow.text = "<color=#" + shadowColor + ">" + value + "</color>";
		}
	}
	
	public bool Shadow
	{
		set
		{
			textShadow.gameObject.SetActive(value);
		}
	}
}
