using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace MimeVex
{
	/// <summary>A look for the tags: one folder under Settings.SkinPath.</summary>
	public class Skin
	{
		public string mName;

		public Skin(string name)
		{
			mName = name;
		}
	}

	/// <summary>
	/// The skins found under Settings.SkinPath, and the one selected; its name travels in the .fvo.
	/// </summary>
	public static class SkinManager
	{
		public static Dictionary<string, Skin> mSkinsList = new Dictionary<string, Skin>();
		static string mCurrentSkin = string.Empty;

		public static void Init()
		{
			mSkinsList.Clear();
			if (Directory.Exists(Settings.SkinPath))
				foreach (string dir in Directory.GetDirectories(Settings.SkinPath))
				{
					string name = Path.GetFileName(dir);
					mSkinsList[name] = new Skin(name);
				}
			List<string> names = GetSkinList();
			if (!mSkinsList.ContainsKey(mCurrentSkin))
				mCurrentSkin = names.Count > 0 ? names[0] : string.Empty;
		}

		public static List<string> GetSkinList()
		{
			List<string> names = new List<string>(mSkinsList.Keys);
			names.Sort();
			return names;
		}

		public static int GetSkinIndex()
		{
			return GetSkinList().IndexOf(mCurrentSkin);
		}

		/// <summary>An unknown name is kept as it is: the player may not have the editor's skins.</summary>
		public static void SelectSkin(string name)
		{
			mCurrentSkin = name ?? string.Empty;
			TagsManager.RebuildTagsUI();
		}

		/// <summary>A tag of the current skin: a button with its label, and the edit and delete icons.</summary>
		public static GameObject BuildTag(GameObject parent)
		{
			GameObject tag = new GameObject("Tag");
			tag.transform.SetParent(parent.transform, false);
			UITools.SetSize(tag, 120, 40);
			tag.AddComponent<Image>().color = Color.white;
			tag.AddComponent<Button>();
			GameObject label = new GameObject("Label");
			label.transform.SetParent(tag.transform, false);
			GameObject text = new GameObject("Text");
			text.transform.SetParent(label.transform, false);
			text.AddComponent<Text>().color = Color.black;
			GameObject icons = new GameObject("TagIcones");
			icons.transform.SetParent(tag.transform, false);
			foreach (string name in new[] { "Edit", "Supp" })
			{
				GameObject b = new GameObject(name);
				b.transform.SetParent(icons.transform, false);
				b.AddComponent<Image>();
				b.AddComponent<Button>();
			}
			return tag;
		}

		public static void WriteSequence(MemoryStream ms)
		{
			DaldeVio.SequenceManager.WriteString(ms, mCurrentSkin);
		}

		public static void ReadSequence(MemoryStream ms)
		{
			SelectSkin(DaldeVio.SequenceManager.ReadString(ms));
		}
	}
}
