/*
 * Shows a project settings window whose only field is the project title. Open stores a close
 * callback and calls Init with the project; Init fills the field and reattaches the listeners.
 * When an edit ends, the title is written to the project, its settings file is saved and the top
 * menu bar is updated. The OK button closes the window only when the title is non-empty, and Close
 * then runs the stored callback.
 */
using UnityEngine;
using DaldeVio;
using UnityEngine.UI;
using System;

public class WindowProjectSettings : WindowsSystem.Window
{
	static private WindowsSystem.Window mBase;
	//--------------------------------------------
	const float mPercentSize = 0.95f;
    //--------------------------------------------
	static private GameObject ButtonFermer;
	static private GameObject ButtonValider;

	//--------------------------------------------
	// system
	//--------------------------------------------
	void Start ()
	{
		if(mBase != null)
		{
			Debug.LogError("Il ne peut y avoir plusieurs instantiations d'un meme menu ! This windows will be ignored");
			return;
		}
		base.Start();
		mBase = this;
	}
	void Update () 
	{
		base.Update();
	}

	/// <summary>
	/// Set by each Open and invoked after the window finishes closing; it keeps its value between
	/// openings.
	/// </summary>
	static private System.Action mCbOnClose = null;

	public static void Init ( ProjectItem prj = null ) 
	{
		ButtonFermer = mBase.mRoot.transform.Find("Window/Down/buttons/Button_OK").gameObject;

		var textField = mBase.mRoot.transform.Find("Window/Middle/line_Contenu/InputField").gameObject;

		textField.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
		textField.GetComponent<InputField>().onEndEdit.RemoveAllListeners();
		
		// With prj null, the field keeps whatever text it had before.
		if (prj != null)
		{
			textField.GetComponent<InputField>().text = prj.titre;
		}
		textField.GetComponent<InputField> ().onEndEdit.AddListener (delegate(string str) 
		{
			prj.titre = str;
			prj.SaveSettingsFile();
			MenubarTop.SetProjectText(prj.titre);
		});
		textField.GetComponent<InputField> ().onValueChanged.AddListener (delegate(string str) 
		{
			//remove spaces
			int removeCount = 0;
			while (str.Length > 0 && str[0]==' ')
			{
				str = str.Substring(1);
				removeCount++;
			}
			if ( removeCount > 0 )
			{
				textField.GetComponent<InputField>().text = str;
			}
		});


		ButtonFermer.GetComponent<Button>().onClick.RemoveAllListeners();
		ButtonFermer.GetComponent<Button>().onClick.AddListener (delegate() 
		{
			// An empty title blocks closing. Leading spaces are already stripped by the handler
			// above, so a title made only of spaces counts as empty.
			if (textField.GetComponent<InputField> ().text.Length > 0)
			{
				Close();
			}
		});
	}

	public static void Reset () 
	{
	}

	//--------------------------------------------
	static public bool IsOpen() { return mBase.IsOpen(); }
	static public void Open(DaldeVio.ProjectItem prj, System.Action cb, System.Action cbOnClose)
	{
		mCbOnClose = cbOnClose;
		Init(prj);
		mBase.Open(cb, 0.3f);
	}
	static public void Close( System.Action cb = null )
	{
		mBase.Close(delegate()
		{
			if ( mCbOnClose != null )
			{
				mCbOnClose();
			}
		}, 0.3f);
	}
	static public void Show(bool show ) { mBase.Show(show); }
}
