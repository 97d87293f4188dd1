// Stand-in for the analytics SDK's GameAnalytics class, which can't be had here: it sends nothing
// and only logs that the game asked for it. Builds beside src/GameAnalyticsSDK/GAEnums.cs.
namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static void Initialize()
		{
			UnityEngine.Debug.Log("GameAnalytics stand-in: Initialize");
		}
	}
}
