/*
 * A stats panel that slides in from the right while the static show flag is set and out when it is
 * cleared. ShowArcadeStats and ShowEndlessStats build a text block with one line for each of five
 * difficulties from DataManager and write it to the instance stored in Awake.
 */
using UnityEngine;

public class Stats : MonoBehaviour
{
	/// <summary>
	/// Set by the last Stats to wake; the static Show methods write through it, so one must exist
	/// first.
	/// </summary>
	static Stats thisobj;
	public static bool show;

	TextMesh text;
	Vector3 basePos;
	float showLerp;

	void Awake()
	{
		thisobj = this;
		text = transform.Find("Text").GetComponent<TextMesh>();
		basePos = transform.position;
	}

	void Update()
	{
		// Moves at 2 per second, so the slide takes 0.5 s; at 0 the panel sits 12 units right of
		// basePos.
		showLerp = Mathf.Clamp01(showLerp + Time.deltaTime * (show ? 2 : -2));
		transform.position = basePos + Vector3.right * 12 * (1 - Mathf.SmoothStep(0, 1, showLerp));
	}

	static string Difficulty(int d)
	{
		// Difficulty names are the Arcade menu entries, which must number at least five for the
		// loops below.
		return Controller.menuItemsCollection[(int)Controller.Menus.Arcade][d];
	}

	static string Percent(float ratio)
	{
		// A ratio of 0.1234 gives "12.3 %".
		return (ratio * 100f).ToString("F1") + " %";
	}

	public static void ShowArcadeStats()
	{
		string str = "Arcade: best / total levels\n";
		for (int d = 0; d < 5; d++)
			str += Difficulty(d) + ": " + DataManager.GetMaxArcadeLevels(d) + " / " + DataManager.GetTotalArcadeLevels(d) + "\n";
		str += "Overall score: " + DataManager.GetArcadeOverallScore();
		thisobj.text.text = str;
		show = true;
	}

	public static void ShowEndlessStats()
	{
		string str = "Endless: levels / tries (ratio), score; best score (levels, ratio)\n";
		for (int d = 0; d < 5; d++)
		{
			str += Difficulty(d) + ": " + DataManager.GetTotalEndlessLevels(d) + " / " + DataManager.GetTotalEndlessTries(d) +
				" (" + Percent(DataManager.GetTotalEndlessPercent(d)) + "), " + DataManager.GetTotalEndlessScore(d) + "; best " +
				DataManager.GetMaxEndlessScore(d) + " (" + DataManager.GetMaxEndlessLevels(d) + ", " + Percent(DataManager.GetMaxEndlessPercent(d)) + ")\n";
		}
		str += "All: " + DataManager.GetTotalEndlessLevels() + " / " + DataManager.GetTotalEndlessTries() +
			" (" + Percent(DataManager.GetTotalEndlessPercent()) + "), " + DataManager.GetTotalEndlessScore();
		thisobj.text.text = str;
		show = true;
	}
}
