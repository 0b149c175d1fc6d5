/*
 * Keeps one copy across scene loads: the first Awake stores itself in instance and survives loads,
 * and later copies destroy themselves. It holds the popup ad and a displayed flag.
 */
using UnityEngine;

public class CrossPromotion : MonoBehaviour {
	public static CrossPromotion instance = null;

	public AdUnit popupAd;

	protected bool crossPromotionDisplayed;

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

	public bool GetCrossPromotionDisplayed() {
		return crossPromotionDisplayed;
	}

	public void SetCrossPromotionDisplayed(bool displayed) {
		crossPromotionDisplayed = displayed;
	}
}
