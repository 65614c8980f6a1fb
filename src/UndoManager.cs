using UnityEngine;
using System;
using System.Collections.Generic;
#if UNITY_EDITOR
	using UnityEditor;
#endif
using DaldeVio.nsVideoLine;


public class UndoManager {	
	public static List<UndoReccord>	mList = new List<UndoReccord>();
	public static int				mPositionInReccord = 0;
	
	//-----------------------------------------------------------------------------------
	public static void Init () {
	} 
	//-----------------------------------------------------------------------------------
	public static void Process() {
		if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown (KeyCode.Z)) {
			Undo();
		}
		if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown (KeyCode.Y)) {
			Redo();
		}
	}
	//-----------------------------------------------------------------------------------
	public static void RecStartEndState<T>(T obj, eUndoAction action, params object[] datas) {
		RecStartState<T>(obj, action, datas);
		RecEndState<T>(obj, action, datas);
	}
	//-----------------------------------------------------------------------------------
	public static void RemoveLastReccordState() {
		if (mList.Count == 0) return;
		mList.RemoveAt(mList.Count-1);	
		while (mPositionInReccord > mList.Count){ 
			mPositionInReccord--;	
		}
	}
	//-----------------------------------------------------------------------------------
	public static UndoReccord RecStartState<T>(T obj, eUndoAction action, params object[] datas) {
		while (mPositionInReccord < mList.Count) {
			Debug.LogWarning("UNDO REC Remove item :" + (mList.Count-1) + "   reste:" + mList.Count);
			mList.RemoveAt(mList.Count-1);
		}
		
		if ((typeof(T) == typeof(BaseItem)) || typeof(T).IsSubclassOf(typeof(BaseItem))) {
			BaseItem bit = (BaseItem)((object)obj);
			UndoReccord rec = null;
			Type t = bit.GetType();
			switch(action) {
				case eUndoAction.Delete_CLIP : {
					if (t == typeof(VideoItem))				action = eUndoAction.Delete_VideoItem;
					if (t == typeof(ImageItem))				action = eUndoAction.Delete_ImageItem;
					if (t == typeof(ButtonItem))			action = eUndoAction.Delete_ButtonItem;
					if (t == typeof(ShapeItem))				action = eUndoAction.Delete_ShapeItem;
					if (t == typeof(TextItem))				action = eUndoAction.Delete_TextItem;
					if (t == typeof(AudioItem))				action = eUndoAction.Delete_AudioItem;
					if (t == typeof(MarkerItem))			action = eUndoAction.Delete_MarkerItem;
					if (t == typeof(PonctualItem_Cibles))	action = eUndoAction.Delete_CiblesItem;
					if (t == typeof(PonctualItem_Jump))		action = eUndoAction.Delete_JumpItem;
					if (t == typeof(PonctualItem_Pause))	action = eUndoAction.Delete_PauseItem;
					if (t == typeof(PonctualItem_Quizz))	action = eUndoAction.Delete_QuizzItem;
					if (t == typeof(PonctualItem_Sondage))	action = eUndoAction.Delete_SondageItem;
				break; }
				case eUndoAction.Add_CLIP :{
					if (t == typeof(VideoItem))				action = eUndoAction.Add_VideoItem;
					if (t == typeof(ImageItem))				action = eUndoAction.Add_ImageItem;
					if (t == typeof(ButtonItem))			action = eUndoAction.Add_ButtonItem;
					if (t == typeof(ShapeItem))				action = eUndoAction.Add_ShapeItem;
					if (t == typeof(TextItem))				action = eUndoAction.Add_TextItem;
					if (t == typeof(AudioItem))				action = eUndoAction.Add_AudioItem;
					if (t == typeof(MarkerItem))			action = eUndoAction.Add_MarkerItem;
					if (t == typeof(PonctualItem_Cibles))	action = eUndoAction.Add_CiblesItem;
					if (t == typeof(PonctualItem_Jump))		action = eUndoAction.Add_JumpItem;
					if (t == typeof(PonctualItem_Pause))	action = eUndoAction.Add_PauseItem;
					if (t == typeof(PonctualItem_Quizz))	action = eUndoAction.Add_QuizzItem;
					if (t == typeof(PonctualItem_Sondage))	action = eUndoAction.Add_SondageItem;
				break; }
				default: break;
			}
			
			rec = new UndoReccord(action);	
			
			Type typeUndo = GetUndoTypeByBaseItem(bit);	
			rec.dataStart = new List<Undo_BASE>();
			object u = Activator.CreateInstance(typeUndo, new object[]{bit, action});
			rec.dataStart.Add((Undo_BASE)u);
			
			mList.Add (rec);
			mPositionInReccord++;
			return rec;
		}else if (typeof(T) == typeof(List<BaseItem>)) {
			List<BaseItem> datasList = (List<BaseItem>)((object)obj);
			UndoReccord rec = new UndoReccord(action);	
				
			rec.dataStart = new List<Undo_BASE>();
			foreach(BaseItem bit in datasList) {
				Type t = bit.GetType();
				eUndoAction act = action;
				switch(action) {
					case eUndoAction.Delete_CLIP : {
						if (t == typeof(VideoItem))				act = eUndoAction.Delete_VideoItem;
						if (t == typeof(ImageItem))				act = eUndoAction.Delete_ImageItem;
						if (t == typeof(ButtonItem))			act = eUndoAction.Delete_ButtonItem;
						if (t == typeof(ShapeItem))				act = eUndoAction.Delete_ShapeItem;
						if (t == typeof(TextItem))				act = eUndoAction.Delete_TextItem;
						if (t == typeof(AudioItem))				act = eUndoAction.Delete_AudioItem;
						if (t == typeof(MarkerItem))			act = eUndoAction.Delete_MarkerItem;
						if (t == typeof(PonctualItem_Cibles))	act = eUndoAction.Delete_CiblesItem;
						if (t == typeof(PonctualItem_Jump))		act = eUndoAction.Delete_JumpItem;
						if (t == typeof(PonctualItem_Pause))	act = eUndoAction.Delete_PauseItem;
						if (t == typeof(PonctualItem_Quizz))	act = eUndoAction.Delete_QuizzItem;
						if (t == typeof(PonctualItem_Sondage))	act = eUndoAction.Delete_SondageItem;
					break; }
					case eUndoAction.Add_CLIP :{
						if (t == typeof(VideoItem))				act = eUndoAction.Add_VideoItem;
						if (t == typeof(ImageItem))				act = eUndoAction.Add_ImageItem;
						if (t == typeof(ButtonItem))			act = eUndoAction.Add_ButtonItem;
						if (t == typeof(ShapeItem))				act = eUndoAction.Add_ShapeItem;
						if (t == typeof(TextItem))				act = eUndoAction.Add_TextItem;
						if (t == typeof(AudioItem))				act = eUndoAction.Add_AudioItem;
						if (t == typeof(MarkerItem))			act = eUndoAction.Add_MarkerItem;
						if (t == typeof(PonctualItem_Cibles))	act = eUndoAction.Add_CiblesItem;
						if (t == typeof(PonctualItem_Jump))		act = eUndoAction.Add_JumpItem;
						if (t == typeof(PonctualItem_Pause))	act = eUndoAction.Add_PauseItem;
						if (t == typeof(PonctualItem_Quizz))	act = eUndoAction.Add_QuizzItem;
						if (t == typeof(PonctualItem_Sondage))	act = eUndoAction.Add_SondageItem;
					break; }
				}
				
				Type typeUndo = GetUndoTypeByBaseItem(bit);	
				object u = Activator.CreateInstance(typeUndo, new object[]{bit, act});
				rec.dataStart.Add((Undo_BASE)u);
			}
			
			mList.Add (rec);
			mPositionInReccord++;
			return rec;
		}else if(typeof(T) == typeof(VideoLine)) {
			VideoLine obj2 = (VideoLine)((object)obj);
			UndoReccord rec = null;
				rec = new UndoReccord(action);
				
				Undo_VideoLine u = new Undo_VideoLine(obj2, action);
				rec.dataStart = new List<Undo_BASE>();
				rec.dataStart.Add((Undo_BASE)u);
			
			mList.Add (rec);
			mPositionInReccord++;
			return rec;
		}else if (typeof(T) == typeof(MimeVex.Interaction)) {
			MimeVex.Interaction obj2 = (MimeVex.Interaction)((object)obj);
			UndoReccord rec = null;
			
			switch(action) {
				case eUndoAction.Cibles_AddZoneInteraction:
				case eUndoAction.Cibles_DeleteZoneInteraction:
				case eUndoAction.Cibles_ZonePolygonChange:
				case eUndoAction.Cibles_AddCibleInteraction:
				case eUndoAction.Cibles_DeleteCibleInteraction:
				case eUndoAction.Cibles_AffectColorToZone:
				case eUndoAction.Cibles_ChangeCibleCounter:
				case eUndoAction.Cibles_ChangeTitre:
				case eUndoAction.Quizz_AddReponse:
				case eUndoAction.Quizz_DeleteReponse:
				case eUndoAction.Quizz_SomethingChange:
				case eUndoAction.Sondage_AddReponse:
				case eUndoAction.Sondage_DeleteReponse:
				case eUndoAction.Sondage_SomethingChange:
				case eUndoAction.Jump_SomethingChange:
				case eUndoAction.InteractionState:
				case eUndoAction.SwitchInteraction:
					rec = new UndoReccord(action);				
					Type typeUndo = GetUndoTypeByInteraction(obj2);	
					rec.dataStart = new List<Undo_BASE>();
					object u = Activator.CreateInstance(typeUndo, new object[]{obj2, action});
					rec.dataStart.Add((Undo_BASE)u);
				
					mList.Add (rec);
					mPositionInReccord++;
				break;
			}
			return rec;
		}else if (typeof(T) == typeof(MimeVex.Categorie)) {
			UndoReccord rec = null;
				rec = new UndoReccord(action);				
				rec.dataStart = new List<Undo_BASE>();
				Undo_Categories u = new Undo_Categories(action);
				rec.dataStart.Add((Undo_BASE)u);
			
			mList.Add (rec);
			mPositionInReccord++;
			return rec;
		}else {
			Debug.LogError("UndoManager.Rec objet non supporté.");	
		}
		return null;
	}
	//-----------------------------------------------------------------------------------
	public static void RecEndState<T>(T obj, eUndoAction action, params object[] datas) {
		if ((typeof(T) == typeof(BaseItem)) || typeof(T).IsSubclassOf(typeof(BaseItem))) {
			switch(action) {
				case eUndoAction.Add_CLIP :
				case eUndoAction.Delete_CLIP : {
					UndoReccord rec = mList[mList.Count-1];
					rec.dataEnd = rec.dataStart;
				break;}
				
				case eUndoAction.DragPonctualClip:
				case eUndoAction.DragMediaClip:
				case eUndoAction.CropMediaClipByLeft:
				case eUndoAction.CropMediaClipByRight:
				case eUndoAction.MoveGraphicClipOnScreen: 
				case eUndoAction.ResizeGraphicClipOnScreen: 
				case eUndoAction.Shape_ChangeColor:
				case eUndoAction.Shape_ChangePolygonPoints:
				case eUndoAction.Audio_SetVolume:
				case eUndoAction.Marker_Move: {
					BaseItem bit = (BaseItem)((object)obj);
					UndoReccord rec = mList[mList.Count-1];
					rec.dataEnd = new List<Undo_BASE>();
					Type typeUndo = GetUndoTypeByBaseItem(bit);	
					object u = Activator.CreateInstance(typeUndo, new object[]{bit, action});
					rec.dataEnd.Add((Undo_BASE)u);
				break;}
				default: {
					Debug.LogError("Not take in count: " + action);
					break;
				}
			}
		}else if (typeof(T) == typeof(List<BaseItem>)) {
			List<BaseItem> datasList = (List<BaseItem>)((object)obj);
			UndoReccord rec = mList[mList.Count-1];
				if (action == eUndoAction.Add_CLIP || action == eUndoAction.Delete_CLIP) { rec.dataEnd = rec.dataStart; return; }
				rec.dataEnd = new List<Undo_BASE>();
				foreach(BaseItem bit in datasList) {
					Type typeUndo = GetUndoTypeByBaseItem(bit);	
					object u = Activator.CreateInstance(typeUndo, new object[]{bit, action});
					rec.dataEnd.Add((Undo_BASE)u);
				}
		}else if(typeof(T) == typeof(VideoLine)) {
			VideoLine obj2 = (VideoLine)((object)obj);
			
			UndoReccord rec = mList[mList.Count-1];
				rec.dataEnd = rec.dataStart;
			}else if (typeof(T) == typeof(MimeVex.Interaction)) {
				MimeVex.Interaction obj2 = (MimeVex.Interaction)((object)obj);
				UndoReccord rec = null;
				
				rec = mList[mList.Count-1];		
				switch(action) {
					case eUndoAction.Cibles_AddZoneInteraction:
					case eUndoAction.Cibles_DeleteZoneInteraction:
					case eUndoAction.Cibles_ZonePolygonChange:
					case eUndoAction.Cibles_AddCibleInteraction:
					case eUndoAction.Cibles_DeleteCibleInteraction:
					case eUndoAction.Cibles_AffectColorToZone:
					case eUndoAction.Cibles_ChangeCibleCounter:
					case eUndoAction.Cibles_ChangeTitre:
					case eUndoAction.Quizz_AddReponse:
					case eUndoAction.Quizz_DeleteReponse:
					case eUndoAction.Quizz_SomethingChange:
					case eUndoAction.Sondage_AddReponse:
					case eUndoAction.Sondage_DeleteReponse:
					case eUndoAction.Sondage_SomethingChange:
					case eUndoAction.Jump_SomethingChange:
					case eUndoAction.InteractionState:
					case eUndoAction.SwitchInteraction:
						Type typeUndo = GetUndoTypeByInteraction(obj2);	
						rec.dataEnd = new List<Undo_BASE>();
						object u = Activator.CreateInstance(typeUndo, new object[]{obj2, action});
						rec.dataEnd.Add((Undo_BASE)u);
					break;
				}
			}else if (typeof(T) == typeof(MimeVex.Categorie)) {
			UndoReccord rec = null;
				rec = mList[mList.Count-1];	
				rec.dataEnd = new List<Undo_BASE>();
				Undo_Categories u = new Undo_Categories(action);
				rec.dataEnd.Add((Undo_BASE)u);
			}else {
			Debug.LogError("UndoManager.Rec objet non supporté.");	
		}
	}
	//-----------------------------------------------------------------------------------
	public static Type GetUndoTypeByBaseItem(BaseItem it) {
		if (typeof(VideoItem) == it.GetType()) 					return typeof(Undo_VideoItem);
		if (typeof(ImageItem) == it.GetType()) 					return typeof(Undo_ImageItem);
		if (typeof(ButtonItem) == it.GetType()) 				return typeof(Undo_ButtonItem);
		if (typeof(ShapeItem) == it.GetType()) 					return typeof(Undo_ShapeItem);
		if (typeof(TextItem) == it.GetType()) 					return typeof(Undo_TextItem);
		if (typeof(AudioItem) == it.GetType()) 					return typeof(Undo_AudioItem);
		if (typeof(MarkerItem) == it.GetType()) 				return typeof(Undo_MarkerItem);
		if (typeof(PonctualItem_Cibles) == it.GetType()) 		return typeof(Undo_PonctualItem_Cibles);
		if (typeof(PonctualItem_Jump) == it.GetType()) 			return typeof(Undo_PonctualItem_Jump);
		if (typeof(PonctualItem_Pause) == it.GetType()) 		return typeof(Undo_PonctualItem_Pause);
		if (typeof(PonctualItem_Quizz) == it.GetType()) 		return typeof(Undo_PonctualItem_Quizz);
		if (typeof(PonctualItem_Sondage) == it.GetType()) 		return typeof(Undo_PonctualItem_Sondage);
		
		Debug.LogError("GetUndoTypeByBaseItem type non gere: " + it.GetType());
		return null;
	}
	//-----------------------------------------------------------------------------------
	public static Type GetUndoTypeByInteraction(MimeVex.Interaction it) {
		if (it == null)											return typeof(Undo_Interaction);
		if (it.mType == MimeVex.eInteractionType.Cibles) 		return typeof(Undo_Interaction_Cibles);
		if (it.mType == MimeVex.eInteractionType.Quizz) 		return typeof(Undo_Interaction_Quizz);
		if (it.mType == MimeVex.eInteractionType.Jump) 		return typeof(Undo_Interaction_Jump);
		if (it.mType == MimeVex.eInteractionType.Pause) 		return typeof(Undo_Interaction_Pause);
		if (it.mType == MimeVex.eInteractionType.Sondage) 		return typeof(Undo_Interaction_Sondage);
		
		return typeof(Undo_Interaction);
	}
	//-----------------------------------------------------------------------------------
	public static void Undo(){
		if (mList.Count > 0 && mPositionInReccord > 0) {
			mList[mPositionInReccord-1].ApplyDatasStart();	
			mPositionInReccord--;
		}
	}
	//-----------------------------------------------------------------------------------
	public static void Redo() {
		if (mPositionInReccord < mList.Count) {
			Debug.LogWarning("REDO " + UndoManager.mPositionInReccord);	
			mList[mPositionInReccord].ApplyDatasEnd();	
			mPositionInReccord++;
		}
	}
}

public class UndoReccord {
	public eUndoAction				action;
	public List<Undo_BASE>			dataStart;
	public List<Undo_BASE>			dataEnd;
	
	public UndoReccord(eUndoAction _type   ) {
		action = _type;
		dataStart = null;
		dataEnd = null;
	}
	public void ApplyDatasStart() {
		if (dataStart == null) {
			return;
		}
		foreach(Undo_BASE it in dataStart) {
			it.Apply(eUndoState.Undo, this);
		}
	}
	public void ApplyDatasEnd() {
		if (dataEnd == null) {
			return;
		}
		
		foreach(Undo_BASE it in dataEnd) {
			it.Apply(eUndoState.Redo, this);	
		}
	}
}
