using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using DaldeVio.nsVideoLine;

namespace MimeVex
{
	/// <summary>
	/// Static registry of every shape drawn over the video, as TextZoneClipManager is for the text
	/// zones.
	/// </summary>
	public class ShapeManager
	{
		public static List<Shape> mShapeList = new List<Shape>();
		public static GameObject mRootShapes = null;

		/// <summary>Shapes share the text zones' root over the video.</summary>
		public static void Init()
		{
			mRootShapes = GameObject.Find("Canvas").transform.Find(((MainLogicBase.GetMode() == MainLogicBase.eMode.Player) ? Settings.EditorPath_VisuSequence_Lecteur : Settings.EditorPath_VisuSequence) + "Root/Image/VideoReader/VideoBackground/VideoBackgroundGoodSize/Video/RootTextZone").gameObject;
		}

		public static void Clean()
		{
			foreach (Shape s in mShapeList)
				s.Destroy();
			mShapeList.Clear();
		}

		/// <summary>With src, the new shape copies all of src's parameters.</summary>
		public static Shape AddShape(ShapeItem item, float start, float len, Shape src)
		{
			Shape s = new Shape(item, start, len, MainLogicBase.GetInterfaceLecteurVideo());
			if (src != null)
				CopyShapeParamToAnother(src, s);
			return Add(s);
		}

		public static Shape AddShape(ShapeItem item, XmlTextReader rdr)
		{
			return Add(new Shape(item, rdr, MainLogicBase.GetInterfaceLecteurVideo()));
		}

		public static Shape AddShape(MemoryStream ms, Interaction it)
		{
			return Add(new Shape(ms, it, MainLogicBase.GetInterfaceLecteurVideo()));
		}

		static Shape Add(Shape s)
		{
			mShapeList.Add(s);
			UpdateDisplay();
			return s;
		}

		public static void CopyShapeParamToAnother(Shape orig, Shape dest)
		{
			dest.mStartMs = orig.mStartMs;
			dest.mEndMs = orig.mEndMs;
			dest.SetColor(orig.GetColor());
			dest.SetPointsList(orig.GetPointsList());
		}

		public static void RemoveShape(Shape s)
		{
			s.Destroy();
			mShapeList.Remove(s);
		}

		public static void Redraw()
		{
			foreach (Shape s in mShapeList)
				s.Redraw();
		}

		public static void UpdateDisplay()
		{
			foreach (Shape s in mShapeList)
				s.UpdateDisplay();
		}

		/// <summary>Shapes tied to an interaction are written with it, as TextZoneClipManager does.</summary>
		public static void WriteSequence(MemoryStream ms)
		{
			List<Shape> list = mShapeList.FindAll(s => !s.ExistInteraction());
			DaldeVio.SequenceManager.WriteInt(ms, list.Count);
			foreach (Shape s in list)
				s.WriteSequence(ms);
		}

		public static void ReadSequence(MemoryStream ms)
		{
			Clean();
			int nb = DaldeVio.SequenceManager.ReadInt(ms);
			for (int i = 0; i < nb; i++)
				AddShape(ms, null);
		}
	}
}
