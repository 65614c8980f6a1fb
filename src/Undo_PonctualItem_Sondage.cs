/*
 * Undo record for PonctualItem_Sondage clips that adds no state of its own: ExtractData casts the
 * item, throwing on any other non-null type, and both methods defer to Undo_PonctualItem.
 */
using UnityEngine;

using MimeVex;
using DaldeVio.nsVideoLine;

public class Undo_PonctualItem_Sondage : Undo_PonctualItem
{

    public Undo_PonctualItem_Sondage(PonctualItem_Sondage item, eUndoAction act) : base(item, act)
    {
    }

    public override void ExtractData(BaseItem bi)
    {
        base.ExtractData(bi);

        PonctualItem_Sondage ci = (PonctualItem_Sondage)bi;

    }


    public override void Apply(eUndoState state, UndoReccord rec)
    {

        base.Apply(state, rec);


    }
}
