/*
 * Undo record for an audio item: capturing and restoring position and media state is left to the
 * Undo_MediaItem chain, and nothing audio-specific is stored.
 */
using UnityEngine;
using DaldeVio.nsVideoLine;
using DaldeVio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MimeVex;

public class Undo_AudioItem: Undo_MediaItem
{
    public Undo_AudioItem(AudioItem item, eUndoAction act)
        :base(item, act)
    {
    }
    public override void ExtractData(BaseItem bi)
    {
        base.ExtractData(bi);
        AudioItem item = (AudioItem)bi;

    }
    public override void Apply(eUndoState state, UndoReccord rec)
    {
        base.Apply(state, rec);

        // Returns early if the item is gone.
        AudioItem item = (AudioItem)MainLogicEditeur.mTimeLine.GetItemById(itemId);
        if (item == null) return;
    }

}
