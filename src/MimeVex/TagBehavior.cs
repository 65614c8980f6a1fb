/*
 * Connects one tag's on-screen widget to the editor. Its Edit and Supp buttons raise editor events
 * for mTag. Pointer drags move mTag with the mouse, but only while the application is in Editor
 * mode.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DaldeVio;
using DaldeVio.nsVideoLine;

namespace MimeVex
{
	public class TagBehavior : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public Tag mTag;
		[HideInInspector]
		public TagItem mTagMarqueurOnTimeline;
		public string mPathToTextObject;
		
		void Start()
		{
			// Listeners are added once in Start, so the widget must already have TagIcones/Edit
			// and TagIcones/Supp children with Button components.
			this.transform.Find("TagIcones/Edit").GetComponent<Button>().onClick.AddListener(() =>
			{
				EventsManagerEditeur.OnClicEditTag(mTag);
			});
			
			this.transform.Find("TagIcones/Supp").GetComponent<Button>().onClick.AddListener(() =>
			{
				EventsManagerEditeur.OnClicDeleteTag(mTag, this);
			});
		}
	
		void Update()
		{	
		}
	
		public void UpdateDataFromTag()
		{
			// A null path means the widget has no label to refresh.
			if (mPathToTextObject != null)
				transform.Find(mPathToTextObject + "/Text").GetComponent<Text>().text = mTag.mLabel;
		}
		
		public void OnBeginDrag(PointerEventData eventData)
		{
			if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
				return;
			
			// The offset computed here is cleared in OnEndDrag, so each drag starts from a fresh
			// offset.
			mTag.ComputeDragOffset((Vector2)Input.mousePosition);
		}
		
		public void OnDrag(PointerEventData eventData)
		{
			if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
				return;
			
			mTag.SetTagPositionOnScreen((Vector2)Input.mousePosition);
		}
	
		public void OnEndDrag(PointerEventData eventData)
		{
			if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
				return;
			
			mTag.mDragOffsetScreen = Vector2.zero;
		}
	}
}
