// Stands in for the ad service.
public static class Ad
{
	public static bool blockAd;
}
