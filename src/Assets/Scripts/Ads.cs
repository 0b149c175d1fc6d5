/*
 * Reports a click on the more-games URL to Utils, then opens it with Application.OpenURL.
 */
using UnityEngine;

public class Ads : MonoBehaviour {
	protected string moreGamesUrl = "http://www.studio.example";

	public void OpenMoreRalnozo() {
		Utils.LogCrossPromotionClicked(moreGamesUrl);
		Application.OpenURL(moreGamesUrl);
	}
}
