/*
 * Implements the export-row view for the simplified layout. Video and interaction are always
 * reported as wanted, and the last line, the languages line, the upload blocker and the upload and
 * export click hooks do nothing, so those controls need not exist in its prefab. The remaining
 * setters resolve the same child paths as the detailed view and look each one up again on every
 * call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ExportItemUI_Simplifie : ExportItemUI
{
	public override bool MustExportVideo()
	{
		// With no toggles in this layout, both queries return true, so an item using this view
		// exports video and interaction alike.
		return true;
	}

	public override bool MustExportInteraction()
	{
		return true;
	}

	public override void SetTextName(string str)
	{
		transform.Find("LineUp/Part_Name/TextZone/TextName").GetComponent<Text>().text = str;
	}

	public override void SetTextDate(string str)
	{
		// Like the name, the date here is looked up under LineUp, so the prefab
		// must keep TextDate at that path.
		transform.Find("LineUp/Part_Name/TextZone/TextDate").GetComponent<Text>().text = str;
	}

	/// <summary>
	/// Ignores str, so this layout shows nothing for the last line.
	/// </summary>
	public override void SetLastLine(string str)
	{
	}

	public override void SetExportProgression(float p)
	{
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
		// Delete, open-folder and open-cloud clicks are still wired, each wrapped in a null check
		// on fct.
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

	/// <summary>
	/// fct is discarded and never registered, so no upload action can be triggered through this
	/// view.
	/// </summary>
	public override void ButtonUploadAddListener(Action fct)
	{
	}

	/// <summary>
	/// fct is discarded here too, so no export action is wired to a click.
	/// </summary>
	public override void ButtonExportAddListener(Action fct)
	{
	}

	public override void SetExportStateLabel(string str)
	{
		transform.Find("Line/Part_Export/State").GetComponent<Text>().text = str;
	}

	public override void SetButtonExportColor(Color c)
	{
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

	/// <summary>
	/// Left empty, so callers can toggle the languages line without checking which layout they
	/// hold.
	/// </summary>
	public override void ShowLanguesLine(bool show)
	{
	}

	public override void SetPartUploadAlpha(float a)
	{
		// Unlike ShowUploadBlocker, fading still applies here, so Line/Part_Upload with a
		// CanvasGroup must exist in the prefab.
		transform.Find("Line/Part_Upload").GetComponent<CanvasGroup>().alpha = a;
	}

	public override void ShowUploadBlocker(bool show)
	{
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
