/*
 * A marker on a grid cell for one path record, coloured in Start by its pathID and destroyed by
 * Remove.
 */
using UnityEngine;

public class PathPoint : MonoBehaviour
{
	public enum PathPointTypes
	{
		PressEmpty = 0,
		PressFull = 1,
		Drag = 2,
		PressAny = 3
	}

	public PathPointTypes type;
	public int number;
	public int pathID;

	void Start()
	{
		renderer.material.color = PathControl.GetPathColor(pathID);
	}

	public void Remove()
	{
		Destroy(gameObject);
	}
}
