/*
 * Drives the video player panel with a small state machine that Process advances on each call, and
 * passes play, pause, stop and load requests on to the LecteurVideo component found by Init.
 * Nothing moves to Initializing once the player exists, Initializing moves straight on to
 * WaitingPlay after resetting the cursor, and WaitingPlay waits for the player to report Playing.
 * While Playing it refreshes the tag, interaction, text-zone and shape overlays, and when the
 * player finishes or stops it goes back to WaitingPlay and raises the end-of-video event. Every
 * change goes through SetState, so the enter and exit hooks always run.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using UnityEngine.UI;
using ContentSystem;
using MimeVex;

using DaldeVio;

namespace AldaRix
{
    public class LecteurVideoManager
    {
        static float mElapsedTime = 0;
        public enum eState
        {
            Nothing,
            WaitingPlay,
            Playing,
            Initializing
        }
        static eState mState = eState.Nothing;
        static LecteurVideo mLecteurVideo;
        //--------------------------------------------------------------------
        //--------------------------------------------------------------------
        #region Reset instructions
        public static void Init()
        {
            // Find or GetComponent failing here leaves mLecteurVideo null, and Process then stays
            // in Nothing.
            mLecteurVideo = GameObject.Find("Canvas").transform.Find("VisuSequence/Root/Image/VideoReader").GetComponent<LecteurVideo>();
            if(mLecteurVideo == null)
            {
                Debug.LogError("############################################################ LecteurVideoManager: mLecteurVideo null");
            }
            else
            {
                Debug.Log("############################################################ LecteurVideoManager FOUND");
            }
        }
        #endregion
        //--------------------------------------------------------------------

        public static void Process()
        {
            switch (mState)
            {
                //------------------------
                case eState.Nothing:
                    if(mLecteurVideo != null)
                    {
                        SetState(eState.Initializing);
                    }
                    break;

                case eState.Initializing:
                    SetState(eState.WaitingPlay);
                    break;

                //------------------------
                case eState.WaitingPlay:
                    // Play sets Playing directly, so this path is only taken when the player
                    // starts by some other route.
                    if (mLecteurVideo.GetState() == LecteurVideoBase.eState.Playing)
                    {
                        SetState(eState.Playing);
                    }
                    break;

                //------------------------
                case eState.Playing:

                    // Player bouge 
                    if (mLecteurVideo.GetState() == LecteurVideoBase.eState.Playing)
                    {
                        TagsManager.UpdateDisplay();
                        InteractionsManager.UpdateDisplay();
                        TextZoneClipManager.UpdateDisplay();
                        ShapeManager.UpdateDisplay();
                    }

                    // Player s'est arreté depuis la fin de la vidéo
                    if (mLecteurVideo.GetState() == LecteurVideoBase.eState.FinishedPlaying ||
                        mLecteurVideo.GetState() == LecteurVideoBase.eState.Nothing)
                    {
                        SetState(eState.WaitingPlay);
                        EventsManagerLecteur.OnContentVideoTermine();
                    }
                    break;
            }
        }


        public static void LoadContentOnLecteurVideo(LocalizedContentDesc c, out string err, Action<bool> cbEnd = null)
        {
            // Clears the previous sequence before loading, so tags from the last content never
            // stay on screen.
            SequenceManager.CleanForPlayer();
            err = string.Empty;
            if (c.mType == LocalizedContentDesc.eType.TaggedVideo)
            {
                // Load the xml file designs
                bool res = SequenceManager.ImportFilePourLecteur(c.mDataPath);
                if(!res)
                {
                    LogManager.LogError(eLogCat.LecteurVideoManager + string.Empty, string.Format("LoadContentOnLecteurVideo: "+
                        "Error on inport file {0}  for content :{1}/{2}", c.mDataPath, c.mContentDesc.code, c.mSystemLanguage), true);
                }
            }
                // Load the vidéo
                bool res2 = mLecteurVideo.Load(c.mDataPath+"/"+Settings.LecteurContent_VideoFilename, out err, (mp)=>{

                    MainLogicLecteur.SetDebugText("W="+mp.Info.GetVideoWidth() + "   H="+mp.Info.GetVideoHeight());
                    mLecteurVideo.SetVideoRatio(mp.Info.GetVideoWidth()/(float)mp.Info.GetVideoHeight());
                    
                    if(cbEnd != null)
                        cbEnd(true);
                });

                mLecteurVideo.customTransport.SetTitre(c.libelle);

            // cbEnd(false) runs only when Load fails at once.
            if (!res2 && cbEnd != null)
                cbEnd(false);
        }

        public static LecteurVideo GetLecteurVideo()
        {
            return mLecteurVideo;
        }

        public static void PlayFromStart()
        {
            TagsManager.ResetResponsesState();
            LecteurVideoManager.Play();
            EventsManagerLecteur.OnContentVideoStart();
            // Applied after Play, so the fixed ratio from Settings replaces the one set when the
            // video was loaded.
            GetLecteurVideo().SetVideoRatio(Settings.VideoRatio);

			TextZoneClipManager.Redraw();
			ShapeManager.Redraw();
			InteractionsManager.Redraw();
        }

        public static void Play()
        {
            SetState(eState.Playing);
            mLecteurVideo.Play();
        }

        public static void Pause()
        {
			// Going back to WaitingPlay means Process will not refresh overlays again until the
			// player reports Playing.
			SetState(eState.WaitingPlay);
            mLecteurVideo.Stop();
        }

		public static bool IsPlaying()
		{
			return mState == eState.Playing;
		}

		public static bool IsPaused()
		{
			return mState == eState.WaitingPlay;
		}

		public static void Stop()
        {
            // Resets the player and redraws the overlays for the reset position, but mState is
            // left unchanged.
            mLecteurVideo.Reset();

            TagsManager.UpdateDisplay();
            InteractionsManager.UpdateDisplay();
            TextZoneClipManager.UpdateDisplay();
            ShapeManager.UpdateDisplay();
        }

        //--------------------------------------------------------------------
        // MANAGE SM STATE
        //--------------------------------------------------------------------
        public static void SetState(eState st)
        {
            // Setting the current state again only logs a warning, so the enter and exit hooks
            // never run twice.
            if(mState == st)
            {
                Debug.LogWarning("SetState avec meme state: "+st);
                return;
            }

            Debug.Log("SetState : "+st);
            // The exit hook runs before the enter hook, and mState is updated only afterwards, so
            // OnEnterState still sees the previous state in mState.
            OnExitState(mState);
            OnEnterState(st);
            mState = st;
            mElapsedTime = 0;
        }
        public static void OnExitState(eState exitedState)
        {
            switch (exitedState)
            {
                default:
                    break;
            }
        }

        public static void OnEnterState(eState enteredState)
        {
            switch (enteredState)
            {
                case eState.Nothing:
                    break;

                case eState.Initializing:
                    GetLecteurVideo().ResetCursorPosition();
                    break;

                case eState.WaitingPlay:
                    break;

                case eState.Playing:
                    break;
            }
        }

        public static eState GetState() 
        { 
            return mState; 
        }
    }
}
