/*
 * Holds a level (target, buttons and per-path point lists) and converts it to and from text, with
 * '|' between entries and ';' between fields: "T;target", "BR;x;y;function;pathID" and
 * "PR;x;y;type;number;pathID".
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelData {
	public string target;
	public List<ButtonRecord> buttons;
	public List<List<PathRecord>> points;
	
	public LevelData ()
	{
		buttons = new List<ButtonRecord>();
		points = new List<List<PathRecord>>();
		for (int i = 0; i < PathControl.maxPaths; i++)
			points.Add(new List<PathRecord>());
	}
	
	public LevelData (string encoded)
	{
		// Kept as the target when the text has no T entry.
		target = "N/A";
		buttons = new List<ButtonRecord>();
		points = new List<List<PathRecord>>();
		for (int i = 0; i < PathControl.maxPaths; i++)
			points.Add(new List<PathRecord>());
		
		string[] entries = encoded.Split(new char[] {'|'}, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < entries.Length; i++) {
			string[] fields = entries[i].Split(new char[] {';'});
			// Unknown tags are skipped. A missing field or a non-numeric one makes the indexing or
			// int.Parse throw.
			switch (fields[0]) {
				case "PR":
					int pathID = int.Parse(fields[5]);
					points[pathID].Add(new PathRecord(int.Parse(fields[1]), int.Parse(fields[2]), (PathPoint.PathPointTypes)int.Parse(fields[3]), int.Parse(fields[4]), pathID));
					break;
				case "BR":
					// Functions are stored one lower than their enum value, so a stored 4 decodes
					// to 5. EncodeLevelData subtracts the one again.
					buttons.Add(new ButtonRecord(int.Parse(fields[1]), int.Parse(fields[2]), (Calculator.Function)(int.Parse(fields[3]) + 1), int.Parse(fields[4])));
					break;
				case "T":
					target = fields[1];
					break;
			}
		}
	}
	
	public string EncodeLevelData ()
	{
		string result = "T;" + target + "|";
		foreach (ButtonRecord button in buttons) {
			// Button positions are always written as -1, so decoded buttons report randomPos.
			result += "BR;-1;-1;" + ((int)button.function - 1) + ";" + button.pathID + "|";
		}
		foreach (List<PathRecord> path in points) {
			foreach (PathRecord point in path) {
				result += "PR;" + point.x + ";" + point.y + ";" + (int)point.type + ";" + point.number + ";" + point.pathID + "|";
			}
		}
		return result;
	}
}
