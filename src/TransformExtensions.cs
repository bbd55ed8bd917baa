using UnityEngine;

/// <summary>
/// Transform helpers used across the game. Kept in the global namespace, like CameraUtils, so every
/// caller sees them whatever its usings.
/// </summary>
public static class TransformExtensions {
	/// <summary>
	/// Puts the transform at the world origin, unrotated, with unit scale.
	/// </summary>
	public static void Reset(this Transform transform) {
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Puts the transform at its parent's origin, unrotated, with unit scale.
	/// </summary>
	public static void ResetLocal(this Transform transform) {
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Parents the transform and places it exactly on the new parent's origin.
	/// </summary>
	public static void SetParentAndReset(this Transform transform, Transform parent) {
		transform.SetParent(parent, false);
		transform.ResetLocal();
	}

	/// <summary>
	/// Takes over the position, rotation and scale of source. With copyParent it also moves under
	/// source's parent and copies the local values, so both share the same space.
	/// </summary>
	public static void Copy(this Transform transform, Transform source, bool copyParent = false) {
		if (copyParent) {
			transform.SetParent(source.parent, false);
			transform.localPosition = source.localPosition;
			transform.localRotation = source.localRotation;
		} else {
			transform.position = source.position;
			transform.rotation = source.rotation;
		}
		transform.localScale = source.localScale;
	}
}
