/*
 * Undo record for PonctualItem_Pause clips that adds no state of its own: ExtractData casts the
 * item, throwing on any other non-null type, and both methods defer to Undo_PonctualItem.
 */
using UnityEngine;

using MimeVex;
using DaldeVio.nsVideoLine;

public class Undo_PonctualItem_Pause : Undo_PonctualItem
{

    public Undo_PonctualItem_Pause(PonctualItem_Pause item, eUndoAction act) : base(item, act)
    {
    }

    public override void ExtractData(BaseItem bi)
    {
        base.ExtractData(bi);

        PonctualItem_Pause ci = (PonctualItem_Pause)bi;

    }


    public override void Apply(eUndoState state, UndoReccord rec)
    {

        base.Apply(state, rec);

    }
}
