/*
 * Shows a list of export items for the current sequence. The component's first instance stores
 * itself in the static mBase on Start; later instances log an error and stay inactive, and every
 * static method needs that Start to have run. Open warns when no user is connected, then either
 * keeps the list and shows the Export button, or clears it, adds one item for the current sequence
 * and hides the button. AddExportCurrentSequence checks that the sequence is saved and the
 * timeline coherent, and drops any export already registered for the same path. Before deleting an
 * existing export folder it asks, then adds a prefab item to the list and registers it with
 * ExportsManager.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using WindowsSystem;

using MimeVex;







namespace DaldeVio
{
    public class WindowExport : Window
    {
	private static GameObject ButtonFermer;
	private static GameObject ButtonAddExport;
	public static GameObject mContent;
	private static GameObject mButtonAddExport;
	/// <summary>
	/// Set by Open and read only there, to pick between keeping the list and rebuilding it.
	/// </summary>
	private static bool mOpenButNoAddCurrentItem;

	

		private static Window mBase = null;


        void Start()
        {
            if (mBase != null)
            {
                UnityEngine.Debug.LogError("Il ne peut y avoir plusieurs instantiations d'un meme menu ! This windows will be ignored");
                return;
            }
            base.Start();
            mBase = this;
	
			Init ();
		}


	void Update()
	{
	    base.Update();
	}



		/// <summary>
		/// ButtonFermer doubles as the done flag, so listeners are registered once even though Open
		/// calls this on every open.
		/// </summary>
		public static void Init()
		{
		    if (ButtonFermer != null) return;
			ButtonFermer = mBase.mRoot.transform.Find("Window/BarreDown/Button_CANCEL").gameObject;
			ButtonAddExport = mBase.mRoot.transform.Find("Window/BarreDown/Button_EXPORT").gameObject;
		


			ButtonFermer.GetComponent<Button>().onClick.AddListener(() =>
			{
				Close();
			});

			mContent = mBase.mRoot.transform.Find("Window/Part2/Scroll View/Viewport/Content").gameObject;



			// Holding left Ctrl while clicking only generates the FFmpeg command line instead of
			// running it.
			ButtonAddExport.GetComponent<Button>().onClick.AddListener(() =>
			{
				// ctrl+Clic for FFMpeg generation mode
				bool generateFfmpegCommandLineButNotExecute = Input.GetKey(KeyCode.LeftControl);

                AddExportCurrentSequence(generateFfmpegCommandLineButNotExecute);
			});



			// delete all child container
			while (mContent.transform.childCount > 0)
			{
				GameObject em = mContent.transform.GetChild(0).gameObject;
				GameObject.DestroyImmediate(em);
			}
		}



        public static void AddExportCurrentSequence(bool generateFfmpegCommandLineButNotExecute)
        {
#region CHECK
            // An unsaved sequence has no name for the export folder, so nothing is added.
            if (SequenceManager.SequenceIsNamed() == false)
            {
                WindowDialog.Open(WindowDialog.eType.LaSequenceDoitEtreSauvegardee, null);
                return;
            }
            string exportPath = Settings.ExportPath + "/" + SequenceManager.GetSequenceName();
            
            if (MainLogicEditeur.mTimeLine.IsCoherent() == false)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_031"));

                return;
            }
            
            nsExportManager.ExportItem ite;
            // An export already registered for the same folder is removed from the manager before
            // a new one is added.
            if (ExportsManager.SequenceExprtAlreadyExist(exportPath, out ite))
            {
                ite.GetCurrentContenu();
                ExportsManager.DeleteExport(ite);
            }


            // The overwrite dialog is asynchronous, so this call returns at once and the item is
            // added only from the OK callback, after the folder is deleted. If deletion fails, an
            // error is shown and nothing is added.
            if (Directory.Exists(exportPath))
            {
                WindowDialog.Open(WindowDialog.eType.EcraserExport, delegate(DialogBox.eResponse rep2, object[] parametres2) 
                {
                    switch (rep2)
                    {
                    case DialogBox.eResponse.OK:
                    {
                        try
                        {
                            Directory.Delete(exportPath, true);
                        }
                        catch (Exception)
                        {
                            DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_002") + ":\n" + exportPath);
                            return;
                        }
                        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ExportItem"));
                        go.SetActive(true);
                        go.transform.SetParent(mContent.transform);
                        go.transform.SetSiblingIndex(go.transform.childCount - 2);
                        UITools.ResetScale(go);

                        nsExportManager.ExportItem it = ExportsManager.AddExport(go.GetComponent<ExportItemUI>(), 
                            SequenceManager.GetTitre(), SequenceManager.GetSequenceName(),
                            exportPath, generateFfmpegCommandLineButNotExecute, 
                            SequenceManager.mLanguage,
                            ProjectManager.GetCurrentProject().titre);
                        
                        break;
                    }
                    case DialogBox.eResponse.CANCEL:
                        return;
                    }
                });
                return;
            }
#endregion
            {
                // No existing folder: the item is added right away.
                GameObject go = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ExportItem"));
                go.SetActive(true);
                go.transform.SetParent(mContent.transform);
                go.transform.SetSiblingIndex(go.transform.childCount - 2);
                UITools.ResetScale(go);

                nsExportManager.ExportItem it = ExportsManager.AddExport(go.GetComponent<ExportItemUI>(), 
                    SequenceManager.GetTitre(), SequenceManager.GetSequenceName(),
                    exportPath, generateFfmpegCommandLineButNotExecute, 
                    SequenceManager.mLanguage,
                    ProjectManager.GetCurrentProject().titre);
                
            }
        }



		public static void Reset()
		{
		}




	    public static bool IsOpen()
	    {
	        return mBase.IsOpen();
	    }


	    public static void Open(Action cb, bool openButNoAddCurrentItem = false)
	    {
			// signal for init or not
			mOpenButNoAddCurrentItem = openButNoAddCurrentItem;

	        Init();
	        
			// CHECK USER CONNECTION
	        if (SessionManager.IsUserConnected() == false)
	        {
	            DialogBox.Open(DialogBox.eType.MessageOkCancel, DialogBox.eInfoType.Information, delegate(DialogBox.eResponse rep2, object[] parametres2)
	            {
	                switch (rep2)
	                {
	                case DialogBox.eResponse.OK:
	                    break;
	                case DialogBox.eResponse.CANCEL:
	                    Close();
	                    return;
	                }
	            }, Localisation.GetString("Dialog_MSG_024"));
	        }


			if (mOpenButNoAddCurrentItem)
			{
				// not add current item
				// show button
				// dont delete previous items
				ButtonAddExport.SetActive(true);
			}
			else
			{
				// delete previous items
				while (mContent.transform.childCount > 0)
				{
					GameObject em = mContent.transform.GetChild(0).gameObject;
					GameObject.DestroyImmediate(em);
				}
				// else add current item
				AddExportCurrentSequence(false);
				// hide button
				ButtonAddExport.SetActive(false);
			}

	        
	        mBase.Open(cb,0.3f);
	    }

	    public static void Close(Action cb = null)
	    {
	        mBase.Close(cb, 0.3f);
        }

	    public static void Show(bool show)
	    {
	        mBase.Show(show);
	    }

    }
}
