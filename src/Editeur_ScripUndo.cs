/*
 * Snapshot objects for editor undo and redo: each captures the current state of the category tree
 * or of one interaction when it is constructed, and writes that state back when Apply runs.
 * Undo_Categories stores every category by ID and, on Apply, rebuilds the whole tree in two
 * passes. Undo_Interaction stores an interaction's ID, type, clip ID and five flags. Its Apply
 * either swaps interactions using the record's start and end snapshots, or restores the flags. Its
 * subclasses add their own fields and refresh or rebuild the matching options window after
 * restoring.
 */
using System;
using System.Collections.Generic;
using MimeVex;
using DaldeVio;
using DaldeVio.nsVideoLine;

public abstract class Undo_BASE
{
	/// <summary>
	/// Picks the branch that Apply takes in the subclasses.
	/// </summary>
	public eUndoAction action;
	/// <summary>
	/// state gives the direction; rec holds the before and after snapshots that a switch needs.
	/// </summary>
	public abstract void Apply( eUndoState state, UndoReccord rec );
	public abstract void ApplyData<T>( T item );

	public Undo_BASE( eUndoAction act )
	{
		action = act;
	}
}

public class Undo_Categories : Undo_BASE
{
	public class cCat
	{
		public string mID;
		public string mLabel;
		public string mParentId;
		/// <summary>
		/// Left null when the category has no children; Apply checks for null before reading it.
		/// </summary>
		public List<string> mIdChilds;

		public cCat( )
		{
		}

		public cCat( Categorie c )
		{
			this.mLabel = c.mLabel;
			this.mID = c.mID;
			// Parents and children are stored as IDs, because Apply clears the live objects and
			// makes new ones.
			this.mParentId = c.mParent != null ? c.mParent.mID : null;
			
			if( c.mChilds != null && c.mChilds.Count > 0 )
			{
				this.mIdChilds = new List<string>();
			
				foreach( var item in c.mChilds )
					this.mIdChilds.Add( item.Value.mID );
			}
		}
	}

	/// <summary>
	/// Uses the same keys as CategoriesManager.mAllCategoriesByID, so Apply can restore each entry
	/// under its original key.
	/// </summary>
	protected Dictionary<string, cCat> mCatByID = new Dictionary<string, cCat>();

	public Undo_Categories( eUndoAction act ) : base( act )
	{
		// The snapshot is taken here, so it holds the tree as it is when the record is created.
		ExtractData();
	}

	public virtual void ExtractData()
	{
		foreach( var item in CategoriesManager.mAllCategoriesByID )
		{
			cCat cat = new cCat( item.Value );
			this.mCatByID.Add( item.Key, cat );
		}
	}

	/// <summary>
	/// The first pass creates every Categorie; the second links parents and children. Links are
	/// made only once all objects exist, because a child may come before its parent in dictionary
	/// order and its parent lookup would fail.
	/// </summary>
	public override void Apply( eUndoState state, UndoReccord rec )
	{
		// The maps are cleared before the rebuild, since Add throws on a key that is already
		// present.
		CategoriesManager.Clean();
		CategoriesManager.mMainCategoriesList.Clear();
		CategoriesManager.mAllCategoriesByID.Clear();
		
		foreach( KeyValuePair<string, cCat> item in this.mCatByID )
		{
			cCat cat = item.Value;
			Categorie newCat = new Categorie( null, cat.mLabel );
			newCat.mID = cat.mID;
			CategoriesManager.mAllCategoriesByID.Add( item.Key, newCat );

			// Only roots with a non-empty key go into the main list. That list is keyed by label,
			// so root labels must be distinct or Add throws.
			if( item.Key != string.Empty && cat.mParentId == null )
			{
				CategoriesManager.mMainCategoriesList.Add( cat.mLabel, newCat );
			}
		}

		foreach( KeyValuePair<string, cCat> item in this.mCatByID )
		{
			cCat cat = item.Value;
			Categorie newCat = CategoriesManager.mAllCategoriesByID[item.Key];
			// The indexer throws if a stored parent ID has no entry in this snapshot.
			newCat.mParent = cat.mParentId != null ? CategoriesManager.mAllCategoriesByID[cat.mParentId] : null;
			// Each category gets a new child map, even when it has no children.
			newCat.mChilds = new Dictionary<string, Categorie>();
			
			if( cat.mIdChilds != null )
			{
				foreach( var childId in cat.mIdChilds )
				{
					newCat.mChilds.Add( childId, CategoriesManager.mAllCategoriesByID[childId] );
				}
			}
		}

		CategoriesManager.Refresh();
	}

	public override void ApplyData<T>( T item )
	{
	}
}

