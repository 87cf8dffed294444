/*
 * Keeps the 11 by 6 grid of Button and PathPoint references, converts between cells and world
 * positions, and adds, removes, hides, restores, grabs, places and rearranges buttons. The array
 * is the record of which cell holds which button: each operation updates it at once and lets the
 * Button animate toward its new target. Grab, place and rearrange find a button's cell from its
 * target through Fit, so AnimTo must have set that target first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Buttons : MonoBehaviour
{
	public const int wButtons = 11, hButtons = 6;
	const float spacing = 1.3f, buttonSize = 1.2f;

	public Button[,] buttons = new Button[wButtons, hButtons];
	public PathPoint[,] pathPoints = new PathPoint[wButtons, hButtons];
	/// <summary>
	/// Minus one on x means no cell is highlighted; Update then deactivates the highlight.
	/// </summary>
	public Vector2 highlightCoordinates = Vector2.one * -1;
	public bool buttonsHidden = true;
	/// <summary>
	/// True when no button in the grid is still gliding, including when the grid is empty.
	/// </summary>
	public bool buttonsMoved
	{
		get
		{
			foreach (Button b in buttons)
				if (b != null && b.Moving)
					return false;
			return true;
		}
	}

	Transform highlight;
	List<Button> hidden = new List<Button>();
	List<Vector2> hiddenCells = new List<Vector2>();

	//The eight neighbours clockwise as seen on screen (y grows downwards), from up-left
	static Vector2[] around = new Vector2[]{new Vector2(-1, -1), new Vector2(0, -1), new Vector2(1, -1), new Vector2(1, 0),
		new Vector2(1, 1), new Vector2(0, 1), new Vector2(-1, 1), new Vector2(-1, 0)};
	//swap_h..rotate_ccw: cycles of indices into around, each button moves on to the next cell of its cycle
	static int[][][] rearrangements = new int[][][]{
		new int[][]{new int[]{7, 3}},
		new int[][]{new int[]{1, 5}},
		new int[][]{new int[]{7, 3}, new int[]{1, 5}},
		new int[][]{new int[]{0, 1, 2, 3, 4, 5, 6, 7}},
		new int[][]{new int[]{7, 6, 5, 4, 3, 2, 1, 0}}};

	void Awake()
	{
		highlight = new GameObject("Highlight").transform;
		highlight.SetParent(transform);
		highlight.localScale = Vector3.one * spacing;
		highlight.gameObject.AddComponent<Renderer>();
	}

	void Update()
	{
		highlight.gameObject.SetActive(highlightCoordinates.x >= 0);
		highlight.position = Pos(highlightCoordinates) + new Vector3(0, 0, 0.5f);
	}

	public Vector3 Pos(Vector2 cell)
	{
		// Cell (0,0) lands at (-6.5, 3.25) from the centre: (0 - 5) * 1.3 and (2.5 - 0) * 1.3, so
		// y grows downward on screen.
		return transform.position + new Vector3((cell.x - (wButtons - 1) / 2f) * spacing, ((hButtons - 1) / 2f - cell.y) * spacing, 0);
	}

	/// <summary>
	/// Inverse of Pos, rounded to the nearest cell and clamped, so any world point maps to a valid
	/// cell; an offset of 0.7 in x gives 0.7 / 1.3 + 5 = 5.54, cell 6.
	/// </summary>
	public Vector2 Fit(Vector3 world)
	{
		Vector3 d = world - transform.position;
		return new Vector2(Mathf.Clamp(Mathf.RoundToInt(d.x / spacing + (wButtons - 1) / 2f), 0, wButtons - 1),
			Mathf.Clamp(Mathf.RoundToInt((hButtons - 1) / 2f - d.y / spacing), 0, hButtons - 1));
	}

	public bool Empty(Vector2 cell)
	{
		return buttons[(int)cell.x, (int)cell.y] == null;
	}

	public bool AddButton(Calculator.Function func, Vector2 cell, int pathID, bool special = true)
	{
		// An occupied cell is left alone and false is returned.
		if (!Empty(cell))
			return false;
		GameObject obj = new GameObject(func.ToString());
		obj.layer = 8;
		obj.transform.SetParent(transform);
		obj.transform.position = Pos(cell);
		obj.transform.localScale = Vector3.zero;
		obj.AddComponent<Renderer>().material.color = pathID == -1 ? Color.white : PathControl.GetPathColor(pathID);
		obj.AddComponent<BoxCollider>();
		Button button = obj.AddComponent<Button>();
		button.func = func;
		button.pathID = pathID;
		button.Special = special;
		// The button already stands at Pos(cell), so this mainly sets target, which Fit later
		// reads to find its cell.
		button.AnimTo(Pos(cell));
		button.ScaleTo(Vector3.one * buttonSize);
		buttons[(int)cell.x, (int)cell.y] = button;
		return true;
	}

	public bool RemoveButton(Vector2 cell)
	{
		Button button = buttons[(int)cell.x, (int)cell.y];
		if (button == null)
			return false;
		// The cell is freed at once, while the button itself shrinks and is destroyed later.
		buttons[(int)cell.x, (int)cell.y] = null;
		button.Remove();
		return true;
	}

	public void HideButtons()
	{
		Controls.ReleaseButton();
		// Stopping a pending hide keeps an earlier 0.3 s timer from deactivating this new set and
		// setting buttonsHidden early.
		StopCoroutine("HideCoroutine");
		// Buttons from a previous hide that were never restored are destroyed here.
		foreach (Button b in hidden)
			Destroy(b.gameObject);
		hidden.Clear();
		hiddenCells.Clear();
		for (int y = 0; y < hButtons; y++)
		{
			for (int x = 0; x < wButtons; x++)
			{
				if (buttons[x, y] == null)
					continue;
				hidden.Add(buttons[x, y]);
				hiddenCells.Add(new Vector2(x, y));
				buttons[x, y].ScaleTo(Vector3.zero);
				buttons[x, y] = null;
			}
		}
		// Stays false until the coroutine has waited 0.3 s and deactivated the shrunk buttons.
		buttonsHidden = false;
		StartCoroutine("HideCoroutine");
	}

	IEnumerator HideCoroutine()
	{
		yield return new WaitForSeconds(0.3f);
		foreach (Button b in hidden)
			b.gameObject.SetActive(false);
		buttonsHidden = true;
	}

	public void RestoreButtons()
	{
		for (int i = 0; i < hidden.Count; i++)
		{
			hidden[i].gameObject.SetActive(true);
			hidden[i].ScaleTo(Vector3.one * buttonSize);
			buttons[(int)hiddenCells[i].x, (int)hiddenCells[i].y] = hidden[i];
		}
		hidden.Clear();
		hiddenCells.Clear();
	}

	public void GrabButton(Button button)
	{
		// Uses target, the last goal from AnimTo, rather than the current position.
		Vector2 cell = Fit(button.target);
		buttons[(int)cell.x, (int)cell.y] = null;
		DataManager.DraggedButtons++;
	}

	public void PlaceButton(Button button)
	{
		Vector2 cell = Fit(button.target);
		buttons[(int)cell.x, (int)cell.y] = button;
	}

	public void MoveButton(Vector2 from, Vector2 to, bool place)
	{
		Button button = buttons[(int)from.x, (int)from.y];
		if (button == null)
			return;
		buttons[(int)from.x, (int)from.y] = null;
		button.AnimTo(Pos(to));
		// With place false the destination cell is not written, so several moves can run before
		// any placement.
		if (place)
			PlaceButton(button);
	}

	public void Rearrange(Button button)
	{
		Vector2 cell = Fit(button.target);
		List<Button> moved = new List<Button>();
		// The table has five entries in enum order, indexed by func minus swap_h.
		foreach (int[] cycle in rearrangements[button.func - Calculator.Function.swap_h])
		{
			List<Vector2> cells = new List<Vector2>();
			foreach (int i in cycle)
			{
				Vector2 c = cell + around[i];
				// Neighbours outside the grid are dropped and the cycle closes over the rest;
				// rotate_cw at (0,0) keeps only (1,0), (1,1) and (0,1), which rotate among
				// themselves.
				if (c.x >= 0 && c.x < wButtons && c.y >= 0 && c.y < hButtons)
					cells.Add(c);
			}
			for (int i = 0; i < cells.Count; i++)
			{
				Button b = buttons[(int)cells[i].x, (int)cells[i].y];
				if (b == null)
					continue;
				// The destination is not written yet, so the button still at cells[i+1] is read
				// and moved on the next step instead of being overwritten.
				MoveButton(cells[i], cells[(i + 1) % cells.Count], false);
				moved.Add(b);
			}
		}
		// Every moved button is written to its new cell only after all cycles have moved.
		foreach (Button b in moved)
			PlaceButton(b);
	}
}
