using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Draggable home-screen item; once a drag brings it inside mUILifeSpace it cannot be dragged back
/// out until the next drag begins.
/// </summary>
public class FlyingItemUI : MonoBehaviour
{
	public bool     curseurIsOverMe = false;
	public Vector2  mDropedUiPosition = Vector2.zero;
	public Vector2  mDropedHomPosition = Vector2.zero;
	public GameObject mUILifeSpace = null;
	public bool mItemHaveBeenAlreadyGoesInUiLifeSpace = false;
	public bool mHaveBeenDroped = false;
	public bool mCanBeMoved;

	public GameObject	mImage;
	public GameObject	mBackground;
	public GameObject	mZoneText;

	public Action mOnBeginDrag;
	public Action mOnDrag;
	public Action mOnEndDrag;

	// Use this for initialization
	void Start ()
	{
		// Reuses an existing controller because GenericEventsController disallows a second
		// instance on the same object.
		GenericEventsController ctrl = GetComponent<GenericEventsController>();
		if (ctrl == null)
		{
			ctrl = gameObject.AddComponent<GenericEventsController>();
		}
		ctrl.AddEventCallback(OnEvent);
		Init ();
	}

	public void Init()
	{
		mCanBeMoved = true;
		// Init runs on every colour call, so child lookups happen only once; mImage set means all
		// three children were already found.
		if (mImage != null)
			return;
		// Find returns null for a missing child, so .gameObject throws if "Image", "Background" or
		// "ZoneText" is absent.
		mImage = gameObject.transform.Find ("Image").gameObject;
		mBackground = gameObject.transform.Find ("Background").gameObject;
		mZoneText = gameObject.transform.Find ("ZoneText").gameObject;
	}

	public void SetCallbacks( Action onBeginDrag, Action onDrag, Action onEndDrag)
	{
		mOnBeginDrag = onBeginDrag;
		mOnDrag = onDrag;
		mOnEndDrag = onEndDrag;
	}

	void Update()
	{
	}

	public void SetParent( GameObject p)
	{
		transform.SetParent( p.transform);
	}

	public void SetUILifeSpace( GameObject g )
	{
		mUILifeSpace = g;
	}

	public void SetText( string t)
	{
		mZoneText.transform.Find ("Text").GetComponent<UnityEngine.UI.Text> ().text = t;
	}

	public void ShowTextZone( bool show)
	{
		mZoneText.SetActive (show);
	}

	public void SetColor( Color col)
	{
		Init ();
		Image im = mImage.GetComponent<Image>();
		if (im != null)
		{
			im.color = col;
		}
	}

	public Color GetColor()
	{
		Init ();
		Image im = mImage.GetComponent<Image>();
		if (im != null)
		{
			return im.color;
		}
		return Color.white;
	}

	public void SetBackgroundColor( Color col)
	{
		Init ();
		Image im = mBackground.GetComponent<Image>();
		if (im != null)
		{
			im.color = col;
		}
	}

	public void SetTextBackgroundColor( Color col)
	{
		Init ();
		// Keeps the zone's own alpha so only the hue of the text background changes.
		col.a = mZoneText.GetComponent<Image>().color.a;
		mZoneText.GetComponent<Image>().color = col;
	}

	public void ShowBackground( bool show)
	{
		mBackground.SetActive (show);
	}

	public void SetRaycastTarget( bool val )
	{
		GetComponent<Image>().raycastTarget = val;
	}

	// screenPos : should be Input.mousePosition
	public void SetPositionGivingScreenPos( Vector2 screenPos ) 
	{
		// Requires mUILifeSpace to be set before dragging; the item's parent rect defines the
		// coordinate space for the new position.
		bool screenPointIsInLifeSpace = UITools.ScreenPointIsInRect (mUILifeSpace , screenPos);
		// l' objet rentre dans l'espace de vie
		if (screenPointIsInLifeSpace == true)
		{
			mItemHaveBeenAlreadyGoesInUiLifeSpace = true;
			
			// on calcul sa position dans l'espace de vie global
			Vector2 posInRect = UITools.ScreenPosition_to_UiInRectangle( this.gameObject.transform.parent.gameObject, screenPos);
			
			// on met a jour sa position basé sur la position de la souris et son espace de vie
			UITools.SetPosition (this.gameObject, posInRect);
		}
		else
		{
			// l' objet sort de l'espace de vie
			// on ne peut pas le sortir de l'espace de vie une fois qu'il y est rentré....
			if (mItemHaveBeenAlreadyGoesInUiLifeSpace == false)
			{
				// on calcul sa position dans l'espace de vie global
				Vector2 posInRect = UITools.ScreenPosition_to_UiInRectangle( this.gameObject.transform.parent.gameObject, screenPos);
				
				// on met a jour sa position basé sur la position de la souris et son espace de vie
				UITools.SetPosition (this.gameObject, posInRect);
			}
		}
	}

	public Vector2 GetPositionUi()
	{
		return UITools.GetPosition (this.gameObject);
	}

	public void OnEvent(GenericEventsController.eEventType type , BaseEventData eventData)
	{
		switch (type) 
		{
		case GenericEventsController.eEventType.BeginDrag :
		{
			// Resetting here lets each new drag start outside the life space again.
			mItemHaveBeenAlreadyGoesInUiLifeSpace = false;

			// Stops the dragged item from blocking raycasts so targets underneath still receive
			// pointer events during the drag.
			SetRaycastTarget(false);

			if (mOnBeginDrag != null)
			{
				mOnBeginDrag();
			}

			break;
		}
		case GenericEventsController.eEventType.Drag :
		{
			// on ne le met pas a jour de suite au cas ou il soit clické, en double cliker
			if (mCanBeMoved)
			{
				// Uses Input.mousePosition rather than eventData, so position follows the mouse
				// device.
				SetPositionGivingScreenPos( Input.mousePosition );
			}

			if (mOnDrag != null)
			{
				mOnDrag();
			}

			break;
		}
		case GenericEventsController.eEventType.EndDrag :
		{
			SetRaycastTarget(true);

			// Records both the local UI position and a position relative to the life space at drop
			// time.
			mDropedUiPosition = UITools.GetPosition(this.gameObject);
			mDropedHomPosition = UITools.ScreenPosition_to_HomogeneCoordInRectangle( this.mUILifeSpace, Input.mousePosition);

			mHaveBeenDroped = true;

			if (mOnEndDrag != null)
			{
				mOnEndDrag();
			}
			break;
		}
		case GenericEventsController.eEventType.Down :
		{
			break;
		}
		case GenericEventsController.eEventType.Up :
		{
			break;
		}
		case GenericEventsController.eEventType.Enter :
		{
			curseurIsOverMe = true;
			break;
		}
		case GenericEventsController.eEventType.Exit :
		{
			curseurIsOverMe = false;
			break;
		}
		}
	}
}
