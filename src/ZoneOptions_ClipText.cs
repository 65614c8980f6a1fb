/*
 * Options panel for a text clip that hands all its editing to a ZoneOptionsSubPart_TextField
 * child. On the first Update it casts the shared selection to a TextItem and initialises the
 * sub-part with that item's textZone. It then forwards localisation and data refreshes to the
 * sub-part; both forwards return early until Init has run.
 */
using DaldeVio.nsVideoLine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZoneOptions_ClipText : ZoneOptions_base
{
    public ZoneOptions_ClipText()
    {

    }

    ZoneOptionsSubPart_TextField mTextField = null;

    bool initDone = false;

    public DaldeVio.nsVideoLine.TextItem mTextItem = null;


    void Start()
    {

    }

    void Init()
    {
        mTextField = this.transform.Find("TextField").GetComponent<ZoneOptionsSubPart_TextField>();
        mTextField.Init(mTextItem.textZone, null);


        initDone = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Must precede Init, which passes mTextItem.textZone to the sub-part.
        mTextItem = (DaldeVio.nsVideoLine.TextItem)ZoneOptions_base.mClipItem;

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

        mTextField.UpdateLocalisationsInUI();
    }


    public void UpdateDatas()
    {
        if (ZoneOptions_base.mClipItem == null)
            return;

        if (!initDone)
            return;

        mTextField.UpdateDatas();
    }
}
