/*
 * Shows a frame-rate counter whose Image turns red below 10 fps, yellow below 29 and green
 * otherwise, with the value written to the Text of its first child.
 */
using UnityEngine;

public class UiFps : MonoBehaviour
{
	/// <summary>
	/// These counters are static, so every running UiFps component advances the same ones.
	/// </summary>
	public static int mNbFrames;
	public static float mElapsedTime;
	public static float mIntervalTime = 1;
	public static float mFps;

	public static GameObject mUiRoot;
	

	public static string GetName() { return "UiFps"; }
	public static string GetVersion() { return "v1.0"; }
	public static string GetDate() { return "01-12-2015"; }



	public void Start()
	{
		Init();
	}



	public void Update()
	{
		Process();

		Color col = Color.white;
		if(mFps < 10)		col = Color.red;
		else if(mFps < 29)	col = Color.yellow;
		else			col = Color.green;
		GetComponent<UnityEngine.UI.Image>().color = col;

		transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = string.Format("{0:0.00}   FPS", mFps);
	}




	public static void Init()
	{
		mNbFrames = 0;
		mElapsedTime = 0;		
		mFps = 0;
	}




	public static void Process()
	{
		mNbFrames++;
		mElapsedTime += Time.deltaTime;

		// Averages over just over mIntervalTime: 62 frames in 1.02 seconds gives about 60.8.
		if(mElapsedTime > mIntervalTime)
		{
			mFps = mNbFrames / mElapsedTime;
			mNbFrames     = 0;
			mElapsedTime = 0;
		}
	}




	public static int GetFPS()
	{
		// Truncates, so 29.9 is reported as 29.
		return (int)mFps;
	}
}
