// Stand-ins for two outside components the game uses: PlayMaker's PlayMakerFSM (only its name, so a
// state machine can be turned off) and a spline path component (Spline) for CameraSpline.
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour {
	public string FsmName;
}

/// A path through its child transforms in order; t from 0 to 1 runs along them, each segment an
/// equal share.
public class Spline : MonoBehaviour {
	public Vector3 GetPositionOnSpline(float t) {
		int n = transform.childCount;
		if (n == 0) return transform.position;
		if (n == 1) return transform.GetChild(0).position;
		float f = Mathf.Clamp01(t) * (n - 1);
		int i = (int)Mathf.Min(f, n - 2);
		return Vector3.Lerp(transform.GetChild(i).position, transform.GetChild(i + 1).position, f - i);
	}

	/// Steps from start to end by step, then refines around the best parameter `iterations` times.
	public float GetClosestPointParam(Vector3 point, int iterations, float start, float end, float step) {
		float best = start, bestDistance = float.MaxValue;
		for (int k = 0; k <= iterations; k++) {
			for (float t = start; t <= end + step / 2; t += step) {
				float d = Vector3.Distance(GetPositionOnSpline(t), point);
				if (d < bestDistance) {
					bestDistance = d;
					best = Mathf.Clamp01(t);
				}
			}
			start = Mathf.Max(0, best - step);
			end = Mathf.Min(1, best + step);
			step /= 10;
		}
		return best;
	}
}
