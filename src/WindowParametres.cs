/*
 * Drives a single parameters window through static members: the first instance to start becomes
 * mBase, and each Open wires the data path field, the GOP field, the language dropdown and the two
 * buttons before showing the window. The Validate button reads both fields and writes them to
 * MimeVex.Settings only after the user confirms, then closes the window and quits the application.
 * A language change is applied at once through Localisation and the dropdown is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DaldeVio;
using System.IO;

public class WindowParametres : WindowsSystem.Window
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
		// Only the first instance is kept; a later one logs an error and returns before
		// base.Start, so it is never initialised.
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

	public static void Init () 
	{
		// Init dereferences mBase, so it needs an instance whose Start has already run.
		ButtonFermer = mBase.mRoot.transform.Find("Window/Down/buttons/Button_Close").gameObject;
		ButtonValider = mBase.mRoot.transform.Find("Window/Down/buttons/Button_Valider").gameObject;

		var textField = mBase.mRoot.transform.Find("Window/Middle/line_DataPath/InputField").gameObject;

		textField.GetComponent<InputField>().onEndEdit.RemoveAllListeners();
		textField.GetComponent<InputField>().text = MimeVex.Settings.UserDataPath;
		textField.GetComponent<InputField> ().onEndEdit.AddListener (delegate(string str) 
		{
		});
		textField.GetComponent<InputField> ().onValueChanged.AddListener (delegate(string str) 
		{
			//remove spaces
			int removeCount = 0;
			// Only leading spaces are stripped; for "  abc" removeCount is 2 and the field is set
			// to "abc".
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

		textField = mBase.mRoot.transform.Find("Window/Middle/line_GOP/InputField").gameObject;

		textField.GetComponent<InputField>().onEndEdit.RemoveAllListeners();
		// Appending string.Empty turns the integer setting into text for the field.
		textField.GetComponent<InputField>().text = MimeVex.Settings.UserVideoExportFfmpegGopSize + string.Empty;
		textField.GetComponent<InputField> ().onEndEdit.AddListener (delegate(string str) 
		{
		});
		textField.GetComponent<InputField> ().onValueChanged.AddListener (delegate(string str) 
		{
		});


		ButtonFermer.GetComponent<Button>().onClick.RemoveAllListeners();
		ButtonFermer.GetComponent<Button>().onClick.AddListener (delegate() 
		{
			Close();
		});
		ButtonValider.GetComponent<Button>().onClick.RemoveAllListeners();
		ButtonValider.GetComponent<Button>().onClick.AddListener (delegate() 
		{
			var path = mBase.mRoot.transform.Find("Window/Middle/line_DataPath/InputField").GetComponent<InputField>().text;
			int gop = 20;
			// Unparseable text falls back to 20, so "abc" gives 20 while "30" gives 30.
			if (!int.TryParse(mBase.mRoot.transform.Find("Window/Middle/line_GOP/InputField").GetComponent<InputField>().text, out gop))
			{
				gop = 20;
			}
			// Nothing is saved unless the path names an existing directory; otherwise only a
			// warning message is shown.
			if (Directory.Exists(path))
			{
				DialogBox.Open(DialogBox.eType.MessageOkCancel, DialogBox.eInfoType.Warning, delegate(DialogBox.eResponse rep2, object[] parametres2) 
				{
					switch(rep2) 
					{
						// Only OK applies the values; any other response leaves the settings
						// unchanged.
						case DialogBox.eResponse.OK:
							MimeVex.Settings.UserDataPath = path;
							MimeVex.Settings.UserVideoExportFfmpegGopSize = gop;
							Close();
							Application.Quit();
							break;
					}
				}, Localisation.GetString("Dialog_MSG_021"));
			}
			else
			{
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Warning, delegate(DialogBox.eResponse rep2, object[] parametres2) 
				{
				}, Localisation.GetString("Dialog_MSG_022"));
			}
		});

		RebuildLanguageDropdown();
	}

	public static void RebuildLanguageDropdown()
	{
		List<string> options = Localisation.GetLangList();

		var dropdown = mBase.mRoot.transform.Find("Window/Middle/line_language/Dropdown").gameObject;
		dropdown.GetComponent<Dropdown>().ClearOptions();
		dropdown.GetComponent<Dropdown>().AddOptions(options);
		// Listeners are removed before value is assigned, so restoring the current language index
		// does not trigger the handler below.
		dropdown.GetComponent<Dropdown>().onValueChanged.RemoveAllListeners(); 
		dropdown.GetComponent<Dropdown>().value = Localisation.GetLangueIndex();

		dropdown.GetComponent<Dropdown>().onValueChanged.AddListener(delegate(int val) 
		{
			// The option text, not the index, goes to SetLang, and the rebuild makes the options
			// and selection follow the new language.
			string str = dropdown.GetComponent<Dropdown>().options[val].text;
			Localisation.SetLang( str );
			RebuildLanguageDropdown();
		});
	}

	public static void Reset () 
	{
	}

	//--------------------------------------------
	static public bool IsOpen() { return mBase.IsOpen(); }
	static public void Open(System.Action cb)
	{
		// Init runs on every Open, so the fields are reloaded from the current settings each time
		// the window is shown.
		Init();
		mBase.Open(cb, 0.3f);
	}
	static public void Close( System.Action cb = null )
	{
		mBase.Close(cb, 0.3f);
	}
	static public void Show(bool show ) { mBase.Show(show); }
}
