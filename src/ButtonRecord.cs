/*
 * Holds one calculator button: its function, grid position and path ID; an x of -1 makes randomPos
 * true.
 */
using UnityEngine;

public class ButtonRecord {
	public Calculator.Function function;
	public int x;
	public int y;
	public int pathID;
	
	public ButtonRecord (int x, int y, Calculator.Function function, int pathID)
	{
		this.x = x;
		this.y = y;
		this.function = function;
		this.pathID = pathID;
	}
	
	public bool randomPos
	{
		get
		{
			return x == -1;
		}
	}
}