public class Undo_Interaction : Undo_BASE
{
	protected string itemId;
	/// <summary>
	/// eInteractionType.No marks a snapshot taken when there was no interaction.
	/// </summary>
	protected eInteractionType itemType;
	protected string clipId;

	protected bool mHideClipWhenInteractionActivated = false;
	protected bool mInfiniteWakeUp = false;
	protected bool mAutoLaunchContent = false;
	protected bool mLoopVideoDuringUserResponse = false;
	protected bool mClipMustBeHidenOnScreen = false;

	public Undo_Interaction( Interaction i, eUndoAction act ) : base( act )
	{
		ExtractData( i );
	}

	public virtual void ExtractData( Interaction i )
	{
		// A null interaction is recorded only as type No; a switch then skips removing or creating
		// on that side.
		if( i == null )
		{
			this.itemType = eInteractionType.No;
			return;
		}
		this.itemId = i.mID;
		this.itemType = i.mType;
		this.clipId = i.mClip != null ? i.mClip.id : null;
		this.mHideClipWhenInteractionActivated = i.mHideClipWhenInteractionActivated;
		this.mInfiniteWakeUp = i.mInfiniteWakeUp;
		this.mAutoLaunchContent = i.mAutoLaunchContent;
		this.mLoopVideoDuringUserResponse = i.mLoopVideoDuringUserResponse;
		this.mClipMustBeHidenOnScreen = i.mClipMustBeHidenOnScreen;
	}

	public override void Apply( eUndoState state, UndoReccord rec )
	{
		Interaction item = InteractionsManager.GetInteractionById( this.itemId );

		switch( action )
		{
		// dataStart[0] is the state before the switch and dataEnd[0] the state after. Undo removes
		// the after interaction and recreates the before one on its clip; Redo does the reverse.
		// Example: switching a jump to nothing gives u0 of jump type and u1 of type No, so Undo
		// only recreates the jump on u0.clipId's clip.
		case eUndoAction.SwitchInteraction:
			Undo_Interaction u0 = (Undo_Interaction)rec.dataStart[0];
			Undo_Interaction u1 = (Undo_Interaction)rec.dataEnd[0];
			switch( state )
			{
			case eUndoState.Undo:
				if( u1.itemType != eInteractionType.No )
				{
					Interaction oldInt1 = InteractionsManager.GetInteractionById( u1.itemId );
					// Only the interaction goes; the clip stays so that the other snapshot can be
					// attached to it.
					InteractionsManager.RemoveInteractionWithoutRemoveClip( oldInt1 );
				}

				if( u0.itemType != eInteractionType.No )
				{
					ClipItem clip = (ClipItem)MainLogicEditeur.mTimeLine.GetItemById( u0.clipId );
					// The UpdateClipInteraction override that runs is chosen by this object's
					// type, while the values come from u0.
					this.CreateInteractionAndAffectToClip( u0, clip );
				}
				ZoneOptions.SetNeedToRebuild();
				break;
			case eUndoState.Redo:
				if( u0.itemType != eInteractionType.No )
				{
					Interaction oldInt1 = InteractionsManager.GetInteractionById( u0.itemId );
					InteractionsManager.RemoveInteractionWithoutRemoveClip( oldInt1 );
				}

				if( u1.itemType != eInteractionType.No )
				{
					ClipItem clip = (ClipItem)MainLogicEditeur.mTimeLine.GetItemById( u1.clipId );
					this.CreateInteractionAndAffectToClip( u1, clip );
				}
				ZoneOptions.SetNeedToRebuild();
				break;
			}
		break;

		// Only the five flags are restored. If no interaction has this ID, nothing is changed, but
		// a rebuild is still requested.
		case eUndoAction.InteractionState:
			if( item != null )
			{
				this.ApplyData<Interaction>( item );
			}
			ZoneOptions.SetNeedToRebuild();
			break;
		}
	}

	public override void ApplyData<T>( T item )
	{
		// A type parameter cannot be cast straight to Interaction, so the cast goes through
		// Object.
		Interaction inter = (Interaction)(Object)item;
		inter.mHideClipWhenInteractionActivated = this.mHideClipWhenInteractionActivated;
		inter.mInfiniteWakeUp = this.mInfiniteWakeUp;
		inter.mAutoLaunchContent = this.mAutoLaunchContent;
		inter.mLoopVideoDuringUserResponse = this.mLoopVideoDuringUserResponse;
		inter.mClipMustBeHidenOnScreen = this.mClipMustBeHidenOnScreen;
	}
	
