/*
 * A polyline with a speed: points are joined in order, and getPosition maps a distance along the
 * line to a point on it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Path {
	public class Segment {
		public Vector2 a;
		public Vector2 b;

		public Segment(Vector2 a, Vector2 b) {
			this.a = a;
			this.b = b;
		}
	}

	public List<Vector2> points = new List<Vector2>();
	public float speed;

	public Segment getSegment(int index) {
		// Requires index + 1 < points.Count.
		return new Segment(points[index], points[index + 1]);
	}

	// t is the distance along the path, clamped to its ends
	public Vector2 getPosition(float t) {
		if(t <= 0) {
			return points[0];
		}

		// Each segment's length is subtracted until t falls inside one. For points (0,0), (1,0),
		// (1,2) and t = 1.5, the first segment leaves t = 0.5, and 0.5 / 2 on the second segment
		// gives (1, 0.5).
		for(int i = 0; i < points.Count - 1; i++) {
			float length = Vector2.Distance(points[i], points[i + 1]);
			if(t < length) {
				return Vector2.Lerp(points[i], points[i + 1], t / length);
			}
			t -= length;
		}

		// A distance beyond the total length returns the last point.
		return points[points.Count - 1];
	}
}
