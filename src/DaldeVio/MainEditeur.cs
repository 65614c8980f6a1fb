/*
 * Boots the editor and drives it each frame. Start initializes the static managers one after
 * another, Update calls each manager's Process in a fixed sequence, and OnGUI draws
 * MainLogicEditeur's request windows. When dispDebug is set, OnGUI also draws a panel of test
 * buttons: maximise or minimise the video reader, screenshots, dialogs and localisation debug
 * mode. Errors, exceptions and failed asserts logged anywhere are also forwarded to GA.
 */
using UnityEngine;
using System;

using DaldeVio;
using MimeVex;
using Data;
using DaldeVio.nsVideoLine;
using DaldeVio.nsSelectionManager;
using UnityEngine.Networking;

namespace DaldeVio
{
public class MainEditeur : MonoBehaviour
{
	public bool dispDebug = true;
	/// <summary>
	/// Runs once at scene start. Localisation.ReadLanguage runs before UI.Init and
	/// UI.UpdateLocalisationsInUI so the first UI text is localised, and ReApplyLanguage runs again
	/// after the later managers are initialized.
	/// </summary>
	void Start()
	{
        CacheSystem.Cache.Init();
        UndoManager.Init();

		MimeVex.Settings.Init();

		DebugLogManager.Init();

		Localisation.ReadLanguage();
		LogManager.Init(new Vector2(1280,720),50);

		DialogBox.Init(UnityEngine.GameObject.Find("Canvas"),100);

		RequestManager.Init();
        SkinManager.Init();
        UI.Init();
		UI.UpdateLocalisationsInUI();

		// Receives this GameObject, which it passes on to MainLogicBase.Init.
		MainLogicEditeur.Init(this.gameObject);
		TagsManager.Init();

        InteractionsManager.Init();
		TextZoneClipManager.Init();
        MarkerManager.Init();
		ShapeManager.Init();

		SequenceManager.Init();
		ExportsManager.Init();

		CategoriesManager.Init();

		LogManager.Log(eLogCat.ContentsManager+"","test",true);

		Localisation.ReApplyLanguage();
		ContextualMenuManager.Init ();
        TooltipsManager.Init();

        FileBrowserManager.Init(GameObject.Find("Canvas"));

        SessionManager.Init();
        DragManager.Init();
		LayoutManager.Init();
        SelectionManager.Init();
        ProjectManager.Init();

		GA.OnEvent_Start ();

		// The handler is added once in Start and forwards only Assert, Exception and Error
		// entries, with their stack traces; Log and Warning messages are ignored.
		Application.logMessageReceived += delegate(string logString, string stackTrace, LogType type)
		{
			if(type==LogType.Assert || type==LogType.Exception || type==LogType.Error)
			{
				GA.OnEvent_Log (logString , stackTrace,type);
			}
		};
    }

	// Update is called once per frame
	void Update ()
    {
		// Shift+Escape pauses play only inside the Unity editor. The same Escape press also
		// reaches MainLogicEditeur.Process, which leaves fullscreen if it is active.
		if(Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Escape) && Application.isEditor)
		{
			Debug.Break();
		}

		// Managers are pumped in this order every frame, so within one frame later managers see
		// the changes made by earlier ones.
		DebugLogManager.Process();
		LogManager.Process();
		MainLogicEditeur.Process();
		SequenceManager.Process();
		DialogBox.Process();
		RequestManager.Process();
        ExportsManager.Process();
        UndoManager.Process();

        DragManager.Process();
        LayoutManager.Process();

        UI.Process();
        SelectionManager.Process();

        WindowEditTagCiblesOnVideo.Process();
        ContextualMenuManager.Process();
		TooltipsManager.Process ();
        FileBrowserManager.Process();
        ProjectManager.Process();

    }

