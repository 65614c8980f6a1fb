/*
 * Keeps a two-level tree of themes and sub-themes in a static dictionary and draws it as a
 * clickable folder list in the library window. The tree is filled from the themes file by
 * LoadThemesFile, or from outside through AddTheme and AddSubTheme, and is saved back by
 * WriteThemesFile. UpdateDisplay recounts each node against the current user's content list,
 * adding any theme it did not know, and rebuilds the list rows through AddItem. Clicking a row
 * changes the shared selection fields and open flags, then redraws. Init must run before any
 * display call, because every later lookup starts from mFoldersGo.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine.Networking;
using ContentSystem;
using MimeVex;

namespace AldaRix
{
	public class FoldersManager
	{

		static GameObject							mFoldersGo = null;
		static string 								mCurrentSelectedTheme = string.Empty;
		static string 								mCurrentSelectedSubTheme = string.Empty;
	
		/// <summary>
		/// Keyed by theme name; each Theme holds its sub-themes in mChilds, and sub-themes never
		/// have children of their own here.
		/// </summary>
		static Dictionary<string, Theme>	        mThemes = new Dictionary<string, Theme>();
		public class Theme
		{
			public string mTheme;
            public bool mIsOpen;
			/// <summary>
			/// mCount counts how many times the name was added, while mCountOnChilds sums the adds
			/// made to its sub-themes through the static AddSubTheme; Theme.AddSubTheme below
			/// changes neither count.
			/// </summary>
			public int mCount;
			public int mCountOnChilds;

			/// <summary>
			/// Recomputed from scratch by every UpdateDisplay call, so these hold nothing between
			/// redraws.
			/// </summary>
			public int mCountForCurrentUser;
			public int mCountOnChildsForCurrentUser;
			public Dictionary<string, Theme> mChilds = new Dictionary<string, Theme>();

			public Theme(string _theme)
			{
				mTheme = _theme;
                mIsOpen = false;
				mCount = 0;
			}

			public void AddSubTheme(string subTheme)
			{
				if(mChilds.ContainsKey(subTheme))
					return;

				mChilds.Add(subTheme, new Theme(subTheme));
			}
		}


		//--------------------------------------------------------------------
		// UNITY FUNCTIONS
		//--------------------------------------------------------------------
		public static void Init()
		{
			mFoldersGo = GameObject.Find("Canvas").transform.Find("WindowsMenuPrincipal/Root/Bibliotheque").gameObject;
            // The root row clears both selection fields, so no theme or sub-theme row is
            // highlighted; open flags are left as they were.
            mFoldersGo.transform.Find("ItemRoot").GetComponent<Button>().onClick.AddListener( () => {
                mCurrentSelectedTheme = string.Empty;
                mCurrentSelectedSubTheme = string.Empty;
                UpdateDisplay();
            });
		}
		public static void Process()
		{
		}

		//--------------------------------------------------------------------
		// FoldersData
		//--------------------------------------------------------------------
		public static void AddTheme(string theme)
		{
			if(!mThemes.ContainsKey(theme))
			{
				mThemes.Add(theme, new Theme(theme));
			}
			// Adding the same name again does not create a second entry, it only raises mCount, so
			// a theme listed on two lines of the file ends with mCount 2.
			mThemes[theme].mCount ++;
		}
		public static void AddSubTheme(string theme, string subTheme)
		{
			if(!mThemes.ContainsKey(theme))
			{
				mThemes.Add(theme, new Theme(theme));
			}
			if(!mThemes[theme].mChilds.ContainsKey(subTheme))
			{
				mThemes[theme].mChilds.Add(subTheme, new Theme(subTheme));
			}
			mThemes[theme].mChilds[subTheme].mCount ++;
			mThemes[theme].mCountOnChilds ++;
			
		}
		//--------------------------------------------------------------------
		// DISPLAY
		//--------------------------------------------------------------------
		public static void UpdateDisplay()
		{
			GameObject content = mFoldersGo.transform.Find("Scroll View/Viewport/Content/VerticalLayer").gameObject;
			
			// DestroyImmediate removes the child at once, which is what makes childCount fall; a
			// deferred Destroy would leave this loop running forever.
			while (content.transform.childCount > 0)
			{
				GameObject.DestroyImmediate(content.transform.GetChild(0).gameObject);
			}


			foreach(KeyValuePair<string, Theme> p in mThemes)
			{
				p.Value.mCountForCurrentUser = 0;
				p.Value.mCountOnChildsForCurrentUser = 0;

				foreach(KeyValuePair<string, Theme> pcs in mThemes[p.Key].mChilds)
				{
					pcs.Value.mCountForCurrentUser = 0;
					pcs.Value.mCountOnChildsForCurrentUser = 0;
				}
			}

			// For a user with contents (A, no sub-theme), (A, x) and (A, x), A ends with
			// mCountOnChildsForCurrentUser 3 and mCountForCurrentUser 1, and A.x ends with
			// mCountForCurrentUser 2; contents with an empty theme are skipped.
			List<ContentDesc> contentList = UsersManager.GetUserContentList();
			foreach(ContentDesc c in contentList)
			{
				if(string.IsNullOrEmpty(c.theme))
					continue;

				if(!mThemes.ContainsKey(c.theme))
				{
					// Themes first seen here join mThemes and are written out by the next
					// WriteThemesFile.
					AddTheme(c.theme);
				}
				mThemes[c.theme].mCountOnChildsForCurrentUser ++;

                if (!string.IsNullOrEmpty(c.subTheme))
                {
                    if(!mThemes[c.theme].mChilds.ContainsKey(c.subTheme))
                    {
                        AddSubTheme(c.theme, c.subTheme);
                    }
                    mThemes[c.theme].mChilds[c.subTheme].mCountForCurrentUser ++;
                }
                else
                {
                    mThemes[c.theme].mCountForCurrentUser ++;
                }
            }

			foreach(KeyValuePair<string, Theme> p in mThemes)
			{
				// A theme row is drawn only if the user has at least one content under it,
				// directly or through a sub-theme.
				if(p.Value.mCountForCurrentUser > 0 || p.Value.mCountOnChildsForCurrentUser > 0)
				{
					AddItem(content, p.Value.mTheme, string.Empty, p.Value,
						mCurrentSelectedTheme == p.Key && mCurrentSelectedSubTheme == string.Empty);
				}

				if(p.Value.mIsOpen && p.Value.mCountOnChildsForCurrentUser > 0)
				{
					// Once the theme is open, every sub-theme gets a row, including those with a
					// count of 0 for this user.
					foreach(KeyValuePair<string, Theme> pcs in mThemes[p.Key].mChilds)
					{
						AddItem(content, p.Key, pcs.Value.mTheme, pcs.Value,
							mCurrentSelectedTheme == p.Key && mCurrentSelectedSubTheme == pcs.Key);
					}
				}
			}

			
            WindowMenuPrincipal.UpdateDisplay();
        }

		public static void AddItem(GameObject root, string theme, string subTheme, Theme th, bool isSelected)
		{
			GameObject item = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ItemBibliotheque")) as GameObject;
			item.transform.SetParent(root.transform);
			UITools.ResetScale(item, true);

			bool isSubTheme = !string.IsNullOrEmpty(subTheme);

			// The label shows only the node's own count, so in the example above theme A reads "A
			// (1)" while its sub-theme reads "x (2)".
			item.transform.Find("Text").GetComponent<Text>().text = (isSubTheme ? subTheme : theme) + " (" + th.mCountForCurrentUser + ")";

			if(isSelected)
			{
				item.GetComponent<Image>().color = isSubTheme ? new Color32(239, 65, 54, 255) : new Color32(239, 65, 54, 255);
			}
			else
			{
				item.GetComponent<Image>().color = isSubTheme ? new Color32(188, 190, 192, 255) : new Color32(88, 89, 91, 255);
			}

			// The closure keeps theme, subTheme and th, so each row selects and toggles its own
			// node; clicking a selected theme again collapses it. UpdateDisplay only reads mIsOpen
			// on themes, so toggling it on a sub-theme changes nothing on screen.
			item.GetComponent<Button>().onClick.AddListener( () => {
                mCurrentSelectedTheme = theme;
				if(isSubTheme)
				{
					mCurrentSelectedSubTheme = subTheme;
				}
				else
				{
					mCurrentSelectedSubTheme = string.Empty;
				}

                th.mIsOpen = !th.mIsOpen;

                UpdateDisplay();
            });
		}

		public static bool IsSelectedTheme(string theme, string subtheme)
        {
			// A theme row counts as selected only when subtheme is string.Empty, which matches
			// what the row click stores.
			return theme == mCurrentSelectedTheme && subtheme == mCurrentSelectedSubTheme;
        }

        //--------------------------------------------------------------------
        // FILE MANAGEMENT
        //--------------------------------------------------------------------
        public static void LoadThemesFile()
		{
			try
			{
				// Cleared before the existence check, so a missing file leaves the tree empty
				// rather than keeping old entries.
				mThemes.Clear();
				if(File.Exists(Settings.LecteurThemesPathname))
				{
					string fileContent = File.ReadAllText(Settings.LecteurThemesPathname);
					if(fileContent == string.Empty)
						return ;

					string[] lines = fileContent.Split('\n');

					// Les lignes de type
					// Theme;Subtheme;Subtheme
					foreach(string l in lines)
					{
						string[] values = l.Split(';');
						// Blank lines and lines starting with ';' are skipped.
						if(values[0] != string.Empty)
						{
							string theme = values[0];
							AddTheme(theme);
							// Reads values[1] to values[Length-1]; for "Sport;Foot;Tennis" the
							// theme Sport gets mCount 1 and mCountOnChilds 2, and Foot and Tennis
							// each get mCount 1.
							for(int i = values.Length, ii = 0; ii < i - 1 ; ii++)
							{
								string subTheme = values[ii + 1];
								AddSubTheme(theme, subTheme);
							}
						}
					}
				}
				else
				{
					Debug.Log("No Theme file exist (not a problem).");
				}
			}
			catch(Exception e)
			{
                Debug.LogError(e.Message);
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_023", false) + "\nAldaRix.FoldersManager.LoadThemesFile");
            }
        }

		public static void WriteThemesFile()
		{
			try
			{
				if(!Directory.Exists(Settings.LecteurDataPath))
				{
					Directory.CreateDirectory(Settings.LecteurDataPath);
				}

				string fileContent = string.Empty;

				foreach(KeyValuePair<string, Theme> p in mThemes)
				{
					// Writes one line per theme, in the same "Theme;Sub;Sub" form LoadThemesFile
					// reads, joined by '\n' with none after the last line; counts and open flags
					// are not saved.
					fileContent += (fileContent == string.Empty ? string.Empty : "\n") + p.Value.mTheme;
					foreach(KeyValuePair<string, Theme> pcs in mThemes[p.Key].mChilds)
					{
						fileContent += ";" + pcs.Value.mTheme;
					}
				}

				File.WriteAllText(Settings.LecteurThemesPathname, fileContent);
				Debug.Log("WriteThemesFile: " + Settings.LecteurThemesPathname);
			}
			catch(Exception e)
			{
                Debug.LogError(e.Message);
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_023", false) + "\nAldaRix.FoldersManager.WriteThemesFile");
            }
        }
    }
}
