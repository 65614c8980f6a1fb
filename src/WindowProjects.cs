/*
 * An editor window that lists saved projects and lets the user create, open, delete or reveal one.
 * The scene instance registers as mBase in Start. Init wires the new-project and cancel buttons
 * once, and UpdateDisplay rebuilds one row per project from ProjectManager. The actions that
 * switch projects close this window first and continue in the close callback.
 */
using System.Collections.Generic;
using UnityEngine;
using MimeVex;
using AldaRix;
using WindowsSystem;
using UnityEngine.UI;
using System;

public class WindowProjects :  Window
{
	private static float mPercentSize = .95f;
	private static Window mBase;
	private static GameObject ButtonNewProject;

	private static GameObject mContentLayout;
	private static string mDestPath;

	private static Action<string, string> mCallbackUpload;

	void Start () {	
		if (mBase != null)
		{
			Debug.LogError("Il ne peut y avoir plusieurs instantiations d'un meme menu ! This windows will be ignored");	
			return;
		}
		base.Start();
		
		mBase = this;
		Init();
	}
	
	// Update is called once per frame
	void Update () {	
		base.Update();
	}

	public static void Init()
	{
		if (ButtonNewProject != null) return;

		mContentLayout = mBase.mRoot.transform.Find("Window/Part2/Scroll View/Viewport/Content").gameObject;

		ButtonNewProject = mBase.mRoot.transform.Find("Window/BarreNewProject/Button_NEWPROJECT").gameObject;
		// Creating a project closes this window, then opens project settings for it. When settings
		// complete, the file explorer is refreshed.
		ButtonNewProject.GetComponent<Button>().onClick.AddListener(delegate()
		{
			DaldeVio.ProjectItem prj = DaldeVio.ProjectManager.Create();
			DaldeVio.MainLogicEditeur.mTimeLine.ShowMaskNoSequence(true);
			Close(delegate()
			{						
				WindowProjectSettings.Open(prj, null, delegate() {

					DaldeVio.nsFileExplorer.FileExplorer.UpdateAll(true);

					
				});			
			});		
		});
		mBase.mRoot.transform.Find("Window/BarreDown/Button_CANCEL").GetComponent<Button>().onClick.AddListener(delegate ()
		{
			// Cancel only closes while its button is active. UpdateDisplay hides the button when
			// there is no current project, so the list cannot be dismissed without one.
			if (mBase.mRoot.transform.Find("Window/BarreDown/Button_CANCEL").gameObject.activeSelf)
				Close();
		});

	}

	public static void Reset()
	{
	}

	/// <summary>
	/// Builds one project row. The stored ticks are turned back into a DateTime for the date label.
	/// Opening runs inside the close callback, after this window is gone. Delete and open-folder
	/// are passed straight to EventsManagerEditeur.
	/// </summary>
	public static void AddItem(DaldeVio.ProjectItem prj)
	{
		GameObject thumb = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ContentProject"));
		thumb.name = "Item";
		thumb.transform.SetParent(mContentLayout.transform);
		UITools.ResetScale(thumb);
		thumb.transform.Find("LineOfFileList/TextZone/TextTitre").GetComponent<Text>().text = prj.titre;

		DateTime theTime = new DateTime(prj.lastUsedDateTicks);

        thumb.transform.Find("LineOfFileList/Date/Text").GetComponent<Text>().text = theTime.ToString("MM/dd/yyyy hh:mm:sszzz");

		thumb.transform.Find("LineOfFileList/Button").GetComponent<Button>().onClick.AddListener(delegate ()
		{
			Close(delegate ()
			{
				DaldeVio.ProjectManager.Open(prj);
				DaldeVio.MainLogicEditeur.mTimeLine.ShowMaskNoSequence(true);
			});
			

		});
		thumb.transform.Find("LineOfFileList/Part_Buttons/ButtonSupp").GetComponent<Button>().onClick.AddListener(delegate ()
		{
			DaldeVio.EventsManagerEditeur.OnSuppProject(prj);		
		});

		thumb.transform.Find("LineOfFileList/Part_Buttons/ButtonOpenFolder").GetComponent<Button>().onClick.AddListener(delegate ()
		{
			DaldeVio.EventsManagerEditeur.OnOpenFolderProject(prj);
		});


		thumb.SetActive(true);		
		UITools.ResetScale(thumb);
	}

    /// <summary>
    /// Clears every row with DestroyImmediate so the child count falls each pass, then adds one row
    /// per project. Finally it sets Cancel's visibility from whether a current project exists.
    /// </summary>
    public static void UpdateDisplay()
    {

		while (mContentLayout.transform.childCount > 0)
		{
			GameObject.DestroyImmediate(mContentLayout.transform.GetChild(0).gameObject);
		}

		List<DaldeVio.ProjectItem> prjList = DaldeVio.ProjectManager.GetProjectList(true);
		foreach (DaldeVio.ProjectItem prj in prjList)
		{
			AddItem(prj);
		}

		mBase.mRoot.transform.Find("Window/BarreDown/Button_CANCEL").gameObject.SetActive(!(DaldeVio.ProjectManager.GetCurrentProject()==null));


	}

    public static bool IsOpen()
    {
        return mBase.IsOpen();
    }


    public static void Open()
	{
		Init();
		UpdateDisplay();
		mBase.Open(null, 0.3f);
    }

	/// <summary>
	/// Before closing, this detaches callbackOnThumbBecomeReady from every bin content, so those
	/// callbacks no longer fire once the window is gone.
	/// </summary>
	public static void Close(System.Action cb = null)
	{
		if (DaldeVio.SessionManager.mContenusChutierList != null)
			foreach (Webservice.ContenuChutierEditeur cont in DaldeVio.SessionManager.mContenusChutierList)
				cont.callbackOnThumbBecomeReady = null;

		mBase.Close(cb, 0.3f );
	}

	public static void Show(bool show)
	{
		mBase.Show(show);
	}
}
