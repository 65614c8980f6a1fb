/*
 * Read-only options panel for a video clip. On its first Update it casts the shared
 * ZoneOptions_base.mClipItem to a VideoItem, finds its child labels by path, and fills in the
 * thumbnail, name, file size, resolution and duration. Both public refresh methods return early
 * before Init and change nothing afterwards, so the labels show the item as it was when first
 * displayed.
 */
using DaldeVio.nsVideoLine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZoneOptions_ClipVideo : ZoneOptions_base
{
    public ZoneOptions_ClipVideo()
    {
    }
	GameObject Vignette = null;
    GameObject Label_Nom = null;
    GameObject Label_Nom_Value = null;

    GameObject Label_Poid = null;
    GameObject Label_Poid_Value = null;
    GameObject Label_Resolution = null;
    GameObject Label_Resolution_Value = null;
    GameObject Label_Duree = null;
    GameObject Label_Duree_Value = null;


	bool initDone = false;

	DaldeVio.nsVideoLine.VideoItem mVideoItem = null;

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

        Label_Duree = this.transform.Find("line_Duree/TextLabel").gameObject;
        Label_Duree_Value = this.transform.Find("line_Duree/TextValue").gameObject;



        Vignette.GetComponent<Image>().sprite = mVideoItem.item.GetVigneteSprite();
        Vignette.GetComponent<Image>().preserveAspect = true;

        Label_Nom_Value.GetComponent<Text>().text = mVideoItem.item.name;

        // For example, 2147483648 bytes is 2048.00 Mo, so the Go figure is appended: "2048.00 Mo
        // (2.00 Go)". A size of exactly 1 Mo gets the Ko suffix.
        float pFileSizeKo = (float)(mVideoItem.item.fileSize) / (float)(1024f);
        float pFileSizeMo = (float)(mVideoItem.item.fileSize) / (float)(1024f * 1024f);
        float pFileSizeGo = (float)(mVideoItem.item.fileSize) / (float)(1024f * 1024f * 1024f);
        string pFileSizeText = string.Format("{0:0.00}", pFileSizeMo) + " Mo";
        if (pFileSizeMo <= 1f)
            pFileSizeText = pFileSizeText + "  (" + string.Format("{0:0.00}", pFileSizeKo) + " Ko)";
        if (pFileSizeMo >= 1024f)
            pFileSizeText = pFileSizeText + "  (" + string.Format("{0:0.00}", pFileSizeGo) + " Go)";
        Label_Poid_Value.GetComponent<Text>().text = pFileSizeText;
        Label_Resolution_Value.GetComponent<Text>().text = mVideoItem.item.videoWidth + "x" + mVideoItem.item.videoHeight;

        // For example, 45500 ms gives "45.50 Sec" with no minutes, because the minutes figure only
        // appears from 60 seconds.
        float pDuree = (float)(mVideoItem.item.videoDurationMs) / (float)(1000f);
        float pDureeMin = (float)(mVideoItem.item.videoDurationMs) / (float)(60000f);
        pFileSizeText = string.Format("{0:0.00}", pDuree) + " Sec";
        if (pDuree >= 60f)
            pFileSizeText = pFileSizeText + "  (" + string.Format("{0:0.00}", pDureeMin) + " Min)";
        Label_Duree_Value.GetComponent<Text>().text = pFileSizeText;

        initDone = true;

    }


    // Update is called once per frame
    void Update()
	{
        // Init reads mVideoItem, so this cast must run before it; the cast needs the selection to
        // be a VideoItem or null.
        mVideoItem = (DaldeVio.nsVideoLine.VideoItem)ZoneOptions_base.mClipItem;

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
    }


    public void UpdateDatas()
    {
        if (ZoneOptions_base.mClipItem == null)
            return;

        if (!initDone)
            return;
    }
}
