/*
 * Plays an editing timeline made of several video lines and audio lines, on top of
 * LecteurVideoBase. Each line owns a MediaPlayer, and the class opens, seeks, starts and stops it
 * to match the item active at the current elapsed time. Update runs a small state machine: it
 * sizes the letterbox borders once, then, while playing, advances mVideoElapsedTimeMs by frame
 * time and swaps a line's clip when its active item changes. SeekAtMs repositions every line and
 * gathers per-line wait subtasks under one asynchronous main task, whose end callback resumes
 * playback and raises the editor seek event. OnNewVideoLine and OnDeleteVideoLine create and
 * destroy each line's player and display objects.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;

using MimeVex;
using DaldeVio.nsVideoLine;

namespace DaldeVio
{
	public class LecteurVideoTimeline : LecteurVideoBase
	{
		/// <summary>
		/// Source of the video and audio lines; Start checks it for null, but every other method
		/// here indexes its lines directly.
		/// </summary>
		public TimeLineEditeur timeline;

		/// <summary>
		/// The four borders are found in Start; SetVideoRatio checks only mBorderLeft for null
		/// before using all four.
		/// </summary>
		protected GameObject	mBorderLeft = null;
		protected GameObject	mBorderRight = null;
		protected GameObject	mBorderUp = null;
		protected GameObject	mBorderDown = null;

		public override void Start()
		{
			base.Start();

			// Each border must exist as a direct child of mBackground, since a failed Find returns
			// null and the .gameObject access then throws.
			mBorderLeft = mBackground.transform.Find("BorderLeft").gameObject;
			mBorderRight = mBackground.transform.Find("BorderRight").gameObject;

			mBorderUp = mBackground.transform.Find("BorderUp").gameObject;
			mBorderDown = mBackground.transform.Find("BorderDown").gameObject;

			if (timeline != null)
            {
			}
		}

		public override void Reset()
		{
			Debug.Log("LecteurVideoTimeline --> Reset");
			base.Reset();
		}

		/// <summary>
		/// Does nothing until mBackgroundGoodResolution exists; otherwise compares the container's
		/// aspect with the video's to choose side bars or top and bottom bars.
		/// </summary>
		public override void SetVideoRatio(float ratio)
        {
			if (mBackgroundGoodResolution == null)
			{
				return;
			}

			base.SetVideoRatio(ratio);

			// The offsets are read after the base call, so the bars are sized from the offsets as
			// they stand once the base has run.
			Vector2 sizeParent = UITools.GetSizeRect(mBackground);
			Vector2 offsetMin = mBackgroundGoodResolution.GetComponent <RectTransform>().offsetMin;
			Vector2 offsetMax = mBackgroundGoodResolution.GetComponent <RectTransform>().offsetMax;

			float ScreenRatio = sizeParent.x / sizeParent.y;

			// Example: a 1920x1080 container gives 1.78; a 1.33 video is narrower, so the side
			// bars show, each as wide as |offsetMin.x|.
			if (ScreenRatio > ratio)
			{
				if (mBorderLeft != null)
                {
					mBorderLeft.SetActive(true);
					mBorderRight.SetActive(true);
					mBorderUp.SetActive(false);
					mBorderDown.SetActive(false);

					// Only the width changes; each side bar keeps the current height of the left
					// bar.
					Vector2 tsize = mBorderLeft.GetComponent<RectTransform>().sizeDelta;
					mBorderLeft.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Abs(offsetMin.x), tsize.y);
					mBorderRight.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Abs(offsetMin.x), tsize.y);
				}
			}
			else
			{
				if (mBorderLeft != null)
				{
					mBorderLeft.SetActive(false);
					mBorderRight.SetActive(false);
					mBorderUp.SetActive(true);
					mBorderDown.SetActive(true);

					// The top and bottom bars take their width from the left bar's sizeDelta and
					// their height from |offsetMin.y|.
					Vector2 tsize = mBorderLeft.GetComponent<RectTransform>().sizeDelta;
					mBorderUp.GetComponent<RectTransform>().sizeDelta = new Vector2(tsize.x, Mathf.Abs(offsetMin.y));
					mBorderDown.GetComponent<RectTransform>().sizeDelta = new Vector2(tsize.x, Mathf.Abs(offsetMin.y));
				}
    		}
		}

		/// <summary>
		/// After the base starts, resumes each line whose active item exists (video items must also
		/// be playable) and whose player is not already playing, then applies the item's volume.
		/// </summary>
		public override void Play()
		{
			Debug.Log("LecteurVideoTimeline --> Play");

			base.Play();

			for (int l = 0; l < timeline.videoLines.Count; l++)
			{
				MediaItem vi = timeline.videoLines[l].GetVideoActiveAtTime(mVideoElapsedTimeMs);

				if (vi != null && vi.IsMediaPlayable())
                {
					MediaPlayer mp = timeline.videoLines[l].mMediaPlayer;

					if (mp.Control != null && !mp.Control.IsPlaying())
					{
						mp.Play();
						mp.Control.SetVolume(vi.volume);
					}
				}
			}

			for (int l = 0; l < timeline.audioLines.Length; l++)
			{
				AudioItem ai = timeline.audioLines[l].GetAudioToDisplayAtTime(mVideoElapsedTimeMs);

				if (ai != null)
                {
					MediaPlayer mp = timeline.audioLines[l].mMediaPlayer;

					if (!mp.Control.IsPlaying())
					{
						mp.Play();
						// Audio volume is set through the m_Volume field, while video volume goes
						// through Control.SetVolume.
						mp.m_Volume = ai.volume;
					}				
				}
			}
		}

		/// <summary>
		/// Stops every line's player that reports playing, whatever item is active at the current
		/// time.
		/// </summary>
		public override void Stop()
		{
			Debug.Log("LecteurVideoTimeline --> Stop");

			base.Stop();

			for (int l = 0; l < timeline.videoLines.Count; l++)
			{
				MediaItem vi = timeline.videoLines[l].GetVideoActiveAtTime(mVideoElapsedTimeMs);

				if (timeline.videoLines[l].mMediaPlayer.Control != null && timeline.videoLines[l].mMediaPlayer.Control.IsPlaying())
				{
					timeline.videoLines[l].mMediaPlayer.Stop();
				}
			}

			for (int l = 0; l < timeline.audioLines.Length; l++)
			{
				AudioItem ai = timeline.audioLines[l].GetAudioToDisplayAtTime(mVideoElapsedTimeMs);

				if (timeline.audioLines[l].mMediaPlayer.Control != null && timeline.audioLines[l].mMediaPlayer.Control.IsPlaying())
				{
					timeline.audioLines[l].mMediaPlayer.Stop();
				}
			}
		}

		/// <summary>
		/// A player is closed only when its line had a clip assigned, but every line's
		/// mCurrentClipPlaying is cleared, so the next Update or seek treats each active item as
		/// new and reopens it.
		/// </summary>
		public override void Close()
		{
			Debug.Log("LecteurVideoTimeline --> Close");
			base.Close();

			for (int l = 0; l < timeline.videoLines.Count; l++)
			{
				if (timeline.videoLines[l].mCurrentClipPlaying != null && timeline.videoLines[l].mMediaPlayer != null)
				{
					timeline.videoLines[l].mMediaPlayer.CloseVideo();
				}

				timeline.videoLines[l].mCurrentClipPlaying = null;
			}

			for (int l = 0; l < timeline.audioLines.Length; l++)
			{
				if (timeline.audioLines[l].mCurrentClipPlaying != null && timeline.audioLines[l].mMediaPlayer != null)
				{
					timeline.audioLines[l].mMediaPlayer.CloseVideo();
				}

				timeline.audioLines[l].mCurrentClipPlaying = null;
			}
		}

		/// <summary>
		/// Nothing moves to Initializing and, one frame later, to Stopped after the ratio is
		/// applied; only Playing advances the timeline clock.
		/// </summary>
		public override void Update()
		{
			switch (mState)
			{
				case eState.Nothing:
					SetState(eState.Initializing);
					break;

				case eState.Initializing:
					SetVideoRatio(Settings.VideoRatio);

					SetState(eState.Stopped);
					break;
				case eState.Playing:
					// At the end of the timeline all players are closed and each line's display is
					// marked for a mesh rebuild before the state becomes FinishedPlaying.
					if (mVideoElapsedTimeMs >= MainLogicEditeur.mTimeLine.GetVideoMax())
					{
						Close();

						for (int l = 0; l < timeline.videoLines.Count; l++)
						{
							timeline.videoLines[l].mDisplayUGUI.SetVerticesDirty();
						}
						SetState(eState.FinishedPlaying);
					}
					else
					{
						// VideoLines
						for (int l = 0; l < timeline.videoLines.Count; l++)
						{
							MediaItem vi = timeline.videoLines[l].GetVideoActiveAtTime(mVideoElapsedTimeMs);
							MediaPlayer mp = timeline.videoLines[l].mMediaPlayer;

							timeline.videoLines[l].ShowVideoDisplay(vi, vi != null);

							// Work happens only when the active item changes: text zones, shapes
							// and buttons are just recorded, playable media is opened, and images
							// are loaded.
							if (timeline.videoLines[l].mCurrentClipPlaying != vi)
							{
								if (vi != null)
                                {
									if (vi.itemType == eLineItemType.TextZone)
                                    {
										timeline.videoLines[l].mCurrentClipPlaying = vi;											
									}

									if (vi.itemType == eLineItemType.Shape)
									{
										timeline.videoLines[l].mCurrentClipPlaying = vi;
									}

									if (vi.itemType == eLineItemType.Bouton)
									{
										timeline.videoLines[l].mCurrentClipPlaying = vi;
									}

									if (vi.IsMediaPlayable())
                                    {
										// The for-loop variable is shared by every closure in the
										// loop, so the lambda captures this per-iteration copy of
										// the line index.
										int llocal = l;

										timeline.videoLines[l].mCurrentClipPlaying = vi;

										mp.Control.MuteAudio(vi.mute);

										// Example: at 12500 ms, with an item starting at 10000 ms,
										// the clip is sought to 2500 ms; pos is fixed when the
										// open starts, not when the clip becomes ready.
										float pos = mVideoElapsedTimeMs - vi.startMS;
										// Clearing the listeners first leaves only OnVideoEvent
										// and this clip's ReadyToPlay handler, so a handler left
										// from an earlier clip cannot seek this one to its old
										// offset.
										mp.Events.RemoveAllListeners();
										mp.Events.AddListener(OnVideoEvent);
										mp.Events.AddListener((MediaPlayer _mp, MediaPlayerEvent.EventType et, ErrorCode err) => {

											if (et == MediaPlayerEvent.EventType.ReadyToPlay)
											{
												Debug.LogWarning("Execute CB ReadyToPlay on audio");
												_mp.Control.Seek(pos);

												// If playback stopped while the clip was loading,
												// the clip is sought but left paused.
												if (GetState() == eState.Playing)
													_mp.Play();

												if (vi.IsAGraphicalClip())
                                                    timeline.videoLines[llocal].UpdateVideoDisplaySize((vi as GraphicItem).mCroppingMode);

												_mp.Control.SetVolume(vi.volume);
											}
										});

										Debug.LogWarning("Open Clip");
										mp.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, vi.path, false);

										mp.m_Volume = vi.volume;
									}

									if (vi.itemType == eLineItemType.Image)
                                    {
										timeline.videoLines[l].mCurrentClipPlaying = vi;
										timeline.videoLines[l].mPlaneVideoUI.LoadImage(vi.path);

										if (vi.IsAGraphicalClip())
                                            timeline.videoLines[l].UpdateVideoDisplaySize((vi as GraphicItem).mCroppingMode);
									}
								}
								else
								{
									timeline.videoLines[l].mCurrentClipPlaying = null;
								}
							}

							// Mute and volume are re-applied each frame from the active item, not
							// just when the clip opens.
							if (vi != null)
							{
								mp.Control.MuteAudio(vi.mute);
								mp.Control.SetVolume(vi.volume);
							}
						}

						// AudioLines
						for (int l = 0; l < timeline.audioLines.Length; l++)
						{
							AudioItem ai = timeline.audioLines[l].GetAudioToDisplayAtTime(mVideoElapsedTimeMs);
							MediaPlayer mp = timeline.audioLines[l].mMediaPlayer;

							if (timeline.audioLines[l].mCurrentClipPlaying != ai)
							{
								Debug.Log("LecteurVideoTimeline --> Update: Nouvelle audio");

								// The previous audio clip is closed before the new one is opened
								// on the same player.
								if (timeline.audioLines[l].mCurrentClipPlaying != null)	
                                {
									mp.CloseVideo();
								}

								if (ai != null)
                                {
									timeline.audioLines[l].mCurrentClipPlaying = ai;

									mp.Control.MuteAudio(ai.mute);

									float pos = mVideoElapsedTimeMs - ai.startMS;
									mp.Events.RemoveAllListeners();
									mp.Events.AddListener(OnVideoEvent);
									mp.Events.AddListener((MediaPlayer _mp, MediaPlayerEvent.EventType et, ErrorCode err) => {

										if (et == MediaPlayerEvent.EventType.ReadyToPlay)
										{
											Debug.LogWarning("Execute CB ReadyToPlay on audio");
											// Audio starts playing and then seeks, the reverse of
											// the video lines' order.
											_mp.Play();
											_mp.Control.Seek(pos);
										}
									});

									Debug.LogWarning("Open audio clip");
									mp.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, ai.path, false);

									// Opening one new audio clip ends this Update: later audio
									// lines, the cursor update and both time advances are skipped
									// for that frame.
									return;
								}
								else
								{
									timeline.audioLines[l].mCurrentClipPlaying = null;
								}
							}

							if (ai != null)
							{
								mp.Control.MuteAudio(ai.mute);
							}
						}

						// The cursor and timeline position show the time used for this frame's
						// item lookup, before the clock advances.
						customTransport.PositionneCurseur(mVideoElapsedTimeMs, GetVideoMaxMs());
						MainLogicEditeur.mTimeLine.SetCurrentPositionMS(mVideoElapsedTimeMs);

						// Converts frame seconds to milliseconds; at 60 fps this adds about 16.7
						// ms per frame.
						mVideoElapsedTimeMs += Time.deltaTime * 1000;
					}

					break;

				case eState.Stopped:
				case eState.FinishedPlaying:
					for (int l = 0; l < timeline.videoLines.Count; l++)
					{
						MediaItem vi = timeline.videoLines[l].GetVideoActiveAtTime(mVideoElapsedTimeMs);
						MediaPlayer mp = timeline.videoLines[l].mMediaPlayer;

						// When stopped, the flag passed is true for media items and false for text
						// zones, shapes, buttons or when no item is active.
						bool hide = (vi != null) ? true : false;

						if (vi != null && vi.itemType == eLineItemType.TextZone)
						{						
							hide = false;
						}

						if (vi != null && vi.itemType == eLineItemType.Shape)
                        {
							hide = false;
						}

						if (vi != null && vi.itemType == eLineItemType.Bouton)
						{
							hide = false;
						}

						timeline.videoLines[l].ShowVideoDisplay(vi, hide);
					}

					break;
			}
			// mElapsedTime counts seconds in every state, but the early return taken after an
			// audio clip opens skips it.
			mElapsedTime += Time.deltaTime;
		}

		/// <summary>
		/// Re-seeks the current position without playing and with manualSeek false.
		/// </summary>
		public override void SeekAtSamePos(Action cbEnd)
        {
			SeekAtMs(mVideoElapsedTimeMs, cbEnd, false, false);
		}

		public override void SeekAtMs(float ms, Action cbEnd, bool playAfterSeek = false)
		{
			Debug.Log("MediaPlayer -------------------> Seek (" + ms + ")");

			SeekAtMs(ms, cbEnd, playAfterSeek, false);
		}

		/// <summary>
		/// The only entry that sets manualSeek, which is passed on to
		/// EventsManagerEditeur.OnEditeurSeek.
		/// </summary>
		public void ManualSeekAtMs(float ms, Action cbEnd)
        {
			SeekAtMs(ms, cbEnd, false, true);
		}

		public void SeekAtMs(float ms, Action cbEnd, bool playAfterSeek = false, bool manualSeek = false)
		{
			MainLogicEditeur.SetLecteurVideoMode(MainLogicEditeur.eLecteurVideoMode.Timeline);

			// Tags and interactions are reset with the raw ms value, before the clamp below.
			TagsManager.ResetLastPositionWithGivenTime(ms);
			InteractionsManager.ResetLastPositionWithGivenTime(ms);

			mVideoElapsedTimeMs = ms;
			// Negative times clamp to 0; times past the end set the timeline position and close
			// all players, and cbEnd is not called on that path.
			if (mVideoElapsedTimeMs < 0)
				mVideoElapsedTimeMs = 0;

			if (mVideoElapsedTimeMs > MainLogicEditeur.mTimeLine.GetVideoMax())
			{
				MainLogicEditeur.mTimeLine.SetCurrentPositionMS(mVideoElapsedTimeMs);
				Close();
				return;
			}

			customTransport.PositionneCurseur(mVideoElapsedTimeMs, GetVideoMaxMs());
			MainLogicEditeur.mTimeLine.SetCurrentPositionMS(mVideoElapsedTimeMs);

			// All players are stopped first, so none runs while the lines are repositioned.
			Stop();

			// audioLines
			for (int l = 0; l < timeline.audioLines.Length; l++)
			{
				AudioItem ai = timeline.audioLines[l].GetAudioToDisplayAtTime(mVideoElapsedTimeMs);
				MediaPlayer mp = timeline.audioLines[l].mMediaPlayer;

				// An audio line that needs a new clip opens it and moves on to the next line; the
				// seek to pos is made when that clip reports ReadyToPlay.
				if (ai != null)
				{
					if (timeline.audioLines[l].mCurrentClipPlaying != ai)
                    {
						timeline.audioLines[l].mCurrentClipPlaying = ai;
						
						float pos = mVideoElapsedTimeMs - ai.startMS;
						mp.Events.RemoveAllListeners();
						mp.Events.AddListener(OnVideoEvent);
						mp.Events.AddListener((MediaPlayer _mp, MediaPlayerEvent.EventType et, ErrorCode err) =>
						{

							if (et == MediaPlayerEvent.EventType.ReadyToPlay)
							{
								Debug.LogWarning("Execute CB ReadyToPlay on audio (SEEK)");

								_mp.Control.Seek(pos);
							}
						});
						mp.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, ai.path, false);

						mp.Control.MuteAudio(ai.mute);

						continue;
                    }

					// The same clip is still active, so it is sought directly; example: at 7000
					// ms, with an item starting at 4000 ms, the seek goes to 3000 ms.
					float normalizedPos = mVideoElapsedTimeMs - ai.startMS;

					mp.Control.Seek(normalizedPos);
				}
			}

			//videoLines
			string TaskId = "TaskWaitAllSeekEnd";
			// Any earlier task with this id is killed before the new one is created, so that id
			// names a single wait task at a time.
			if (AsynchronousTaskManager.MainTaskExist(TaskId))
				AsynchronousTaskManager.KillMainTask(TaskId);
			AsynchronousTaskManager.CreateMainTask(TaskId);

			// Captured by the subtasks and set when one of them calls Play, so the end callback
			// calls Play only if none did.
			bool willBePlayed = false;

			for (int l = 0; l < timeline.videoLines.Count; l++)
			{
				int llocal			= l;
				MediaItem vi		= timeline.videoLines[l].GetVideoActiveAtTime(mVideoElapsedTimeMs);
				MediaPlayer mp		= timeline.videoLines[l].mMediaPlayer;

				if (mp != null && mp.Control != null)
				{
					if (vi != null)
					{
						if (timeline.videoLines[l].mCurrentClipPlaying != vi)
						{
							if (vi.IsMediaPlayable())
							{
								timeline.videoLines[l].mCurrentClipPlaying = vi;
								mp.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, vi.path, false);

								mp.Control.MuteAudio(vi.mute);

								float pos = mVideoElapsedTimeMs - vi.startMS;
								mp.Events.RemoveAllListeners();
								mp.Events.AddListener(OnVideoEvent);

								if (vi.IsAGraphicalClip())
									timeline.videoLines[llocal].UpdateVideoDisplaySize((vi as GraphicItem).mCroppingMode);

								// Polled each frame until the newly opened clip is open, can play
								// and is not seeking; it then optionally starts playback and
								// terminates.
								AsynchronousTaskManager.AddSubTask(TaskId, "TaskWaitAllSeekEnd_SubTask_" + l,
									(AsynchronousTaskManager.cSubItem subTask, int frameCount, float elapsedTime, object datas) =>
									{
									if (mp.VideoOpened && mp.Control.CanPlay() == true && mp.Control.IsSeeking() == false)
									{
											if (playAfterSeek)
												Play();

											if (playAfterSeek)
												willBePlayed = true;			

											Debug.LogWarning("TEMP Subtask se termine la");
											return AsynchronousTaskManager.eSubTaskReturn.Terminate;
									}
									else
									{
										return AsynchronousTaskManager.eSubTaskReturn.ContinuToExecute;
									}
								});


								// The offset seek waits for ReadyToPlay, because the clip is only
								// opening at this point.
								mp.Events.AddListener((MediaPlayer _mp, MediaPlayerEvent.EventType et, ErrorCode err) => {

									if (et == MediaPlayerEvent.EventType.ReadyToPlay)
									{
										Debug.LogWarning("Execute CB ReadyToPlay on video (SEEK)");
										_mp.Control.Seek(pos);
									}
								});
							}

							// Images have no loading wait: each is loaded, and playback starts at
							// once if requested.
							if (vi.itemType == eLineItemType.Image)
							{
								timeline.videoLines[l].mCurrentClipPlaying = vi;

								if (vi.item.videoWidth == 0)
								{
									Debug.LogError("BUG !!! ");
									Debug.LogError("Image de taille 0: " + vi.item.path);
								}
								timeline.videoLines[llocal].mPlaneVideoUI.LoadImage(vi.path);

								if (playAfterSeek)
									Play();

								if (playAfterSeek)
									willBePlayed = true;

								timeline.videoLines[l].UpdateVideoDisplaySize((vi as GraphicItem).mCroppingMode);
							}
						}
						else
						{
							// The same clip is still on this line, so it is sought at once, and a
							// subtask then checks where it landed.
							float pos = mVideoElapsedTimeMs - vi.startMS;
							mp.Control.Seek(pos);

							Debug.LogWarning("SEEK, veut " + mVideoElapsedTimeMs + " va a " + pos);

							int nbEssais = 0;
							AsynchronousTaskManager.AddSubTask(TaskId, "TaskWaitAllSeekEnd_SubTask_" + l,
									(AsynchronousTaskManager.cSubItem subTask, int frameCount, float elapsedTime, object datas) =>
									{
									if (mp == null || mp.Control == null)
									{
										return AsynchronousTaskManager.eSubTaskReturn.Terminate;
									}
									else if (mp.Control.IsSeeking() == false)
									{
										Debug.LogWarning("AFTER SEEK (essai " + nbEssais + ") : " + mp.Control.GetCurrentTimeMs());

										// Positions are compared as whole milliseconds, and the
										// seek is retried at most four times; for example, a
										// target of 2500.4 accepts a reported 2500.9, since both
										// truncate to 2500.
										if ((int)mp.Control.GetCurrentTimeMs() != (int)pos && nbEssais < 4)
										{
											mp.Control.Seek(pos);
											nbEssais++;
											return AsynchronousTaskManager.eSubTaskReturn.ContinuToExecute;
										}

										if (playAfterSeek)
											Play();

										if (playAfterSeek)
											willBePlayed = true;

										return AsynchronousTaskManager.eSubTaskReturn.Terminate;
									}
									else
                                    {
										return AsynchronousTaskManager.eSubTaskReturn.ContinuToExecute;
									}
								});
						}
					}
					else
					{
						// With no item active, the line's clip is cleared, so the next item
						// reached counts as new.
						timeline.videoLines[l].mCurrentClipPlaying = null;
					}
				}
			}

			// The end callback plays if still needed, marks every line's display for a redraw,
			// raises the editor seek event, and then calls cbEnd if one was given.
			AsynchronousTaskManager.StartMainTask(TaskId, (string taskid) =>
			{
				if (playAfterSeek && !willBePlayed)
					Play();

				for (int l = 0; l < timeline.videoLines.Count; l++)
				{
					timeline.videoLines[l].mDisplayUGUI.SetVerticesDirty();
				}

				EventsManagerEditeur.OnEditeurSeek(ms, manualSeek);

				if (cbEnd != null)
					cbEnd();
			});
		}

		public override void OnGUI()
		{
		}

		public override float GetVideoMaxMs()
		{
			return timeline.GetVideoMax();
		}

		public override bool AVideoIsPlaying()
		{
			return false;
		}

		public override float GetCurrentPositionMs()
        {
			return timeline.GetCurrentPositionMs();
        }

		/// <summary>
		/// Hides the tag and question roots and each line's frame and extras;
		/// RestaureFromHideAllExceptVideo undoes the same steps.
		/// </summary>
		public void HideAllExceptVideo()
        {
			TagsManager.mRootTags.SetActive(false);
			TagsManager.mRootQuestions.SetActive(false);

			for (int l = 0; l < timeline.videoLines.Count; l++)
			{
				timeline.videoLines[l].mPlaneVideoUI.ForceHideCadreTemporary();
				timeline.videoLines[l].HideAllExceptVideo();
			}
		}

		public void RestaureFromHideAllExceptVideo()
		{
			TagsManager.mRootTags.SetActive(true);
			TagsManager.mRootQuestions.SetActive(true);

			for (int l = 0; l < timeline.videoLines.Count; l++)
			{
				timeline.videoLines[l].mPlaneVideoUI.RestaureFromForceHideCadreTemporary();
				timeline.videoLines[l].RestaureFromHideAllExceptVideo();
			}
		}

		/// <summary>
		/// Only planes whose GameObject is active are repositioned.
		/// </summary>
		public void UpdateAllPlaneUI()
        {
			for (int l = 0; l < timeline.videoLines.Count; l++)
            {
				if (timeline.videoLines[l].mPlaneVideoUI.gameObject.activeSelf)
				{
					timeline.videoLines[l].mPlaneVideoUI.UpdatePosition();
				}
			}
		}

		/// <summary>
		/// A negative index means the last video line. Builds that line's MediaPlayer under
		/// mDisplayUGUI, then a PlaneVideoUI under the line's track root, and links its display to
		/// the player.
		/// </summary>
		public void OnNewVideoLine(int index)
		{
			if (index < 0)
				index = timeline.videoLines.Count - 1;

			GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/MediaPlayer"));
			go.name = "MediaPlayerForVideo " + index;
			go.transform.SetParent(mDisplayUGUI.transform);

			MediaPlayer mp = go.GetComponent<MediaPlayer>();
			timeline.videoLines[index].mMediaPlayer = mp;

			go = Instantiate(Resources.Load<GameObject>("Prefabs/PlaneVideoUi"));
			go.GetComponent<PlaneVideoUI>().videoLine = timeline.videoLines[index];
			go.SetActive(true);
			go.name = "PlaneVideoUI " + index;

			// The root returned by the first GetRootPiste call is renamed "Temp" before the second
			// call supplies the plane's parent.
			GameObject tempGO = GetRootPiste(index, true);
			if (index >= 0 && tempGO != null)
				tempGO.transform.name = "Temp";

			go.transform.SetParent(GetRootPiste(index, true).transform);

			UITools.ResetScale(go, true);

			RectTransform rt = go.GetComponent<RectTransform>();
			// Zero offsets make the plane fill the rectangle set by its anchors in the track root.
			rt.offsetMin = new Vector2(0, 0);
			rt.offsetMax = new Vector2(0, 0);

			DisplayUGUI dispui = go.GetComponent<DisplayUGUI>();
			timeline.videoLines[index].mDisplayUGUI = dispui;
			timeline.videoLines[index].mDisplayUGUI.CurrentMediaPlayer = mp;

			timeline.videoLines[index].mPlaneVideoUI = go.GetComponent<PlaneVideoUI>();
			timeline.videoLines[index].mPlaneVideoUI.Init();

			timeline.videoLines[index].ShowVideoDisplayBorders(false);
			timeline.videoLines[index].ShowVideoDisplay(null, false);
		}

		/// <summary>
		/// Destroys both objects built by OnNewVideoLine, the player and the plane's parent track
		/// root; c must be a VideoLine for the cast to succeed.
		/// </summary>
		public void OnDeleteVideoLine(ClipLine c)
        {
			GameObject root = c.mMediaPlayer.gameObject;
			Destroy(root);

			root = ((VideoLine)c).mPlaneVideoUI.transform.parent.gameObject;
			Destroy(root);
		}
	}
}
