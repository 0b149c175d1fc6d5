/*
 * Shows the cross-promotion popup image on this sprite once that image has loaded, and fades it in
 * and out over a fixed time. While visible, Update takes CrossPromotion.instance.popupAd when its
 * image is present and the shared displayed flag is still false. It builds a sprite from that
 * image and sets the flag, so the image is taken once. UpdateAds then sets the tint each frame,
 * and Clicked opens the ad's url.
 */
using UnityEngine;

public class AdsBoxController : MonoBehaviour {

	public Ads ads;

	protected SpriteRenderer spriteRenderer;
	protected bool isAdDisplayed;
	protected float startDisplayingAdTime;
	/// <summary>
	/// Total seconds the ad is shown, both fades included.
	/// </summary>
	protected float adDisplayTime = 4.0f;
	protected float adTransitionTime = 0.3f;

	public bool visible;

	
	void Start () {
		spriteRenderer = renderer as SpriteRenderer;
	}
	
	void Update () {
		if (!visible) {
			return;
		}

		if (CrossPromotion.instance.popupAd != null && !CrossPromotion.instance.GetCrossPromotionDisplayed()) {
			AdUnit ad = CrossPromotion.instance.popupAd;
			if (ad.image != null) {
				SetSpriteTexture(ad.image);
				// UpdateAds measures its fade timing from this moment.
				startDisplayingAdTime = Time.timeSinceLevelLoad;
				CrossPromotion.instance.SetCrossPromotionDisplayed(true);
				isAdDisplayed = true;
			}
		}

		UpdateAds();
	}

	void UpdateAds() {
		if (isAdDisplayed) {
			float displayTime = Time.timeSinceLevelLoad - startDisplayingAdTime;

			Color color = spriteRenderer.color;

			// Fade in: RGB rises from 0 to 1 over the first 0.3 s, so at 0.15 s the tint is 0.5.
			// Alpha is left untouched.
			if (displayTime <= adTransitionTime) {
				color.r = displayTime / adTransitionTime;
				color.g = displayTime / adTransitionTime;
				color.b = displayTime / adTransitionTime;
			}
			// Fade out: the tint starts falling after 3.7 s and reaches 0 at 4 s. Nothing here
			// clears isAdDisplayed, so later frames keep computing from this branch.
			if (displayTime > adDisplayTime - adTransitionTime) {
				color.r = (adDisplayTime - displayTime) / adTransitionTime;
				color.g = (adDisplayTime - displayTime) / adTransitionTime;
				color.b = (adDisplayTime - displayTime) / adTransitionTime;
			}

			spriteRenderer.color = color;
		}
	}

	void SetSpriteTexture(Texture2D texture) {
		texture.filterMode = FilterMode.Point;
		spriteRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
		transform.localScale = new Vector3(1, 1, 1);

		// The collider is sized to the sprite's world bounds, which are the pixel size divided by
		// the 100 pixels per unit passed above.
		BoxCollider2D collider = gameObject.AddComponent<BoxCollider2D>();
		collider.size = new Vector2(spriteRenderer.sprite.bounds.size.x, spriteRenderer.sprite.bounds.size.y);
	}

	public void Clicked() {
		if (CrossPromotion.instance.popupAd != null) {
			Application.OpenURL(CrossPromotion.instance.popupAd.url);
		}
	}
}
