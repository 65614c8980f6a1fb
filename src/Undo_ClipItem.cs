/*
 * Undo record for a clip on the timeline. Besides the base id and position, it records which line
 * holds the clip and, when the clip carries an interaction, builds a matching interaction undo
 * record. Apply restores position and moves the clip back to its recorded line if it has changed
 * lines. It then removes the clip when undoing an add or redoing a delete.
 */
using UnityEngine;
using DaldeVio.nsVideoLine;
using DaldeVio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MimeVex;

public class Undo_ClipItem: Undo_BaseItem
{
    protected string lineId;
    protected float posMs;
    protected Undo_Interaction undoInteraction;
    public Undo_ClipItem(ClipItem item, eUndoAction act)
        :base(item, act){
    }
    public override void ExtractData(BaseItem bi)
    {
        base.ExtractData(bi);

        ClipItem item = (ClipItem)bi;
        posMs = item.startMS;
        // The line id lets Apply detect a clip that was moved to another line.
        lineId = bi.baseLine.mId;

        if (item.mInteraction != null)
        {
            // Only the five listed interaction types get a record; any other type leaves
            // undoInteraction null.
            switch (item.mInteraction.mType)
            {
                case eInteractionType.Cibles:
                    undoInteraction = new Undo_Interaction_Cibles((Interaction_Cibles)item.mInteraction, action);
                    break;
                case eInteractionType.Pause:
                    undoInteraction = new Undo_Interaction_Pause((Interaction_Pause)item.mInteraction, action);
                    break;
                case eInteractionType.Quizz:
                    undoInteraction = new Undo_Interaction_Quizz((Interaction_Quizz)item.mInteraction, action);
                    break;
                case eInteractionType.Jump:
                    undoInteraction = new Undo_Interaction_Jump((Interaction_Saut)item.mInteraction, action);
                    break;
                case eInteractionType.Sondage:
                    undoInteraction = new Undo_Interaction_Sondage((Interaction_Sondage)item.mInteraction, action);
                    break;
            }
            if (undoInteraction != null)
                undoInteraction.ExtractData(item.mInteraction);
        }
    }
    public override void Apply(eUndoState state, UndoReccord rec)
    {
        base.Apply(state, rec);

        ClipItem item = (ClipItem)MainLogicEditeur.mTimeLine.GetItemById(itemId);
        if (item == null) return;

        // Line ids are compared rather than objects, and the clip is re-parented onto the line
        // looked up by the stored id.
        if (item.baseLine.mId != lineId) {
            BaseLine bln = MainLogicEditeur.mTimeLine.GetVideoLineById(lineId);
            item.ReplaceClipInOtherline(item, bln);
        }

        // Only add and delete actions change the clip's existence here; any other action stops
        // after position and line restore.
        switch (action)
        {
            case eUndoAction.Add_VideoItem:
            case eUndoAction.Add_ImageItem:
            case eUndoAction.Add_ButtonItem:
            case eUndoAction.Add_ShapeItem:
            case eUndoAction.Add_TextItem:
            case eUndoAction.Add_AudioItem:
            case eUndoAction.Add_CiblesItem:
            case eUndoAction.Add_JumpItem:
            case eUndoAction.Add_PauseItem:
            case eUndoAction.Add_QuizzItem:
            case eUndoAction.Add_SondageItem:
                    // Undoing an add removes the clip; redoing an add does nothing in this method.
                    switch(state)
                    {
                        case eUndoState.Undo:
                            SupprimeClipItem(item);
                            break;
                        case eUndoState.Redo:
                            break;
                    }
                    break;
            case eUndoAction.Delete_VideoItem:
            case eUndoAction.Delete_ImageItem:
            case eUndoAction.Delete_ButtonItem:
            case eUndoAction.Delete_ShapeItem:
            case eUndoAction.Delete_TextItem:
            case eUndoAction.Delete_AudioItem:
            case eUndoAction.Delete_CiblesItem:
            case eUndoAction.Delete_JumpItem:
            case eUndoAction.Delete_PauseItem:
            case eUndoAction.Delete_QuizzItem:
            case eUndoAction.Delete_SondageItem:
                    // Redoing a delete removes the clip again; undoing a delete does nothing in
                    // this method.
                    switch (state)
                    {
                        case eUndoState.Undo:
                            break;
                        case eUndoState.Redo:
                            SupprimeClipItem(item);
                            break;
                    }
                    break;
        }
    }
    /// <summary>
    /// Removes a clip from the timeline: plain clips leave their line directly, while clips with an
    /// interaction are removed through InteractionsManager. Afterwards the options zone is switched
    /// to the file explorer window with no clip.
    /// </summary>
    public void SupprimeClipItem(ClipItem ci)
    {
        if (ci.mInteraction == null)
        {
            ci.baseLine.RemoveItemInLine(ci);
        }
        else
        {
            InteractionsManager.RemoveInteraction(ci.mInteraction);
        }
        ZoneOptions.OpenWindow(ZoneOptions.eWindowType.FileExplorer, null);

    }
}
