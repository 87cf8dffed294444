/*
 * Records the portal user's id, name and token from a "|"-separated string once the API reports it
 * has loaded. After that it forwards stat submissions to the page's JavaScript; earlier
 * submissions are silently dropped.
 */
using UnityEngine;

public class Kongregate : MonoBehaviour {
	
	private static bool isKongregateReady;
	private int userId;
	private string username;
	private string gameAuthToken;
	
	private void Start()
	{
		
	}
	
	private void OnKongregateAPILoaded(string userInfoString)
	{		
		isKongregateReady = true;
		string[] userInfo = userInfoString.Split("|"[0]);
		userId = int.Parse(userInfo[0]);
		username = userInfo[1];
		gameAuthToken = userInfo[2];
	}
	
	public static void Submit(string stat, float val)
	{
		if(isKongregateReady)
		{
			Application.ExternalCall("kongregate.stats.submit", stat, val);
		}
	}
}
