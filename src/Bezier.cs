using UnityEngine;

/// <summary>
/// Cubic Bezier curve from four points, measured by a polyline of SEGMENTS chords so points can be
/// taken at even distances along it.
/// </summary>
public class Bezier {
	const int SEGMENTS = 100;

	Vector2[] points;
	// lengths[i] is the curve length from the start to parameter i / SEGMENTS.
	float[] lengths;

	public Bezier(Vector2[] points) {
		this.points = points;
		lengths = new float[SEGMENTS + 1];
		Vector2 prev = points[0];
		for (int i = 1; i <= SEGMENTS; i++) {
			Vector2 p = GetPoint((float)i / SEGMENTS);
			lengths[i] = lengths[i - 1] + Vector2.Distance(prev, p);
			prev = p;
		}
	}

	public Vector2 GetPoint(float t) {
		float u = 1 - t;
		return u * u * u * points[0] + 3 * u * u * t * points[1] + 3 * u * t * t * points[2] + t * t * t * points[3];
	}

	public float GetLength() {
		return lengths[SEGMENTS];
	}

	public Vector2 GetPointByLength(float length) {
		int i = 1;
		while (i < SEGMENTS && lengths[i] < length) {
			i++;
		}
		// Interpolates the parameter within the chord that holds the length.
		float chord = lengths[i] - lengths[i - 1];
		float f = chord > 0 ? Mathf.Clamp01((length - lengths[i - 1]) / chord) : 0;
		return GetPoint((i - 1 + f) / SEGMENTS);
	}
}
