/*
 * Binds a Unity options panel to a MimeVex.TextZone, covering font, size, style, text, text color
 * and background color. Init finds the child controls by path, fills the dropdowns and adds
 * listeners that forward each edit to the zone. It then copies the zone's current values into the
 * controls. The shared initDone flag is false while the code writes control values itself, and
 * every listener passes it to the zone's setter, so those writes can be told apart from user
 * edits. UpdateDisplayUI, UpdateDatas and UpdateLocalisationsInUI later refresh the controls from
 * the zone, and all of them do nothing until Init has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class ZoneOptionsSubPart_TextField : MonoBehaviour
{
	public enum eAutoLaunchOptionInUI
	{
		Aucune,
		AutoLaunch,
		Pause,
		Loop
	}

	public enum eInteractionsInUI
	{
		Aucune,
		Saut, 
		Quizz, 
		Cible, 
	}

	/// <summary>
	/// Member order is the style dropdown's option order: the listener casts index 0, 1 and 2 to
	/// Normal, Bold and Italic, and the labels are built in this order.
	/// </summary>
	public enum eStyleTextInUI
	{
		Normal,
		Bold,
		Italic
	}

	GameObject	Dropdown_Font;
	GameObject	Dropdown_Size;
	GameObject	Dropdown_Style;
	GameObject Button_Color;
	GameObject Button_ColorBackground;
	GameObject	InputField_Text;

	/// <summary>
	/// False while the controls are being written by this code; passed as the second argument of
	/// every zone setter called from a listener.
	/// </summary>
	bool initDone = false;
	MimeVex.TextZone mTextZone;

	// Use this for initialization
	void Start () {
	}


	/// <summary>
	/// Must run before the other public methods. If Transform.Find returns null for any of these
	/// child paths, reading .gameObject throws.
	/// </summary>
	public void Init(MimeVex.TextZone tz, Action<string> onEndEditText = null)
	{
		// Cleared first so that the value writes below reach the zone setters with false.
		initDone = false;
		mTextZone = tz;
		Dropdown_Font = transform.Find("Butons/Dropdown_Font").gameObject;
		Dropdown_Size = transform.Find("Butons/Dropdown_Size").gameObject;
		Dropdown_Style = transform.Find("Butons/Dropdown_Style").gameObject;
		Button_Color = transform.Find("Butons/Button_Color").gameObject;
		Button_ColorBackground = transform.Find("Butons/Button_ColorBackground").gameObject;
		InputField_Text = transform.Find("InputField").gameObject;

		{
			//************ FONTS
			Dropdown DropDown_val = Dropdown_Font.GetComponent<Dropdown>(); ;
			List<Dropdown.OptionData> optionData = new List<Dropdown.OptionData>();
			DropDown_val.ClearOptions();
			optionData.Clear();
			foreach (string strVal in MimeVex.Settings.AllFontsForTextZone)
			{
				optionData.Add(new UnityEngine.UI.Dropdown.OptionData(strVal));
			}
			DropDown_val.AddOptions(optionData);

			DropDown_val.onValueChanged.AddListener(delegate (int val)
			{
				string selectedFontinUI = Dropdown_Font.GetComponent<Dropdown>().options[val].text;
				Font fontChoosen = mTextZone.LoadFontByName(selectedFontinUI);
				mTextZone.SetFont(fontChoosen, initDone);
			});


			string FontAttachToZoneString = mTextZone.GetFontName();
			int SelectedindexInUI = -1;
			int compt = 0;
			// Linear scan; if a name occurs twice the last match wins, and a font not in the list
			// falls back to index 0.
			foreach(string fontname in MimeVex.Settings.AllFontsForTextZone)
			{
				if (fontname == FontAttachToZoneString)
				{
					SelectedindexInUI = compt;
				}
				compt++;
			}
			if (SelectedindexInUI < 0)
			{
				//Option not found , on met default font 
				SelectedindexInUI = 0;
			}
			// Dropdown.value raises onValueChanged when the index changes, so the listener above
			// calls SetFont with initDone still false.
			DropDown_val.value = SelectedindexInUI;
			string selectedFontinUI2 = Dropdown_Font.GetComponent<Dropdown>().options[SelectedindexInUI].text;
			Font fontChoosen2 = mTextZone.LoadFontByName(selectedFontinUI2);

		}

		{
			//************* SIZE
			Dropdown DropDown_val = Dropdown_Size.GetComponent<Dropdown>(); ;
			List<Dropdown.OptionData> optionData = new List<Dropdown.OptionData>();
			DropDown_val.ClearOptions();
			optionData.Clear();
			// Offers sizes 8 to 49, so index = size - 8; for example, size 12 is index 4 and index
			// 4 maps back to 4 + 8 = 12.
			for (int i = 8; i < 50; i++)
			{
				optionData.Add(new UnityEngine.UI.Dropdown.OptionData("" + i));
			}
			DropDown_val.AddOptions(optionData);

			DropDown_val.onValueChanged.AddListener(delegate (int val)
			{
				float fontsize = mTextZone.ComputedHomFontSize(val + 8);
				mTextZone.SetHomFontSize(fontsize, initDone);
			});
			DropDown_val.value = mTextZone.GetComputedFontSize() - 8;

		}//size

		//*************TEXT
		InputField_Text.GetComponent<InputField>().onValueChanged.AddListener(delegate (string val)
		{
			mTextZone.SetText(val, initDone);
		});
		// Assigning the text raises onValueChanged, which calls SetText with false during Init.
		InputField_Text.GetComponent<InputField>().text = mTextZone.GetText();

		// The optional callback fires only when editing ends, not on every keystroke, and it does
		// not receive initDone.
		if (onEndEditText != null)
		{
			InputField_Text.GetComponent<InputField>().onEndEdit.AddListener(delegate (string str)
			{
				onEndEditText(str);
			});
		}

		//**************StyleTexte
		{
			// Only the listener is attached here; this dropdown's options and selection are built
			// by UpdateLocalisationsInUI.
			Dropdown DropDown_val = Dropdown_Style.GetComponent<Dropdown>();

			DropDown_val.onValueChanged.AddListener(delegate (int val)
			{
				eStyleTextInUI choice = (eStyleTextInUI)val;
				switch (choice)
				{
				case eStyleTextInUI.Normal:
					mTextZone.SetFontStyle(FontStyle.Normal, initDone);
					break;
				case eStyleTextInUI.Bold:
					mTextZone.SetFontStyle(FontStyle.Bold, initDone);
					break;
				case eStyleTextInUI.Italic:
					mTextZone.SetFontStyle(FontStyle.Italic, initDone);
					break;
				default:
					break;
				}
			});
		}
	
		// Both picker callbacks update the label color and the zone, so the change shows while
		// picking and again on close.
		Button_Color.GetComponent<Button>().onClick.AddListener(delegate ()
		{
			ColorPickerManager.OpenPicker2(Button_Color, Vector2.zero, mTextZone.GetColorText(),
				(newColor) =>
				{
					Button_Color.transform.Find("Image/Label").GetComponent<Text>().color = newColor;
					mTextZone.SetColorText(newColor, initDone);

				},  // onValueChanged callback
				(newColor) =>
				{
					Button_Color.transform.Find("Image/Label").GetComponent<Text>().color = newColor;
					mTextZone.SetColorText(newColor, initDone);
				}, null); // onClose callback
		});

		Button_Color.transform.Find("Image/Label").GetComponent<Text>().color = mTextZone.GetColorText();



		Button_ColorBackground.transform.Find("Image").GetComponent<Image>().color = mTextZone.GetColorTextBackground();

		Button_ColorBackground.GetComponent<Button>().onClick.AddListener(delegate ()
		{
			ColorPickerManager.OpenPicker2(Button_ColorBackground, Vector2.zero, mTextZone.GetColorTextBackground(),
				(newColor) =>
				{
					Button_ColorBackground.transform.Find("Image").GetComponent<Image>().color = newColor;
					mTextZone.SetColorTextBackground(newColor, initDone);
				},  // onValueChanged callback
				(newColor) =>
				{
					Button_ColorBackground.transform.Find("Image").GetComponent<Image>().color = newColor;
					mTextZone.SetColorTextBackground(newColor, initDone);
				}, null); // onClose callback
		});


		UpdateLocalisationsInUI();

		// From here on, user edits reach the zone setters with true.
		initDone = true;
	}

	/// <summary>
	/// Skipped before Init or while another write is in progress. It clears the flag so its own
	/// control writes reach the zone as programmatic.
	/// </summary>
	public void UpdateDisplayUI()
	{
		if (mTextZone == null)
		{
			return;
		}
		if (!initDone)
		{
			return;
		}
		initDone = false;

		Dropdown DropDown_val = Dropdown_Font.GetComponent<Dropdown>();

		string FontAttachToZoneString = mTextZone.GetFontName();
		int newSelectedindex = -1;
		int compt = 0;
		foreach(string fontname in MimeVex.Settings.AllFontsForTextZone)
		{
			if (fontname == FontAttachToZoneString)
			{
				newSelectedindex = compt;
			}
			compt++;
		}
		if (newSelectedindex < 0)
		{
			//Option not found , on met default font 
			newSelectedindex = 0;
		}
		DropDown_val.value = newSelectedindex;
		string selectedFontinUI = Dropdown_Font.GetComponent<Dropdown>().options[newSelectedindex].text;
		Font fontChoosen = mTextZone.LoadFontByName(selectedFontinUI);

		DropDown_val = Dropdown_Size.GetComponent<Dropdown>();
		// Uses the same size-minus-8 index mapping as Init.
		DropDown_val.value = mTextZone.GetComputedFontSize() - 8;

		InputField_Text.GetComponent<InputField>().text = mTextZone.GetText();


		DropDown_val = Dropdown_Style.GetComponent<Dropdown>();

		Button_Color.transform.Find("Image/Label").GetComponent<Text>().color = mTextZone.GetColorText();

		Button_ColorBackground.transform.Find("Image").GetComponent<Image>().color = mTextZone.GetColorTextBackground();

		// Restored before the call because UpdateLocalisationsInUI returns early when the flag is
		// false.
		initDone = true;
		UpdateLocalisationsInUI();
	}


	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Rebuilds the style labels from localisation keys formed from the enum name, for example
	/// "Editeur_ZoneOptions_TextStyle_Bold", then reselects the zone's style.
	/// </summary>
	public void UpdateLocalisationsInUI()
	{
		if (!initDone)
		{
			return;
		}

		Dropdown DropDown_val;
		//DropDown_Style Options
		List<Dropdown.OptionData> optionData = new List<Dropdown.OptionData>();
		// Cleared so that the reselect below reaches SetFontStyle with false.
		initDone = false;
		DropDown_val = Dropdown_Style.GetComponent<Dropdown>();
		DropDown_val.ClearOptions();
		optionData.Clear();
		foreach (eStyleTextInUI elem in Enum.GetValues(typeof(eStyleTextInUI)))
		{
			string label = "";
			label = Localisation.GetString("Editeur_ZoneOptions_TextStyle_" + elem, false);
			optionData.Add(new UnityEngine.UI.Dropdown.OptionData(label));
		}

		DropDown_val.AddOptions(optionData);
		DropDown_val.value = (int)mTextZone.GetFontStyle();
		initDone = true;
	}

	/// <summary>
	/// Resyncs only the size dropdown. The flag stays true here, so a changed index calls
	/// SetHomFontSize with true.
	/// </summary>
	public void UpdateDatas()
	{
		if (!initDone)
		{
			return;
		}
		int fontsize = mTextZone.GetComputedFontSize();
		Dropdown_Size.GetComponent<Dropdown>().value = (fontsize - 8);
	}
}
