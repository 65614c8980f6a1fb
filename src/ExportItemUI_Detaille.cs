/*
 * Implements the export-row view for the detailed layout by finding named children under this
 * object's transform and writing to their UI components. The two queries read Toggle states, so
 * the user chooses whether video and interaction are exported. Every setter and hook resolves its
 * path again on each call, with no caching. Button hooks wrap the given Action in a null check, so
 * passing null registers a listener that does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ExportItemUI_Detaille : ExportItemUI
{
	public override bool MustExportVideo()
	{
		// If a child path is missing from the prefab, Find returns null and the call throws
		// NullReferenceException; this holds for every path in this class.
		return transform.Find("Line/Part_Video/Toggle").GetComponent<Toggle>().isOn;
	}

	public override bool MustExportInteraction()
	{
		return transform.Find("Line/Part_Interaction/Toggle").GetComponent<Toggle>().isOn;
	}

	public override void SetTextName(string str)
	{
		transform.Find("LineUp/Part_Name/TextZone/TextName").GetComponent<Text>().text = str;
	}

	public override void SetTextDate(string str)
	{
		transform.Find("LineUp/Part_Name/TextZone/TextDate").GetComponent<Text>().text = str;
	}

	public override void SetLastLine(string str)
	{
		transform.Find("Line/LastLine").GetComponent<Text>().text = str;
	}

	public override void SetExportProgression(float p)
	{
		// Unity clamps fillAmount to 0..1, so p = 0.25 fills a quarter of the Front image.
		transform.Find("Line/Part_Export/Button_EXPORT/Progression/Front").GetComponent<Image>().fillAmount = p;
	}

	public override void ShowExportBusy(bool show)
	{
		transform.Find("Line/Part_Export/Button_EXPORT/LineText/Busy").gameObject.SetActive(show);
	}

	public override void SetUploadProgression(float p)
	{
		transform.Find("Line/Part_Upload/Button_UPLOAD/Progression/Front").GetComponent<Image>().fillAmount = p;
	}

	public override void ShowUploadBusy(bool show)
	{
		transform.Find("Line/Part_Upload/Button_UPLOAD/LineText/Busy").gameObject.SetActive(show);
	}

	public override void ButtonSuppAddListener(Action fct)
	{
		// AddListener keeps earlier listeners, so calling a hook twice makes one click run both
		// actions.
		transform.Find("Line/Part_Buttons/ButtonSupp").GetComponent<Button>().onClick.AddListener(() => { if (fct != null) fct(); });
	}
	public override void ButtonOpenCloudAddListener(Action fct)
	{
		transform.Find("Line/Part_Buttons/ButtonOpenCloud").GetComponent<Button>().onClick.AddListener(() => { if (fct != null) fct(); });
	}
	public override void ButtonOpenFolderAddListener(Action fct)
	{
		transform.Find("Line/Part_Buttons/ButtonOpenFolder").GetComponent<Button>().onClick.AddListener(() => { if (fct != null) fct(); });
	}

	public override void ButtonUploadAddListener(Action fct)
	{
		transform.Find("Line/Part_Upload/Button_UPLOAD").GetComponent<Button>().onClick.AddListener(() => { if (fct != null) fct(); });
	}

	public override void ButtonExportAddListener(Action fct)
	{
		transform.Find("Line/Part_Export/Button_EXPORT").GetComponent<Button>().onClick.AddListener(() => { if (fct != null) fct(); });
	}

	public override void SetExportStateLabel(string str)
	{
		transform.Find("Line/Part_Export/State").GetComponent<Text>().text = str;
	}

	public override void SetButtonExportColor(Color c)
	{
		// The button's own Image takes this color, while the progression color goes to its Front
		// child, so the two can differ.
		transform.Find("Line/Part_Export/Button_EXPORT").GetComponent<Image>().color = c;
	}

	public override void SetButtonExportProgressionColor(Color c)
	{
		transform.Find("Line/Part_Export/Button_EXPORT/Progression/Front").GetComponent<Image>().color = c;
	}

	public override void SetButtonUploadColor(Color c)
	{
		transform.Find("Line/Part_Upload/Button_UPLOAD").GetComponent<Image>().color = c;
	}

	public override void SetButtonUploadProgressionColor(Color c)
	{
		transform.Find("Line/Part_Upload/Button_UPLOAD/Progression/Front").GetComponent<Image>().color = c;
	}

	public override void ShowLanguesLine(bool show)
	{
		// Hides only the inner Line of Part_Langues, whereas SetPartLanguesAlpha fades the whole
		// part.
		transform.Find("Line/Part_Langues/Line").gameObject.SetActive(show);
	}

	public override void SetPartUploadAlpha(float a)
	{
		// A CanvasGroup alpha also applies to every child, so the whole upload part fades at once.
		transform.Find("Line/Part_Upload").GetComponent<CanvasGroup>().alpha = a;
	}

	public override void ShowUploadBlocker(bool show)
	{
		// Toggles the Blocker object under Part_Upload; this is set apart from the alpha, so
		// fading and blocking take two calls.
		transform.Find("Line/Part_Upload/Blocker").gameObject.SetActive(show);
	}

	public override void SetPartContenuAlpha(float a)
	{
		transform.Find("Line/Part_Contenu").GetComponent<CanvasGroup>().alpha = a;
	}

	public override void SetPartLanguesAlpha(float a)
	{
		transform.Find("Line/Part_Langues").GetComponent<CanvasGroup>().alpha = a;
	}

	public override void SetLangueText(string str)
	{
		transform.Find("Line/Part_Langues/InputField").GetComponent<InputField>().text = str;
	}

	public override void SetContenuText(string str)
	{
		transform.Find("Line/Part_Contenu/InputField").GetComponent<InputField>().text = str;
	}
}
