/*
 * Runs a timed sequence that switches a DisplayUGUI between two AVPro MediaPlayer components and
 * is started from IMGUI buttons. Init looks up both players and the display in the scene. The
 * Start button resets the timer and enters Open1, and Update then walks through Open1, Play1,
 * Wait, Open2 and Play2 back to Nothing. SetState resets mElapsedTime on every real change, so
 * each wait in Update counts from the moment its state was entered.
 */
using UnityEngine;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;

public class TestBugAVPro : MonoBehaviour {

	public MediaPlayer		mediaPlayer1;
	public MediaPlayer		mediaPlayer2;
	public DisplayUGUI		displayUGUI;

	public enum eState
	{
		Nothing,
		Open1,
		Play1,
		Wait,
		Open2,
		Play2,
	}
	private eState mState;

	/// <summary>
	/// Counts seconds since the last state change; Update adds the frame time after its switch, so
	/// a state entered this frame starts the next frame at one frame's delta.
	/// </summary>
	private float mElapsedTime;

	void Start () 
	{
		
	}

	private void Init()
	{
		// Children 1 and 2 of the Video object hold the two players and the Video object itself
		// holds the display; the display starts on the first player.
		mediaPlayer1	= GameObject.Find("Canvas").transform.Find("VisuSequence/Image/VideoReader/VideoBackground/Video").GetChild(1).GetComponent<MediaPlayer>();
		mediaPlayer2	= GameObject.Find("Canvas").transform.Find("VisuSequence/Image/VideoReader/VideoBackground/Video").GetChild(2).GetComponent<MediaPlayer>();
		displayUGUI		= GameObject.Find("Canvas").transform.Find("VisuSequence/Image/VideoReader/VideoBackground/Video").GetComponent<DisplayUGUI>();

		displayUGUI.CurrentMediaPlayer	= mediaPlayer1;
	}

	/// <summary>
	/// Plays a player as soon as it reports ReadyToPlay; the other events only reach the log line
	/// below.
	/// </summary>
	public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et)
	{
		switch(et)
		{
			case MediaPlayerEvent.EventType.ReadyToPlay:			//OnVideoReady
				mp.Control.Play();
				break;
			case MediaPlayerEvent.EventType.FirstFrameReady:		//OnVideoFirstFrameReady
				break;
			case MediaPlayerEvent.EventType.FinishedPlaying:		//OnVideoEnd
				break;
		}

		Debug.Log("Event: " + et.ToString() + "   from " + mp.gameObject.name);
	}	

	void Update () 
	{
		switch(mState)
		{
			case eState.Nothing:
			break;

			// Opens the file and moves to Play1 in the same frame, so this case runs once per
			// sequence.
			case eState.Open1:
				displayUGUI.CurrentMediaPlayer	= mediaPlayer1;
				mediaPlayer1.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, Application.dataPath + "/../Chutier/BigBuckBunny_720p30.mp4", true);

				SetState(eState.Play1);
			break;

			case eState.Play1:
				// After 4 s the display turns red; after 7 s the first player is closed and a 5 s
				// wait starts.
				if(mElapsedTime > 4f)
				{
					if(displayUGUI.color != Color.red)
						displayUGUI.color = Color.red;
				}

				if(mElapsedTime > 7f)
				{
					// close
					mediaPlayer1.CloseVideo();
					SetState(eState.Wait);
				}
			break;

			case eState.Wait:
				if(mElapsedTime > 5f)
				{
					SetState(eState.Open2);
				}
				break;

			case eState.Open2:
				// Points the display at the second player before opening a second file.
				displayUGUI.CurrentMediaPlayer	= mediaPlayer2;
				mediaPlayer2.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, Application.dataPath + "/../Chutier/BigBuckBunny_720p30 - Copie.mp4", true);

				SetState(eState.Play2);
			break;

			case eState.Play2:
				if(mElapsedTime > 4f)
				{
					if(displayUGUI.color != Color.white)
						displayUGUI.color = Color.white;
				}

				if(mElapsedTime > 7f)
				{
					// close
					mediaPlayer2.CloseVideo();
					SetState(eState.Nothing);
				}
			break;
		}

		mElapsedTime += Time.deltaTime;
	}

	void OnGUI()
	{
		// Pushes the buttons 200 pixels down.
		GUILayout.Space(200f);

		if(GUILayout.Button("Init"))
		{
			Init();
		}

		// This button and the later one with the same label differ only in which player they open
		// and show.
		if(GUILayout.Button("OpenFileAndPlay"))
		{
			displayUGUI.CurrentMediaPlayer	= mediaPlayer1;
			mediaPlayer1.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, Application.dataPath + "/../Chutier/BigBuckBunny_360p30.mp4", true);
		}

		if(GUILayout.Button("Set WHITE Color on Display"))
		{
			displayUGUI.color		= Color.white;
		}

		if(GUILayout.Button("Set RED Color on Display"))
		{
			displayUGUI.color		= Color.red;
		}

		if(GUILayout.Button("OpenFileAndPlay"))
		{
			displayUGUI.CurrentMediaPlayer	= mediaPlayer2;
			mediaPlayer2.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, Application.dataPath + "/../Chutier/BigBuckBunny_360p30.mp4", true);
		}

		if(GUILayout.Button("Start"))
		{
			// Resets the timer and starts the sequence; Init or Inspector-assigned fields must be
			// in place first, since the states use the players and display directly.
			mElapsedTime = 0;
			SetState(eState.Open1);
		}
	}

	public void SetState(eState st)
	{
		// Re-entering the current state only logs a warning and leaves the timer running.
		if(mState == st)
		{
			Debug.LogWarning("SetState avec meme state: " + st);
			return;
		}

		Debug.Log("SetState : " + st);

		// OnExitState sees the old state because mState changes only after both hooks run; both
		// hooks have only an empty Nothing case.
		OnExitState(mState);
		OnEnterState(st);

		mState			= st;
		mElapsedTime	= 0f;
	}

	public void OnExitState(eState exitedState)
	{
		switch(exitedState)
		{
			case eState.Nothing:
			break;
		}
	}

	public void OnEnterState(eState enteredState)
	{
		switch(enteredState)
		{
			case eState.Nothing:
			break;
		}
	}

	public eState GetState()
	{
		return this.mState;
	}

}
