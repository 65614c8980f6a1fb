/*
 * Undo record for VideoItem clips with no state of its own: ExtractData only casts the item,
 * throwing on any other non-null type, and Apply defers to Undo_GraphicItem.
 */
using DaldeVio.nsVideoLine;
using MimeVex;
using UnityEngine;

public class Undo_VideoItem : Undo_GraphicItem
{

    public Undo_VideoItem(VideoItem item, eUndoAction act) : base(item, act)
    {
    }

    public override void ExtractData(BaseItem bi)
    {
        base.ExtractData(bi);

        VideoItem ci = (VideoItem)bi;

    }


    public override void Apply(eUndoState state, UndoReccord rec)
    {

        base.Apply(state, rec);
    }
}
