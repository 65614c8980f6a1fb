/*
 * Builds a title text zone bound to a cTitre and routes pointer events from a
 * GenericEventsController on the zone's object to the caller's callbacks. The constructor reuses
 * that controller if the object already has one. It then syncs the title with its cTitre through
 * ExportToTitre or ImportFromTitre, chosen by datasHasBeenFilled. Last, it forwards the base
 * change event to cbOnSomethingChange, cast back to Titre.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;


using MimeVex;
using static MimeVex.Interaction_Cibles;

namespace CiblesOnVideo
{
	public class Titre : TextZone
	{
		public cTitre mInteractionTitre;

		public Titre(GameObject parent, cTitre it, System.Action<Titre> cbOnDelete, System.Action<Titre> cbOnEnter, System.Action<Titre> cbOnExit, 
			System.Action<Titre, bool, TextZone.eTypeChange> cbOnSomethingChange, System.Action<TextZone> cbOnClic, bool visible, bool editable, InterfaceLecteurVideo _InterfaceLecteurVideo) : 
		base(cbOnClic, "", _InterfaceLecteurVideo, parent)
		{
			mInteractionTitre = it;

			GenericEventsController ge = mGo.GetComponent<GenericEventsController>();
			if (ge == null)
				ge = mGo.AddComponent<GenericEventsController>();
			ge.AddEventCallback((GenericEventsController.eEventType type, BaseEventData eventData)=>{
				switch(type)
				{
				// Presses do nothing here; cbOnClic is handed to the base constructor instead.
				case GenericEventsController.eEventType.Down:
					break;
				case GenericEventsController.eEventType.Up:
					// Deletion needs left Shift held while the right button is released.
					if ( Input.GetKey( KeyCode.LeftShift ) && ((PointerEventData)eventData).button == PointerEventData.InputButton.Right)
					{
						if (cbOnDelete!=null) cbOnDelete(this);
					}
					break;
				case GenericEventsController.eEventType.Enter:
					if (cbOnEnter!=null) cbOnEnter(this);
					break;
				case GenericEventsController.eEventType.Exit:
					if (cbOnExit!=null) cbOnExit(this);
					break;
				}
			});
			
			if (mInteractionTitre.datasHasBeenFilled)
			{
				mInteractionTitre.ExportToTitre( this );
			}else
			{
				mInteractionTitre.ImportFromTitre( this );
			}
			// The forwarding listener is added after the sync above, so any change event raised
			// during that sync does not reach cbOnSomethingChange.
			if (cbOnSomethingChange != null)
				OnSomethingChange.AddListener((tz, beforeChange, type) =>
				{
					cbOnSomethingChange((Titre)tz, beforeChange, type);
				});
		}
	}
}
