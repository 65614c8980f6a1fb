/*
 * Model item for a video clip on a video line. Both constructors hand off to GraphicItem with the
 * type fixed to Video, one from a tree item and a start time and one from an XML reader. The debug
 * GUI adds a single label after the base output.
 */
using System.Xml;
using UnityEngine;

using DaldeVio.nsFileExplorer;

namespace DaldeVio.nsVideoLine
{
	public class VideoItem : GraphicItem
	{
		//------------------------------------------------------------------------------------------------
		public VideoItem(itemTree it, float _startMS, VideoLine _videoLine) : base(it, _startMS, _videoLine, eLineItemType.Video)
		{	
		}
	
		//------------------------------------------------------------------------------------------------
		public VideoItem(XmlTextReader rdr, VideoLine _videoLine) : base(rdr, _videoLine, eLineItemType.Video)
		{
		}
	
		//------------------------------------------------------------------------------------------------
		public override void DoGUI(string prevTab, bool onlyImportant)
		{
			// The base draws its shared fields first; this label is indented three spaces deeper
			// than the caller's prefix.
			base.DoGUI(prevTab, onlyImportant);
			string tab = prevTab + "   ";

			GUILayout.Label(tab + "VIDEO ITEM");
			
			// Leaves GUI.color white for whatever IMGUI draws next.
			GUI.color = Color.white;
		}
	}
}
