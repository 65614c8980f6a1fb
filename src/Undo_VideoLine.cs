/*
 * Snapshots a video line's id, index and per-item undo data so that adding or deleting the whole
 * line can be reversed and replayed. The constructor captures state through ExtractData, which
 * builds one item-level undo object for each item on the line, choosing each item's action from
 * its concrete type. Apply works on the timeline through MainLogicEditeur: it either removes the
 * line found by id, or recreates it at the stored index with the stored id. When a deletion is
 * undone, it then restores the items one frame later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DaldeVio;
using DaldeVio.nsVideoLine;

public class Undo_VideoLine : Undo_BASE {
	protected string videoLineId;
	protected int videoLineIndex;
	/// <summary>
	/// Item snapshots filled by ExtractData; Apply replays them only when undoing DeleteVideoLine.
	/// </summary>
	protected List<Undo_BaseItem> allItems = new List<Undo_BaseItem>();

	public Undo_VideoLine(VideoLine vl, eUndoAction act) : base(act) {
		action = act;
		ExtractData(vl, act);
	}
	
	public virtual void ExtractData(VideoLine vl, eUndoAction act) {
		videoLineId = vl.mId;
		videoLineIndex = vl.GetLineIndex();
		allItems.Clear();
		foreach(BaseItem bit in vl.mAllItems) {
			Type t = bit.GetType();
			// Starts from the action field, which equals act when called from the constructor; an
			// unlisted item type keeps it. Example: a TextItem under DeleteVideoLine becomes
			// Delete_TextItem.
			eUndoAction act2 = action;
			switch(act) {
				case eUndoAction.DeleteVideoLine : {
					if (t == typeof(VideoItem))				act2 = eUndoAction.Delete_VideoItem;
					if (t == typeof(ImageItem))				act2 = eUndoAction.Delete_ImageItem;
					if (t == typeof(ButtonItem))			act2 = eUndoAction.Delete_ButtonItem;
					if (t == typeof(ShapeItem))				act2 = eUndoAction.Delete_ShapeItem;
					if (t == typeof(TextItem))				act2 = eUndoAction.Delete_TextItem;
					if (t == typeof(AudioItem))				act2 = eUndoAction.Delete_AudioItem;
					if (t == typeof(MarkerItem))			act2 = eUndoAction.Delete_MarkerItem;
					if (t == typeof(PonctualItem_Cibles))	act2 = eUndoAction.Delete_CiblesItem;
					if (t == typeof(PonctualItem_Jump))		act2 = eUndoAction.Delete_JumpItem;
					if (t == typeof(PonctualItem_Pause))	act2 = eUndoAction.Delete_PauseItem;
					if (t == typeof(PonctualItem_Quizz))	act2 = eUndoAction.Delete_QuizzItem;
					if (t == typeof(PonctualItem_Sondage))	act2 = eUndoAction.Delete_SondageItem;
				break; }
				case eUndoAction.AddVideoLine : {
					if (t == typeof(VideoItem))				act2 = eUndoAction.Add_VideoItem;
					if (t == typeof(ImageItem))				act2 = eUndoAction.Add_ImageItem;
					if (t == typeof(ButtonItem))			act2 = eUndoAction.Add_ButtonItem;
					if (t == typeof(ShapeItem))				act2 = eUndoAction.Add_ShapeItem;
					if (t == typeof(TextItem))				act2 = eUndoAction.Add_TextItem;
					if (t == typeof(AudioItem))				act2 = eUndoAction.Add_AudioItem;
					if (t == typeof(MarkerItem))			act2 = eUndoAction.Add_MarkerItem;
					if (t == typeof(PonctualItem_Cibles))	act2 = eUndoAction.Add_CiblesItem;
					if (t == typeof(PonctualItem_Jump))		act2 = eUndoAction.Add_JumpItem;
					if (t == typeof(PonctualItem_Pause))	act2 = eUndoAction.Add_PauseItem;
					if (t == typeof(PonctualItem_Quizz))	act2 = eUndoAction.Add_QuizzItem;
					if (t == typeof(PonctualItem_Sondage))	act2 = eUndoAction.Add_SondageItem;
				break; }
			}
			
			// CreateInstance calls the mapped class's (BaseItem, eUndoAction) constructor, and the
			// cast requires that class to derive from Undo_BaseItem.
			Type typeUndo = UndoManager.GetUndoTypeByBaseItem(bit);
			object[] param = {bit, act2};
			object u = Activator.CreateInstance(typeUndo, param);
			Undo_BaseItem undoItem = (Undo_BaseItem)u;
			allItems.Add(undoItem);
		}
	}
	
	public override void Apply(eUndoState state, UndoReccord rec = null) {
		switch(action) {
			case eUndoAction.AddVideoLine : {
				if (state == eUndoState.Undo) {
					VideoLine vl = MainLogicEditeur.mTimeLine.GetVideoLineById(videoLineId);
					if (vl != null) {
						MainLogicEditeur.mTimeLine.DeleteVideoLine(vl);
					}
				}else if (state == eUndoState.Redo) {
					// The recreated line gets the saved id so later lookups by id find it again.
					VideoLine vl = MainLogicEditeur.mTimeLine.AddVideoLine(videoLineIndex);
					vl.mId = videoLineId;
				}
			break; }
			case eUndoAction.DeleteVideoLine : {
				if (state == eUndoState.Undo) {
					VideoLine vl = MainLogicEditeur.mTimeLine.AddVideoLine(videoLineIndex);
					vl.mId = videoLineId;
					// Item snapshots run one frame after the line is recreated, each with the Undo
					// state and no record.
					AsynchronousTaskManager.ExecuteInSomeFrames(1, (data) => {
						foreach(Undo_BaseItem it in allItems) {
							it.Apply(state, null);
						}
					}, data:null);
				}else if (state == eUndoState.Redo) {
					// If no line has this id, nothing is deleted.
					VideoLine vl = MainLogicEditeur.mTimeLine.GetVideoLineById(videoLineId);
					if (vl != null) {
						MainLogicEditeur.mTimeLine.DeleteVideoLine(vl);
					}
				}
			break; }
		}
	}

	#region UNUSED
	public override void ApplyData<T>(T item) {}
	#endregion
}
