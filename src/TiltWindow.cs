using UnityEngine;

/// <summary>
/// Tilt window based on mouse movement
/// </summary>

public class TiltWindow : MonoBehaviour
{
	public Vector2 range = new Vector2 (5f, 3f);

	private Transform mTrans;
	private Quaternion mStart;
	private Vector2 mRot = Vector2.zero;

	/// <summary>
	/// Called when script is started.
	/// </summary>
	void Start ()
	{
		mTrans = transform;
		mStart = mTrans.localRotation;
	}

	/// <summary>
	/// Called each frame.
	/// </summary>
	void Update ()
	{
		Vector3 pos = Input.mousePosition;

		float halfWidth = Screen.width * 0.5f;
		float halfHeight = Screen.height * 0.5f;

		// Offset from screen centre scaled to -1..1. For example, width 1000 and mouse x 750 give
		// 0.5, which means 2.5 degrees of yaw with range.x 5.
		float x = Mathf.Clamp ((pos.x - halfWidth) / halfWidth, -1f, 1f);
		float y = Mathf.Clamp ((pos.y - halfHeight) / halfHeight, -1f, 1f);
		// Eases toward the target at rate 5 per second instead of snapping.
		mRot = Vector2.Lerp (mRot, new Vector2 (x, y), Time.deltaTime * 5f);

		// Always relative to the start rotation, so the tilt never accumulates.
		mTrans.localRotation = mStart * Quaternion.Euler (-mRot.y * range.y, mRot.x * range.x, 0f);
	}
}
