/*
 * Holds one path point: its grid position, point type, a number and a path ID. An x of -1 makes
 * randomPos true.
 */
using UnityEngine;

public class PathRecord {
	public int x;
	public int y;
	public PathPoint.PathPointTypes type;
	public int number;
	public int pathID;
	
	public PathRecord (int x, int y, PathPoint.PathPointTypes type, int number, int pathID)
	{
		this.x = x;
		this.y = y;
		this.type = type;
		this.number = number;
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
