/*
 * Shows and runs a level's paths over the Buttons grid. SetPath stores the list of paths,
 * AddPoints rebuilds the PathPoint markers from it, PathVisualizer keeps replaying it as particles
 * while no run is active, and Run walks each record in order, pressing buttons or waiting for
 * player actions, then compares Calculator.Finish with Controller.target. running and
 * Controller.Busy are set for the length of a run and cleared on each way out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PathControl : MonoBehaviour
{
	public const int maxPaths = 8;
	/// <summary>
	/// Seconds Run waits before each record.
	/// </summary>
	public static float delay;

	public Buttons buttons;
	public List<List<PathRecord>> points = new List<List<PathRecord>>();
	public bool pointsAdded;

	bool running;

	static Color[] colors = new Color[]{
		new Color(1, 0.2f, 0.2f),
		new Color(1, 0.6f, 0),
		new Color(1, 1, 0.2f),
		new Color(0.2f, 1, 0.2f),
		new Color(0, 1, 1),
		new Color(0.3f, 0.4f, 1),
		new Color(0.7f, 0.3f, 1),
		new Color(1, 0.4f, 0.8f)
	};
	/// <summary>
	/// A permutation of colour indices shared by every caller of GetPathColor; RandomizeColors
	/// shuffles it in place.
	/// </summary>
	static int[] colorOrder = new int[]{0, 1, 2, 3, 4, 5, 6, 7};

	public static Color GetPathColor(int index)
	{
		// Path 9 uses colorOrder[1]; the index must not be negative, because -1 % 8 is -1 in C#.
		return colors[colorOrder[index % maxPaths]];
	}

	public void RandomizeColors()
	{
		for (int i = maxPaths - 1; i > 0; i--)
		{
			// Random.Range with int bounds excludes the maximum, so j runs from 0 to i.
			int j = Random.Range(0, i + 1);
			int t = colorOrder[i];
			colorOrder[i] = colorOrder[j];
			colorOrder[j] = t;
		}
	}

	public void SetPath(List<List<PathRecord>> path)
	{
		points = path;
	}

	public void AddPoints()
	{
		// Restarting by name leaves one rebuild running at a time.
		StopCoroutine("AddPointsCoroutine");
		StartCoroutine("AddPointsCoroutine");
	}

	IEnumerator AddPointsCoroutine()
	{
		// Kept false while markers are rebuilt, so PathVisualizer stays quiet until all are
		// placed.
		pointsAdded = false;
		for (int y = 0; y < Buttons.hButtons; y++)
		{
			for (int x = 0; x < Buttons.wButtons; x++)
			{
				if (buttons.pathPoints[x, y] != null)
				{
					buttons.pathPoints[x, y].Remove();
					buttons.pathPoints[x, y] = null;
				}
			}
		}
		foreach (List<PathRecord> path in points)
		{
			foreach (PathRecord r in path)
			{
				// A cell visited by several records keeps the marker of the first, with that
				// record's type, number and pathID.
				if (buttons.pathPoints[r.x, r.y] != null)
					continue;
				GameObject obj = new GameObject("PathPoint");
				obj.transform.SetParent(buttons.transform);
				obj.transform.position = buttons.Pos(new Vector2(r.x, r.y));
				obj.AddComponent<Renderer>();
				PathPoint p = obj.AddComponent<PathPoint>();
				p.type = r.type;
				p.number = r.number;
				p.pathID = r.pathID;
				buttons.pathPoints[r.x, r.y] = p;
				// One marker appears every 0.05 s.
				yield return new WaitForSeconds(0.05f);
			}
		}
		pointsAdded = true;
	}

	void Emit(PathRecord r, float count)
	{
		Color c = GetPathColor(r.pathID);
		Vector3 pos = buttons.Pos(new Vector2(r.x, r.y));
		switch (r.type)
		{
			case PathPoint.PathPointTypes.PressAny:
				ParticleEffect.EmitSquare(c, pos, count, false);
				break;
			case PathPoint.PathPointTypes.Drag:
				ParticleEffect.EmitSquare(c, pos, count, true);
				break;
			default:
				ParticleEffect.EmitCircle(c, pos, count);
				break;
		}
	}

	public void StartPathVisualizer()
	{
		StopCoroutine("PathVisualizer");
		StartCoroutine("PathVisualizer");
	}

	IEnumerator PathVisualizer()
	{
		while (true)
		{
			// The list is taken at the start of each pass, so SetPath takes effect from the next
			// pass.
			List<List<PathRecord>> path = points;
			for (int i = 0; i < path.Count; i++)
			{
				for (int j = 0; j < path[i].Count; j++)
				{
					PathRecord r = path[i][j];
					// Each record is shown for about 0.3 s, emitting a small amount every frame
					// while no run is active.
					for (float t = 0; t < 0.3f; t += Time.deltaTime)
					{
						if (!running && pointsAdded)
							Emit(r, 0.3f);
						yield return null;
					}
				}
			}
			// Pauses 0.5 s between passes and repeats until stopped.
			yield return new WaitForSeconds(0.5f);
		}
	}

	public void RunPath()
	{
		StartCoroutine(Run());
	}

	void Fail()
	{
		Controller.Notice();
		Controller.LevelWrong();
		running = false;
		Controller.Busy = false;
	}

	IEnumerator Run()
	{
		// Set before the first wait, which stops PathVisualizer emitting for the length of the
		// run.
		running = true;
		Controller.Busy = true;
		DataManager.PathRun();
		Calculator.Reset();
		Controller.ExpressionMessage = "";
		bool emptyPoint = false;
		int presses = 0;
		foreach (List<PathRecord> path in points)
		{
			foreach (PathRecord r in path)
			{
				yield return new WaitForSeconds(delay);
				Emit(r, 20);
				Button b = buttons.buttons[r.x, r.y];
				switch (r.type)
				{
					case PathPoint.PathPointTypes.PressEmpty:
					case PathPoint.PathPointTypes.PressFull:
						// An empty PressEmpty point is allowed and only marks emptyPoint; an empty
						// PressFull point fails the run.
						if (b == null)
						{
							if (r.type == PathPoint.PathPointTypes.PressFull)
							{
								Controller.ExpressionMessage = "Missing button!";
								DataManager.MissingButton();
								Fail();
								yield break;
							}
							emptyPoint = true;
							break;
						}
						// A pathID of -1, a white button, matches any path.
						if (b.pathID != -1 && b.pathID != r.pathID)
						{
							Controller.ExpressionMessage = "Wrong color!";
							DataManager.ColorMismatch();
							Fail();
							yield break;
						}
						b.Press();
						presses++;
						break;
					case PathPoint.PathPointTypes.PressAny:
					case PathPoint.PathPointTypes.Drag:
						Controls.PressMode = r.type == PathPoint.PathPointTypes.PressAny;
						Controls.ActionCount = r.number;
						Controller.ActionPrompt();
						// Control passes to the player until ActionCount reaches 0 or less.
						while (Controls.ActionCount > 0)
							yield return null;
						Controls.PressMode = false;
						Controller.Flicker();
						if (r.type == PathPoint.PathPointTypes.PressAny)
							presses += r.number;
						break;
				}
			}
		}

		string result = Calculator.Finish();
		Controller.ExpressionMessage = "= " + result;
		float value;
		// Only finite numbers are added to the running sum.
		if (float.TryParse(result, out value) && float.IsFinite(value))
			DataManager.SumOfAllResults += value;

		if (result == Controller.target)
		{
			Controller.Correct();
			DataManager.LevelDone(emptyPoint, presses);
			// LevelDone is called only after the LCD glow animation has finished.
			while (!Controller.lcdGlowAnimDone)
				yield return null;
			running = false;
			Controller.Busy = false;
			Controller.LevelDone();
		}
		else
		{
			Controller.Wrong();
			DataManager.LevelWrong(Controller.ExpressionMessage);
			Controller.LevelWrong();
			running = false;
			Controller.Busy = false;
		}
	}
}
