/*
 * Holds one ad: its image and the URL it links to.
 */
using UnityEngine;

public class AdUnit {
	public Texture2D image;
	public string url;
}
