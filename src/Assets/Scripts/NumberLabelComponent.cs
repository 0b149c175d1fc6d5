/*
 * Draws an integer as a row of digit objects centred on the label. SetNumber creates figures from
 * figurePrefab as needed, sets each sprite from numbers, measures the total width and then places
 * each figure left to right. GetWidth returns the width of the last number drawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class NumberLabelComponent : MonoBehaviour {
	public Sprite[] numbers;
	public GameObject figurePrefab;
	public bool useLocalPosition;

	protected List<GameObject> figures = new List<GameObject>();
	protected float spacing = 0.01f;
	protected float width;

	// shows the number as digit figures, centred on the label
	public void SetNumber(int number) {
		string digits = number.ToString();

		// Figures only accumulate; shorter numbers disable the extra renderers instead of
		// destroying them.
		while(figures.Count < digits.Length) {
			GameObject figure = Instantiate(figurePrefab) as GameObject;
			figure.transform.parent = transform;
			figures.Add(figure);
		}

		width = 0;
		for(int i = 0; i < figures.Count; i++) {
			SpriteRenderer sr = Utils.GetSpriteRenderer(figures[i]);
			if(i < digits.Length) {
				// Subtracting '0' turns a digit character into its index, so '7' selects
				// numbers[7].
				sr.sprite = numbers[digits[i] - '0'];
				sr.enabled = true;
				width += sr.sprite.bounds.size.x + spacing;
			} else {
				sr.enabled = false;
			}
		}
		// Removes the spacing added after the last digit. Two 0.16-wide digits give 0.17 + 0.17 -
		// 0.01 = 0.33.
		width -= spacing;

		float x = -width / 2;
		// Continuing that example, x starts at -0.165, so the centres fall at -0.085 and 0.085.
		for(int i = 0; i < digits.Length; i++) {
			float figureWidth = Utils.GetSpriteRenderer(figures[i]).sprite.bounds.size.x;
			Vector3 offset = new Vector3(x + figureWidth / 2, 0, 0);

			if(useLocalPosition) {
				figures[i].transform.localPosition = offset;
			} else {
				// The offset is added in world space, so the parent's rotation and scale do not
				// affect the spacing.
				figures[i].transform.position = transform.position + offset;
			}

			x += figureWidth + spacing;
		}
	}

	public float GetWidth() {
		return width;
	}
}
