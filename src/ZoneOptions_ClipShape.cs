/*
 * Options panel for a shape clip with a single colour button. Init tints the button from the
 * shape's colour and opens a colour picker when it is clicked. The first picker callback recolours
 * the shape live, and the second wraps the change in an undo record. UpdateDatas re-syncs the
 * button tint from the shape once, straight after Init.
 */
using DaldeVio.nsVideoLine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZoneOptions_ClipShape : ZoneOptions_base
{
    public ZoneOptions_ClipShape()
    {
    }
    GameObject Button_Color = null;

	bool initDone = false;

	DaldeVio.nsVideoLine.ShapeItem mShapeItem = null;

    void Start()
	{
	}

    void Init()
    {
		Button_Color = this.transform.Find("line_color/Button_Color").gameObject;

        

        Dropdown lTmpDropDown = null;
        List<Dropdown.OptionData> lListeOptions = new List<Dropdown.OptionData>();



        //---------------------
        Button_Color.transform.Find("Image").GetComponent<Image>().color = mShapeItem.shape.GetColor();
        Button_Color.GetComponent<Button>().onClick.AddListener(delegate
        {
            // Captured when the picker opens, before any live preview changes the shape, so the
            // undo record can hold the real starting colour.
            Color colorBeforeChange = mShapeItem.shape.GetColor();
            MyColorPicker.vc3ColorPicker lPicker = ColorPickerManager.OpenPicker2(Button_Color, new Vector2(0f, 0f), mShapeItem.shape.GetColor(), delegate (Color c)
            {
                Button_Color.transform.Find("Image").GetComponent<Image>().color = c;
                mShapeItem.shape.SetColor(c);
            },
            delegate (Color c)
            {
                // By the time RecStartState runs, live previews may already have changed the
                // shape, so the captured start colour is overwritten with colorBeforeChange; the
                // end state is recorded after SetColor.
                UndoReccord lUndo = UndoManager.RecStartState<ShapeItem>((ShapeItem)ZoneOptions_base.mClipItem, eUndoAction.Shape_ChangeColor);
                ((Undo_ShapeItem)lUndo.dataStart[0]).color = colorBeforeChange;

                Button_Color.transform.Find("Image").GetComponent<Image>().color = c;
                mShapeItem.shape.SetColor(c);
                UndoManager.RecEndState<ShapeItem>((ShapeItem)ZoneOptions_base.mClipItem, eUndoAction.Shape_ChangeColor);
            }
            , null);
        });
        //---------------------


        this.initDone = true;
	}

    // Update is called once per frame
    void Update()
	{
        mShapeItem = (DaldeVio.nsVideoLine.ShapeItem)ZoneOptions_base.mClipItem;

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
        // Runs only once, from Update right after Init, and repeats the tint that Init applied.
        Button_Color.transform.Find("Image").GetComponent<Image>().color = mShapeItem.shape.GetColor();

    }
}
