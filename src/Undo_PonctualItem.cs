/*
 * Handles undo and redo for PonctualItem clips of the Cibles, Jump, Pause, Quizz and Sondage
 * kinds, adding the interaction type to the base clip data. Apply runs the base step first. It
 * rebuilds the clip on a redo of an add or an undo of a delete. Rebuilding re-adds a clip of the
 * saved interaction type at posMs on the saved line and restores its id. The clip is then passed
 * to the interaction record, which is applied with the same state and record.
 */
using UnityEngine;

using MimeVex;
using DaldeVio.nsVideoLine;

public class Undo_PonctualItem : Undo_ClipItem
{
    eInteractionType interactionType;
    
    public Undo_PonctualItem(PonctualItem item, eUndoAction act) : base(item, act)
    {
    }

    public override void ExtractData(BaseItem bi)
    {
        base.ExtractData(bi);

        PonctualItem ci = (PonctualItem)bi;
        // Only the interaction type is kept here; any further interaction data is restored through
        // undoInteraction in RecreePonctualItem.
        interactionType = ci.mInteraction.mType;
       

    }


    public override void Apply(eUndoState state, UndoReccord rec)
    {

        base.Apply(state, rec);

        PonctualItem mi = (PonctualItem)DaldeVio.MainLogicEditeur.mTimeLine.GetItemById(itemId);


        switch (action)
        {
            case eUndoAction.Add_CiblesItem:
            case eUndoAction.Add_JumpItem:
            case eUndoAction.Add_PauseItem:
            case eUndoAction.Add_QuizzItem:
            case eUndoAction.Add_SondageItem:
                switch (state)
                {
                    case eUndoState.Undo:
                        
                        break;
                    case eUndoState.Redo:

                        RecreePonctualItem(state, rec);
                        break;
                }
                break;
            case eUndoAction.Delete_CiblesItem:
            case eUndoAction.Delete_JumpItem:
            case eUndoAction.Delete_PauseItem:
            case eUndoAction.Delete_QuizzItem:
            case eUndoAction.Delete_SondageItem:
                switch (state)
                {
                    case eUndoState.Undo:
                        RecreePonctualItem(state, rec);
                        break;
                    case eUndoState.Redo:

                        break;
                }
                break;

               



        }


      
        


    }

    public void RecreePonctualItem(eUndoState state, UndoReccord rec)
    {
        VideoLine vl = DaldeVio.MainLogicEditeur.mTimeLine.GetVideoLineById(lineId);
        // AddPonctualClipInTimeline builds a new clip of the saved interaction type, and the old
        // id is then restored so that GetItemById finds it.
        BaseItem litem = DaldeVio.MainLogicEditeur.mTimeLine.AddPonctualClipInTimeline(vl, posMs, interactionType);
        (litem).id = itemId;
        if (undoInteraction != null)
        {
            // The new clip is handed to UpdateClipInteraction before Apply runs with the same
            // state and record, which ties that interaction step to the rebuilt clip.
            undoInteraction.UpdateClipInteraction((ClipItem)litem);
            undoInteraction.Apply(state, rec);

        }
        if (litem.IsAClip())
        {
            DaldeVio.EventsManagerEditeur.OnClicClip((ClipItem)litem);
        }
    }

   



}
