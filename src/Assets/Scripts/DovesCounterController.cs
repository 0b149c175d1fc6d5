/*
 * Shows the in-level dove count as a row of digit sprites that follows the camera, and blinks a
 * best marker when the count passes the saved best score. SetNumberEx rebuilds the digits starting
 * from the units, creates figures from figurePrefab as needed, and sums their widths into
 * labelSize. Update re-reads GameController's collected count each frame, eases the scale back to
 * 1, and lays the figures out right to left around the camera's x. DoveCollected triggers a 1.3
 * scale pop that Update then eases away.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DovesCounterController : MonoBehaviour {
	
	public CameraController camera;
	public Sprite[] numbers;
    public Sprite[] numbersLight;
	public GameObject figurePrefab;
    public GameObject best;

	/// <summary>
	/// Pooled digit objects with index 0 as the units digit; they are hidden and reused, never
	/// destroyed.
	/// </summary>
	protected List<GameObject> figures = new List<GameObject> ();
	
	protected int dovesNumber;

	protected float displayStarted;
	protected float displayTime = 1f;
	protected float charSize = 0.21f;
	protected float labelSize;
    protected int number;
	protected float flashTime = 0.0f;
	protected float flashDuration = 0.14f;
    protected Color textColor = new Color(0x4D / 255.0f, 0x53 / 255.0f, 0x3b / 255.0f);
    protected int bestScore = 0;
    /// <summary>
    /// Frames left in the best-marker blink; -1 means inactive.
    /// </summary>
    protected int bestDisplayCount = -1;

    protected AudioSource audio;

	// Use this for initialization
	void Start () {
        // The best score comes from the PlayerPrefs key bestScore, or 0 when absent; with 0, the
        // marker never starts.
        bestScore = PlayerPrefs.GetInt("bestScore", 0);
        SetNumberEx(dovesNumber, true);

        audio = gameObject.AddComponent<AudioSource>();
        audio.clip = Resources.Load("sfx/endlevel") as AudioClip;
	}
	
	void Update () {
        if (Time.timeSinceLevelLoad < flashTime + flashDuration)
        {
            SetNumberEx(GameController.instance.doveCollectedInLevel, false);
        }
        else
        {
            SetNumberEx(GameController.instance.doveCollectedInLevel, false);
        }

        // Eases the scale 25% of the remaining distance to 1 each frame, so 1.3 becomes 1.225 and
        // then about 1.169; both x and y use the x scale.
        transform.localScale = new Vector3(transform.localScale.x + (1 - transform.localScale.x) * 0.25f, transform.localScale.x + (1 - transform.localScale.x) * 0.25f, 1);
		
		float x = 0;
		for (int i = 0; i < figures.Count; i++) {
			// Figures take the top-left corner's y with x zeroed, offset by the camera; the units
			// digit sits at labelSize / 2 and each next digit moves left by the previous width
			// plus 0.01.
			Vector3 pos = Utils.GetCorner(Utils.Corner.TopLeft);
			pos.x = 0;
			pos = pos + camera.transform.position + new Vector3(labelSize + x - (labelSize / 2), -0.16f, 0);
			
			x -= Utils.GetSpriteRenderer(figures[i]).bounds.size.x + 0.01f;
			
			pos.z = transform.position.z;
			
			figures[i].transform.position = pos;
		}

        if (bestDisplayCount >= 0)
        {
            // Blinks in 8-frame phases, visible while bestDisplayCount / 8 is even: counts 140 to
            // 136 are hidden and 135 to 128 are shown.
            if ((bestDisplayCount / 8) % 2 == 0)
                Utils.GetSpriteRenderer(best).enabled = true;
            else
                Utils.GetSpriteRenderer(best).enabled = false;

            bestDisplayCount--;

            Vector3 pos = camera.transform.position;
            pos.z = 0;
            pos.y += 0.7f;
            best.transform.position = pos;

            // After the last frame the marker is hidden whatever the phase.
            if(bestDisplayCount < 0)
                Utils.GetSpriteRenderer(best).enabled = false;
        }
	}
	
	public void DoveCollected() {
        SetNumberEx(GameController.instance.doveCollectedInLevel, false);
        flashTime = Time.timeSinceLevelLoad;
        transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);
	}

	public void SetNumberEx(int n, bool dark) {
		int i = 0;
		
		labelSize = 0;
        // The marker starts only on reaching exactly bestScore + 1, on a changed number, with a
        // nonzero best and no blink running; for example, a best of 12 triggers when the count
        // becomes 13.
        if (n == bestScore + 1 && n != number && bestScore > 0 && bestDisplayCount < 0)
        {
            bestDisplayCount = 140;

            if (GameController.instance.IsSfxEnabled())
                audio.Play();
        }
        number = n;


		// All figures are hidden first, so digits left over from a longer number disappear.
		for (int j = 0; j < figures.Count; ++j)
        {
			figures[j].renderer.enabled = false;
		}

        // Zero gets its own branch because the digit loop below produces nothing for n == 0.
        if (n == 0)
        {
            int d = n % 10;

            if (i >= figures.Count)
            {
                GameObject figure = Instantiate(figurePrefab) as GameObject;
                figure.transform.parent = transform;
                figures.Add(figure);
            }

            SpriteRenderer sr = figures[i].renderer as SpriteRenderer;

            if (dark)
                sr.sprite = numbers[d];
            else
                sr.sprite = numbersLight[d];

            sr.enabled = true;

            // Update's layout overwrites positions set here on the next frame.
            figures[i].transform.position = new Vector3(charSize, 0, 0) * i;
            labelSize += Utils.GetSpriteRenderer(figures[i]).bounds.size.x + 0.01f;
        }
        else
        {
            // Digits come out least significant first, so 205 yields 5, 0 and 2 in figures 0 to 2,
            // and Update places the 5 rightmost.
            while (n > 0)
            {
                int d = n % 10;

                if (i >= figures.Count)
                {
                    GameObject figure = Instantiate(figurePrefab) as GameObject;
                    figure.transform.parent = transform;
                    figures.Add(figure);
                }

                SpriteRenderer sr = figures[i].renderer as SpriteRenderer;

                if (dark)
                    sr.sprite = numbers[d];
                else
                    sr.sprite = numbersLight[d];

                sr.enabled = true;

                figures[i].transform.position = new Vector3(charSize, 0, 0) * i;
                labelSize += Utils.GetSpriteRenderer(figures[i]).bounds.size.x + 0.01f;

                n /= 10;
                ++i;
            }
        }
	}
}
