/*
 * Wraps one AVPro MediaPlayer, either found on the display or added to it, and keeps a small
 * reading state and the last known video time in milliseconds. It also maps positions between
 * screen, display-local and homogeneous coordinates of the fitted display. Load moves the state to
 * Initializing, and the player's ReadyToPlay event moves it to Stopped and runs the load callback.
 * Play and Stop switch in and out of Playing, and the FinishedPlaying and Error events end the
 * cycle. Every seek goes through SeekAtMs, which also passes the new time to the tags and
 * interactions managers and moves the optional transport bar's cursor.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using RenderHeads.Media.AVProVideo;

/// <summary>
/// Video reader of both programs, driving one AVPro MediaPlayer. Under its object it expects
/// VideoBackground/VideoBackgroundGoodSize/Video, the display fitted to the video's ratio, which
/// holds the tags, questions, text zones and the track roots. Positions of the tags are
/// homogeneous 0..1 values of that display, from its bottom-left corner.
/// </summary>
public class LecteurVideoBase : MonoBehaviour, InterfaceLecteurVideo
{
	public enum eState { Nothing, Initializing, Stopped, Playing, FinishedPlaying }

	public LecteurVideoBase_Barre customTransport;

	protected eState mState = eState.Nothing;
	/// <summary>
	/// Seconds spent in the current state: Update adds each frame's delta and SetState sets it back
	/// to zero.
	/// </summary>
	protected float mElapsedTime = 0;
	/// <summary>
	/// Last known video time in ms, which GetCurrentPositionMs returns. It is read from the player
	/// only while Playing or right after a seek; otherwise it keeps the value set by Load, Close,
	/// Reset or a seek.
	/// </summary>
	protected float mVideoElapsedTimeMs = 0;
	protected GameObject mBackground;
	protected GameObject mBackgroundGoodResolution;
	protected DisplayUGUI mDisplayUGUI;

	MediaPlayer mMediaPlayer;
	Action<MediaPlayer> mOnLoaded;
	/// <summary>
	/// Whether the video was playing when a cursor drag began, so OnEndDrag resumes only in that
	/// case.
	/// </summary>
	bool mPlayingBeforeDrag;

	protected void Awake()
	{
		// The three Find calls require the hierarchy VideoBackground/VideoBackgroundGoodSize/Video
		// with a DisplayUGUI, and a missing level throws here. The display's own player is reused
		// when it has one; otherwise a MediaPlayer is added to it.
		mBackground = transform.Find("VideoBackground").gameObject;
		mBackgroundGoodResolution = mBackground.transform.Find("VideoBackgroundGoodSize").gameObject;
		mDisplayUGUI = mBackgroundGoodResolution.transform.Find("Video").GetComponent<DisplayUGUI>();
		SetMediaPlayer(mDisplayUGUI.CurrentMediaPlayer != null ? mDisplayUGUI.CurrentMediaPlayer : mDisplayUGUI.gameObject.AddComponent<MediaPlayer>());
	}

	public virtual void Start()
	{
		// Without a transport bar no buttons are wired. The frame buttons step 40 ms, clamped to 0
		// and to the duration, and a timeline click seeks to the clicked fraction of the bar's
		// width.
		if (customTransport == null)
			return;
		customTransport.SetCallback_PlayStop(SimulPressPlayStopButton);
		customTransport.SetCallback_PreviousFrame(() => SeekAtMs(Mathf.Max(0, GetCurrentPositionMs() - 40), null));
		customTransport.SetCallback_NextFrame(() => SeekAtMs(Mathf.Min(GetVideoMaxMs(), GetCurrentPositionMs() + 40), null));
		customTransport.SetCallback_Timeline(() =>
		{
			// Example: a click at 0.25 of the timeline on a 60000 ms video seeks to 15000 ms;
			// clicks outside the bar are clamped to 0 or to the end.
			float ratio = UITools.ScreenPosition_to_HomogeneCoordInRectangle(customTransport.Timeline, Input.mousePosition).x;
			SeekAtMs(Mathf.Clamp01(ratio) * GetVideoMaxMs(), null);
		});
	}

	/// <summary>While playing, the time follows the player's; the player's end ends the reading.</summary>
	public virtual void Update()
	{
		mElapsedTime += Time.deltaTime;
		// Outside Playing the time is not polled, so pauses and seeks keep mVideoElapsedTimeMs as
		// they set it, and the cursor moves here only while playing.
		if (mState == eState.Playing && mMediaPlayer != null)
		{
			mVideoElapsedTimeMs = mMediaPlayer.Control.GetCurrentTimeMs();
			if (customTransport != null)
				customTransport.PositionneCurseur(mVideoElapsedTimeMs, GetVideoMaxMs());
		}
	}

	public virtual void OnGUI()
	{
	}

	/// <summary>Back to the start, stopped.</summary>
	public virtual void Reset()
	{
		// Stop leaves a non-playing state alone, so a Reset from FinishedPlaying keeps that state
		// while the time and cursor go back to 0.
		Stop();
		if (mMediaPlayer != null && mMediaPlayer.VideoOpened)
			mMediaPlayer.Control.Seek(0);
		mVideoElapsedTimeMs = 0;
		ResetCursorPosition();
	}

	public eState GetState()
	{
		return mState;
	}

	public void SetState(eState s)
	{
		mState = s;
		mElapsedTime = 0;
	}

	/// <summary>Fits the display to the video's width/height ratio inside the background, with bands on the other axis.</summary>
	public virtual void SetVideoRatio(float ratio)
	{
		// A NaN or non-positive ratio leaves the current layout untouched.
		if (float.IsNaN(ratio) || ratio <= 0)
			return;
		Vector2 size = UITools.GetSizeRect(mBackground);
		UITools.SetAnchorPreset(mBackgroundGoodResolution, eAnchorPresets.StretchStretch);
		// Example: a 1920x1080 background and a 4:3 video give 1.78 > 1.33, so the background is
		// too wide; band = (1920 - 1080 * 1.333) / 2 = 240 is taken off each side.
		if (size.x / size.y > ratio)
		{
			float band = (size.x - size.y * ratio) / 2;
			UITools.SetOffset(mBackgroundGoodResolution, band, 0, -band, 0);
		}
		else
		{
			// Example of the taller case: a 1000x1000 background with a 16:9 video gives band =
			// (1000 - 1000 / 1.778) / 2 = 218.75 above and below.
			float band = (size.y - size.x / ratio) / 2;
			UITools.SetOffset(mBackgroundGoodResolution, 0, band, 0, -band);
		}
	}

	// ----------------------------- LOADING ------------------------------ //

	/// <summary>Opens the file; onLoaded is called once it is ready to play.</summary>
	public bool Load(string path, out string err, Action<MediaPlayer> onLoaded = null)
	{
		err = string.Empty;
		// A missing file fails at once, without touching the player or the state; the callback is
		// stored only once the file exists.
		if (!File.Exists(path))
		{
			err = "File not found: " + path;
			return false;
		}
		mOnLoaded = onLoaded;
		mVideoElapsedTimeMs = 0;
		// The last argument false opens the video without auto-play, and the state stays
		// Initializing until OnVideoEvent receives ReadyToPlay.
		if (!mMediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, path, false))
		{
			err = "Can't open " + path;
			return false;
		}
		SetState(eState.Initializing);
		return true;
	}

	public void LoadAudio(string path, Action<MediaPlayer> onLoaded)
	{
		string err;
		if (!Load(path, out err, onLoaded))
			Debug.LogWarning(err);
	}

	public void LoadImage(string path, Action<Texture2D> cb)
	{
		// A 2x2 placeholder that LoadImage resizes and fills when the file exists. If the file is
		// missing, the callback gets the placeholder and the ratio becomes 1.
		Texture2D tex = new Texture2D(2, 2);
		if (File.Exists(path))
			tex.LoadImage(File.ReadAllBytes(path));
		LoadImage(tex, cb);
	}

	public void LoadImage(Texture2D tex, Action<Texture2D> cb)
	{
		// The video is closed first and its state goes to Nothing; the display is then fitted to
		// the image's ratio.
		Close();
		SetVideoRatio(tex.width / (float)tex.height);
		if (cb != null)
			cb(tex);
	}

	public void UnLoad()
	{
		Close();
	}

	public void SetMediaPlayer(MediaPlayer mp)
	{
		// The listener is removed from the previous player so its events no longer reach
		// OnVideoEvent.
		if (mMediaPlayer != null)
			mMediaPlayer.Events.RemoveListener(OnVideoEvent);
		mMediaPlayer = mp;
		mMediaPlayer.Events.AddListener(OnVideoEvent);
	}

	public MediaPlayer GetMediaPlayer()
	{
		return mMediaPlayer;
	}

	public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode err)
	{
		switch (et)
		{
			// The load callback runs once and is then cleared, so a later ReadyToPlay on the same
			// player does not call it again.
			case MediaPlayerEvent.EventType.ReadyToPlay:
				SetState(eState.Stopped);
				ResetCursorPosition();
				if (mOnLoaded != null)
					mOnLoaded(mp);
				mOnLoaded = null;
				break;
			case MediaPlayerEvent.EventType.FinishedPlaying:
				// The end time is stored so the cursor and GetCurrentPositionMs show the player's
				// final time rather than the last polled frame.
				mVideoElapsedTimeMs = mp.Control.GetCurrentTimeMs();
				SetState(eState.FinishedPlaying);
				if (customTransport != null)
					customTransport.SetPlayButtonTexture(LecteurVideoBase_Barre.eButtonPlayAspect.Play);
				break;
			case MediaPlayerEvent.EventType.Error:
				Debug.LogWarning("Video error " + err + " on " + mp.m_VideoPath);
				SetState(eState.Nothing);
				break;
		}
	}

	// ----------------------------- READING ------------------------------ //

	public virtual void Play()
	{
		// Without an opened video, the state and the play button stay as they are.
		if (mMediaPlayer == null || !mMediaPlayer.VideoOpened)
			return;
		mMediaPlayer.Play();
		SetState(eState.Playing);
		if (customTransport != null)
			customTransport.SetPlayButtonTexture(LecteurVideoBase_Barre.eButtonPlayAspect.Stop);
	}

	public virtual void Stop()
	{
		if (mMediaPlayer != null)
			mMediaPlayer.Pause();
		// Only Playing becomes Stopped; Initializing and FinishedPlaying are kept, although the
		// player is paused either way.
		if (mState == eState.Playing)
			SetState(eState.Stopped);
		if (customTransport != null)
			customTransport.SetPlayButtonTexture(LecteurVideoBase_Barre.eButtonPlayAspect.Play);
	}

	public virtual void Close()
	{
		if (mMediaPlayer != null)
			mMediaPlayer.CloseVideo();
		mVideoElapsedTimeMs = 0;
		SetState(eState.Nothing);
	}

	public bool IsPlaying()
	{
		return mState == eState.Playing;
	}

	public virtual bool AVideoIsPlaying()
	{
		return IsPlaying();
	}

	public void SimulPressPlayStopButton()
	{
		if (IsPlaying())
			Stop();
		else
			Play();
	}

	public virtual void SeekAtSamePos(Action cbEnd)
	{
		SeekAtMs(mVideoElapsedTimeMs, cbEnd);
	}

	public virtual void SeekAtMs(float ms, Action cbEnd, bool playAfterSeek = false)
	{
		// The requested time is stored first so the position moves even without an opened video;
		// with one, it is then replaced by the time the player actually reached.
		mVideoElapsedTimeMs = ms;
		if (mMediaPlayer != null && mMediaPlayer.VideoOpened)
		{
			mMediaPlayer.Control.Seek(ms);
			mVideoElapsedTimeMs = mMediaPlayer.Control.GetCurrentTimeMs();
		}
		// Both managers are reset to the new time after every seek, including frame steps,
		// timeline clicks and drags.
		MimeVex.TagsManager.ResetLastPositionWithGivenTime(mVideoElapsedTimeMs);
		MimeVex.InteractionsManager.ResetLastPositionWithGivenTime(mVideoElapsedTimeMs);
		// A seek after the end returns the state to Stopped, so the reading is no longer reported
		// as finished.
		if (mState == eState.FinishedPlaying)
			SetState(eState.Stopped);
		if (customTransport != null)
			customTransport.PositionneCurseur(mVideoElapsedTimeMs, GetVideoMaxMs());
		// With playAfterSeek, playing starts before cbEnd runs.
		if (playAfterSeek)
			Play();
		if (cbEnd != null)
			cbEnd();
	}

	public virtual float GetVideoMaxMs()
	{
		// Returns 0 before a player exists, so the frame steps and the timeline then clamp to 0.
		return mMediaPlayer != null ? mMediaPlayer.Info.GetDurationMs() : 0;
	}

	public virtual float GetCurrentPositionMs()
	{
		return mVideoElapsedTimeMs;
	}

	public bool VideoIsNotStarted()
	{
		// True only at time 0 or below while not playing; a paused video sought back to 0 also
		// counts as not started.
		return mVideoElapsedTimeMs <= 0 && !IsPlaying();
	}

	/// <summary>The current frame, grabbed into the texture a frame or two later.</summary>
	public Texture2D Screenshot()
	{
		// The size is at least 1x1, so a player without video info still gives a valid texture;
		// the time is passed in seconds.
		Texture2D tex = new Texture2D(Mathf.Max(1, mMediaPlayer.Info.GetVideoWidth()), Mathf.Max(1, mMediaPlayer.Info.GetVideoHeight()));
		if (mMediaPlayer.VideoOpened)
			mMediaPlayer.ExtractFrameAsync(tex, null, mVideoElapsedTimeMs / 1000f);
		return tex;
	}

	public string GetVideoInfoString()
	{
		if (mMediaPlayer == null || !mMediaPlayer.VideoOpened)
			return "No video";
		return mMediaPlayer.Info.GetVideoWidth() + "x" + mMediaPlayer.Info.GetVideoHeight() + "  " + GetCurrentPositionMs() + "/" + GetVideoMaxMs() + " ms  " + mState;
	}

	// ----------------------------- CURSOR ------------------------------ //

	public void ResetCursorPosition()
	{
		if (customTransport != null)
			customTransport.PositionneCurseur(mVideoElapsedTimeMs, GetVideoMaxMs());
	}

	public void OnBeginDrag()
	{
		// OnBeginDrag, OnDrag and OnEndDrag must come in that order: the play state is captured
		// before Stop, each drag step seeks, and the end resumes only if the video was playing.
		mPlayingBeforeDrag = IsPlaying();
		Stop();
	}

	public void OnDrag(float ratio)
	{
		// Example: a ratio of 0.5 on a 60000 ms video seeks to 30000 ms.
		SeekAtMs(Mathf.Clamp01(ratio) * GetVideoMaxMs(), null);
	}

	public void OnEndDrag()
	{
		if (mPlayingBeforeDrag)
			Play();
	}

	// ----------------------------- COORDINATES ------------------------------ //

	public GameObject GetBackgroundGoodResolution()
	{
		return mBackgroundGoodResolution;
	}

	public Vector2 GetUIDisplayRectSize()
	{
		return UITools.GetSizeRect(mBackgroundGoodResolution);
	}

	public Vector2 ConvertTagHomogeneousCoord2UILocalPosition(Vector2 homPos)
	{
		return UITools.HomogeneCoord_to_ui(mBackgroundGoodResolution, homPos, false);
	}

	public Vector2 ConvertTagUILocalPosition2HomogeneousCoord(Vector2 uiPos)
	{
		return UITools.Ui_to_HomogeneCoord(mBackgroundGoodResolution, uiPos);
	}

	public Vector2 ConvertTagScreenPosition2HomogeneousCoord(Vector2 screenPos)
	{
		return UITools.ScreenPosition_to_HomogeneCoordInRectangle(mBackgroundGoodResolution, screenPos);
	}

	public Vector2 ConvertTagScreenPosition2UILocalPosition(Vector2 screenPos)
	{
		return UITools.ScreenPosition_to_UiInRectangle(mBackgroundGoodResolution, screenPos);
	}

	public Vector2 ConvertTagUILocalPosition2ScreenPosition(Vector3 worldPos)
	{
		return UITools.UiInRectangle_to_ScreenPosition(mBackgroundGoodResolution, worldPos, eAnchorPresets.BottomLeft);
	}

	/// <summary>Keeps a position inside the display.</summary>
	public Vector2 FiltreTagPosition(Vector2 uiPos)
	{
		// Example: in an 800x450 display, (900, -10) becomes (800, 0).
		Vector2 size = GetUIDisplayRectSize();
		return new Vector2(Mathf.Clamp(uiPos.x, 0, size.x), Mathf.Clamp(uiPos.y, 0, size.y));
	}

	// ----------------------------- TRACKS ------------------------------ //

	/// <summary>The root of the tracks, under the display, with one child "Piste_i" a track.</summary>
	public GameObject GetRootPistes()
	{
		Transform video = mDisplayUGUI.transform;
		// The root is created on first use as a stretched child of the display, and found by name
		// after that.
		Transform root = Child(video, "RootPistes");
		if (root == null)
			root = Stretched("RootPistes", video).transform;
		return root.gameObject;
	}

	public virtual GameObject GetRootPiste(int pisteIndex, bool createIfNotExist = true)
	{
		// With createIfNotExist false, a track that was never made gives null.
		Transform t = Child(GetRootPistes().transform, "Piste_" + pisteIndex);
		if (t != null)
			return t.gameObject;
		return createIfNotExist ? CreatePiste(pisteIndex) : null;
	}

	public GameObject CreatePiste(int pisteIndex)
	{
		GameObject piste = Stretched("Piste_" + pisteIndex, GetRootPistes().transform);
		// The sibling index is set to the track's index, so the tracks are ordered by it among the
		// root's children.
		piste.transform.SetSiblingIndex(pisteIndex);
		return piste;
	}

	static Transform Child(Transform parent, string name)
	{
		// Only direct children are searched, and the first with the exact name is returned.
		for (int i = 0; i < parent.childCount; i++)
			if (parent.GetChild(i).name == name)
				return parent.GetChild(i);
		return null;
	}

	static GameObject Stretched(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		// The false argument keeps local values, and the stretch preset with zero offsets makes
		// the object cover its parent.
		go.transform.SetParent(parent, false);
		UITools.SetAnchorPreset(go, eAnchorPresets.StretchStretch);
		UITools.SetOffset(go, 0, 0, 0, 0);
		return go;
	}
}
