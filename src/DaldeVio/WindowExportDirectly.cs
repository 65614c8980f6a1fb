/*
 * Exports the current sequence and then uploads it, using a single ExportItemUI at Window/Part2
 * rather than a list. As in the export list window, the first instance stores itself in mBase on
 * Start. Open checks that the sequence is saved, the timeline coherent and a user connected; each
 * failure shows a dialog, closes and returns. When the export folder exists, it asks before
 * deleting it and builds from the dialog's OK callback, otherwise it builds at once. In both cases
 * the window opens straight away.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using WindowsSystem;
using System.IO;

using MimeVex;






namespace DaldeVio
{
	public class WindowExportDirectly :  WindowsSystem.Window
	{


		private static float mPercentSize = 0.95f;


		private static WindowsSystem.Window mBase;
		private static GameObject ButtonFermer;

	    void Start()
	    {
	        if (mBase != null)
	        {
	            Debug.LogError("Il ne peut y avoir plusieurs instantiations d'un meme menu ! This windows will be ignored");
	            return;
	        }
	        base.Start();
	        mBase = this;

	        Init();
	    }


	    void Update()
	    {
	        base.Update();
	    }



		public static void Init()
		{
		    // ButtonFermer doubles as the done flag so the close listener is added once.
		    if (ButtonFermer != null) return;
			ButtonFermer = mBase.mRoot.transform.Find("Window/BarreDown/Button_CANCEL").gameObject;
		    
			ButtonFermer.GetComponent<Button>().onClick.AddListener(() =>
			{
				Close();
			});
		}


		public static void Reset()
		{
		}


	    public static bool IsOpen()
	    {
	        return mBase.IsOpen();
	    }


	    public static void Open(Action cb)
	    {
	        Init();
			
			if (SequenceManager.SequenceIsNamed() == false)
			{
			    WindowDialog.Open(WindowDialog.eType.LaSequenceDoitEtreSauvegardee, null);
			    Close();
			    return;
			}
			string exportPath = Settings.ExportPath + "/" + SequenceManager.GetSequenceName();

			if (MainLogicEditeur.mTimeLine.IsCoherent() == false)
			{
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_031"));
				Close();
				return;
			}

			if (SessionManager.IsUserConnected() == false)
			{
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_017"));
				Close();
				return;
			}


			// The dialog is asynchronous: Open goes on to open the window, and Cancel closes it
			// again later.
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
						catch (Exception )
						{
							DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_002") + ":\n" + exportPath);
							return;
						}
                        BuildItemAndExportUpload(exportPath);
                        break;
					}
					case DialogBox.eResponse.CANCEL:
						Close();
						return;
					}
				});
			}
				else
				{
                    BuildItemAndExportUpload(exportPath);
				}

			mBase.Open(cb,0.3f);
		}



		public static void BuildItemAndExportUpload(string path)
		{
            ExportItemUI emc = mBase.mRoot.transform.Find("Window/Part2").GetComponent<ExportItemUI>();
            
            nsExportManager.ExportItem newIt = ExportsManager.AddExport(emc,
                SequenceManager.GetTitre(), SequenceManager.GetSequenceName(),
                path, false,
                SequenceManager.mLanguage,
                ProjectManager.GetCurrentProject().titre);

            // Upload starts only when the export reports success, in the same VideoAndFvo mode;
            // the upload result is not used here.
            newIt.StartManualExportVideo(nsExportManager.ExportItem.eMode.VideoAndFvo, delegate(bool res, string desc) 
            {
                if (res)
                    newIt.StartManualUploadVideo(nsExportManager.ExportItem.eMode.VideoAndFvo, 
                    delegate (bool res2, string desc2) 
                    {
                    }
                );
			});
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
