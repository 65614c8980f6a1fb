/*
 * Keeps the editor's category tree in static state: top-level categories keyed by label, and every
 * category keyed by id. It rebuilds a two-level UI list from that state. Add, rename and remove
 * keep both dictionaries and each parent's child map in step, and report bad or duplicate names
 * through EventsManagerEditeur. UI buttons wrap each edit in an undo record, which is closed when
 * the edit callback reports success and dropped when it does not. Init must run first so that
 * mContent is set before Refresh uses it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DaldeVio;
using UnityEngine.UI;

namespace MimeVex
{
	public class CategoriesManager
	{
		public static Dictionary<string, Categorie> mMainCategoriesList = new Dictionary<string, Categorie>();
		public static GameObject mContent;
		/// <summary>
		/// Clean adds a placeholder under the empty-string key, so looking up an empty id still
		/// finds an entry.
		/// </summary>
		public static Dictionary<string, Categorie> mAllCategoriesByID=new Dictionary<string, Categorie>();
		/// <summary>
		/// Sep0 joins parent and child labels in display names. Sep1 may not appear inside a label.
		/// </summary>
		public const string mSpecialCharacterSep0 = " / ";
		public const string mSpecialCharacterSep1 = "/";
		/// <summary>
		/// A marker that starts with this character names a top-level category.
		/// </summary>
		public const string mSpecialChar = "#";

		public static void Init()
		{
			mContent = UI.mCanvas.transform.Find(Settings.EditorPath_ZoneOptions + "Window_Categories/Scroll View/Viewport/Content/Layout").gameObject;
			Clean ();
			Refresh ();
		}

		/// <summary>
		/// Destroys each top tree recursively, then resets the id index so that it holds only the
		/// placeholder.
		/// </summary>
		public static void Clean()
		{
			foreach(KeyValuePair<string,Categorie> kv in mMainCategoriesList)
			{
				kv.Value.Destroy ();
			}

			mMainCategoriesList.Clear ();
			mAllCategoriesByID.Clear ();
			mAllCategoriesByID.Add (string.Empty, new Categorie (null, "No Catgory"));
		}

		public static void Refresh()
		{
			// DestroyImmediate removes the child at once, so childCount falls on each pass.
			// Destroy is deferred to the end of the frame, so with it the count would not change
			// and this loop would never end.
			while (mContent.transform.childCount > 0)
				GameObject.DestroyImmediate (mContent.transform.GetChild (0).gameObject);
			
			// Only two levels are listed: each top category, then its direct children indented one
			// step, then a button to add a child. The last button adds a new top category.
			foreach(KeyValuePair<string,Categorie> kv in mMainCategoriesList)
			{
				AddItemUI (kv.Value,0);
				Categorie c = kv.Value;
				foreach(KeyValuePair<string,Categorie> kvChild in c.mChilds)
				{
					AddItemUI (kvChild.Value,1);
				}

				AddItemUI_AddButton (c,1);
			}
			AddItemUI_AddButton (null,0);
		}

		public static void AddItemUI(Categorie cat,int decallage)
		{
			GameObject go = GameObject.Instantiate (Resources.Load<GameObject> ("Prefabs/CategorieItem"));
			go.transform.SetParent (mContent.transform);
			go.transform.SetAsLastSibling ();
			UITools.ResetScale (go, true);

			// The indent is 35 units per level, so a child at level 1 gets a minimum width of 35.
			go.transform.Find ("Decallage").GetComponent<LayoutElement> ().minWidth=decallage*35;
			go.transform.Find ("ZoneText/Text").GetComponent<Text> ().text = cat.mLabel;
			go.transform.Find ("Button_Supp").GetComponent<Button> ().onClick.AddListener(() => 
				{
					// The undo start state is recorded before the delete, and the end state after
					// the callback has refreshed the list.
					UndoManager.RecStartState<Categorie>(null,eUndoAction.SomethingChangeInCategories);
					EventsManagerEditeur.OnSuppCategorie(cat,()=>
						{
							Refresh();
							UndoManager.RecEndState<Categorie>(null,eUndoAction.SomethingChangeInCategories);
						});
				});

			go.transform.Find ("Button_Edit").GetComponent<Button> ().onClick.AddListener(() => 
				{
					UndoManager.RecStartState<Categorie>(null,eUndoAction.SomethingChangeInCategories);
					// If the edit is cancelled (done is false), the start record is removed so
					// that no empty undo step is left.
					EventsManagerEditeur.OnEditCategorie(cat,(bool done )=>
						{
							Refresh();
							if(done)
								UndoManager.RecEndState<Categorie>(null,eUndoAction.SomethingChangeInCategories);
							else
								UndoManager.RemoveLastReccordState();
						});
				});
		}

		public static void AddItemUI_AddButton(Categorie parent_cat,int decallage)
		{
			GameObject go = GameObject.Instantiate (Resources.Load<GameObject> ("Prefabs/CategorieItem_Add"));
			go.transform.SetParent (mContent.transform);
			UITools.ResetScale (go, true);

			go.transform.Find ("Decallage").GetComponent<LayoutElement> ().minWidth=decallage*35;
			go.transform.Find ("Button_Add").GetComponent<Button> ().onClick.AddListener(() => 
				{
					UndoManager.RecStartState<Categorie>(null,eUndoAction.SomethingChangeInCategories);
					EventsManagerEditeur.OnAddCategorie(parent_cat,(bool done)=>
						{
							Refresh();
							if(done)
								UndoManager.RecEndState<Categorie>(null,eUndoAction.SomethingChangeInCategories);
							else
								UndoManager.RemoveLastReccordState();
						});
				});
		}

		public static Categorie AddCategorie(Categorie parent_cat,string label)
		{
			// A label containing "/" is rejected and null is returned.
			if(label.Contains(mSpecialCharacterSep1))
			{
				EventsManagerEditeur.OnCategorieNameBad (label);
				return null;
			}

			// On a duplicate name the event is raised and the new category is still returned, but
			// it is not added to any dictionary.
			Categorie cat = new Categorie (parent_cat, label);

			if (parent_cat == null) 
			{
				if (!mMainCategoriesList.ContainsKey (label)) 
				{
					mMainCategoriesList.Add (label, cat);
					mAllCategoriesByID.Add (cat.mID, cat);
				} 
				else
					EventsManagerEditeur.OnCategorieNameAlreadyExist (label);
			}
			else
			{
				if (!parent_cat.mChilds.ContainsKey (label)) 
				{
					parent_cat.mChilds.Add (label, cat);
					mAllCategoriesByID.Add (cat.mID, cat);
				} 
				else
					EventsManagerEditeur.OnCategorieNameAlreadyExist (label);
			}

			return cat;
		}

		public static Categorie AddMainCategorie(XmlTextReader rdr)
		{
			// The constructor registers only the descendants, so this top node is registered here.
			// A repeated label or id makes Add throw.
			Categorie cat = new Categorie(rdr,null);
			mMainCategoriesList.Add(cat.mLabel, cat);
			mAllCategoriesByID.Add (cat.mID, cat);

			return cat;
		}

		public static Categorie AddMainCategorie(MemoryStream ms)
		{
			Categorie cat = new Categorie(ms,null);
			mMainCategoriesList.Add(cat.mLabel, cat);
			mAllCategoriesByID.Add (cat.mID, cat);

			return cat;
		}

		/// <summary>
		/// The old key is removed and the new one added, so each dictionary key keeps matching
		/// mLabel. mAllCategoriesByID needs no change because the id stays the same.
		/// </summary>
		public static void RenameCategorie(Categorie t,string name)
		{
			if(name.Contains(mSpecialCharacterSep1))
			{
				EventsManagerEditeur.OnCategorieNameBad (name);
				return ;
			}
			
			if (t.mParent == null) 
			{
				if (!mMainCategoriesList.ContainsKey (name))
				{
					mMainCategoriesList.Remove(t.mLabel);
					t.mLabel = name;
					mMainCategoriesList.Add (name, t);
				}
				else
					EventsManagerEditeur.OnCategorieNameAlreadyExist (name);
			}
			else
			{
				Categorie parentCat = t.mParent;
				if (!parentCat.mChilds.ContainsKey (name)) 
				{
					parentCat.mChilds.Remove (t.mLabel);
					t.mLabel = name;
					parentCat.mChilds.Add (name, t);
				} 
				else
					EventsManagerEditeur.OnCategorieNameAlreadyExist (name);
			}
		}
			
		/// <summary>
		/// Unlinks the node by label from its parent or from the top list, drops its id, then
		/// clears its subtree.
		/// </summary>
		public static void RemoveCategorie(Categorie t)
		{
			if(t.mParent!=null)
			{
				t.mParent.mChilds.Remove(t.mLabel);
			} 
			else
			{
				mMainCategoriesList.Remove(t.mLabel);
			}
			mAllCategoriesByID.Remove (t.mID);
			t.Destroy ();
		}

		/// <summary>
		/// Entry 0 is always "No Category". After it come each top category and then its children,
		/// using "Parent / Child" display names.
		/// </summary>
		public static List<Dropdown.OptionData> BuildCategoriesDropDownList()
		{
			List<Dropdown.OptionData> options=new List<Dropdown.OptionData>();
			options.Add (new Dropdown.OptionData ("No Category"));

			foreach(KeyValuePair<string,Categorie> kv in mMainCategoriesList)
			{
				Categorie c = kv.Value;
				options.Add(new Dropdown.OptionData( c.ToString() ));
				foreach(KeyValuePair<string,Categorie> kvChild in c.mChilds)
				{
					options.Add(new Dropdown.OptionData( kvChild.Value.ToString() ));
				}
			}

			return options;
		}

		/// <summary>
		/// Uses the same order as above, but each item carries its Categorie (null for none). Top
		/// categories are bold on a darker background.
		/// </summary>
		public static void BuildCategoriesDropDownExtList(DropdownExt dde)
		{
			dde.Clear ();
			dde.AddItem ("No Category", null, FontStyle.Italic, Color.gray, Color.white);

			foreach (KeyValuePair<string, Categorie> kv in mMainCategoriesList) 
			{
				Categorie c = kv.Value;
				dde.AddItem (c.mLabel, c,FontStyle.Bold ,Color.black,new Color32(229,229,229,255));
				
				foreach (KeyValuePair<string, Categorie> kvChild in c.mChilds) 
				{
					dde.AddItem (kvChild.Value.mLabel, kvChild.Value,FontStyle.Normal ,Color.black,new Color32(240,240,240,255));
				}
			}
		}


		public static List<string> BuildCategoriesStringList()
		{
			List<string> options=new List<string>();

			foreach(KeyValuePair<string,Categorie> kv in mMainCategoriesList)
			{
				Categorie c = kv.Value;
				options.Add(c.ToString());
				foreach(KeyValuePair<string,Categorie> kvChild in c.mChilds)
				{
					options.Add(kvChild.Value.ToString());
				}
			}

			return options;
		}

		/// <summary>
		/// Matches by id and skips the null first item. An unknown id returns 0, the No Category
		/// entry.
		/// </summary>
		public static int FindIndexInCategoriesDropDownExtListByID(DropdownExt dde,string catID)
		{
			for (int i = 0; i < dde.datas.Count; i++) 
			{
				Categorie cat = (Categorie)dde.datas [i].data;
				if (cat != null && cat.mID==catID)
					return i;
			}
			return 0;
		}

		/// <summary>
		/// Matches by display text, so lists built with BuildCategoriesDropDownList fit here. No
		/// match also returns 0.
		/// </summary>
		public static int FindIndexInCategoriesDropDownList(List<Dropdown.OptionData> opt,string cat)
		{
			int i = 0;
			foreach (Dropdown.OptionData od in opt) 
			{
				if (od.text == cat)
					return i;
				i++;
			}
			return 0;
		}

		/// <summary>
		/// The reader must be positioned on the element holding Count, such as the CATEGORIES
		/// element written below. Clean runs first, so reloading does not collide with existing
		/// keys. Unlike the binary reader, this one also refreshes the UI.
		/// </summary>
		public static void ReadSequence(XmlTextReader rdr)
		{
			Clean ();
			int nbCategories = int.Parse (rdr.GetAttribute ("Count"));

			for (int i = 0; i < nbCategories; i++) 
			{
				Categorie c = AddMainCategorie (rdr);
			}
			Refresh ();
		}

		public static void WriteSequence(XmlTextWriter writer)
		{
			writer.WriteStartElement("CATEGORIES");

			SequenceManager.WriteAttribute(writer, "Count", mMainCategoriesList.Count + string.Empty);

			foreach(KeyValuePair<string,Categorie> kv in mMainCategoriesList)
				kv.Value.WriteSequence(writer);

			writer.WriteEndElement ();
		}

		public static void WriteSequence(MemoryStream ms)
		{
			SequenceManager.WriteInt(ms, mMainCategoriesList.Count);

			foreach(KeyValuePair<string,Categorie> kv in mMainCategoriesList)
				kv.Value.WriteSequence(ms);
		}

		/// <summary>
		/// Does not call Refresh, so the UI list stays as it was until something else refreshes it.
		/// </summary>
		public static void ReadSequence(MemoryStream ms)
		{
			Clean ();
			int nbCategories = SequenceManager.ReadInt (ms);

			for (int i = 0; i < nbCategories; i++) 
			{
				Categorie c = AddMainCategorie (ms);
			}
		}

		/// <summary>
		/// A "#" marker is valid only when the rest of it names a top-level category; for example,
		/// "#Foo" needs a top category labelled Foo. Any other non-empty marker is checked by
		/// Tag.IsValidStringMS.
		/// </summary>
		public static bool IsValidMarker (string markerLabel)
		{
			if (string.IsNullOrEmpty (markerLabel))
				return false;

			if (markerLabel [0] == CategoriesManager.mSpecialChar [0])
			{
				if (!mMainCategoriesList.ContainsKey (markerLabel.Substring (1)))
					return false;
			}
			else
			{
				if (string.IsNullOrEmpty (markerLabel))
					return false;

				if (!Tag.IsValidStringMS (markerLabel))
					return false;
			}
			return true;
		}
	}
}
