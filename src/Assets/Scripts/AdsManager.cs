using UnityEngine;

public class AdsManager : MonoBehaviour {
	public static AdsManager instance = null;

	public int gamesBetweenAds = 3;

	protected int gamesSinceAd;

	private void Awake()
	{
		if (!instance)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	// only the remove-ads purchase sets this flag
	public bool AreAdsRemoved() {
		return PlayerPrefs.GetString("adsRemoved") == "true";
	}

	// an ad is shown at the end of the game that starts now
	public bool ShouldLoadAd() {
		return gamesSinceAd >= gamesBetweenAds;
	}

	public void RestartPressed() {
		gamesSinceAd++;
	}

	public void EndOfGame() {
		if(!AreAdsRemoved() && ShouldLoadAd() && Utils.IsAdLoaded()) {
			Utils.ShowAd();
			gamesSinceAd = 0;
		}
	}
}
