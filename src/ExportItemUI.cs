/*
 * Defines the contract for one export row's view: two queries saying whether video and interaction
 * output are wanted, setters for labels, progress fills, colors, alphas and visibility, and hooks
 * that attach click actions to the delete, open-folder, open-cloud, upload and export buttons.
 * ExportsManager.AddExport receives such a view for each item it creates.
 */
using System;
using UnityEngine;

public abstract class ExportItemUI : MonoBehaviour
{
	public abstract bool MustExportVideo();
	public abstract bool MustExportInteraction();
	public abstract void SetTextName(string str);
	public abstract void SetTextDate(string str);
	public abstract void SetLastLine(string str);
	/// <summary>
	/// ExportItemUI_Detaille and ExportItemUI_Simplifie both write p to an Image fillAmount, which
	/// Unity clamps to 0..1, so pass a fraction such as 0.5 for half.
	/// </summary>
	public abstract void SetExportProgression(float p);
	public abstract void ShowExportBusy(bool show);
	public abstract void SetUploadProgression(float p);
	public abstract void ShowUploadBusy(bool show);
	public abstract void ButtonSuppAddListener(Action fct);
	public abstract void ButtonOpenFolderAddListener(Action fct);
	public abstract void ButtonOpenCloudAddListener(Action fct);
	public abstract void ButtonUploadAddListener(Action fct);
	public abstract void ButtonExportAddListener(Action fct);
	public abstract void SetExportStateLabel(string str);
	public abstract void SetButtonExportColor(Color c);
	public abstract void SetButtonExportProgressionColor(Color c);
	public abstract void SetButtonUploadColor(Color c);
	public abstract void SetButtonUploadProgressionColor(Color c);
	public abstract void ShowLanguesLine(bool show);
	public abstract void SetPartUploadAlpha(float a);
	public abstract void ShowUploadBlocker(bool show);
	public abstract void SetPartContenuAlpha(float a);
	public abstract void SetPartLanguesAlpha(float a);
	public abstract void SetLangueText(string str);
	public abstract void SetContenuText(string str);


	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

}
