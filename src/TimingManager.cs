/*
 * Measures named wall-clock intervals in one static dictionary shared by every caller; StartTimer
 * creates or restarts a timer and StopTimer logs its duration.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TimingManager
{
	public static Dictionary<string , item> mTimers = new Dictionary<string, item>();

	public class item
	{
		public string		mId;
		public long			mStartTicks;
		public long			mEndTicks;

		public item( string id )
		{
			mId = id;
			Init ();
		}

		public void Init()
		{
			// End equals start until End is called, so an unstopped timer reports 0 seconds.
			mStartTicks = DateTime.Now.Ticks;
			mEndTicks = mStartTicks;
		}

		public void End()
		{
			mEndTicks = DateTime.Now.Ticks;

			Debug.Log ("TimingManager: Timer " + mId + "    duration --> " + ComputeDurationInSec ());
		}

		public float ComputeDurationInSec()
		{
			// DateTime ticks are 100 ns, so 15,000,000 ticks give 1.5 seconds.
			return ((float)(mEndTicks - mStartTicks) / 10000000.0f);
		}
	}

	public static void StartTimer( string id )
	{
		if (mTimers.ContainsKey (id) == false)
		{
			mTimers.Add (id, new item(id));
		}
		else
		{
			// Restarting an existing id discards its earlier measurement.
			mTimers[id].Init();
		}
	}

	public static void StopTimer(string id )
	{
		if (mTimers.ContainsKey (id) == false)
		{			
			Debug.LogError ("TimingManager - Timer Key not exist : " + id);
		}
		else
		{
			mTimers[id].End();
		}
	}
}
