/*
 * Builds an editable polygon under a parent and keeps it in step with a cZone whose homPointsList
 * holds the points. The constructor gives the model a GUID id when it has none, creates the
 * UIPolygon and routes its pointer events to the caller's callbacks. One frame later it either
 * seeds the model from the polygon's default points or loads the model's points into the polygon.
 * Later polygon edits are copied back into the model between before and after change
 * notifications, while Redraw pushes the model back out.
 */
using UnityEngine;
using System.Collections.Generic;

using static MimeVex.Interaction_Cibles;

namespace CiblesOnVideo
{
	public class Zone
	{
		public GameObject polygon;
		public Color previousCol;
		public Color affectedColor;
		public bool mVisible;
		public bool mEditable;

		public cZone mInteractionZone;

		public Zone( GameObject parent, cZone iz, System.Action<Zone> cbOnDelete, System.Action<Zone> cbOnEnter, System.Action<Zone> cbOnExit, System.Action<Zone> cbOnClic, System.Action<Zone, bool> cbOnSomethingChange, bool visible, bool editable)
		{
			mInteractionZone = iz;
			if (string.IsNullOrEmpty(mInteractionZone.id))
				mInteractionZone.id = System.Guid.NewGuid().ToString();

			mVisible = visible;
			mEditable = editable;

			polygon = new GameObject("Zone");
			polygon.AddComponent<RectTransform>();
			UnityEngine.UI.Extensions.UIPolygon pol = polygon.AddComponent<UnityEngine.UI.Extensions.UIPolygon>();
			pol.editable = mEditable;
			pol.handSize = 15;
			// Visibility lives in alpha alone: 0.5 when visible and 0 when hidden; SetVisible and
			// SetColor keep to this.
			pol.SetColor(new Color(1,1,1, mVisible ? 0.5f : 0f));
			pol.SetHandAlpha(mVisible ? 0.5f : 0f);
			polygon.transform.SetParent(parent.transform);
			UITools.ResetScale( polygon, true );

			pol.SetDefaultPoints();

			affectedColor = Color.white;
			// Events
			pol.SetCallbackOnEvent((GenericEventsController.eEventType type, UnityEngine.EventSystems.PointerEventData eventData)=>{
				switch(type)
				{
				case GenericEventsController.eEventType.Down:
					if (cbOnClic!=null) cbOnClic(this);
					break;
				case GenericEventsController.eEventType.Up:
					// Left Shift with a right-button release deletes the zone.
					if ( Input.GetKey( KeyCode.LeftShift ) && eventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Right)
					{
						if (cbOnDelete!=null) cbOnDelete(this);
					}
					break;
				case GenericEventsController.eEventType.Enter:
					if (cbOnEnter!=null) cbOnEnter(this);
					break;
				case GenericEventsController.eEventType.Exit:
					if (cbOnExit!=null) cbOnExit(this);
					// Leaving the zone restores the colour set by AffectColor, keeping the current
					// alpha.
					SetColor(affectedColor);
					break;
				}
			});


			pol.SetCallbackOnSomethingChange((UnityEngine.UI.Extensions.UIPolygon p)=>{
				// The true call comes before the model changes and the false call after, so
				// listeners can capture both states.
				if (cbOnSomethingChange!=null) cbOnSomethingChange(this, true);
				CopyPolygonPointsToZonePoints();
				if (cbOnSomethingChange!=null) cbOnSomethingChange(this, false);
			});

			// Overwriting points.
			AsynchronousTaskManager.ExecuteInSomeFrames(1, (object obj)=>{
				// Two or fewer stored points cannot form a polygon, so the model takes the
				// polygon's points instead; for example, a new zone with an empty list gets the
				// points set by SetDefaultPoints.
				if (mInteractionZone.homPointsList.Count <= 2)
					CopyPolygonPointsToZonePoints();
				else
					pol.SetPointsList(mInteractionZone.homPointsList);
			}, null);
		}

		public void CopyPolygonPointsToZonePoints()
		{
			UnityEngine.UI.Extensions.UIPolygon pol = polygon.GetComponent<UnityEngine.UI.Extensions.UIPolygon>();
			List<Vector2> unityPoints = pol.GetPointsList();
			// The same list instance is cleared and refilled, so anyone holding homPointsList sees
			// the new points.
			mInteractionZone.homPointsList.Clear();
			foreach(Vector2 v in unityPoints)
			{
				mInteractionZone.homPointsList.Add(v);
			}
		}

		public void SetVisible( bool show )
		{
			mVisible = show;
			UnityEngine.UI.Extensions.UIPolygon pol = polygon.GetComponent<UnityEngine.UI.Extensions.UIPolygon>();
			Color temp = pol.GetColor();
			temp.a = mVisible ? 0.5f : 0f;
			pol.SetColor ( temp );
		}

		public void Redraw()
		{
			UnityEngine.UI.Extensions.UIPolygon pol = polygon.GetComponent<UnityEngine.UI.Extensions.UIPolygon>();
			pol.SetPointsList( mInteractionZone.homPointsList );
		}

		public Color GetColor()
		{
			return polygon.GetComponent<UnityEngine.UI.Extensions.UIPolygon>().GetColor();
		}

		public void SetColor( Color c )
		{
			// Example: a visible zone at alpha 0.5 given (1,0,0,1) becomes (1,0,0,0.5).
			float alpha = GetColor().a;
			Color temp = c;
			temp.a = alpha;
			polygon.GetComponent<UnityEngine.UI.Extensions.UIPolygon>().SetColor( temp );
		}

		public void AffectColor( Color c )
		{
			// Only stored here; it takes effect on the next pointer exit.
			affectedColor = c;
		}

		/// <summary>
		/// Reads the polygon's points, not the model's homPointsList.
		/// </summary>
		public List<Vector2> GetPointsList( )
		{
			return polygon.GetComponent<UnityEngine.UI.Extensions.UIPolygon>().GetPointsList();
		}

		public bool PointInPolygon( Vector2 point )
		{
			UnityEngine.UI.Extensions.UIPolygon pol = polygon.GetComponent<UnityEngine.UI.Extensions.UIPolygon>();
			return pol.PointInPolygon( point );
		}
		public void Destroy()
		{
			GameObject.Destroy( polygon );
		}


	}
}
