/*
 * Drives one export entry of the editor through a state machine. It first writes the
 * interactive-layer file, then builds video and audio layers from the timeline and hands them to
 * FfmpegManager, then follows the encoder through its progress file, and finally uploads the
 * produced files as subtasks of one main task named "Upload". Each timeline clip becomes a
 * cVideoSource, which records its timing, source path, sound settings and pixel placement; the
 * sources are filtered, sorted by start, and black "#black" fillers close the gaps between them.
 * SetState is the one place where the state changes: it runs the enter handler that starts that
 * state's work, resets the per-state timer and refreshes the UI row. Process adds Time.deltaTime
 * to that timer on each call and advances the export states. The login handlers subscribed in the
 * constructor are removed only by Destroy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using MimeVex;
using DaldeVio.nsVideoLine;

namespace DaldeVio.nsExportManager
{
    /// <summary>
    /// Each instance owns its ExportItemUI row: it registers the row's button listeners in the
    /// constructor, drives the row's labels, progress bars and colours from its state, and destroys
    /// the row's GameObject in Destroy.
    /// </summary>
    public class ExportItem
    {
        /// <summary>
        /// Snapshot of one timeline clip, or of a black filler, in the form the encoding layers
        /// use. Its fields are copied from the MediaItem once, so later edits to the clip do not
        /// reach it.
        /// </summary>
        public class cVideoSource
        {
            /// <summary>
            /// Timing in milliseconds: startMs and lenMs place the whole media on the timeline,
            /// while localStartMs and localLenMs select the kept part inside it, measured from
            /// startMs.
            /// </summary>
            public float startMs;
            public float lenMs;
            public float localStartMs;
            public float localLenMs;

            /// <summary>
            /// Source file names; the filler constructor sets both to the marker "#black" instead
            /// of a file.
            /// </summary>
            public string path;
            public string localPath;

            public bool mute;
            public float volume;

            /// <summary>
            /// Placement in output pixels, filled only for video and image clips: position is the
            /// top-left corner of the scaled media, measured from the top-left of the frame, and
            /// size is its scaled width and height.
            /// </summary>
            public Vector2      position;
            public Vector2      size;
            /// <summary>
            /// Raw custom position of the graphic item, kept so
            /// ItemIsSameSizeLikeOutputAndPerfectlyCentered can test it for zero.
            /// </summary>
            public Vector2      centerHomPosition;
            /// <summary>
            /// Pixel size of the source media; it stays zero for audio clips and fillers.
            /// </summary>
            public Vector2      originalMediaResolution;

            public eLineItemType    itemType;

            /// <summary>
            /// Copies the MediaItem's timing, paths and sound settings; placement is computed only
            /// for video and image items, which the cast below expects to be GraphicItem.
            /// </summary>
            public cVideoSource(MediaItem v)
            {
                this.startMs        = v.startMS;
                this.lenMs          = v.lenMS;
                this.localStartMs   = v.localStartMS;
                this.localLenMs     = v.localLenMS;
                this.path           = v.path;
                this.localPath      = v.localPath;
                this.mute           = v.mute;
                this.volume         = v.volume;
                this.itemType       = v.itemType;
                originalMediaResolution = Vector2.zero;
                centerHomPosition = Vector2.zero;

                if ((v.itemType == eLineItemType.Video) || (v.itemType == eLineItemType.Image))
                {
                    GraphicItem gItem                               = (GraphicItem) v;
                    centerHomPosition                               = gItem.mCustomPosition;
                    // mCustomScale is a fraction of the output resolution: at 1920x1080 with scale
                    // (0.5, 0.5) the media is 960x540 pixels.
                    Vector2 scaled_ressource_real_pixels_real_size  = new Vector2(Settings.VideoResolution.x * gItem.mCustomScale.x
                                                                                , Settings.VideoResolution.y * gItem.mCustomScale.y);
                    // mCustomPosition is likewise a fraction of the output size, taken as an
                    // offset of the media centre from the frame centre.
                    Vector2 scaled_ressource_position_windows_px    = new Vector2(Settings.VideoResolution.x * gItem.mCustomPosition.x
                                                                                , Settings.VideoResolution.y * gItem.mCustomPosition.y);
                    // Moves from the media centre to its corner: x loses half the width and y
                    // gains half the height, since y is measured upwards at this step.
                    Vector2 scaled_ressource_position_from_top_left_corner
                                                                    = new Vector2(scaled_ressource_position_windows_px.x - (scaled_ressource_real_pixels_real_size.x / 2)
                                                                                , scaled_ressource_position_windows_px.y + (scaled_ressource_real_pixels_real_size.y / 2));

                    Vector2 final_size                          = scaled_ressource_real_pixels_real_size;
                    // Flips y onto a top-down axis and supplies the half-frame offset for x.
                    // Tracing the half-size example with position (0, 0): the corner is (-480,
                    // 270), this vector is (960, 1080 - (270 + 540)) = (960, 270), and the final
                    // position is (480, 270), which centres a 960x540 image in a 1920x1080 frame.
                    // With position y = 0.25 the final y is 0, so a positive y moves the media up.
                    Vector2 top_left_corner_to_center_fixe      = new Vector2(Settings.VideoResolution.x / 2, Settings.VideoResolution.y - (scaled_ressource_position_from_top_left_corner.y + Settings.VideoResolution.y / 2));
                    Vector2 final_position                      = new Vector2(scaled_ressource_position_from_top_left_corner.x + top_left_corner_to_center_fixe.x, top_left_corner_to_center_fixe.y);

                    position                    = final_position;
                    size                        = final_size;

                    // Read from the media behind the clip; compared with the output resolution to
                    // find media that need no scaling.
                    originalMediaResolution      = new Vector2(v.item.videoWidth, v.item.videoHeight);
                }
            }
            /// <summary>
            /// Leaves every field at its default value.
            /// </summary>
            public cVideoSource()
            {
            }

            /// <summary>
            /// Builds a black filler covering _lenMs from _startMs on the timeline. The whole
            /// length is kept (localStartMs 0, localLenMs equal to the length), so its cropped
            /// range equals its timeline range. Sound and placement fields keep their defaults.
            /// </summary>
            public cVideoSource(float _startMs, float _lenMs)
            {
                startMs             = _startMs;
                lenMs               = _lenMs;
                localStartMs        = 0.0f;
                localLenMs          = _lenMs;
                path                = "#black";
                localPath           = "#black";
            }

            /// <summary>
            /// End of the uncropped media on the timeline. Setting it keeps startMs and changes
            /// lenMs, so setting 1500 on a source that starts at 1000 gives lenMs 500.
            /// </summary>
            public float endMs
            {
                set { lenMs = value - startMs; }
                get { return (startMs + lenMs); }
            }

            /// <summary>
            /// Same pattern inside the media: setting it changes localLenMs and keeps localStartMs.
            /// </summary>
            public float localEndMs
            {
                set { localLenMs = value - localStartMs; }
                get { return (localStartMs + localLenMs); }
            }


            // rappel on stocke   startMs , lenMs , localStartMs , localLenMs ...
            // c'est la seule méthode permettant d'avoir à chaque fois toutes les données quelque soit le moment
            // si on stoquait startMs , lenMs , localStartMs , localEndMs , on ne pourrait pas livrer de contenu succint
            // si on stoquait startMs , localStartMs , localLenMs , localEndMs , on ne pourrait pas livrer de contenu succint non plus

            // je renomme en conséquence

            public float croppedStartMs
            {
                // Timeline time where the kept part starts: startMs 1000 and localStartMs 200 give
                // 1200, and with localLenMs 500 croppedEndMs is 1700 and croppedLenMs is 500.
                get { return (startMs + localStartMs); }
            }

            public float croppedEndMs
            {
                get { return (startMs + localStartMs + localLenMs); }
            }

            public float croppedLenMs
            {
                get { return localLenMs; }
            }

            /// <summary>
            /// One-line debug text built from the cropped range and localPath.
            /// </summary>
            public string GetDump()
            {
                return   "RealStart=" + (this.startMs + this.localStartMs)
                       + "    localStartMs=" + this.localStartMs
                       + "     End="  + (this.startMs + this.localStartMs+ this.localLenMs)
                       + "    Len=" + this.localLenMs + "    "
                       + this.localPath;
            }

            /// <summary>
            /// True only when the source media's pixel size equals the output resolution and the
            /// custom position is exactly zero; the custom scale is not part of the test. For
            /// non-graphic sources originalMediaResolution stays zero, so the result is false
            /// unless the output resolution is zero too.
            /// </summary>
            public bool ItemIsSameSizeLikeOutputAndPerfectlyCentered()
            {
                if (Settings.VideoResolution != originalMediaResolution)
                {
                    return false;
                }
                if (centerHomPosition != Vector2.zero)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Which files an export produces and an upload sends: VideoAndFvo makes the
        /// interactive-layer file and then the video, and the other two modes make one of them.
        /// Process uses the mode to pick the next state, and Upload uses it to pick the files.
        /// </summary>
        public enum eMode
        {
            VideoAndFvo = 0
        ,   VideoOnly
        ,   FvoOnly
        };

        /// <summary>
        /// Lifecycle of the item. The exporting states advance through Process, Upload ends through
        /// the upload main task's callback, and the finish and error states wait for the user. From
        /// those states the export button resets the item to Nothing only while Left Alt is held.
        /// </summary>
        public enum eState
        {
            Nothing = 0
        ,   ExportingDesc
        ,   ExportingVideo
        ,   ExportFinish
        ,   ExportFinishError
        ,   Upload
        ,   UploadFinish
        ,   UploadError
        };

        /// <summary>
        /// Changed only through SetState, which runs the enter handler and refreshes the display.
        /// </summary>
        private eState mState        = eState.Nothing     ;
        private eMode  mMode         = eMode.VideoAndFvo ;
        /// <summary>
        /// Seconds spent in the current state: Process adds Time.deltaTime on each call and
        /// SetState resets it to zero. ExportingVideo uses it as a 3 second limit for the progress
        /// file to appear.
        /// </summary>
        private float  mElapsedTime  = 0.0f;

        /// <summary>
        /// Folder given to SequenceManager.ExportFilePourLecteur, and the folder where
        /// ExportFileInfo writes infos.txt.
        /// </summary>
        public string  mPath         = string.Empty;
        /// <summary>
        /// Sub-folder of Settings.ExportPath that holds the progress file, the video and the
        /// interactive-layer file; it is also passed to FfmpegManager.Command.
        /// </summary>
        public string  mSequenceName = string.Empty;
        /// <summary>
        /// Set by ExportVideo to the command line that FfmpegManager.Command returns.
        /// </summary>
        public string  mCommandLine  = string.Empty;
        /// <summary>
        /// Copied from the process's error and output buffers once the progress file reports its
        /// end.
        /// </summary>
        public string  mErrorLog     = string.Empty;
        public string  mOutputLog    = string.Empty;
        public String  mDate         = String.Empty;

        /// <summary>
        /// Encoder item returned by FfmpegManager.Command. Process polls its last line and its exit
        /// state, and Destroy kills it if it is still running.
        /// </summary>
        FfmpegManager.FfmpegItem        mProcessItem;
        /// <summary>
        /// Passed on to FfmpegManager.Command each time ExportingVideo is entered.
        /// </summary>
        public bool                     mGenerateFfmpegCommandLineButNotExecute;
        /// <summary>
        /// Opened lazily by Process on the progress file and kept open, so each call reads only the
        /// lines added since the previous one. It is closed in both finish states and in Destroy.
        /// </summary>
        public StreamReader             mStreamReaderForProgressFile;

        /// <summary>
        /// Refreshed from SessionManager.BuildContenusList during Upload and after a content or
        /// language is created; indexes into it come from the SessionManager lookups.
        /// </summary>
        public List<Webservice.ContenuEditeur> mContenusList;
        public List<string>                    mContenuLanguesList;

        /// <summary>
        /// Token of the server content found under the mContenu title; empty until Upload finds or
        /// creates it. The upload subtasks and the cloud button read it when they run.
        /// </summary>
        string                          mContenuToken   = string.Empty;        
        string                          mContenu        = string.Empty;
        string                          mLangue         = string.Empty;
        string                          mLocalizedTitle = string.Empty;
        /// <summary>
        /// Kept so Destroy can stop an upload request that has started.
        /// </summary>
        RequestManagerUNet.cRequest     requestUploadVideo;
        RequestManagerUNet.cRequest     requestUploadFvo;

        /// <summary>
        /// Result of ExportFilePourLecteur, written when ExportingDesc is entered and read by
        /// Process on its next call.
        /// </summary>
        public bool mExportFvoResult = false;
        /// <summary>
        /// Set by Process when the progress file reports progress=end, and reset by ExportVideo so
        /// the end of an earlier export is not taken for the new one's.
        /// </summary>
        bool mEndDetectedInProgressFile = false;
        
        ExportItemUI mUI;

        /// <summary>
        /// End callbacks from the manual starts. They are never cleared, so a stored callback fires
        /// again on every later finish or error of the same kind.
        /// </summary>
        Action<bool, string>    mStartManualExportEndCallback;
        Action<bool, string>    mStartManualUploadEndCallback;

        /// <summary>
        /// Sets the item up from the UI's export choices and the arguments, fills the row, wires
        /// the buttons and subscribes to login changes. Nothing is exported until the export button
        /// or StartManualExportVideo moves the state away from Nothing.
        /// </summary>
        public ExportItem(ExportItemUI ui, string localizedTitle, string sequenceName, string path
                          , bool generateFfmpegCommandLineButNotExecute
                          , String langue
                          , String contenu
                        )
        {
            mUI = ui;
            
            mLangue             = langue;
            mContenu            = contenu;
            mLocalizedTitle     = localizedTitle;

            // Only logs; construction goes on with the empty values.
            if(string.IsNullOrEmpty(mLangue) || string.IsNullOrEmpty(mContenu))
            {
                Debug.LogError("Ca va foirer !!!");
            }

			bool video			= mUI.MustExportVideo		();
			bool interaction	= mUI.MustExportInteraction ();

			// With neither choice set, mMode keeps its initial VideoAndFvo.
			if          (video && interaction)              { mMode = eMode.VideoAndFvo; }
            else if     (video)                             { mMode = eMode.VideoOnly;   }
			else if	    (interaction)              	        { mMode = eMode.FvoOnly;     }
		    
			mGenerateFfmpegCommandLineButNotExecute = generateFfmpegCommandLineButNotExecute;
			// Creation time as local long date and time strings, shown in the row.
			mDate = System.DateTime.Now.ToLongDateString() + "   " + System.DateTime.Now.ToLongTimeString();

            mSequenceName = sequenceName;
			mPath = path;

            string suff = string.Empty;
            if (mMode == eMode.FvoOnly  ) { suff = " [" + Localisation.GetString("Editeur_Export_InteractiveLayerOnly") + "]"; }
            if (mMode == eMode.VideoOnly) { suff = " [" + Localisation.GetString("Editeur_Export_VideoOnly"           ) + "]"; }

            // mState is already Nothing here, so this call only sets the state label: SetState
            // returns early on an unchanged state, without running the enter handler or refreshing
            // the display.
            SetState(eState.Nothing);

            mUI.SetTextName         (localizedTitle);
            mUI.SetTextDate         (mDate);
            mUI.SetLastLine         (string.Empty);
            mUI.SetExportProgression(0.0f);
            mUI.ShowExportBusy      (false);
            mUI.SetUploadProgression(0.0f);
            mUI.ShowUploadBusy      (false);
            mUI.SetContenuText      (mContenu);
            mUI.SetLangueText       (mLangue);

            mUI.ButtonSuppAddListener(()       => { EventsManagerEditeur.OnSuppExport    (this);            } ); // Ces appel ne sont pas enregistrés dans le expor item sous contrôle, mais bien de l'extérieure
            mUI.ButtonOpenFolderAddListener(() => { EventsManagerEditeur.OnOpenFolderExport(this);            } );
            // The lambda reads mContenuToken at click time, so it sees a token that Upload sets
            // later.
            mUI.ButtonOpenCloudAddListener(()  => { EventsManagerEditeur.OnOpenCloudExport (this, mContenuToken); } );
            mUI.ButtonUploadAddListener(()     => { EventsManagerEditeur.OnUpload        (this);            } );
            // Starts or resets the export depending on the current state; clicks during an export
            // or an upload are ignored.
            mUI.ButtonExportAddListener(()     =>
            {
                switch (GetState())
                {
                    case eState.Nothing:
                        {
                            // Any mode that includes the interactive layer starts with it, and
                            // entering ExportingDesc writes that file at once.
                            if ( ( mMode == eMode.FvoOnly ) || ( mMode == eMode.VideoAndFvo ) )
                            {
                                SetState(eState.ExportingDesc);
                            }
                            else
                            {
                                SetState(eState.ExportingVideo);
                            }
                        }
                        break;

                    case eState.ExportingDesc:
                    case eState.ExportingVideo:
                    case eState.Upload:
                        break;

                    // Finish, error and upload-end states: a plain click does nothing.
                    default:
                        {
                            if (UnityEngine.Input.GetKey(KeyCode.LeftAlt) == true)  // On est dans le cas F9 (reset)
                            {
                                mUI.SetExportProgression(0.0f);
                                mUI.ShowExportBusy      (false);
                                mUI.SetUploadProgression(0.0f);
                                mUI.ShowUploadBusy      (false);
                                SetState                (ExportItem.eState.Nothing);
                            }
                        }
                        break;
                }                
            });


            // Sets the blockers and alphas for the initial state and login status.
            UpadateDisplay();

            // The session events are reached through the class, so they keep a reference to this
            // item until Destroy removes the handlers.
            SessionManager.onLogin  += OnLogin;
            SessionManager.onLogout += OnLogout;
        }

        /// <summary>
        /// Changes only the mode; the state and any running work are left as they are. The new mode
        /// is read by the next Process, Upload or upload result check.
        /// </summary>
        public void SetMode(eMode m)
        {
            mMode = m;
        }

        /// <summary>
        /// Login and logout only change which parts of the row are enabled.
        /// </summary>
        private void OnLogin(object sender, EventArgs args)
        {
            UpadateDisplay();
        }

        private void OnLogout(object sender, EventArgs args)
        {
            UpadateDisplay();
        }

        public String GetCurrentContenu()
        {
            return mContenu;
        }
        public String GetCurrentLanguage()
        {
            return mLangue;
        }

        /// <summary>
        /// Tears the item down: it kills a running encoder, closes the progress reader, stops the
        /// shared "Upload" task when it is this item's and any started requests, and destroys the
        /// UI object. mUI is null afterwards, which the upload callbacks check.
        /// </summary>
        public void Destroy()
        {
            // The session events hold references to this item, so the handlers are removed before
            // the row is dropped.
            SessionManager.onLogin  -= OnLogin;
            SessionManager.onLogout -= OnLogout;

            if ((mProcessItem != null) && (!mProcessItem.HasExited()))
            {
                mProcessItem.Kill();
            }
            if (mStreamReaderForProgressFile != null)
            {
                mStreamReaderForProgressFile.Close();
            }
            mStreamReaderForProgressFile = null;

            // The "Upload" main task is identified by name, not per item, so it is killed only
            // when this item is the one uploading.
            if (mState == eState.Upload && AsynchronousTaskManager.MainTaskExist("Upload") == true)
            {
                AsynchronousTaskManager.KillMainTask("Upload");
            }

            if (requestUploadVideo != null && requestUploadVideo.mStarted)
            {
                requestUploadVideo.Stop ();
            }

            if (requestUploadFvo != null && requestUploadFvo.mStarted)
            {
                requestUploadFvo.Stop ();
            }


            if (mUI != null)
            {
                GameObject.Destroy(mUI.gameObject);
            }
            mUI = null;
        }

        /// <summary>
        /// Advances the export states by one step per call. ExportingDesc turns the stored layer
        /// result into the next state; ExportingVideo reads new progress lines, shows the encoder's
        /// last output line and settles on success or error. The other states do nothing here. The
        /// timer grows by Time.deltaTime only when no early return is taken.
        /// </summary>
        public void Process()
        {
            switch (mState)
            {
                case eState.Nothing:
                    break;

                case eState.ExportingDesc:
                    {
                        // In FvoOnly this is the last step, so the bar is filled or the button
                        // turned red here; the other modes continue below.
                        if (mMode == eMode.FvoOnly)
                        {
                            if (mExportFvoResult == true)
                            {
                                mUI.SetExportProgression(1.0f);
                            }
                            else
                               { SetColorExportStateImage(Color.red); }
                        }

                        if (mExportFvoResult == false)
                        {
                            SetState(eState.ExportFinishError);
                            return;
                        }
                        else
                        {
                            // VideoOnly never reaches this state through the export button or
                            // StartManualExportVideo, so the else branch serves FvoOnly.
                            if (mMode == eMode.VideoAndFvo)
                                { SetState(eState.ExportingVideo); }
                            else
                                { SetState(eState.ExportFinish); }
                        }             
                    }
                    break;

                case eState.ExportingVideo:
                    {
                        // No encoder item was returned, which here counts as a finished export and
                        // skips the output-file check.
                        if (mProcessItem == null)
                        {
                            Debug.Log("Process null ....");
                            SetState(eState.ExportFinish);
                            return;
                        }

                        // The progress file may not exist yet, so opening is retried on every call
                        // and any failure is swallowed.
                        if (mStreamReaderForProgressFile == null)
                        {
                            try
                            {
                                string pathnameProgress = Path.GetFullPath(Settings.ExportPath) + "/" + mSequenceName + "/" + Settings.ProgressFileName;
                                // FileShare.ReadWrite lets the encoder keep writing the file while
                                // it is read.
                                FileStream progressFileStream   = new FileStream(pathnameProgress, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                                mStreamReaderForProgressFile = new StreamReader(progressFileStream);
                            }
                            catch (Exception)   {}

                            // After 3 seconds in ExportingVideo without a readable progress file,
                            // the export fails and OnExportFail is raised.
                            if (mElapsedTime > 3.0f)
                            {
                                SetState(eState.ExportFinishError);
                                EventsManagerEditeur.OnExportFail(this);
                            }
                        }
                        else
                        {
                            // ReadLine returns null at the current end of the file. The reader
                            // keeps its position, so the next call resumes with the lines written
                            // in between.
                            string progressFileLine;
                            while((progressFileLine = mStreamReaderForProgressFile.ReadLine()) != null)
                            {
                                // Lines are key=value pairs. A length above 11 keeps both
                                // Substring calls below in range: progress=end has 12 characters,
                                // the fewest the end test needs.
                                if (progressFileLine.Length > 11)
                                {
                                    if(progressFileLine.Substring(0,8) == "progress")
                                    {
                                        if(progressFileLine.Substring(9,3) == "end")
                                        {
                                            mEndDetectedInProgressFile = true;
                                        }
                                    }
                                    else if (progressFileLine.Substring(0,11) == "out_time_ms")
                                    {
                                        // For out_time_ms=5000 the value 5000 becomes 5.0 and is
                                        // divided by the timeline's GetVideoMax to give the bar
                                        // fraction.
                                        string [] progressTokens = progressFileLine.Split('=');
                                        Int32 progressValueInMs = 0;
                                        // A value outside the Int32 range fails TryParse, and that
                                        // line is skipped.
                                        if(Int32.TryParse(progressTokens[1], out progressValueInMs))
                                        {
                                            float progressValueInMsAsSeconds = (float)progressValueInMs / 1000.0f;
                                            float progress = (float)progressValueInMsAsSeconds / MainLogicEditeur.mTimeLine.GetVideoMax();

                                            mUI.SetExportProgression(progress);
                                        }
                                    }
                                }
                            }
                        }
                        
                        // Shown on every call, whatever the progress file says.
                        mUI.SetLastLine(mProcessItem.mLastLine);

                        // The end marker alone is not success: the output video must exist as
                        // well.
                        if (mEndDetectedInProgressFile == true)
                        {
                            mUI.SetLastLine(string.Empty);
                            mUI.SetExportProgression(1.0f);
                            Debug.Log("ExportingVideo Duration: " + mElapsedTime);
                            mErrorLog   = mProcessItem.mSbError.ToString();
                            mOutputLog  = mProcessItem.mSbOutput.ToString();
                            Debug.LogWarning("Output:");
                            Debug.LogWarning(mOutputLog);
                            Debug.LogWarning("Error:");
                            Debug.LogWarning(mErrorLog);

                            string pathnameVideo = Path.GetFullPath(Settings.ExportPath) + "/" + mSequenceName + "/" + Settings.ExportVideoName;
                            if (File.Exists(pathnameVideo) == true)
                            {
                                SetState(eState.ExportFinish);
                                EventsManagerEditeur.OnExportSuccess(this);
                            }
                            else
                            {
                                // colorisation d'erreur + signal
                                SetState(eState.ExportFinishError);
                                EventsManagerEditeur.OnExportFail(this);
                            }
                        }
                        else
                        {
                            // Checked only while no end marker has been seen, so an encoder that
                            // wrote progress=end and then exited still goes to the success branch.
                            // An exit without the marker ends in ExportFinishError without raising
                            // OnExportFail.
                            if (mProcessItem.HasExited() == true)
                            {
                                Debug.Log("Process EXIT !");
                                SetState(eState.ExportFinishError);
                                return;
                            }
                        }
                    }
                    break;

                case eState.ExportFinish:
                    break;

                case eState.ExportFinishError:
                    break;
            }
            // Reached only when the switch did not return early.
            mElapsedTime += Time.deltaTime;
        }

        public void SetTitre(string str)
        {
            mUI.SetTextName(str);
        }

        public void SetExportStateLabel(string str)
        {
            mUI.SetExportStateLabel(str);
        }

        /// <summary>
        /// Colours the export button and its progress bar; ExportFinishError calls it with red.
        /// </summary>
        public void SetColorExportStateImage(Color c)
        {
            mUI.SetButtonExportColor              (c);
            mUI.SetButtonExportProgressionColor   (c);
        }

        /// <summary>
        /// Same for the upload button; UploadError calls it with red.
        /// </summary>
        public void SetColorUploadStateImage(Color c)
        {
            mUI.SetButtonUploadColor                (c);
            mUI.SetButtonUploadProgressionColor     (c);
        }

        /// <summary>
        /// Starts an export without the button. The callback is stored after SetState, which works
        /// because it is fired only from the finish states, and Process enters those on a later
        /// call. If the item is already in the target state, SetState does nothing.
        /// </summary>
        public void StartManualExportVideo(eMode mode, System.Action<bool, string> cbEnd)
        {
            this.SetMode(mode);
            // As for the export button, video-only starts with the video.
            SetState(mMode == eMode.VideoOnly ? ExportItem.eState.ExportingVideo : ExportItem.eState.ExportingDesc);
            mStartManualExportEndCallback = cbEnd;
        }
        /// <summary>
        /// Starts an upload without the button. The callback is stored first and fires on
        /// UploadFinish or UploadError. A refusal before the upload starts (no login, a missing
        /// file or a quota answer) only invokes the empty action, so the stored callback is not
        /// called then.
        /// </summary>
        public void StartManualUploadVideo(eMode mode, System.Action<bool, string> cbEnd)
        {
            this.SetMode(mode);

            mStartManualUploadEndCallback = cbEnd;
            UploadIfAuthorized(() => { });
        }

        /// <summary>
        /// Builds the encoder layers from the timeline, asks FfmpegManager.Command for the encoder
        /// item and fills outInfo with a dump of each step. Video layers come from visible video
        /// lines; audio layers come from visible video lines with audio on, then from active audio
        /// lines. Each layer is one line's sources sorted by start with the gaps filled by black,
        /// and a line without usable sources adds no layer.
        /// </summary>
        public void ExportVideo(bool generateFfmpegCommandLineButNotExecute, out string outInfo, bool debugMode)
        {
            outInfo                        = string.Empty;
            mEndDetectedInProgressFile  = false;

            // Lists are added in line order and before gap filling, but the same list objects are
            // filled afterwards, so the layers handed to the encoder contain the black fillers.
            List<List<cVideoSource>> coucheVideo = new List<List<cVideoSource>>();

            outInfo += "VIDEOS\n";
            int videoLineIndex = 0;
            foreach (VideoLine v in MainLogicEditeur.mTimeLine.videoLines)
            {
                if (v.IsVisualisationActive())
                {
                    var clipList = v.GetClipList();
                    // clipList is passed by ref but is not reassigned by
                    // BuildValidListOfVideoSource.
                    List<cVideoSource> dumpListUser = BuildValidListOfVideoSource(ref clipList);
                    if ((dumpListUser != null) && (dumpListUser.Count > 0))
                    {
                        coucheVideo.Add(dumpListUser);
                    }
                    outInfo += "  VIDEO LINE " + videoLineIndex + "\n";

                    // DUMP
                    outInfo += "    CLIPS before reorder\n";
                    if (clipList != null)
                    {
                        for (int q = 0; q < clipList.Count; q++)
                        {
                            outInfo += "      CLIP " + q + "   "
                                     + clipList[q].croppedStartMS + "-->" + clipList[q].croppedEndMS + " ["
                                     + clipList[q].croppedLenMS + "]     "
                                     + clipList[q].path + "\n";
                        }
                    }
                    if (dumpListUser != null)
                    {
                        outInfo += "    CLIPS reordered\n";
                        for (int q = 0; q < dumpListUser.Count; q++)
                        {
                            outInfo += "      CLIP " + q + "   "
                                     + dumpListUser[q].croppedStartMs + "-->" + dumpListUser[q].croppedEndMs + " ["
                                     + dumpListUser[q].croppedLenMs + "]     "
                                     + dumpListUser[q].path + "\n";
                        }

                        // Fills the layer up to GetVideoMax; this list is the same object already
                        // stored in coucheVideo.
                        CombleVidesAvecVideoNoire(ref dumpListUser, MainLogicEditeur.mTimeLine.GetVideoMax());

                        outInfo += "    CLIPS reordered & Trous comblés\n";
                        for (int q = 0; q < dumpListUser.Count; q++)
                        {
                            outInfo += "      CLIP " + q + "   "
                                     + dumpListUser[q].croppedStartMs + "-->" + dumpListUser[q].croppedEndMs + " ["
                                     + dumpListUser[q].croppedLenMs + "]     "
                                     + dumpListUser[q].path + "\n";
                        }
                    }
                }
                videoLineIndex++;
            }

            List<List<cVideoSource>> coucheAudio = new List<List<cVideoSource>>();

            outInfo += "\n\nAUDIOS From Videos clips\n";
            videoLineIndex = 0;
            // Second pass over the same video lines, this time keeping the sources that have an
            // audio track.
            foreach (VideoLine v in MainLogicEditeur.mTimeLine.videoLines)
            {
                if (v.IsVisualisationActive() && v.IsAudioActive())
                {
                    var clipList = v.GetClipList();
                    List<cVideoSource> dumpListUser = BuildValidListOfVideoSource(ref clipList, true);       // Ici j'utilise true car je veux les audios des clips
                    if (dumpListUser != null && dumpListUser.Count > 0)
                    {
                        coucheAudio.Add(dumpListUser);
                    }

                    outInfo += "  VIDEO LINE " + videoLineIndex + "\n";

                    // DUMP
                    outInfo += "    CLIPS before reorder\n";
                    if (clipList != null)
                    {
                        for (int q = 0; q < clipList.Count; q++)
                        {
                            outInfo += "      CLIP " + q + "   "
                                     + clipList[q].croppedStartMS + "-->" + clipList[q].croppedEndMS + " ["
                                     + clipList[q].croppedLenMS + "]     "
                                     + clipList[q].path + "\n";
                        }
                    }
                    if (dumpListUser != null)
                    {
                        outInfo += "    CLIPS reordered\n";
                        for (int q = 0; q < dumpListUser.Count; q++)
                        {
                            outInfo += "      CLIP " + q + "   "
                                     + dumpListUser[q].croppedStartMs + "-->" + dumpListUser[q].croppedEndMs + " ["
                                     + dumpListUser[q].croppedLenMs + "]     "
                                     + dumpListUser[q].path + "\n";
                        }

                        CombleVidesAvecVideoNoire(ref dumpListUser, MainLogicEditeur.mTimeLine.GetVideoMax());

                        outInfo += "    CLIPS reordered & Trous comblés\n";
                        for (int q = 0; q < dumpListUser.Count; q++)
                        {
                            outInfo += "      CLIP " + q + "   "
                                     + dumpListUser[q].croppedStartMs + "-->" + dumpListUser[q].croppedEndMs + " ["
                                     + dumpListUser[q].croppedLenMs + "]     "
                                     + dumpListUser[q].path + "\n";
                        }
                    }
                }
                videoLineIndex++;
            }

            outInfo +=  "\n\nAUDIOS From Audio Lines\n";
            videoLineIndex = 0;
            // Active audio lines add their layers after the layers taken from video lines.
            foreach (AudioLine a in MainLogicEditeur.mTimeLine.audioLines)
            {
                if (a.IsAudioActive())
                {
                    var clipList = a.GetClipList();
                    List<cVideoSource> dumpListUser = BuildValidListOfVideoSource(ref clipList);
                    if (dumpListUser != null && dumpListUser.Count > 0)
                    {
                        coucheAudio.Add(dumpListUser);
                    }

                    outInfo += "  VIDEO LINE " + videoLineIndex + "\n";

                    // DUMP
                    outInfo += "    CLIPS before reorder\n";
                    if (clipList != null)
                    {
                        for (int q = 0; q < clipList.Count; q++)
                        {
                            outInfo += "      CLIP " + q + "   "
                                     + clipList[q].croppedStartMS + "-->" + clipList[q].croppedEndMS + " ["
                                     + clipList[q].croppedLenMS + "]     "
                                     + clipList[q].path + "\n";
                        }
                    }
                    if (dumpListUser != null)
                    {
                        outInfo += "    CLIPS reordered\n";
                        for (int q = 0; q < dumpListUser.Count; q++)
                        {
                            outInfo += "      CLIP " + q + "   "
                                     + dumpListUser[q].croppedStartMs + "-->" + dumpListUser[q].croppedEndMs + " ["
                                     + dumpListUser[q].croppedLenMs + "]     "
                                     + dumpListUser[q].path + "\n";
                        }

                        CombleVidesAvecVideoNoire(ref dumpListUser, MainLogicEditeur.mTimeLine.GetVideoMax());

                        outInfo += "    CLIPS reordered & Trous comblés\n";
                        for (int q = 0; q < dumpListUser.Count; q++)
                        {
                            outInfo += "      CLIP " + q + "   "
                                     + dumpListUser[q].croppedStartMs + "-->" + dumpListUser[q].croppedEndMs + " ["
                                     + dumpListUser[q].croppedLenMs + "]     "
                                     + dumpListUser[q].path + "\n";
                        }
                    }
                }
                videoLineIndex++;
            }

            outInfo += "\n\nFFMPEG Command Line";
            string RFC;
            // The returned item is what Process polls as mProcessItem. The command line goes to
            // mCommandLine and a readable form to RFC, and both are added to the dump.
            mProcessItem = FfmpegManager.Command(coucheVideo, coucheAudio, mSequenceName, generateFfmpegCommandLineButNotExecute, out mCommandLine, out RFC, debugMode);
            outInfo += "\n" + mCommandLine;
            outInfo += "\n\nFFMPEG Human Readable Command Line";
            outInfo += "\n" + RFC;

            outInfo += "\n\nEND";
        }

        /// <summary>
        /// Keeps the clips that belong in the requested layer and returns them sorted by cropped
        /// start. With needAudio true, audio and video clips whose media has audio are kept. With
        /// it false, video clips whose media has video are kept, along with images that have no
        /// interaction and cover no dynamic element. Other item types are ignored.
        /// </summary>
        public List<cVideoSource> BuildValidListOfVideoSource(ref List<MediaItem> listClips, bool needAudio = false)
        {
            List<cVideoSource> userList = new List<cVideoSource>();
            foreach (MediaItem curClip in listClips)
            {
                if  (   curClip.itemType == eLineItemType.Audio
                     || curClip.itemType == eLineItemType.Image
                     || curClip.itemType == eLineItemType.Video
                    )
                {
                    // Built before the type test, so the GraphicItem cast in its constructor runs
                    // for video and image clips even when they are dropped.
                    cVideoSource cVS = new cVideoSource(curClip);
                    switch (curClip.itemType)
                    {
                        case eLineItemType.Audio:
                            if (needAudio == true && curClip.item.videohasAudio == true)
                            {                                
                                userList.Add(cVS);
                            }
                            break;
                        case eLineItemType.Video:
                            if (needAudio == true)
                            {
                                if (curClip.item.videohasAudio == true)
                                {                                    
                                    userList.Add(cVS);
                                }
                            }
                            else
                            {
                                if (curClip.item.videohasVideo == true)
                                {                                    
                                    userList.Add(cVS);
                                }
                            }
                            break;
                        case eLineItemType.Image:
                            if (needAudio == false)
                            {
                                // Exclure les images avec interaction
                                // => il ne faut pas redessiner les images avec des interactions dans le rendu vidéo !!!
                                // => elles ne doivent pas s'insérer dans le plan vidéo !!!

                                if ( curClip.mInteraction == null && !((GraphicItem) curClip).mCetElementRecouvreUnElementDynamique )
                                {
                                    userList.Add(cVS);
                                }
                            }
                            break;
                    }
                }
            }

            // on ordonne par startMs
            List<cVideoSource> reorderedList = new List<cVideoSource>();
            // Selection sort: each pass moves the source with the smallest croppedStartMs to the
            // result, so n sources take about n²/2 comparisons.
            while (userList.Count > 0)
            {
                // trouver le plus courtMs et le mettre dans le nouveau tableau
                int bestIndex = 0;
                float bestStartMs = userList[0].croppedStartMs;
                for (int qq = 1; qq < userList.Count; qq++)
                {
                    // The test is strictly smaller, so among equal starts the one met first is
                    // taken first, and equal starts keep their clip-list order.
                    if (userList[qq].croppedStartMs < bestStartMs)
                    {
                        bestIndex = qq;
                        bestStartMs = userList[qq].croppedStartMs;
                    }
                }
                // Ajouter l'élément dans le tableau trié
                reorderedList.Add(userList[bestIndex]);

                // Le supprimer de la liste de départ
                userList.RemoveAt(bestIndex);
            }
            return reorderedList;
        }

        /// <summary>
        /// Inserts black fillers so the layer has no gap longer than 100 ms, counting from 0, and
        /// appends one up to maxPos when more than 10 ms remain. Expects the list sorted by cropped
        /// start, as BuildValidListOfVideoSource returns it. Example with clips 0-1000 and
        /// 1500-2000 and maxPos 3000: a filler 1000-1500 is inserted before the second clip, and a
        /// filler 2000-3000 is appended.
        /// </summary>
        public void CombleVidesAvecVideoNoire(ref List<cVideoSource> videoList, float maxPos)
        {
            float currentPos = 0.0f;

            for (int q = 0; q < videoList.Count; q++)
            {
                cVideoSource c = videoList[q];
                float emptySpace = (c.startMs + c.localStartMs) - currentPos;
                // Gaps of 100 ms or less stay empty.
                if (emptySpace > 100.0f)
                {
                    float newLen = (c.startMs + c.localStartMs) - currentPos;
                    cVideoSource newCvideo = new cVideoSource(currentPos, newLen);
                    // After the insert, the clip c sits at q + 1 and the next pass visits it
                    // again. By then currentPos is already c's end, the gap is negative and
                    // nothing more is inserted.
                    videoList.Insert(q, newCvideo);
                }

                // currentPos follows the end of the last source visited, not the largest end seen
                // so far.
                currentPos = c.startMs + c.localStartMs + c.localLenMs;
            }

            // Tail gaps of 10 ms or less are left empty.
            if (currentPos < maxPos)
            {
                if ((maxPos - currentPos) > 10)
                {
                    float newLen = (maxPos) - currentPos;
                    cVideoSource newCvideo = new cVideoSource(currentPos, newLen);
                    videoList.Add(newCvideo);
                    currentPos = maxPos;
                }
            }
        }

        /// <summary>
        /// Returns the source whose uncropped startMs lies in [startMs, endMs) and is smallest, or
        /// null when none does. Among equal starts the later one in the list wins, because the test
        /// uses &lt;=.
        /// </summary>
        public cVideoSource GetNearestVideoStartOnGivenInterval(ref List<cVideoSource> list, float startMs, float endMs)
        {
            cVideoSource p = null;
            foreach (cVideoSource c in list)
            {
                if (c.startMs >= startMs && c.startMs < endMs)
                {
                    if (p == null)
                    {
                        p = c;
                    }
                    else if (c.startMs <= p.startMs)
                    {
                        p = c;
                    }
                }
            }
            return p;
        }

        /// <summary>
        /// Returns the first source whose uncropped range [startMs, endMs) holds posMs, or null. A
        /// source at 1000 with lenMs 500 matches 1000 up to but not including 1500.
        /// </summary>
        public cVideoSource GetVideoExistAtGivenTime(ref List<cVideoSource> list, float posMs)
        {
            foreach (cVideoSource c in list)
            {
                if (posMs >= c.startMs && posMs < c.endMs)
                {
                    return c;
                }
            }
            return null;
        }
        
        

        /// <summary>
        /// Enables parts of the row from the state and the login. The upload blocker is hidden and
        /// the upload part is fully opaque in ExportFinish, UploadError and UploadFinish; during
        /// Upload the part stays opaque behind the blocker. Content and language parts are dimmed
        /// to 0.4 when no user is logged in. Example: logged out after ExportFinish gives no
        /// blocker, an upload part at 1.0 and content parts at 0.4.
        /// </summary>
        public void UpadateDisplay()
        {
            bool active = true;
            bool activeBis = true;
            bool activeUpload = true;
            bool active3 = true;

            if (SessionManager.IsUserConnected() == false)
            {
                active = true;
                activeBis = true;
                activeUpload = false;
                active3 = false;
            }
            if (GetState() != eState.ExportFinish && GetState() != eState.UploadError && GetState() != eState.UploadFinish)
            {
                active = false;
                activeBis = false;

                if (GetState() == eState.Upload)
                {
                    activeBis = true;
                }
            }

            mUI.SetPartUploadAlpha     ( (activeBis ) ? 1.0f : 0.4f );
            mUI.ShowUploadBlocker      ((active == false));

            mUI.SetPartContenuAlpha    ((active3) ? 1.0f : 0.4f);
            mUI.SetPartLanguesAlpha    ((active3) ? 1.0f : 0.4f);
        }

        /// <summary>
        /// Checks the login, the size of the file to send and the server quota before calling
        /// Upload. FvoOnly measures the interactive-layer file and the other modes measure only the
        /// video. Each refusal shows a dialog and calls cbEnd; on acceptance cbEnd is handed to
        /// Upload, which calls it when it finishes.
        /// </summary>
        public void UploadIfAuthorized(System.Action cbEnd)
        {
            if (SessionManager.IsUserConnected() == false)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_017"));
                if (cbEnd != null) cbEnd.Invoke();
                return;
            }

            // A layer-only export has no video: the layer file is the one sent.
            string pathnameVideo = Path.GetFullPath(Settings.ExportPath) + "/" + mSequenceName + "/" + (mMode == eMode.FvoOnly ? Settings.ExportFvoName : Settings.ExportVideoName);
            long fileSize = 0;
            try
            {
                // FileInfo.Length throws when the file does not exist, which lands in the catch
                // below.
                FileInfo f = new FileInfo(pathnameVideo);
                fileSize = f.Length;
            }
            catch (System.Exception)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_023") + "\nExportItem.UploadIfAuthorized");
                if (cbEnd != null) cbEnd.Invoke();
                return;
            }

            // The long size is narrowed to int for the request. The answer arrives in a callback:
            // code "0" allows the upload, "1" is refused with its own message, and any other code
            // is shown with the server's text.
            SessionManager.CanUploadContentOfGivenSize((int)fileSize, (res, code, errorStr) =>
            {
                if (res == true)
                {
                    switch (code)
                    {
                        case "0":
                            Upload(cbEnd);
                            break;
                        case "1":
                            DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_026"));
                            if (cbEnd != null) cbEnd.Invoke();
                            break;
                        default:
                            DialogBox.Open  (DialogBox.eType.Message
                                            ,DialogBox.eInfoType.Error
                                            ,null
                                            ,Localisation.GetString("Dialog_ERROR_024") + "\nCode retour non supporté: " + code + "\n" + errorStr);
                            if (cbEnd != null) cbEnd.Invoke();
                            break;
                    }
                }
                else
                {
                    DialogBox.Open  (DialogBox.eType.Message
                                    ,DialogBox.eInfoType.Error
                                    ,null
                                    ,Localisation.GetString("Dialog_ERROR_024"));
                    if (cbEnd != null) cbEnd.Invoke();
                }
            });
        }

        /// <summary>
        /// Sends the exported files under one main task named "Upload", with subtasks added in this
        /// order: optional content creation, optional language creation, the video and the
        /// interactive-layer file. A final callback then picks the message and the end state. The
        /// local variables below are captured and shared by those lambdas. All checks run before
        /// the task is created, so every early return leaves the state unchanged and calls cbEnd.
        /// </summary>
        public void Upload(System.Action cbEnd)
        {
            if (SessionManager.IsUserConnected() == false)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_017"));
                if (cbEnd != null) cbEnd.Invoke();
                return;
            }

                // Looks up existing content by the mContenu title; when it is found, its token is
                // reused and no content or language is created.
                mContenusList = SessionManager.BuildContenusList();
                int contenuEditeurIndex = SessionManager.FindIndexInContentListByTitre(mContenu);       // On verifie si le titre est deja existant
                if (contenuEditeurIndex >= 0)
                {
                    mContenuToken = mContenusList[contenuEditeurIndex].token;
                }


            bool exportVideo        = false;
            bool exportFvo          = false;

            switch (mMode)
            {
                case eMode.VideoAndFvo:      exportVideo = true; exportFvo = true;   break;
                case eMode.VideoOnly:        exportVideo = true; exportFvo = false;  break;
                case eMode.FvoOnly:          exportVideo = false; exportFvo = true;  break;
            }

            // Session token read now and captured by the upload lambdas.
            string token            = SessionManager.GetToken();
            string pathnameVideo    = Path.GetFullPath(Settings.ExportPath) + "/" + mSequenceName + "/" + Settings.ExportVideoName;
            string pathnameFvo      = Path.GetFullPath(Settings.ExportPath) + "/" + mSequenceName + "/" + Settings.ExportFvoName;

            // Byte counts per file; the upload progress is the sum uploaded divided by the sum to
            // send.
            long        totalSize               = 0;
            long        sizeToUploadVideo       = 0;
            long        sizeToUploadFvo         = 0;

            long        lengthUploadedVideo     = 0;
            long        lengthUploadedFvo       = 0;

            // Both start true and are set only by the upload completion callbacks.
            bool        uploadVideoResult       = true;
            bool        uploadFvoResult         = true;

            // =======================================
            // vérification avant upload
            // =======================================
                
            if (AsynchronousTaskManager.MainTaskExist("Upload") == true)
            {
                // The task name is shared by all items, so an upload running for any item blocks
                // this one.
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_025"));
                if (cbEnd != null) cbEnd.Invoke();
                return;
            }
            // Files are tested only for the parts that the mode sends.
            if (exportVideo == true && File.Exists(pathnameVideo) == false)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_026"));
                if (cbEnd != null) cbEnd.Invoke();
                return;
            }
            if  (exportFvo   == true && File.Exists(pathnameFvo  ) == false)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_026"));
                if (cbEnd != null) cbEnd.Invoke();
                return;
            }
            try
            {
                if(exportVideo == true)    { FileInfo f = new FileInfo(pathnameVideo); sizeToUploadVideo = f.Length; totalSize += f.Length; }
                if(exportFvo == true)      { FileInfo f = new FileInfo(pathnameFvo  ); sizeToUploadFvo   = f.Length; totalSize += f.Length; }
            }
            catch (System.Exception)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_023") + "\nExportItem.Upload");
                if (cbEnd != null) cbEnd.Invoke();
                return;
            }

            // From here on the item is in Upload and the row shows the upload busy marker.
            AsynchronousTaskManager.CreateMainTask("Upload", true);
            SetState(ExportItem.eState.Upload);

            // =======================================
            // Si mContenuToken est vide
            // => on va creer un Contenu 
            // =======================================
            if(mContenuToken == string.Empty)                   // Si contenu non crée
            {
                // Set by the creation callback and read by the language subtask.
                Webservice.ContenuEditeur newContenu = null;
                // Returns StopCallbackButNotTerminate and ends itself through
                // AskToTerminateSubTask once the server answers. If the new id is not found in the
                // refreshed list, mContenuToken stays empty.
                AsynchronousTaskManager.AddSubTask("Upload", "Create_Contenu", (subTask, frameCount, elapsedTime, datas) =>
                {
                    SessionManager.CreateContenus(mContenu, (res, id) =>              // on créée le nouveau contenu
                    {
                        mContenusList = SessionManager.BuildContenusList();                     // on met à jour la liste des contenus
                        int newContenuIndex = SessionManager.FindIndexInContentListById(id);
                        if (newContenuIndex >= 0)
                        {
                            newContenu = mContenusList[newContenuIndex];
                            mContenuToken = mContenusList[newContenuIndex].token;
                        }

                        AsynchronousTaskManager.AskToTerminateSubTask("Upload", subTask.id);
                    });
                    return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;              // le stopCallback est nécéssaire ici, et il sera remis à True seulement dans le cb, car on ne veut pas que le processus, le main task, avant de retourner dans le cb avec datas potetiellement pas encore à jour
                });

                // =======================================
                // Si mContenuToken est vide
                // => on va créer un content langue 
                // =======================================
                AsynchronousTaskManager.AddSubTask("Upload", "Create_Contenu_Langue", (subTask, frameCount, elapsedTime, datas) =>        
                {
                    // Skips language creation when the content was not obtained or already has
                    // mLangue.
                    if (newContenu == null || newContenu.LangueExist(mLangue))
                    {
                        return AsynchronousTaskManager.eSubTaskReturn.Terminate;
                    }
                    {
                        SessionManager.CreateContenuLangue(mContenuToken, mLangue, res =>                              // on créée la nouvelle langue
                        {
                            mContenusList = SessionManager.BuildContenusList();                     // on met à jour la liste des contenus
                            AsynchronousTaskManager.AskToTerminateSubTask("Upload", subTask.id);
                        });
                    }
                    return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;              // le stopCallback est nécéssaire ici, et il sera remis à True seulement dans le cb, car on ne veut pas que le processus, le main task, avant de retourner dans le cb avec datas potetiellement pas encore à jour
                });
            }


            // =======================================
            // UPLOAD VIDEO PART
            // =======================================
            if (exportVideo == true)
            AsynchronousTaskManager.AddSubTask("Upload", "Upload_video", (subTask, frameCount, elapsedTime, datas) =>
            {
                // Reads mContenuToken when the subtask runs, so a token set by Create_Contenu is
                // used.
                requestUploadVideo = Webservice.UploadContenuEditeur(token, mContenuToken, "video", mLangue, mLocalizedTitle, pathnameVideo,
                    (bool res) =>
                    {
                        uploadVideoResult   = res;
                        lengthUploadedVideo = sizeToUploadVideo;
                        // Completion counts the whole video as sent, whatever res is. Example: an
                        // 80 MB video and a 20 MB layer file, with the layer file already done,
                        // give (20 + 80) / 100 = 1.0.
                        float progressValue = ((float)( lengthUploadedFvo + lengthUploadedVideo)) / (float)(sizeToUploadFvo + sizeToUploadVideo);
                        if (mUI != null) // on peut avoir le UI qui est Null si
                        {
                            mUI.SetUploadProgression(progressValue);
                        }
                        AsynchronousTaskManager.AskToTerminateSubTask("Upload", subTask.id);
                    }
                    ,(float progress) => 
                    {
                        // progress is a fraction of this file only: 0.5 of an 80 MB video with
                        // nothing else sent gives 40 / 100 = 0.4 overall.
                        lengthUploadedVideo     = (long)(sizeToUploadVideo * progress);
                        float progressValue     = (float)( lengthUploadedFvo + lengthUploadedVideo) / (float)(sizeToUploadFvo + sizeToUploadVideo);
                        if (mUI != null) // on peut avoir le UI qui est Null si
                        {
                            mUI.SetUploadProgression(progressValue);
                        }
                    }
                );
                return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;      // j'attends que le cb soit exécuté avant de terminer pour de bon mon process;
            });

            // =======================================
            // UPLOAD FVO PART
            // =======================================
            if (exportFvo == true)
            AsynchronousTaskManager.AddSubTask("Upload", "Upload_fvo",   (subTask, frameCount, elapsedTime, datas) =>
            {
                // Without a content token the layer file cannot be addressed, so the subtask ends
                // at once with an error dialog.
                if  (mContenuToken != string.Empty)
                {
                    requestUploadFvo = Webservice.UploadContenuEditeur(token, mContenuToken, "fvo", mLangue, mLocalizedTitle, pathnameFvo, (bool res) =>
                            {
                                uploadFvoResult     = res;
                                lengthUploadedFvo   = sizeToUploadFvo;
                                float progressValue = (float) (lengthUploadedFvo + lengthUploadedVideo) / (float)(sizeToUploadFvo + sizeToUploadVideo);
                                if (mUI != null) // on peut avoir le UI qui est Null si
                                {
                                    mUI.SetUploadProgression(progressValue);
                                }
                                AsynchronousTaskManager.AskToTerminateSubTask("Upload", subTask.id);
                            },
                            (float progress) =>
                            {
                                lengthUploadedFvo   = (long)(sizeToUploadFvo * progress);
                                float progressValue = ((float)( lengthUploadedFvo + lengthUploadedVideo)) / (float)(sizeToUploadFvo + sizeToUploadVideo);
                                if (mUI != null) // on peut avoir le UI qui est Null si
                                {
                                     mUI.SetUploadProgression(progressValue);
                                }
                            }
                    );
                    return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;      // j'attends que le cb soit exécuté avant de terminer pour de bon mon process;
                }
                else
                {
                    DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, "Pas de token disponible... erreur systeme.\nUpload impossible.");
                    return AsynchronousTaskManager.eSubTaskReturn.Terminate;
                }
            });

            // =======================================
            // Processing UPLOAD
            // =======================================
            AsynchronousTaskManager.StartMainTask(
                                                    "Upload",
                                                    id =>
                                                    { 
                                                        // The expected parts are taken from mMode as it is
                                                        // when the callback runs.
                                                        bool videoExpected = true;
                                                        bool fvoExpected   = true;

                                                        switch (mMode)
                                                        {
                                                            case eMode.VideoAndFvo: videoExpected = true; fvoExpected = true;   break;
                                                            case eMode.VideoOnly:   videoExpected = true; fvoExpected = false;  break;
                                                            case eMode.FvoOnly:     videoExpected = false; fvoExpected = true;  break;
                                                        }

                                                        // Failures are reported from the most specific case
                                                        // down: both parts, then the video, then the layer
                                                        // file; any other case counts as success.
                                                        if          (   uploadVideoResult == false                  && videoExpected == true  &&      uploadFvoResult == false    && fvoExpected == true )   { DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_027")); SetState(ExportItem.eState.UploadError); }
                                                        else if     (   uploadVideoResult == false                  && videoExpected == true )                                                                    { DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_028")); SetState(ExportItem.eState.UploadError); }
                                                        else if     (                                                                                   uploadFvoResult == false    && fvoExpected == true )   { DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_029")); SetState(ExportItem.eState.UploadError); }
                                                        else        {                                               DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Information, null, Localisation.GetString("Dialog_MSG_014")); SetState(ExportItem.eState.UploadFinish); }

                                                        // Called after the state change, so the manual
                                                        // upload callback fired by OnEnterState runs before
                                                        // cbEnd.
                                                        if (cbEnd != null) cbEnd.Invoke();                        
                                                    }
                                                );
        }

        /// <summary>
        /// The only place where mState changes. The label is set on every call, and an unchanged
        /// state stops there. Otherwise the old state's exit handler runs, then the new state's
        /// enter handler, then the timer reset and the display refresh, so the refresh sees the new
        /// state.
        /// </summary>
        public void SetState(eState st)
        {
            SetExportStateLabel(st + "");
            if(mState == st)
            {
                Debug.LogWarning("SetState avec meme state: "  + st);
                return;
            }

            Debug.Log   ("SetState : "  + st);

            OnExitState (mState);
            mState      = st;
            OnEnterState(st);

            // Each state's timer starts at zero.
            mElapsedTime = 0.0f;
            
            UpadateDisplay();
        }

        /// <summary>
        /// Empty: no state needs exit work.
        /// </summary>
        public void OnExitState(eState exitedState)
        {
        }

        /// <summary>
        /// Starts the work tied to each state. ExportingDesc and ExportingVideo start their exports
        /// synchronously, the finish states release the progress reader and fire the manual end
        /// callbacks, and the upload states switch the busy marker.
        /// </summary>
        public void OnEnterState(eState enteredState)
        {
            switch (enteredState)
            {
                case eState.Nothing:
                    {
                        break;
                    }

                case eState.ExportingDesc:
                    {
                        // Writes the interactive-layer file at once; Process reads the result on
                        // its next call.
                        mExportFvoResult = SequenceManager.ExportFilePourLecteur(mPath);
                    }
                    break;

                case eState.ExportingVideo:
                    {
                        string info;
                        // Holding Left Control while this state is entered runs ExportVideo in
                        // debug mode.
                        var v = UnityEngine.Input.GetKey(KeyCode.LeftControl);            // afin de pas avoir les 2 modifkeys => Debug mode
                        ExportVideo(mGenerateFfmpegCommandLineButNotExecute, out info, v);
                        Debug.Log(info);
                        // The dump built by ExportVideo is saved as infos.txt in mPath.
                        ExportFileInfo(mPath, info);
                        mUI.ShowExportBusy(true);
                    }
                    break;

                case eState.ExportFinish:
                    {
                        // Closing and clearing the reader makes the next export open the progress
                        // file afresh, from its start.
                        if (mStreamReaderForProgressFile != null)
                        {
                            mStreamReaderForProgressFile.Close();
                        }
                        mStreamReaderForProgressFile = null;

                        mUI.ShowExportBusy(false);
                        if(mStartManualExportEndCallback != null)
                        {
                            mStartManualExportEndCallback(true, string.Empty);
                        }
                    }
                    break;

                case eState.ExportFinishError:
                    {
                        if (mStreamReaderForProgressFile != null)
                        {
                            mStreamReaderForProgressFile.Close();
                        }
                        mStreamReaderForProgressFile = null;

                        mUI.ShowExportBusy(false);
                        SetColorExportStateImage(Color.red);
                        if (mStartManualExportEndCallback != null)
                        {
                            mStartManualExportEndCallback(false, "Export Error");
                        }
                    }
                    break;

                case eState.Upload:
                    {
                        // The upload's end is handled by the main-task callback in Upload, not by
                        // Process.
                        mUI.ShowUploadBusy(true);
                    }
                    break;

                // Entered from the Upload callback when an expected part failed.
                case eState.UploadError:
                    {
                        SetColorUploadStateImage(Color.red);
                        mUI.ShowUploadBusy(false);
                        if (mStartManualUploadEndCallback != null)
                        {
                            mStartManualUploadEndCallback(false, "Export Error");
                        }
                    }
                    break;


                case eState.UploadFinish:
                    {
                        mUI.ShowUploadBusy(false);
                        if (mStartManualUploadEndCallback != null)
                        {
                            mStartManualUploadEndCallback(true, string.Empty);
                        }
                    }
                    break;
            }
        }

        public eState GetState()
        {
            return mState;
        }

        /// <summary>
        /// Creates the folder if needed and overwrites infos.txt there with the text. An error is
        /// logged and shown in a dialog, not thrown back to the caller.
        /// </summary>
        public void ExportFileInfo(string path, string infos)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                var fullPathName = path + "/infos.txt";
                File.WriteAllText(fullPathName, infos);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_023") + "\nDaldeVio.nsExportManager.ExportItem.ExportFileInfo");
            }
        }
    }
}
