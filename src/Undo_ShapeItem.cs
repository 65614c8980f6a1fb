/*
 * Saves a shape clip's polygon points and color for undo and redo. ExtractData reads both from the
 * UIPolygon on the shape and from the shape itself. Apply runs the base step, finds the item by
 * its stored id and, if it exists, writes the values back through ApplyData. ApplyData also
 * refreshes the shape options panel and sets the polygon's handle alpha to 0.5.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using DaldeVio.nsVideoLine;
using MimeVex;


public class Undo_ShapeItem : Undo_GraphicItem
{
    protected List<Vector2> homPointsList;
    public Color color;

    public Undo_ShapeItem(ShapeItem item, eUndoAction act) : base(item, act)
    {
    }

    public override void ExtractData(BaseItem bi)
    {
        base.ExtractData(bi);

        ShapeItem ci = (ShapeItem)bi;

        // With a null item, the base step still runs, but the points list and color keep their
        // previous values.
        if (ci == null)
        {
            return;
        }

        UIPolygon ui = ci.shape.polygon.GetComponent<UIPolygon>();

        homPointsList = ui.GetPointsList();
        color = ci.shape.GetColor();


    }


    public override void Apply(eUndoState state, UndoReccord rec)
    {

        base.Apply(state, rec);

        ShapeItem mi = (ShapeItem)DaldeVio.MainLogicEditeur.mTimeLine.GetItemById(itemId);

        if (mi == null)
        {
            return;
        }
        ApplyData(mi);

    }

    public override void ApplyData<T>(T item)
    {

        ShapeItem sh = (ShapeItem)(object)item;

        UIPolygon ui = sh.shape.polygon.GetComponent<UIPolygon>();
        ui.SetPointsList(homPointsList);
        sh.shape.SetColor(color);
        // If the Shape options window is already registered, only its panel is refreshed.
        // Otherwise the clip is first passed to OnClicClip, and the lookup that follows expects
        // that entry to be set.
        if (ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Shape] != null)
        {
            // The panel is reached by the child path Left/Outil_Forme, and UpdateDatas is skipped
            // when that object has no ZoneOptions_ClipShape.
            ZoneOptions_ClipShape zs = ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Shape].transform.Find("Left/Outil_Forme").GetComponent<ZoneOptions_ClipShape>();
            if (zs != null)
            {
                zs.UpdateDatas();

            }
            UIPolygon ui2 = ui.GetComponent<UIPolygon>();
            ui2.SetHandAlpha(0.5f);
        }
        else
        {
            DaldeVio.EventsManagerEditeur.OnClicClip(sh);
            ZoneOptions_ClipShape  zs = ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Shape].transform.Find("Left/Outil_Forme").GetComponent<ZoneOptions_ClipShape>();
            zs.UpdateDatas();

            
            
            UIPolygon ui3 = ui.GetComponent<UIPolygon>();
            ui3.SetHandAlpha(0.5f);
        }
    }
}
