// Stand-in for Unity's Transform and RectTransform: a plain parent/child hierarchy with local and
// world position, rotation and scale; not Unity itself.
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component {
	internal Transform parentTransform;
	internal List<Transform> children = new List<Transform>();
	public Vector3 localPosition;
	public Quaternion localRotation = Quaternion.identity;
	public Vector3 localScale = Vector3.one;

	internal void CopyFrom(Transform t) {
		localPosition = t.localPosition;
		localRotation = t.localRotation;
		localScale = t.localScale;
		if (this is RectTransform rt && t is RectTransform source) {
			rt.sizeDelta = source.sizeDelta;
		}
	}

	internal void MoveLinksTo(Transform t) {
		t.parentTransform = parentTransform;
		if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(this)] = t;
		t.children = children;
		foreach (Transform child in children) child.parentTransform = t;
	}

	public Transform parent => parentTransform;

	public void SetParent(Transform p) => SetParent(p, true);
	public void SetParent(Transform p, bool worldPositionStays) {
		Vector3 pos = position, scale = lossyScale;
		Quaternion rot = rotation;
		parentTransform?.children.Remove(this);
		parentTransform = p;
		p?.children.Add(this);
		if (worldPositionStays) {
			position = pos;
			rotation = rot;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}
	}

	static float Div(float a, float b) => b == 0 ? 0 : a / b;

	public Vector3 TransformPoint(Vector3 p) {
		Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
		return parentTransform == null ? q : parentTransform.TransformPoint(q);
	}

	public Vector3 InverseTransformPoint(Vector3 p) {
		if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
		Vector3 q = Quaternion.Inverse(localRotation) * (p - localPosition);
		return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
	}

	public Vector3 position {
		get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
		set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
	}

	public Quaternion rotation {
		get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
		set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
	}

	public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
	public Vector3 forward => rotation * Vector3.forward;
	public Vector3 right => rotation * Vector3.right;
	public Vector3 up {
		get => rotation * Vector3.up;
		set => rotation = Quaternion.FromToRotation(Vector3.up, value);
	}

	public void LookAt(Vector3 worldPosition) {
		Vector3 dir = worldPosition - position;
		if (dir.magnitude > 1e-5f) rotation = Quaternion.LookRotation(dir, Vector3.up);
	}

	public int childCount => children.Count;
	public Transform GetChild(int index) => children[index];
	/// <summary>
	/// This stub matches only a direct child's exact name; Unity's Transform.Find also accepts a
	/// slash-separated path to a deeper child.
	/// </summary>
	public Transform FindChild(string name) => children.Find(c => c.name == name);
}

public sealed class RectTransform : Transform {
	public Vector2 sizeDelta;
	/// <summary>
	/// Here anchoredPosition is simply localPosition's x and y; in Unity it is measured from the
	/// anchor reference point, so the two agree only for some anchor setups.
	/// </summary>
	public Vector2 anchoredPosition {
		get => localPosition;
		set => localPosition = new Vector3(value.x, value.y, localPosition.z);
	}
	public Rect rect => new Rect(sizeDelta.x);
}
