/*
 * Read-only options panel for an image clip. On its first Update it casts the shared
 * ZoneOptions_base.mClipItem to an ImageItem, finds its child labels by path, and fills in the
 * thumbnail, name, file size and resolution. initDone marks that Init has run; both public refresh
 * methods return early before that and write nothing afterwards.
 */
using DaldeVio.nsVideoLine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZoneOptions_ClipImage : ZoneOptions_base
{
    public ZoneOptions_ClipImage()
    {
    }
	GameObject Vignette = null;
    GameObject Label_Nom = null;
    GameObject Label_Nom_Value = null;

    GameObject Label_Poid = null;
    GameObject Label_Poid_Value = null;
    GameObject Label_Resolution = null;
    GameObject Label_Resolution_Value = null;


	bool initDone = false;

	DaldeVio.nsVideoLine.ImageItem mImageItem = null;

    void Start()
	{
	}

    void Init()
    {
		Vignette = this.transform.Find("Image/Img").gameObject;

        Label_Nom = this.transform.Find("line_NomImage/TextLabel").gameObject;
        Label_Nom_Value = this.transform.Find("line_NomImage/TextValue").gameObject;

        Label_Poid = this.transform.Find("line_PoidImage/TextLabel").gameObject;
        Label_Poid_Value = this.transform.Find("line_PoidImage/TextValue").gameObject;

        Label_Resolution = this.transform.Find("line_Resolution/TextLabel").gameObject;
        Label_Resolution_Value = this.transform.Find("line_Resolution/TextValue").gameObject;



        Vignette.GetComponent<Image>().sprite = mImageItem.item.GetVigneteSprite();
        Vignette.GetComponent<Image>().preserveAspect = true;

        Label_Nom_Value.GetComponent<Text>().text = mImageItem.item.name;

        // For example, 3145728 bytes gives 3.00 Mo with no suffix, because it is above 1 Mo and
        // below 1024 Mo.
        float pFileSizeKo = (float)(mImageItem.item.fileSize) / (float)(1024f);
        float pFileSizeMo = (float)(mImageItem.item.fileSize) / (float)(1024f * 1024f);
        float pFileSizeGo = (float)(mImageItem.item.fileSize) / (float)(1024f * 1024f * 1024f);
        string pFileSizeText = string.Format("{0:0.00}", pFileSizeMo) + " Mo";
        if (pFileSizeMo <= 1f)
            pFileSizeText = pFileSizeText + "  (" + string.Format("{0:0.00}", pFileSizeKo) + " Ko)";
        if (pFileSizeMo >= 1024f)
            pFileSizeText = pFileSizeText + "  (" + string.Format("{0:0.00}", pFileSizeGo) + " Go)";

        Label_Poid_Value.GetComponent<Text>().text = pFileSizeText;
        // Shown as width "x" height from the item's videoWidth and videoHeight fields, for example
        // 1920x1080.
        Label_Resolution_Value.GetComponent<Text>().text = mImageItem.item.videoWidth + "x" + mImageItem.item.videoHeight;


        initDone = true;

    }


    // Update is called once per frame
    void Update()
	{
        // Init reads mImageItem, so this assignment must happen before Init is called.
        mImageItem = (DaldeVio.nsVideoLine.ImageItem)ZoneOptions_base.mClipItem;

        if (!initDone)
        {
			Init();
            UpdateLocalisationsInUI();
            UpdateDatas();
        }
    }

	public override void UpdateLocalisationsInUI()
	{
        if (!initDone)
            return;

		Dropdown lTmpDropDown = null;
        List<Dropdown.OptionData> lListeOptions = new List<Dropdown.OptionData>();


    }


    public void UpdateDatas()
    {
        if (ZoneOptions_base.mClipItem == null)
            return;

        if (!initDone)
            return;
    }
}
