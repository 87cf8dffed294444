/*
 * Sends scores to Kongregate and the social platform and achievements to the social platform,
 * logging each reported outcome.
 */
using UnityEngine;

public static class SocialSystem
{
	public static void SubmitBoard(DataManager.Boards board, float value)
	{
		Kongregate.Submit(DataManager.BoardNames[(int)board], value);
		string id = DataManager.GPSBoards[(int)board];
		// Boards with an empty id go only to Kongregate; the cast to long drops the fraction, so
		// 12.9 is sent as 12.
		if (id != string.Empty)
			Social.ReportScore((long)value, id, success => Debug.Log("Score " + board + (success ? " reported" : " not reported")));
	}

	public static void SubmitAchievement(DataManager.Achievements achievement)
	{
		Social.ReportProgress(DataManager.GPSAchievements[(int)achievement], 100, success => Debug.Log("Achievement " + achievement + (success ? " reported" : " not reported")));
	}
}
