/*
 * Undo record for an image item; it stores nothing of its own, so cropping, position and scale are
 * captured and restored by Undo_GraphicItem.
 */
using UnityEngine;
using DaldeVio.nsVideoLine;
using DaldeVio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MimeVex;

public class Undo_ImageItem: Undo_GraphicItem
{
    public Undo_ImageItem(ImageItem item, eUndoAction act)
        :base(item, act)
    {
    }
    public override void ExtractData(BaseItem bi)
    {
        base.ExtractData(bi);
        ImageItem item = (ImageItem)bi;

    }
    public override void Apply(eUndoState state, UndoReccord rec)
    {
        base.Apply(state, rec);
    }

}
