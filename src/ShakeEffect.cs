/*
 * Shakes a UI element about the position it had at Start by adding a sine offset each frame until
 * duration runs out, then snaps it back.
 */
using UnityEngine;

public class ShakeEffect : MonoBehaviour 
{
	private bool		mRunning = false;
	public float 		duration = 0.5f;
	public float 		speed = 70.0f;
	public Vector2 		amplitude = new Vector2(5.0f, 0.0f);
	private float 		mElapsedTime = 0.0f;
	private Vector2 	mInitialPos;

	// Use this for initialization
	void Start () 
	{
		mInitialPos = UITools.GetPosition (this.gameObject);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (mRunning == false)
			return;
		if (mElapsedTime >= duration)
		{
			UITools.SetPosition( this.gameObject , mInitialPos );
			mRunning = false;
		}
		else
		{
			// Both axes share one sine, so the motion is back and forth along amplitude; with
			// speed 70 at 0.1 s, sin(7) ≈ 0.657 gives an x offset near 3.3.
			Vector2 offset = new Vector2( Mathf.Sin (mElapsedTime * speed) * amplitude.x , Mathf.Sin (mElapsedTime * speed) * amplitude.y);
			UITools.SetPosition( this.gameObject , mInitialPos + offset);
		}
		mElapsedTime += Time.deltaTime;
	}

	public void Shake()
	{
		mElapsedTime = 0.0f;
		mRunning = true;
	}
}