    void OnApplicationQuit()
    {
        DebugLogManager.OnQuit();
    }
    void OnGUI()
	{
		MainLogicEditeur.DrawGui();

		// OnGUI can run several times per frame; GUILayout.Button returns true only on the event
		// that completes a click.
		if(dispDebug)
		{

            if (GUILayout.Button("SEND MAIL"))
            {
                DebugLogManager.SendMail3("sender@mail.example", "contact@studio.example", "tester");
            }

            if (GUILayout.Button("test dialog"))
			{
				DialogBox.Open(DialogBox.eType.SelectPng, delegate(DialogBox.eResponse rep, object[] parametres)
				{            
					switch (rep)
					{
						case DialogBox.eResponse.OK:
						// A null parametres array gives an empty string; otherwise its first
						// element is cast to string.
						string t2 = (parametres != null) ? (string)parametres[0] : string.Empty;
						Debug.Log (t2);
						break;

						case DialogBox.eResponse.CANCEL:
						break;
					}
				});
			}
			if (GUILayout.Button("Screenshot"))
			{
				MainLogicEditeur.mTimeLine.lecteurVideoTimeline.Screenshot();
			}
		    if (GUILayout.Button("Hide el vid"))
			{
				MainLogicEditeur.mTimeLine.lecteurVideoTimeline.HideAllExceptVideo();
				// Expects TagsManager.mTagList to hold at least one tag. The screenshot is taken
				// only when the 0.1 s JustCount effect reports its End frame, and the hidden
				// elements are restored right after it.
				Tag t = TagsManager.mTagList[0];
				t.SeekToTagPosition(null);
			    GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount,0.1f,EffectBase.eAmortissement.Linear,delegate(float progress,float value,float previousProgress,EffectBase.eFrameType type) 
				{
					if(type==EffectBase.eFrameType.End)
					{
						MainLogicEditeur.mTimeLine.lecteurVideoTimeline.Screenshot();
						MainLogicEditeur.mTimeLine.lecteurVideoTimeline.RestaureFromHideAllExceptVideo();
					}
					return true;
				});

			}
			if (GUILayout.Button("restaure"))
			{
				MainLogicEditeur.mTimeLine.lecteurVideoTimeline.RestaureFromHideAllExceptVideo();
			}
			if (GUILayout.Button("Maximise"))
			{
				GameObject planeVideoReader = GameObject.Find ("Canvas/VisuSequence/Root/Image/VideoReader");
				GameObject canvas=UnityEngine.GameObject.Find("Canvas");
				// Reparents the VideoReader into PlaceForMaximisedSequence with zero offsets so it
				// fills that panel, then reapplies the ratio and redraws tags, text zones and
				// shapes for the new size. Unlike MainLogicEditeur.StartFullScreen, it leaves the
				// fullscreen flag unchanged.
				GameObject maxiSequence =  ((Transform)canvas.transform.Find ("PlaceForMaximisedSequence")).gameObject;
				maxiSequence.SetActive (true);
				RectTransform rT=planeVideoReader.GetComponent<RectTransform>();
				planeVideoReader.transform.SetParent (maxiSequence.transform);
				UITools.SetPosition(planeVideoReader,0,0);
				rT.offsetMin= new Vector2(0,0);
				rT.offsetMax= new Vector2(0,0);

				MainLogicEditeur.mTimeLine.lecteurVideoTimeline.SetVideoRatio (Settings.VideoRatio);
				TagsManager.UpdateTagsUIFactor();
				TextZoneClipManager.Redraw();
				ShapeManager.Redraw ();

			}
			if (GUILayout.Button("Minimise"))
			{
				// GameObject.Find only returns active objects, so this lookup succeeds only while
				// the reader sits under the active maximised panel.
				GameObject planeVideoReader = GameObject.Find ("Canvas/PlaceForMaximisedSequence/VideoReader");
				GameObject NonMaximisedSequence=GameObject.Find ("Canvas/VisuSequence/Root/Image");
				GameObject maxiSequence = ((Transform)planeVideoReader.transform.parent).gameObject;
				maxiSequence.SetActive (false);
				RectTransform rT=planeVideoReader.GetComponent<RectTransform>();
				planeVideoReader.transform.SetParent (NonMaximisedSequence.transform);
				UITools.SetPosition(planeVideoReader,0,0);

				// Restores the inset: 4 px from the left, bottom and right, and 43.5 px from the
				// top of the parent.
				rT.offsetMin= new Vector2(4,4);
				rT.offsetMax= new Vector2(-4,-43.5f);
	
				MainLogicEditeur.mTimeLine.lecteurVideoTimeline.SetVideoRatio (Settings.VideoRatio);
				TagsManager.UpdateTagsUIFactor();
				TextZoneClipManager.Redraw();
				ShapeManager.Redraw ();
			}
			if (GUILayout.Button("Localisation Debug mode = "+Settings.mLocalisationDebugMode))
			{
				Settings.mLocalisationDebugMode = !Settings.mLocalisationDebugMode;
			}
			if (GUILayout.Button("tag"))
			{

				GameObject myButton = SkinManager.BuildTag(UnityEngine.GameObject.Find("Canvas"));
				myButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate()
				{
						Debug.Log("oooooooooooooooooooooo");

				});
			}
		}
	}

	/// <summary>
	/// Forwards the string to Webservice's test routines.
	/// </summary>
	public void TestCrypt(string str)
	{
		Webservice.TestCrypt(str);
	}

	public void TestDeCrypt(string str)
	{
		Webservice.TestDeCrypt(str);

	}
	public void TestDeCrypt1(string str)
	{
		Debug.LogError("TEST");

	}
}
}
