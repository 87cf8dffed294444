/*
 * Builds a fresh Player scene straight into level play, places buttons through the Buttons object
 * read by reflection, and checks what pressing, dragging, hiding and restoring do to the cells.
 * Ring lays out a function button with up to eight digit neighbours, and Read turns them back into
 * the same eight-character form, so tests compare rings as strings.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using F = Calculator.Function;

// Test-only handles on the Player's scene objects.
static class Hook
{
	/// <summary>
	/// Reads a private static field of Player by name, so the names used below must match Player's
	/// fields.
	/// </summary>
	static object Get(string name) => typeof(Player).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	public static Buttons Buttons => (Buttons)Get("buttons");
	public static PathControl Path => (PathControl)Get("pathControl");
}

public class GridTests
{
	static readonly int[,] around = { { -1, -1 }, { 0, -1 }, { 1, -1 }, { 1, 0 }, { 1, 1 }, { 0, 1 }, { -1, 1 }, { -1, 0 } };
	Buttons b;

	// A fresh scene in level play (its intro is still far from the menu): func at (cx,cy), digit ring[i] on
	// neighbour i (clockwise from up-left; '.' or '-' none).
	void Ring(F func, int cx, int cy, string ring)
	{
		Scene.NewPrefs();
		Player.Build();
		Controller.mode = Controller.GameMode.InGame;
		Controller.Busy = false;
		Calculator.Reset();
		b = Hook.Buttons;
		Assert.True(b.AddButton(func, new Vector2(cx, cy), -1, false));
		for (int i = 0; i < 8; i++)
			if (char.IsDigit(ring[i]))
				Assert.True(b.AddButton(F.num0 + (ring[i] - '0'), new Vector2(cx + around[i, 0], cy + around[i, 1]), -1, false));
		Scene.Run("wait 0.5");
	}

	// The ring's digits as Ring takes them: '-' outside the grid, '.' empty.
	string Read(int cx, int cy)
	{
		string s = "";
		for (int i = 0; i < 8; i++)
		{
			int x = cx + around[i, 0], y = cy + around[i, 1];
			if (x < 0 || y < 0 || x >= Buttons.wButtons || y >= Buttons.hButtons)
				s += '-';
			else
				s += b.buttons[x, y] == null ? '.' : (char)('0' + (b.buttons[x, y].func - F.num0));
		}
		return s;
	}

	/// <summary>
	/// Ring places 1 to 8 run up-left, up, up-right, right, down-right, down, down-left, left.
	/// swap_h trades 4 and 8, swap_v trades 2 and 6, swap_hv does both, and the rotations move
	/// every digit one place. At an edge only the cells inside the grid turn: at (0,0) the 3, 4 and
	/// 5 become 5, 3 and 4, and swap_v at (4,0) has no upper cell, so nothing changes.
	/// </summary>
	[Theory]
	[InlineData(F.swap_h, 5, 3, "12345678", "12385674")]
	[InlineData(F.swap_v, 5, 3, "12345678", "16345278")]
	[InlineData(F.swap_hv, 5, 3, "12345678", "16385274")]
	[InlineData(F.rotate_cw, 5, 3, "12345678", "81234567")]
	[InlineData(F.rotate_ccw, 5, 3, "12345678", "23456781")]
	[InlineData(F.rotate_cw, 0, 0, "---345--", "---534--")]
	[InlineData(F.rotate_ccw, 10, 5, "12-----8", "28-----1")]
	[InlineData(F.swap_hv, 0, 3, "-23456--", "-63452--")]
	[InlineData(F.swap_v, 4, 0, "---45678", "---45678")]
	public void PressRearrangesTheNeighbours(F func, int cx, int cy, string before, string after)
	{
		Ring(func, cx, cy, before);
		b.buttons[cx, cy].Press();
		Scene.Run("wait 0.5");
		Assert.Equal(after, Read(cx, cy));
		// The pressed button keeps its function and types nothing into the calculator.
		Assert.Equal(func, b.buttons[cx, cy].func);
		Assert.Equal("", Calculator.displayText);
	}

	[Fact]
	public void DropOnAnOccupiedCellSwapsAndCountsOneDrag()
	{
		Ring(F.num9, 6, 3, "........");
		b.AddButton(F.num1, new Vector2(2, 2), -1, false);
		// The 1 dropped on the 9 trades cells with it, and the swap counts as a single drag.
		Scene.Run("wait 0.5", "drag 2 2 6 3", "wait 0.5");
		Assert.Equal(F.num9, b.buttons[2, 2].func);
		Assert.Equal(F.num1, b.buttons[6, 3].func);
		Assert.Equal(1, DataManager.DraggedButtons);
	}

	[Fact]
	public void HidingLetsGoOfTheButtonBeingDragged()
	{
		Ring(F.num9, 6, 3, "........");
		Scene.Run("click 6 3");
		// Holding mouse0 after the click lifts the button out of its cell, which is why the cell
		// reads null before HideButtons.
		Input.Set("mouse0", true);
		Scene.Run("wait 0.1");
		Assert.Null(b.buttons[6, 3]);
		b.HideButtons();
		Input.Set("mouse0", false);
		Scene.Run("wait 0.5");
		Assert.Null(b.buttons[6, 3]);
	}

	[Fact]
	public void HiddenLevelLeavesRoomForMenuButtonsAndComesBack()
	{
		Ring(F.rotate_cw, 1, 1, "12345678");
		b.HideButtons();
		Scene.Run("wait 0.5");
		Assert.True(b.buttonsHidden);
		Assert.Equal("........", Read(1, 1));
		Assert.Null(b.buttons[1, 1]);
		// Menu buttons, with ids 0 and 1, take cells that the hidden level buttons held; restoring
		// after removing them brings back all nine.
		Assert.True(b.AddButton(F.num1, new Vector2(0, 0), 0));
		Assert.True(b.AddButton(F.num2, new Vector2(1, 1), 1));
		Scene.Run("wait 0.5");
		b.RemoveButton(new Vector2(0, 0));
		b.RemoveButton(new Vector2(1, 1));
		b.RestoreButtons();
		Scene.Run("wait 0.5");
		Assert.Equal("12345678", Read(1, 1));
		Assert.Equal(F.rotate_cw, b.buttons[1, 1].func);
	}
}