	/// <summary>
	/// Subclasses override this to restore their own fields after these flags.
	/// </summary>
	public virtual void ApplyOnInteraction( Interaction item )
	{
		item.mHideClipWhenInteractionActivated = this.mHideClipWhenInteractionActivated;
		item.mInfiniteWakeUp = this.mInfiniteWakeUp;
		item.mAutoLaunchContent = this.mAutoLaunchContent;
		item.mLoopVideoDuringUserResponse = this.mLoopVideoDuringUserResponse;
		item.mClipMustBeHidenOnScreen = this.mClipMustBeHidenOnScreen;
	}
	
	public void CreateInteractionAndAffectToClip(ClipItem clip )
	{
		this.CreateInteractionAndAffectToClip( this, clip );
	}
	
	public void CreateInteractionAndAffectToClip( Undo_Interaction uI, ClipItem clip )
	{
		// UpdateClipInteraction then reads clip.mInteraction, so this call must already have
		// attached the new interaction to the clip.
		InteractionsManager.AddInteraction( uI.itemType, clip );
		this.UpdateClipInteraction( uI, clip );
	}

	public void UpdateClipInteraction(ClipItem clip )
	{
		this.UpdateClipInteraction( this, clip );
	}

	public virtual void UpdateClipInteraction( Undo_Interaction uI, ClipItem clip )
	{
		// Puts back the snapshot's ID, so later records that look up this interaction by ID find
		// the recreated one.
		clip.mInteraction.mID = uI.itemId;
	}
}

public class Undo_Interaction_Cibles : Undo_Interaction
{
	/// <summary>
	/// Each list holds copies made with copy constructors, so later edits to the live interaction
	/// leave the snapshot as it was.
	/// </summary>
	protected List<Interaction_Cibles.cCible> mCiblesList;
	protected List<Interaction_Cibles.cZone> mZonesList;
    protected List<Interaction_Cibles.cTitre> mTitresList;
	protected string mActionOnAllCorrect = string.Empty;
	protected string mActionOnError = string.Empty;		
	protected string mQuestionString = string.Empty;
	protected string mCategorie = string.Empty;
	protected string mCategorieID = string.Empty;

	/// <summary>
	/// The body is empty, but the base constructor calls the ExtractData override below. Derived
	/// field initializers run before the base constructor, so they do not overwrite what
	/// ExtractData stores.
	/// </summary>
	public Undo_Interaction_Cibles( Interaction_Cibles item, eUndoAction act ) : base( item, act )
	{
	}

	public override void ExtractData( Interaction i )
	{
		base.ExtractData( i );
		// Expects a non-null Interaction_Cibles.
		Interaction_Cibles item = (Interaction_Cibles)i;
		this.mActionOnAllCorrect = item.mActionOnAllCorrect;
		this.mActionOnError = item.mActionOnError;
		this.mQuestionString = item.mQuestionString;
		this.mCategorie = item.mCategorie;
		this.mCategorieID = item.mCategorieID;

		this.mCiblesList = new List<Interaction_Cibles.cCible>();
		foreach( Interaction_Cibles.cCible c in item.mCiblesList )
		{
			this.mCiblesList.Add( new Interaction_Cibles.cCible( c ) );
		}

		this.mZonesList = new List<Interaction_Cibles.cZone>();
		foreach( Interaction_Cibles.cZone c in item.mZonesList )
		{
			this.mZonesList.Add( new Interaction_Cibles.cZone( c ) );
		}

		this.mTitresList = new List<Interaction_Cibles.cTitre>();
		foreach( Interaction_Cibles.cTitre c in item.mTitresList )
		{
			this.mTitresList.Add( new Interaction_Cibles.cTitre( c ) );
		}
	}

	/// <summary>
	/// After the base switch or flag restore, the full targets content is written onto the
	/// interaction with this snapshot's ID.
	/// </summary>
	public override void Apply( eUndoState state, UndoReccord rec )
	{
		base.Apply( state, rec );
		Interaction inter = InteractionsManager.GetInteractionById( this.itemId );
		this.ApplyData<Interaction>( inter );
	}

	public override void ApplyData<T>( T item )
	{
		this.ApplyOnInteraction( (Interaction)(Object)item );
	}

