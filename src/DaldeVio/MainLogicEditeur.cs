/*
 * Static controller for the editor scene. Init runs once from MainEditeur.Start: it caches scene
 * objects, forces Editor mode, and one frame later builds the windows. Process runs every frame
 * and handles keyboard shortcuts, play/stop, fullscreen exit and screen-resize detection. The
 * class also switches the preview between the timeline reader and the sample (chutier) reader, and
 * answers clip-selection queries from SelectionManager.mList. Fullscreen works by reparenting the
 * VideoReader under PlaceForMaximisedSequence, guarded by mFullScreenModeStarted.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.IO;

using DaldeVio;
using DaldeVio.nsFileExplorer;
using MimeVex;
using Data;
using DaldeVio.nsVideoLine;
using DaldeVio.nsSelectionManager;
using UnityEngine.Networking;

namespace DaldeVio
{
public class MainLogicEditeur:MimeVex.MainLogicBase
{
	public enum eState
	{
		Nothing
	}
	public enum eLecteurVideoMode
	{
	    Timeline,
		Echantillon
	}
	/// <summary>
	/// Only Nothing exists; SetState and OnEnterState/OnExitState are the hooks through which
	/// states would change.
	/// </summary>
	static eState mState=eState.Nothing;
    /// <summary>
    /// Seconds spent in the current state: accumulated in Process and reset by SetState.
    /// </summary>
    static float mElapsedTime=0;

	static Camera mCam;
	static Text mTextDebug;
	/// <summary>
	/// Last seen screen size; Process compares it with Screen.width/height to fire
	/// OnScreenSizeChange once per resize.
	/// </summary>
	static Vector2 mScreenSize;

	static eLecteurVideoMode mLecteurVideoMode = eLecteurVideoMode.Timeline;

	static public TimeLineEditeur mTimeLine;

	static LecteurVideo mLecteurVideoChutier;

    static bool mFullScreenModeStarted=false;


    /// <summary>
    /// Kept between frames because GUI.Window returns the rect after the user drags it.
    /// </summary>
    public static Rect windowRect_Request = new Rect(20, 20, 880, 700);
    public static Rect windowRect_RequestUnet = new Rect(20, 20, 880, 700);
    public static bool showRequest = false;
    public static bool showRequestUnet = false;

    public static void Init(GameObject main)
	{
		Debug.Log("VERSION: "+Settings.EDITOR_VERSION);
		TimingManager.StartTimer("MainLogicEditeur Init");
		MimeVex.MainLogicBase.Init(main);

	    mScreenSize.x = Screen.width;
	    mScreenSize.y = Screen.height;

		// The export folder is created only when running in the editor; a failure is logged and
		// Init continues.
		if(Application.isEditor && !System.IO.Directory.Exists(Settings.ExportPath))
		{
			try
			{
				System.IO.Directory.CreateDirectory(Settings.ExportPath);
			}
			catch(Exception e)
			{
				Debug.LogError("Create Directory ExportPath error\n"+e.ToString());
			}
		}
		// Transform.Find walks children by path and, unlike GameObject.Find, also finds inactive
		// objects.
		mTextDebug = ((Transform)GameObject.Find("Canvas").transform.Find("TextDebug")).GetComponent<Text>();
		mLecteurVideoChutier = ((Transform)GameObject.Find("Canvas").transform.Find(Settings.EditorPath_VisuChutier+"Image/VideoReader")).GetComponent<LecteurVideo>();

		mTimeLine = GameObject.FindObjectOfType<TimeLineEditeur>();
		mCam = Camera.main;

		// Forced because mMode may already equal Editor, which would otherwise skip the raycast
		// and UI setup.
		SetMode(eMode.Editor,true);

        // Runs one frame later. Each window is built and closed, except WindowProjects, which is
        // left open; the init timer stops here, so its measure includes this deferred step.
        AsynchronousTaskManager.ExecuteInSomeFrames(1,delegate(object o)
        {
		    WindowLoginEditeur.Init();
			WindowLoginEditeur.Close();

		    WindowUploadFile.Init();
		    WindowUploadFile.Close();

		    WindowAbout.Init();
		    WindowAbout.Close();

		    WindowExport.Init();
		    WindowExport.Close();

            WindowParametres.Init();
            WindowParametres.Close();

            WindowSequenceSettings.Init(false);
            WindowSequenceSettings.Close();

            WindowApplicationSettings.Init();
            WindowApplicationSettings.Close();

            WindowProjectSettings.Init();
            WindowProjectSettings.Close();

            WindowProjects.Init();
            WindowProjects.Open();

            TimingManager.StopTimer("MainLogicEditeur Init");
        });

		MenubarTop.SetProjectText (string.Empty);
		MenubarTop.SetSequenceText (string.Empty);

		SetLecteurVideoMode(eLecteurVideoMode.Timeline);
	}

	public static void Restart()
	{
		SetState(eState.Nothing);
	}

	public static void Process()
	{
		// Escape only leaves fullscreen; entering it is done through Shift+Space below.
		if (Input.GetKeyDown(KeyCode.Escape) && mFullScreenModeStarted)
        {
            StopFullScreen();
        }
        // Space toggles playback only when none of the windows checked by AWindowIsOpen is open
        // and focus is not in an InputField, so typing a space in a text box is left alone.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            GameObject go = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            bool inInputField = go != null && go.GetComponent<InputField>()!=null;

            if (!AWindowIsOpen() && !inInputField)
			{
				// Clears the UI selection before toggling playback.
				UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

				// Stopping returns to Editor mode and leaves fullscreen. Starting switches to
				// EditorSimulatePlayer, and Shift+Space also enters fullscreen.
				if (mTimeLine.lecteurVideoTimeline.IsPlaying())
				{
					mTimeLine.lecteurVideoTimeline.SimulPressPlayStopButton();
					SetMode(eMode.Editor,true);

					if (IsFullScreen())
					{
						EventsManagerEditeur.OnBackFullScreen();
		            }
				}
				else
				{
					mTimeLine.lecteurVideoTimeline.SimulPressPlayStopButton();
					SetMode(eMode.EditorSimulatePlayer, true);

					if(Input.GetKey(KeyCode.LeftShift) && !IsFullScreen())
					{
						EventsManagerEditeur.OnFullScreen();

					}
				}
			}
        }

        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            Data.GameData.CleanCache();
        }
        if(Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Alpha1))
        {
            showRequest = !showRequest;
        }
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Alpha2))
        {
            showRequestUnet = !showRequestUnet;
        }

        if(DialogBox.SomethingIsOoen())
        {
        }

		switch (mState)
		{
		default:
		    break;

		// Only the Nothing state watches the screen. For example, a 1280x720 window resized to
		// 1920x1080 fires OnScreenSizeChange once, then stores the new size so later frames stay
		// quiet.
		case eState.Nothing:
			if (Screen.width != mScreenSize.x || Screen.height != mScreenSize.y)
			{
			    EventsManagerEditeur.OnScreenSizeChange();
				mScreenSize.x = Screen.width;
				mScreenSize.y = Screen.height;
			}
			break;
		}
      	mElapsedTime += Time.deltaTime;
    }

    public static void SetDebugText(string str)
	{
		mTextDebug.text = str;

	}

	/// <summary>
	/// Exactly one of the chutier and sequence panels is active after each call: Timeline shows the
	/// sequence, Echantillon the sample reader.
	/// </summary>
	public static void SetLecteurVideoMode(eLecteurVideoMode m)
	{
	    mLecteurVideoMode = m;

		switch(mLecteurVideoMode)
		{
		case eLecteurVideoMode.Timeline:
			((Transform)GameObject.Find("Canvas").transform.Find(Settings.EditorPath_VisuChutier)).gameObject.SetActive(false);
			((Transform)GameObject.Find("Canvas").transform.Find(Settings.EditorPath_VisuSequence)).gameObject.SetActive(true);
			break;

		case eLecteurVideoMode.Echantillon:
			((Transform)GameObject.Find("Canvas").transform.Find(Settings.EditorPath_VisuChutier)).gameObject.SetActive(true);
			((Transform)GameObject.Find("Canvas").transform.Find(Settings.EditorPath_VisuSequence)).gameObject.SetActive(false);
			break;


		}
	}

	public static void UnloadVideoOnLecteurVideoChutier()
	{
		mLecteurVideoChutier.UnLoad();
	}

	public static void LoadVideoOnLecteurVideoChutier(string path)
	{
		FileExplorer.ClearFileInfo();
		SetLecteurVideoMode(eLecteurVideoMode.Echantillon);
		mLecteurVideoChutier.Stop();
		// The callback fills the file info panel; when mp is null the info is still filled,
		// without media details.
		mLecteurVideoChutier.Load(path, out var url, delegate(RenderHeads.Media.AVProVideo.MediaPlayer mp)
		{
		    FileInfo info = new FileInfo(path);
			if (info != null)
			{
				if (mp != null)
				{
					FileExplorer.UpdateFileInfo(mp, Path.GetFileName(path), info.Length);
				}
				else
				{
					FileExplorer.UpdateFileInfo((RenderHeads.Media.AVProVideo.MediaPlayer)null , Path.GetFileName(path), info.Length);
				}
		    }

		    if (mp != null)
		    {
		        float numerator = mp.Info.GetVideoWidth();
		        float denominator = mp.Info.GetVideoHeight();
		        // Ratio is width over height, e.g. 1920/1080 ≈ 1.78; a zero height skips the
		        // update and avoids a division by zero.
		        if (denominator > 0f)
		        {
		            mLecteurVideoChutier.SetVideoRatio(numerator / denominator);
		        }
		    }


        });
	}

	public static void LoadAudioOnLecteurVideoChutier(string path)
	{
		SetLecteurVideoMode(eLecteurVideoMode.Echantillon);
		mLecteurVideoChutier.LoadAudio(path, delegate(RenderHeads.Media.AVProVideo.MediaPlayer mp)
		{
		    FileInfo info = new FileInfo(path);
		    // Info is updated only when the player and the file info are both available.
		    if ((info != null) && (mp != null))
		    {
			    FileExplorer.UpdateFileInfo(mp, Path.GetFileName(path), info.Length);
		    }
        });
    }

	public static void LoadImageOnLecteurVideoChutier(string path)
	{
	    SetLecteurVideoMode(eLecteurVideoMode.Echantillon);
		mLecteurVideoChutier.LoadImage(path, delegate (Texture2D tex)
		{ 
		    FileInfo info = new FileInfo(path);
		    if ((info != null) && (tex != null))
		    {
			    FileExplorer.UpdateFileInfo(tex, Path.GetFileName(path), info.Length);
		    }
        });
	}
	/// <summary>
	/// For files that cannot be previewed, the player is stopped, the file name, size and type are
	/// shown, and a placeholder texture is loaded from Resources.
	/// </summary>
	public static void LoadGenericFileOnLecteurVideoChutier(string path, eFileType fileType)
	{
	    SetLecteurVideoMode(eLecteurVideoMode.Echantillon);
		mLecteurVideoChutier.Stop();
		FileInfo info = new FileInfo(path);
		if (info != null)
		{
			FileExplorer.UpdateFileInfo(Path.GetFileName(path), info.Length, fileType);
		}

		Texture2D t = Resources.Load<Texture2D>("Textures/NewUI2017/chutier_preview_file");
		mLecteurVideoChutier.LoadImage(t,null);
	}

	public static bool IsObjectPointed(out RaycastHit hit)
	{
		float distance = 50000;
		// Casts through the viewport centre (0.5, 0.5) of the main camera, up to 50000 units; on a
		// miss hit is reset to its default value.
		Ray r = mCam.ViewportPointToRay( new Vector3(0.5f, 0.5f, 0));
		if(Physics.Raycast(r.origin,r.direction , out hit , distance ))
		{
			return true;
		}
		else
		{
			hit= new RaycastHit();
			return false;
		}
	}
	public static bool IsObjectPointed(out RaycastHit hit , string layer)
	{
		float distance = 50000;
		// The mask selects only the named layer, e.g. layer index 8 gives 1 << 8 = 256.
		int layerMask = 1 << LayerMask.NameToLayer(layer);
		Ray r = mCam.ViewportPointToRay( new Vector3(0.5f, 0.5f, 0));

		if(Physics.Raycast(r.origin,r.direction , out hit ,distance, layerMask))
		{
			return true;
		}
		else
		{
			hit= new RaycastHit();
			return false;
		}
	}
	/// <summary>
	/// Returns true as soon as one of the eight checked windows reports open.
	/// </summary>
	public static bool AWindowIsOpen()
	{
		if(WindowAbout.IsOpen())
		{
			return true;
		}

	    if (WindowExport.IsOpen())
	    {
	        return true;
	    }

	    if (WindowLoginEditeur.IsOpen())
	    {
	        return true;
	    }

	    if (WindowParametres.IsOpen())
	    {
	        return true;
	    }

	    if (WindowUploadFile.IsOpen() )
	    {
	        return true;
	    }

	    if (WindowSequenceSettings.IsOpen())
	    {
	        return true;
	    }

        if (WindowApplicationSettings.IsOpen())
        {
            return true;
        }
        if (WindowProjects.IsOpen())
        {
            return true;
        }
        return false;
	}

	public static void DrawGui()
	{
        if (showRequest)
        {
            // Window IDs 0 and 1 must differ for IMGUI to keep the two windows apart.
            windowRect_Request = GUI.Window(0, windowRect_Request, DoMyWindow_Request, "Request");
        }


        if (showRequestUnet)
        {
            windowRect_RequestUnet = GUI.Window(1, windowRect_RequestUnet, DoMyWindow_RequestUnet, "Request Unet");
        }
    }

    static void DoMyWindow_Request(int windowID)
    {
        RequestManager.DoGUI_Request(  );
        // A drag area larger than any window makes the whole window draggable.
        GUI.DragWindow(new Rect(0, 0, 10000, 10000));
    }
    static void DoMyWindow_RequestUnet(int windowID)
    {
        RequestManagerUNet.DoGUI_RequestUnet(  );
        GUI.DragWindow(new Rect(0, 0, 10000, 10000));
    }
    public static void SetState(eState st)
	{
	    // Re-entering the current state is refused with a warning, so exit/enter hooks never run
	    // for a no-op change.
	    if (mState == st)
	    {
	        Debug.LogWarning("SetState avec meme state: " + st);
	        return;
	    }

	    Debug.Log("SetState : "+st);
		// Order: exit hook on the old state, enter hook on the new one, then assignment and timer
		// reset.
		OnExitState(mState);
		OnEnterState(st);

		mState = st;

		mElapsedTime = 0;
	}
	public static void OnExitState(eState exitedState)
	{

		switch(exitedState)
		{
		case eState.Nothing:
		break;
		default:
		break;
		}

	}

	public static void OnEnterState(eState enteredState)
	{
		switch(enteredState)
		{
		case eState.Nothing:

		break;
		default:
		break;
		}
	}

	public static eState GetState()
	{
	    return mState;
	}

	public static void SetMode(eMode m , bool force = false )
	{
		// Without force, asking for the current mode is a no-op.
		if(mMode==m && !force)
		{
			return;
		}

		MainLogicBase.SetMode(m);

		UI.UpdateButtonModeByCurrentMode();
		// Each mode change clears clip selection and closes open tags.
		UnSelectAllClips();

		InteractionsManager.CloseAllTags();

		switch(mMode)
		{
		// Editor mode turns interaction raycasts off; every other mode enables them as the player
		// would see them.
		case eMode.Editor:
		InteractionsManager.EnableRaycastOnAllInteractions(false);
		break;

		default:
			InteractionsManager.EnableRaycastOnAllInteractionsForSimulPlayer();
		break;
		}






	}
	public static void SwitchMode()
	{
		// Any mode other than Editor switches to Editor.
		SetMode((MainLogicBase.GetMode() == eMode.Editor)?eMode.EditorSimulatePlayer:eMode.Editor);
	}


	//
	// Gestion des s selectiontions
	//

	public static void SelectClip(ClipItem it)
	{
		// Null is rejected with an error; UnSelectClip is meant for deselection.
		if(it==null)
		{
			Debug.LogError("On ne peut appeller SelectClip avec NULL !!! Utiliser UnselectClip pour deselectionner.");
			return;
		}
		// Already-selected clips return early, so OnSelectClip is not raised twice.
		if(IsSelectedClip(it))
		{
			return;
		}

		it.SetSelectedState(true);

		EventsManagerEditeur.OnSelectClip(it);
	}
	public static void UnSelectClip(ClipItem it)
	{
		if(IsSelectedClip(it))
		{
			it.SetSelectedState(false);

			EventsManagerEditeur.OnUnSelectClip(it);
		}
	}
	public static void UnSelectAllClips()
	{
		SelectionManager.UnSelectAllOfType (eSelectionItemType.Clip);
	}
	public static bool IsSelectedClip(ClipItem it)
	{
		// Linear scan of SelectionManager.mList; only Clip entries are compared, through their
		// ClipItemBehavior's mClipItem.
		foreach (SelectableItem sele in  SelectionManager.mList)
		{
			if(sele.type==eSelectionItemType.Clip)
			{
				ClipItem cmp = sele.gameObject.GetComponent<ClipItemBehavior>().mClipItem;
				if(cmp==it)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static List<ClipItem> BuildSelectedClipList()
	{
		// Built fresh on each call, in the order of SelectionManager.mList.
		List<ClipItem> arrSelectedClip = new List<ClipItem>();
		foreach (SelectableItem sele in  SelectionManager.mList)
		{
			if(sele.type==eSelectionItemType.Clip)
			{
				ClipItem it = sele.gameObject.GetComponent<ClipItemBehavior>().mClipItem;
				arrSelectedClip.Add(it);
			}
		}
		return arrSelectedClip;
	}


	public static bool IsFullScreen()
	{
        return mFullScreenModeStarted;
    }
	public static void StartFullScreen()
	{
	    // The flag makes repeated calls no-ops; it is set only after reparenting and redraw are
	    // done.
	    if (mFullScreenModeStarted)
	    {
	        return;
	    }

	    GameObject planeVideoReader = ((Transform)GameObject.Find("Canvas").transform.Find(Settings.EditorPath_VisuSequence + "Root/Image/VideoReader")).gameObject;
		GameObject canvas=UnityEngine.GameObject.Find("Canvas");
		GameObject maxiSequence =  ((Transform)canvas.transform.Find ("PlaceForMaximisedSequence")).gameObject;
		maxiSequence.SetActive (true);
		RectTransform rT=planeVideoReader.GetComponent<RectTransform>();
		planeVideoReader.transform.SetParent (maxiSequence.transform);
		UITools.SetPosition(planeVideoReader,0,0);

		// Zero offsets stretch the reader to fill the maximised panel.
		rT.offsetMin= new Vector2(0,0);
		rT.offsetMax= new Vector2(0,0);

		// Ratio and overlays are recomputed because tags, text zones and shapes depend on the
		// reader's new rect.
		mTimeLine.lecteurVideoTimeline.SetVideoRatio(Settings.VideoRatio);
        mTimeLine.lecteurVideoTimeline.UpdateAllPlaneUI();

        TagsManager.UpdateTagsUIFactor();
		TextZoneClipManager.Redraw();
        ShapeManager.Redraw();

        mTimeLine.UpdateCurseurPositionVideoPreview();

        mFullScreenModeStarted = true;
	}

	public static void StopFullScreen()
	{
	    if (!mFullScreenModeStarted)
	    {
	        return;
	    }

	    // GameObject.Find needs the reader to be active under the maximised panel, which
	    // StartFullScreen ensures.
	    GameObject planeVideoReader = GameObject.Find("Canvas/PlaceForMaximisedSequence/VideoReader");
        GameObject noMaxSeq = ((Transform)GameObject.Find("Canvas").transform.Find(Settings.EditorPath_VisuSequence + "Root/Image")).gameObject;
        GameObject maxSeq = ((Transform)planeVideoReader.transform.parent).gameObject;
		maxSeq.SetActive (false);
		RectTransform rT=planeVideoReader.GetComponent<RectTransform>();
		planeVideoReader.transform.SetParent (noMaxSeq.transform);
		UITools.SetPosition(planeVideoReader,0,0);

		// Restores the normal inset: 4 px left, bottom and right, 43.5 px from the top.
		rT.offsetMin= new Vector2(4,4);
		rT.offsetMax= new Vector2(-4,-43.5f);

        mTimeLine.UpdateCurseurPositionVideoPreview();

        mTimeLine.lecteurVideoTimeline.SetVideoRatio (Settings.VideoRatio);
		mTimeLine.lecteurVideoTimeline.UpdateAllPlaneUI();

		TagsManager.UpdateTagsUIFactor();

		TextZoneClipManager.Redraw();
        ShapeManager.Redraw();

        mFullScreenModeStarted = false;
    }
}
}
