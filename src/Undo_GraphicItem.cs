/*
 * Extends the media-item undo record with the item's cropping mode, custom position and custom
 * scale, written back after the base chain has restored its own state.
 */
using UnityEngine;
using DaldeVio.nsVideoLine;
using DaldeVio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class Undo_GraphicItem: Undo_MediaItem
{
    protected CroppingMode mCroppingMode;
    protected Vector2 mCustomPosition;
    protected Vector2 mCustomScale;


    public Undo_GraphicItem(GraphicItem item, eUndoAction act)
        :base(item, act)
    {
    }
    public override void ExtractData(BaseItem bi)
    {
        base.ExtractData(bi);

        GraphicItem item = (GraphicItem)bi;

        mCroppingMode = item.mCroppingMode;
        mCustomPosition = item.mCustomPosition;
        mCustomScale = item.mCustomScale;
    }
    public override void Apply(eUndoState state, UndoReccord rec)
    {
        base.Apply(state, rec);

        GraphicItem item = (GraphicItem)MainLogicEditeur.mTimeLine.GetItemById(itemId);
        if (item == null) return;

        item.mCroppingMode = mCroppingMode;
        item.mCustomPosition = mCustomPosition;
        item.mCustomScale = mCustomScale;

        // The displayed plane is refreshed only for a graphical clip that its VideoLine is playing
        // right now, and only if that line has a plane UI; the cast assumes such clips sit on a
        // VideoLine.
        if (item.IsAGraphicalClip())
        {
            VideoLine vl = (VideoLine)item.clipLine;
            PlaneVideoUI pIu = vl.mPlaneVideoUI;
            if (pIu != null && vl.mCurrentClipPlaying == item)
                pIu.UpdatePosition();
        }
    }


}
