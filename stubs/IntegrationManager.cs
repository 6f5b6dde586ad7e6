// Stand-in for the ad service: it always has a rewarded video ready and only logs that it showed it.
using UnityEngine;

public class IntegrationManager
{
	public static IntegrationManager Instance = new IntegrationManager();

	public bool hasUnityAds_RewardedVideo()
	{
		return true;
	}

	public void ShowUnityAds_RewardedVideo()
	{
		Debug.Log("Rewarded video shown");
	}
}
