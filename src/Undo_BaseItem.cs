/*
 * Root undo record for timeline items: stores id, type and position, and on undo or redo finds the
 * item by id and moves it back.
 */
using UnityEngine;
using DaldeVio.nsVideoLine;
using DaldeVio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Undo_BaseItem : Undo_BASE
{
    protected string itemId;
    protected float positionMs;
    protected eLineItemType afk;
    public Undo_BaseItem(BaseItem bi, eUndoAction act) 
        : base(act){
        // Virtual call: subclass ExtractData overrides run here, before their own constructor
        // bodies.
        ExtractData(bi);
    }

    public virtual void ExtractData(BaseItem bi)
    {
        afk = bi.itemType;
        itemId = bi.id;
        positionMs = bi.GetPosition(false);

    }
    public override void Apply(eUndoState state, UndoReccord rec)
    {
        BaseItem bi = MainLogicEditeur.mTimeLine.GetItemById(itemId);
        if (bi != null)
        {
            bi.SetPosition(positionMs);
        }   
    }

    public override void ApplyData<T>(T item)
    {
        

    }
}