	public override void ApplyOnInteraction( Interaction i )
	{
		base.ApplyOnInteraction( i );
		Interaction_Cibles item = (Interaction_Cibles)i;
		item.mActionOnAllCorrect = this.mActionOnAllCorrect;
		item.mActionOnError = this.mActionOnError;
		item.mQuestionString = this.mQuestionString;
		item.mCategorie = this.mCategorie;
		item.mCategorieID = this.mCategorieID;

		// Zones are restored before targets, because the targets are relinked to the zone objects
		// in this live list.
		item.mZonesList.Clear();
		foreach( Interaction_Cibles.cZone c in this.mZonesList )
		{
			// Copies go into the live interaction, so later edits leave the snapshot's entries as
			// they were.
			item.mZonesList.Add( new Interaction_Cibles.cZone( c ) );
		}
	
		item.mCiblesList.Clear();
		foreach( Interaction_Cibles.cCible orig in this.mCiblesList )
		{
			// The copied target still refers to the snapshot's zones. Its zone IDs are collected,
			// the list is cleared, and each ID is resolved with GetZoneById to the live zone.
			Interaction_Cibles.cCible c = new Interaction_Cibles.cCible( orig );
			List< string > idList = new List<string>();
			foreach( Interaction_Cibles.cZone z in c.mAssociatedZonesList )
				idList.Add(z.id);

			c.mAssociatedZonesList.Clear();
			foreach( string id in idList )
			{
				Interaction_Cibles.cZone zone = item.GetZoneById( id );
				c.mAssociatedZonesList.Add( zone );
			}
			item.mCiblesList.Add( c );
		}
	
		//Titres
		item.mTitresList.Clear();
		foreach( Interaction_Cibles.cTitre orig in this.mTitresList )
		{
			Interaction_Cibles.cTitre tr = new Interaction_Cibles.cTitre( orig );
			tr.datasHasBeenFilled = true;
			item.mTitresList.Add(tr);
		}

		// If the targets window exists, only its display is refreshed. Otherwise the clip is
		// selected, the window is built and then initialised.
		if( ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Cibles] != null)
		{
			ZoneOptions_Cibles zoneCibles = ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Cibles].GetComponent< ZoneOptions_Cibles>();
			if(zoneCibles != null)
			{
				zoneCibles.UpdateDisplay();
			}
			
		}
		else
		{
			if( item.mClip.IsAClip() )
			{
				EventsManagerEditeur.OnClicClip( item.mClip );
				// Builds from the current window type and clip, which the OnClicClip call just
				// before is relied on to set.
				ZoneOptions.BuildWindow( ZoneOptions.mCurrentWindowType, ZoneOptions.mCurrentClipItem, true );

				ZoneOptions_Cibles zoneCibles = ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Cibles].GetComponent< ZoneOptions_Cibles>();
				zoneCibles.Init();
			}
		}			
	}

	/// <summary>
	/// Fills the interaction just recreated on the clip with the snapshot's full targets content,
	/// not only its flags.
	/// </summary>
	public override void UpdateClipInteraction( Undo_Interaction uI, ClipItem clip )
	{
		base.UpdateClipInteraction( uI, clip );
		uI.ApplyOnInteraction( (Interaction_Cibles)clip.mInteraction );
	}
}

public class Undo_Interaction_Jump : Undo_Interaction
{
	protected string mMarqueurDest = string.Empty;
	
	public Undo_Interaction_Jump( Interaction_Saut item, eUndoAction act ) : base( item, act )
	{
	}
	
	public override void ExtractData( Interaction i )
	{
		base.ExtractData( i );
		Interaction_Saut item  = (Interaction_Saut)i;
		this.mMarqueurDest = item.mMarqueurDest;
	}
	
	public override void Apply( eUndoState state, UndoReccord rec )
	{
		base.Apply( state, rec );
		Interaction inter = InteractionsManager.GetInteractionById( this.itemId );
		Interaction_Saut saut  = (Interaction_Saut)inter;
		// Calls ApplyOnInteraction directly, which restores the destination as well as the base
		// flags.
		this.ApplyOnInteraction( inter );
	}

	public override void ApplyOnInteraction( Interaction i )
	{
		base.ApplyOnInteraction( i );
		Interaction_Saut item  = (Interaction_Saut)i;
		item.mMarqueurDest = this.mMarqueurDest;
			
		// Same refresh-or-rebuild pattern as for targets, using the jump window.
		if( ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Saut] != null)
		{
			ZoneOptions_Saut zoneOptionsSaut = ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Saut].GetComponent< ZoneOptions_Saut>();
			if(zoneOptionsSaut != null)
			{
				zoneOptionsSaut.UpdateDisplay();
			}
		}
		else
		{
			if( item.mClip.IsAClip() )
			{
				EventsManagerEditeur.OnClicClip( item.mClip );
				ZoneOptions.BuildWindow( ZoneOptions.mCurrentWindowType, ZoneOptions.mCurrentClipItem, true );
				
				ZoneOptions_Saut zoneOptionsSaut = ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Saut].GetComponent< ZoneOptions_Saut>();
				zoneOptionsSaut.Init();
			}
		}
	}
	
	public override void UpdateClipInteraction( Undo_Interaction uI, ClipItem clip )
	{
		base.UpdateClipInteraction( uI, clip );
		// Restores the destination marker on the interaction just recreated for the clip.
		uI.ApplyOnInteraction( (Interaction_Saut)clip.mInteraction );
	}
}
