/*
 * Keeps a media clip's local start and end times, source path, item type and volume so that
 * adding, deleting, dragging and cropping it can be undone and redone. ExtractData copies these
 * values from the live MediaItem after the base class has taken its share. Apply runs the base
 * step first. Depending on the action and direction, it then either rebuilds the clip from its
 * recorded type or resets the local bounds of the existing clip. Finally it restores the volume on
 * whatever item now carries the stored id. RecreeMediaItem picks a source for each item type,
 * re-adds it at posMs on the stored line, and restores its trim, data, id and interaction.
 */
using UnityEngine;

using MimeVex;
using DaldeVio.nsVideoLine;
using DaldeVio.nsFileExplorer;

public class Undo_MediaItem : Undo_ClipItem
{
    protected float localStartMS;
    protected float localEndMS;
    protected string localPath;
    protected eLineItemType itemType;

    protected float volume;

    public Undo_MediaItem(MediaItem item, eUndoAction act) : base(item, act)
    {
    }

    public override void ExtractData(BaseItem bi)
    {
        base.ExtractData(bi);

        MediaItem ci = (MediaItem)bi;
        localStartMS = ci.GetLocalStartMs();
        localEndMS = ci.GetLocalEndMs();
        localPath = ci.localPath;
        itemType = ci.itemType;
        volume = ci.volume;
    }


    public override void Apply(eUndoState state, UndoReccord rec)
    {

        base.Apply(state, rec);

        // This lookup is made before the switch and is read only by the drag and crop branch.
        MediaItem mi = (MediaItem)DaldeVio.MainLogicEditeur.mTimeLine.GetItemById(itemId);


        switch (action)
        {
            case eUndoAction.Add_VideoItem:
            case eUndoAction.Add_ImageItem:
            case eUndoAction.Add_ButtonItem:
            case eUndoAction.Add_ShapeItem:
            case eUndoAction.Add_TextItem:
            case eUndoAction.Add_AudioItem:
                switch (state)
                {
                    case eUndoState.Undo:

                        break;
                    case eUndoState.Redo:
                        RecreeMediaItem();

                        break;
                }
                break;
            case eUndoAction.Delete_VideoItem:
            case eUndoAction.Delete_ImageItem:
            case eUndoAction.Delete_ButtonItem:
            case eUndoAction.Delete_ShapeItem:
            case eUndoAction.Delete_TextItem:
            case eUndoAction.Delete_AudioItem:
                switch (state)
                {
                    case eUndoState.Undo:
                        RecreeMediaItem();



                        break;
                    case eUndoState.Redo:

                        break;
                }
                break;

            case eUndoAction.DragMediaClip:
            case eUndoAction.CropMediaClipByLeft:
            case eUndoAction.CropMediaClipByRight:


                // Drag and crop only adjust an existing clip, so when no item has this id the
                // method returns at once and the volume step below is skipped as well.
                if (mi == null)
                {
                    return;
                }

                mi.SetlocalEndMS(localEndMS, false);
                mi.SetlocalStartMS(localStartMS, false);


                break;

        }



        // The lookup is made again so that a clip rebuilt above is also touched here.
        mi = (MediaItem)DaldeVio.MainLogicEditeur.mTimeLine.GetItemById(itemId);
        if (mi == null)
        {
            return;
        }
        // The volume is put back for every action that leaves a clip under the id, including a
        // clip rebuilt in the switch.
        mi.volume = volume;
        mi.UpdateDisplay();


    }
    public void RecreeMediaItem()
    {
        // The line and the position come from the inherited lineId and posMs fields saved with the
        // record.
        VideoLine vl = DaldeVio.MainLogicEditeur.mTimeLine.GetVideoLineById(lineId);
        BaseItem litem = null;
   

        // Video, audio and image items need their source found again in the file explorer by the
        // saved path, while text, shape and button items are rebuilt from a new item supplied by
        // FileExplorer.
        switch (itemType)
        {
            case eLineItemType.Video:
            case eLineItemType.Audio:
            case eLineItemType.Image:
            

                itemTree it = FileExplorer.GetItemByPath(localPath);
                // If the path is no longer found, litem stays null, every step after the switch is
                // skipped, and no clip is rebuilt.
                if (it != null)
                {
                    litem = DaldeVio.MainLogicEditeur.mTimeLine.AddVideoInTimeline(vl, posMs, it);
               
                    ((MediaItem)litem).SetlocalEndMS(localEndMS, false);
                
                    ((MediaItem)litem).SetlocalStartMS(localStartMS, false);
                }
              
                break;
            case eLineItemType.TextZone:
                litem  = DaldeVio.MainLogicEditeur.mTimeLine.AddVideoInTimeline(vl, posMs, FileExplorer.GetItemNewText());
 
                ((MediaItem)litem).SetlocalEndMS(localEndMS, false);
  
                ((MediaItem)litem).SetlocalStartMS(localStartMS, false);
                break;
            case eLineItemType.Shape:
                litem = DaldeVio.MainLogicEditeur.mTimeLine.AddVideoInTimeline(vl, posMs, FileExplorer.GetItemNewShape());
                
                ((MediaItem)litem).SetlocalEndMS(localEndMS, false);
 
                ((MediaItem)litem).SetlocalStartMS(localStartMS, false);
                break;
            case eLineItemType.Bouton:
                litem = DaldeVio.MainLogicEditeur.mTimeLine.AddVideoInTimeline(vl, posMs, FileExplorer.GetItemNewButton());

                ((MediaItem)litem).SetlocalEndMS(localEndMS, false);
                ((MediaItem)litem).SetlocalStartMS(localStartMS, false);
                break;
         
            default:
                // Any other type is only logged, and litem stays null, so no data, id or
                // interaction is restored.
                Debug.LogError("Type non supporté !!! " + itemType);

                break;
        }
        if (litem != null)
        {
            ApplyData(litem);
         
            (litem).id = itemId;
            if (undoInteraction != null)
            {
                // When the record holds an interaction, a new interaction is created and attached
                // to the rebuilt clip; the cast requires litem to be a ClipItem.
                undoInteraction.CreateInteractionAndAffectToClip((ClipItem)litem);

            }
            if (litem.IsAClip())
            {
                DaldeVio.EventsManagerEditeur.OnClicClip((ClipItem)litem);
            }
        }

    }

}
