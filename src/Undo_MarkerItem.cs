/*
 * Saves a timeline marker's start time and label so that adding or deleting it can be undone and
 * redone. ExtractData copies the two values from the live marker. Apply looks the item up by its
 * stored id and either removes it or rebuilds it through MarkerManager, depending on the action
 * and the direction. It then writes the saved values back onto whatever item that lookup returned.
 * A rebuilt marker gets its old id back, so later GetItemById calls find it.
 */
using UnityEngine;

using MimeVex;
using DaldeVio.nsVideoLine;

public class Undo_MarkerItem : Undo_BaseItem
{
    protected float pos;
    protected string label;

    public Undo_MarkerItem(MarkerItem item, eUndoAction act) : base(item, act)
    {
    }

    public override void ExtractData(BaseItem bi)
    {
        base.ExtractData(bi);

        MarkerItem ci = (MarkerItem)bi;
        pos = ci.marker.mStartMs;
        label = ci.marker.mLabel;

    }


    public override void Apply(eUndoState state, UndoReccord rec)
    {
        // This lookup runs before any recreation and is not repeated, so a marker rebuilt in the
        // switch gets its time and label from AddMarker rather than from ApplyData.
        MarkerItem mi = (MarkerItem)DaldeVio.MainLogicEditeur.mTimeLine.GetItemById(itemId);


        switch (action)
        {
            case eUndoAction.Add_MarkerItem:
                switch (state)
                {
                    case eUndoState.Undo:
                        SupprimeMarkerItem(mi);
                        // Clearing the reference makes the null check below skip ApplyData for the
                        // marker that was just removed.
                        mi = null;
                        break;
                    case eUndoState.Redo:
                        RecreeMarkerItem();

                        break;
                }

                break;
            case eUndoAction.Delete_MarkerItem:
                switch (state)
                {
                    case eUndoState.Undo:
                        RecreeMarkerItem();

                        break;
                    case eUndoState.Redo:
                        SupprimeMarkerItem(mi);
                        mi = null;
                        break;
                }

                break;
        }

        if (mi == null)
        {
            return;
        }
        ApplyData(mi);


    }

    public override void ApplyData<T>(T item)
    {
        MarkerItem mi = (MarkerItem)(object)item;
        mi.marker.mStartMs = pos;
        mi.marker.mLabel = label;
        mi.UpdateDisplay();
    }
    


    public void SupprimeMarkerItem(MarkerItem ci)
    {
       DaldeVio.MainLogicEditeur.mTimeLine.markerLine.RemoveItemInLine(ci);
    }

    public void RecreeMarkerItem()
    {
        MarkerItem mi = null;
        // AddMarker is given the saved time and label and hands back the new timeline item through
        // the out parameter.
        Marker mk = MarkerManager.AddMarker(pos, label,out mi);
   
        // Restoring the recorded id lets later undo steps find this marker again through
        // GetItemById.
        mi.id = itemId;
     
    }

}
