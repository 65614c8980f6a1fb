/*
 * Shows timed or permanent message panels on a dedicated overlay canvas. Init builds the canvas
 * and the item list, and it must run before Open or Process. Open reuses an item with the same
 * text, or creates a new one from a prefab that fades in. Process, called each frame, ages every
 * item, starts a fade-out once an item's time is up, and destroys items whose fade-out has
 * finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class MessageBox
{
	public 	static ArrayList mList;
	public 	static GameObject mCanvas;


	//----------------------------------------
	public static void Init(Vector2 masterResolution, int sortOrder = 100)
	{
		// The canvas scales with screen size against masterResolution, and sortOrder puts it above
		// overlay canvases with a lower order.
		mCanvas = new GameObject("Canvas_MessageBox");
		Canvas canvas 			= mCanvas.AddComponent<Canvas>();
		canvas.renderMode 		= RenderMode.ScreenSpaceOverlay;
		canvas.sortingOrder 	= sortOrder;

		CanvasScaler canvasScaler 				= mCanvas.AddComponent<CanvasScaler>();
		canvasScaler.uiScaleMode 				= CanvasScaler.ScaleMode.ScaleWithScreenSize;
		canvasScaler.referenceResolution 		= masterResolution;
		mCanvas.AddComponent<GraphicRaycaster>();

		mList = new ArrayList();
	}



	public static MessageBoxItem Open(string msg)
	{
		// A time of -1 keeps the message until Close is called.
		return Open(msg, -1.0f);
	}
	public static MessageBoxItem Open(string msg, float time)
	{
		return Open(msg, time, Color.white, Color.white);
	}

	public static MessageBoxItem Open(string msg, float time, Color colText, Color colBackground)
	{
		// Messages are unique by text: opening the same text again returns the existing item and
		// only hands it the new time.
		foreach(MessageBoxItem item in mList)
		{
			if(msg == item.GetMsg())
			{
				item.Update(time);
				return item;
			}
		}

		MessageBoxItem item2 = new MessageBoxItem(msg, time, mCanvas, colText, colBackground);
		mList.Add(item2);
		return item2;
	}



	public static void Process()
	{
		foreach(MessageBoxItem item in mList)
		{
			item.Process();
		}

		// Removes at most one closed item per call and breaks right after, because removing from
		// an ArrayList while enumerating it throws on the next step.
		foreach(MessageBoxItem item in mList)
		{
			if(item.IsClosed())
			{
				item.Destroy();
				mList.Remove(item);
				break;
			}
		}
	}



	public static void DrawGUI()
	{
	}




	public class MessageBoxItem
	{
		GameObject mGo;


		String mMsg = String.Empty;
		bool mIsOpen;
		bool mIsClosing;
		/// <summary>
		/// A negative value means the item never closes on its own.
		/// </summary>
		float mMaxTime = -1;
		float mTime;


		public MessageBoxItem(string msg, float time, GameObject parent, Color colText, Color colBackground)
		{
			mMsg = msg;

			mIsOpen  = true;
			mMaxTime = time;
			mTime 	 = 0;


			mGo = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("MessageBox/MessageBox"));
			mGo.transform.Find("Panel").GetComponent<UnityEngine.UI.Image>().color = colBackground;
			mGo.transform.Find("Panel/Text").GetComponent<UnityEngine.UI.Text>().color = colText;
			mGo.AddComponent<EffectsPro>();

			if(mGo.GetComponent<CanvasGroup>() == null)
				mGo.AddComponent<CanvasGroup>();

			mGo.transform.SetParent(parent.transform);
			UITools.ResetRectTransform(mGo);

			Update(msg);

			// The item starts fully transparent and fades to opaque over 0.4 seconds.
			mGo.GetComponent<CanvasGroup>().alpha = 0;

			mGo.SetActive(true);

			mGo.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, 0.4f, EffectBase.eAmortissement.Linear,
				(float progress, float value, float previousProgress, EffectBase.eFrameType type) =>
				{
					if(type == EffectBase.eFrameType.Normal)
					{
						mGo.GetComponent<CanvasGroup>().alpha	 = progress;
					}
					if(type == EffectBase.eFrameType.End)
					{
						mGo.GetComponent<CanvasGroup>().alpha   = 1;
					}
					return true;
				});
		}


		public void Destroy()
		{
			GameObject.DestroyImmediate(mGo);
		}


		//----------------------------------------
		public string GetMsg()
		{
			return mMsg;
		}

		public void Update(string str)
		{
			mMsg = str;
			mGo.transform.Find("Panel/Text").GetComponent<UnityEngine.UI.Text>().text = mMsg;
		}

		public void Update(float tm)
		{
			if(mIsOpen)
			{
				// Extends a timed item but never shortens it. An item opened for 2 seconds and
				// reopened with 5 closes 5 seconds after first opening, since mTime keeps running.
				// A permanent item stays permanent.
				if(mMaxTime >= 0 && mMaxTime < tm)
				{
					mMaxTime = tm;
				}
			}
			else
			{
				// Reached only for an item whose fade-out has ended but which Process has not yet
				// removed; it is shown again at full opacity with a fresh timer.
				mIsOpen = true;
				mMaxTime = tm;
				mTime = 0;
				mGo.SetActive(true);
				mGo.GetComponent<CanvasGroup>().alpha = 1;
			}
		}

		//-------------------------------------------------------------------------------------------------
		public void Close()
		{
			if(!mGo.activeInHierarchy)		return;

			mIsClosing = true;

			mGo.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, 0.3f, EffectBase.eAmortissement.Linear, 
				(float progress, float value, float previousProgress, EffectBase.eFrameType type) =>
				{					
					if(type == EffectBase.eFrameType.Normal)
					{
						mGo.GetComponent<CanvasGroup>().alpha	= (1.0f - progress);
					}
					if(type == EffectBase.eFrameType.End)
					{
						mGo.GetComponent<CanvasGroup>().alpha   = 0;
						// mIsOpen stays true throughout the 0.3 second fade, so IsClosed and
						// removal come only after the fade ends.
						mIsOpen    = false;
						mIsClosing = false;

						mGo.SetActive(false);
					}
					return true;
				});
		}


		//-------------------------------------------------------------------------------------------------
		public bool IsClosed()
		{
			return !mIsOpen;
		}





		//-------------------------------------------------------------------------------------------------
		public void Process()
		{
			if(mIsOpen)
			{
				mTime += Time.deltaTime;

				// mIsClosing stops the fade-out from being restarted on every frame while it runs.
				if(mMaxTime >= 0 && mTime >= mMaxTime && !mIsClosing)
				{
					Close();
				}
			}
		}



		//-------------------------------------------------------------------------------------------------------
		public void DrawGUI(int y)
		{
		}



	}
}
