/*
 * Collects static helpers. Every social, sign-in, ad, purchase and analytics method here has an
 * empty body, and each boolean query returns false, so callers see no effect and must treat ads,
 * sign-in and installed apps as unavailable. Only GetCorner, which finds screen corners in world
 * units from the main camera, and GetSpriteRenderer do real work.
 */
using UnityEngine;

public class Utils : MonoBehaviour
{
	public enum Corner { TopRight,TopLeft,BottomRight,BottomLeft };

	public static void SocialShare(string service, string message) {
	}
	
	public static void SocialShareWithScreenshot(string service, string message) {
	}

	public static void GooglePlayServicesSignIn()
	{
	}

	public static void ShowLeaderboard()
	{
	}

	public static void SubmitScore(int score)
	{
	}

	public static void LogCrossPromotionSeen()
	{
	}
	
	public static void LogCrossPromotionClicked(string link)
	{
	}

	public static void LogLevelFinished(string level, int attempts, int doves)
	{
	}
	
	public static void LogLevelStarted(string level)
	{
	}

	public static void ShowAchievements()
	{
	}

	public static void ReportAchievement(string achievement)
	{
	}

	public static void LoadAd(string adId)
	{
	}

	public static void ShowAd()
	{
	}

	public static bool IsAdLoaded()
	{
		return false;
	}

	public static bool IsAdDisplayed()
	{
		return false;
	}

	public static void RemoveAdsInApp()
	{
	}

	public static void FetchInAppProducts()
	{
	}

	public static void RestoreInApp()
	{
	}

	public static void RetrieveFriendsInfo()
	{
	}

	public static void StartAnalytics()
	{
	}

	public static void AnalyticsEvent(string category, string action, string label = null)
	{
	}

	public static void AnalyticsEventWithValue(string category, string action, string label, double value)
	{
	}
	
	public static void AnalyticsScreenView(string screenName)
	{
	}

	public static bool IsPlayerSignedIn()
	{
		return false;
	}

	public static void GooglePlayServicesUserSignIn()
	{
	}

	public static void GooglePlayServicesSignOut()
	{
	}

	public static void ShowExitConfirm()
	{
	}

	public static bool IsAppInstalled(string urlScheme)
	{
		return false;
	}
	
	/// <summary>
	/// Half the height is the orthographic size, and half the width scales it by the screen aspect
	/// ratio. With size 1.2 on a 1280 by 720 screen, TopRight is about (2.133, 1.2). The camera's
	/// position is not added, so corners are measured from the world origin.
	/// </summary>
	public static Vector2 GetCorner(Utils.Corner corner)
	{
		switch(corner)
		{
			case Utils.Corner.TopRight: return new Vector2(Camera.main.orthographicSize*Screen.width/Screen.height,Camera.main.orthographicSize);
			case Utils.Corner.TopLeft: return new Vector2(-Camera.main.orthographicSize*Screen.width/Screen.height,Camera.main.orthographicSize);
			case Utils.Corner.BottomRight: return new Vector2(Camera.main.orthographicSize*Screen.width/Screen.height,-Camera.main.orthographicSize);
			case Utils.Corner.BottomLeft: return new Vector2(-Camera.main.orthographicSize*Screen.width/Screen.height,-Camera.main.orthographicSize);
		}

		// Reached only for a value outside the four enum members.
		return Vector2.zero;
	}

	public static SpriteRenderer GetSpriteRenderer(GameObject obj)
	{
		// The as cast gives null when the object's renderer is not a SpriteRenderer.
		return obj.renderer as SpriteRenderer;
	}
}
