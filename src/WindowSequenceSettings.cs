/*
 * Edits the current sequence's title, shows its file name and sets its language, working on state
 * held in SequenceManager. Open calls Init, which fills the title field, picks a file name and
 * rebuilds the language dropdown. Title edits are saved as soon as editing ends. The OK button
 * needs a non-empty title: a named sequence is saved in place, and an unnamed one is saved under
 * the displayed file name through EventsManagerEditeur. After the window closes, the file explorer
 * is told to refresh.
 */
using UnityEngine;
using DaldeVio;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class WindowSequenceSettings : WindowsSystem.Window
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

	public static void Init ( bool forceNewFilename ) 
	{
		ButtonFermer = mBase.mRoot.transform.Find("Window/Down/buttons/Button_OK").gameObject;

		var textField = mBase.mRoot.transform.Find("Window/Middle/line_Titre/InputField").gameObject;

		textField.GetComponent<InputField>().onEndEdit.RemoveAllListeners();
		{
			var titre = SequenceManager.GetTitre();
			textField.GetComponent<InputField>().text = titre != null ? titre : string.Empty;
		}
		textField.GetComponent<InputField> ().onEndEdit.AddListener (delegate(string str) 
		{
			SequenceManager.SetTitre( str );
			SequenceManager.Save();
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

		var textFilename = mBase.mRoot.transform.Find("Window/Middle/line_Filename/Text_Filename").gameObject;
		string groupTitle = ProjectManager.GetCurrentProject() != null ? ProjectManager.GetCurrentProject().titre : string.Empty;
	if (forceNewFilename)
		{
			// Clearing the path makes SequenceIsNamed false below, so a new name is generated from
			// "SequenceFile_" plus a fresh GUID.
			SequenceManager.SetSequencePathfile( null );
		}
		// The generated name is only displayed at this point. The OK handler reads it back from
		// the Text component, so the name the user saw is the one that gets saved.
		string filename = (SequenceManager.SequenceIsNamed() ? SequenceManager.GetSequenceName() : "SequenceFile_"+Guid.NewGuid().ToString());
		textFilename.GetComponent<Text>().text = filename;

		ButtonFermer.GetComponent<Button>().onClick.RemoveAllListeners();
		ButtonFermer.GetComponent<Button>().onClick.AddListener (delegate() 
		{
			if (textField.GetComponent<InputField> ().text.Length > 0)
			{
				if ( SequenceManager.SequenceIsNamed() )
				{
					SequenceManager.Save();
				} else
				{
					string filename2 = textFilename.GetComponent<Text>().text;
					EventsManagerEditeur.OnSaveSequenceGivenName(filename2, null);
				}
				Close(delegate()
												{
													DaldeVio.nsFileExplorer.FileExplorer.NeedUpdateAll(true);
												});
			}
		});

		RebuildLanguageDropdown();
	}

	/// <summary>
	/// Replaces each of the nine characters \ / : * ? " &lt; &gt; | with an underscore. For
	/// example, "a/b:c" becomes "a_b_c". Other characters, and an empty string, pass through
	/// unchanged.
	/// </summary>
	static public string RemoveBadCharacters( string str )
	{
		string result = str;
		result = result.Replace('\\', '_');
		result = result.Replace('/', '_');
		result = result.Replace(':', '_');
		result = result.Replace('*', '_');
		result = result.Replace('?', '_');
		result = result.Replace('"', '_');
		result = result.Replace('<', '_');
		result = result.Replace('>', '_');
		result = result.Replace('|', '_');
		return result;
	}

	public static void RebuildLanguageDropdown()
	{
		List<string> options = new List<string>();

		string sequenceLanguage = DaldeVio.SequenceManager.GetLanguage();
		// A sequence without a language falls back to the interface language from Localisation.
		if ( string.IsNullOrEmpty(sequenceLanguage) )
		{
			sequenceLanguage = Localisation.GetLangue();
		}
		int indexDefaut = 0;
		int i = 0;
		// Lists every SystemLanguage name in enum order and remembers the index whose name equals
		// the sequence language. If no name matches, index 0 stays selected.
		foreach( SystemLanguage sysLang in Enum.GetValues(typeof(SystemLanguage)) )
		{
			options.Add(string.Empty+sysLang);
			if ( sysLang.ToString() == sequenceLanguage )
			{
				indexDefaut = i;
			}
			i++;
		}

		var dropdown = mBase.mRoot.transform.Find("Window/Middle/line_language/Dropdown").gameObject;
		dropdown.GetComponent<Dropdown>().ClearOptions();
		dropdown.GetComponent<Dropdown>().AddOptions(options);
		dropdown.GetComponent<Dropdown>().value = indexDefaut;
		// The shown option is written back, so an unmatched or empty language is stored as the
		// first enum name rather than left unset.
		DaldeVio.SequenceManager.SetLanguage( dropdown.GetComponent<Dropdown>().options[indexDefaut].text );

		dropdown.GetComponent<Dropdown>().onValueChanged.RemoveAllListeners(); 
		dropdown.GetComponent<Dropdown>().onValueChanged.AddListener(delegate(int val) 
		{
			string str = dropdown.GetComponent<Dropdown>().options[val].text;
			DaldeVio.SequenceManager.SetLanguage( str );
			// A new choice is saved at once, then the list is rebuilt so the selection matches the
			// stored value.
			DaldeVio.SequenceManager.Save();
			RebuildLanguageDropdown();
		});
	}

	public static void Reset () 
	{
	}

	//--------------------------------------------
	static public bool IsOpen() { return mBase.IsOpen(); }
	static public void Open(System.Action cb, bool forceNewFilename = false )
	{
		Init(forceNewFilename);
		mBase.Open(cb, 0.3f);
	}
	static public void Close( System.Action cb = null )
	{
		mBase.Close(cb, 0.3f);
	}
	static public void Show(bool show ) { mBase.Show(show); }
}
