/*
 * Keeps a set of projects, each a folder under the configured projects path that holds a
 * project.cfg XML file with its titre and last-used time. ProjectItem reads and writes that file
 * through XmlSerializer. The static ProjectManager rebuilds its list by scanning the folders,
 * sorts it newest first and tracks one current project. Create, Open, Close and DeleteProject
 * change the current project and then call the menu bar, SequenceManager and FileExplorer so the
 * rest of the editor follows. IO errors are caught, logged and shown in a dialog rather than
 * thrown.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DaldeVio.nsFileExplorer;

namespace DaldeVio
{
	/// <summary>
	/// Serialized as XML into project.cfg; XmlSerializer needs the parameterless constructor below.
	/// </summary>
	[Serializable]
	public class ProjectItem
	{
		public long lastUsedDateTicks;

		/// <summary>
		/// Left out of the file because the path is already known from the folder the file sits in;
		/// the constructor or Create sets it instead.
		/// </summary>
		[XmlIgnore]
		public string path = string.Empty;

		public string titre = string.Empty;

		public ProjectItem()
		{
		}

		/// <summary>
		/// Loads titre and lastUsedDateTicks from dir/project.cfg; if that fails they keep their
		/// defaults, empty and zero, and an error dialog is shown.
		/// </summary>
		public ProjectItem(string dir)
		{
			path = dir;
			LoadSettingsFile();
		}

		public void Create()
		{
			// A new GUID in the folder name gives each new project its own folder, so Create does
			// not reuse an existing one.
			string t = "MimevexProject_" + Guid.NewGuid();

			path = MimeVex.Settings.ProjectsPath + "/" + t;
			titre = "New Project";
			lastUsedDateTicks = DateTime.Now.Ticks;

			// Folder creation errors are only logged; the later SaveSettingsFile then reports any
			// write failure through its own dialog.
			if(Directory.Exists(path) == false)
			{
				try
				{
					Directory.CreateDirectory(path);
				}
				catch (System.Exception ex)
				{
					Debug.LogError("Create Directory path error" + "\n" + ex.ToString());
				}
			}

			if (Directory.Exists(GetChutierPath()) == false)
			{
				try
				{
					Directory.CreateDirectory(GetChutierPath());
				}
				catch (System.Exception ex)
				{
					Debug.LogError("Create Directory path error" + "\n" + ex.ToString());
				}
			}
			SaveSettingsFile();
		}

		public string GetChutierPath()
		{
			return path + "/Chutier";
		}

		public void OnOpenProject()
		{
			lastUsedDateTicks = DateTime.Now.Ticks;
			SaveSettingsFile();
		}

		public void LoadSettingsFile()
		{
			LoadSettingsFile(path + "/project.cfg");
		}

		/// <summary>
		/// Only titre and lastUsedDateTicks are copied from the deserialized object, so the path of
		/// this instance is kept.
		/// </summary>
		public void LoadSettingsFile(string file)
		{
            try
            {
                TextReader reader = new StreamReader(file);
                XmlSerializer serializer = new XmlSerializer(typeof(ProjectItem));
                XmlReaderSettings settings = new XmlReaderSettings();
                // Prohibiting DTDs and clearing the resolver stop the reader from processing
                // document type definitions or fetching external resources.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                ProjectItem val = (ProjectItem)serializer.Deserialize(XmlReader.Create(reader, settings));

                titre = val.titre;
                lastUsedDateTicks = val.lastUsedDateTicks;

                reader.Close();
            }
            catch (Exception e)
            {
				Debug.LogError(e.ToString());
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null,
							Localisation.GetString("Dialog_ERROR_023") + "\n LoadSettingsFile\n" + e.Message);
			}
        }

        public void SaveSettingsFile()
		{
            // Overwrites the whole file with the current fields; path is not written because of
            // XmlIgnore.
            var filename = path + "/project.cfg";
            try
            {
                TextWriter writer = new StreamWriter(filename);
                XmlSerializer serializer = new XmlSerializer(typeof(ProjectItem));
                serializer.Serialize(writer, this);
                writer.Close();
            }
            catch (Exception e)
            {
				Debug.LogError(e.ToString());
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null,
							Localisation.GetString("Dialog_ERROR_023") + "\n SaveSettingsFile\n" + e.Message);
			}
        }
    }

    public class ProjectManager
    {
        static List<ProjectItem> mList = new List<ProjectItem>();
        static ProjectItem mCurrentProject = null;
        
		public static void Init()
		{
			//Un nouveau dossier va être utilisé par défaut: Settings.ProjectsPath
			if (Directory.Exists(MimeVex.Settings.ProjectsPath) == false)
			{
				try
				{
					Directory.CreateDirectory(MimeVex.Settings.ProjectsPath);
				}
				catch (System.Exception ex)
				{
					Debug.LogError("Create Directory ProjectPath error" + "\n" + ex.ToString());
				}
			}

			BuildProjectList();
		}

		public static void Process()
		{
			for (int i = mList.Count - 1; i >= 0; i--)
			{
			}
		}

		/// <summary>
		/// Each subfolder becomes a ProjectItem even when its project.cfg cannot be read, because
		/// the constructor catches that error; if listing the folders throws, the list stays empty.
		/// </summary>
		public static void BuildProjectList()
		{
			mList.Clear();
			try
			{
				string[] dirs = Directory.GetDirectories(MimeVex.Settings.ProjectsPath);
				foreach (string dir in dirs)
				{
					ProjectItem p = new ProjectItem(dir);
					mList.Add(p);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("BuildProjectList error" + "\n" + e.ToString());
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null,
							Localisation.GetString("Dialog_ERROR_023") + "\nBuildProjectList\n" + e.Message);
			}
		}

		public static void SortProjectList()
		{
			// Orders by lastUsedDateTicks descending, so ticks 100, 300, 200 become 300, 200, 100
			// and the most recently used project comes first.
			mList.Sort(delegate (ProjectItem a, ProjectItem b)
			{
				if (a.lastUsedDateTicks > b.lastUsedDateTicks) return -1;
				if (a.lastUsedDateTicks < b.lastUsedDateTicks) return 1;
				return 0;
			});
		}

		static Comparison<ProjectItem> sm;

		/// <summary>
		/// The list is rebuilt from disk on each call, so its items are new objects and not the
		/// same instances as earlier ones, such as the current project.
		/// </summary>
		public static List<ProjectItem> GetProjectList(bool sort = true)
		{
			BuildProjectList();

			if (sort == true)
			{
				SortProjectList();
			}
			return mList;
		}

		public static ProjectItem GetCurrentProject()
		{
			return mCurrentProject;
		}

		/// <summary>
		/// Makes the new project current, then copies the Chutier folder beside the application's
		/// data folder into the project's own Chutier folder before asking the file explorer to
		/// refresh.
		/// </summary>
		public static ProjectItem Create()
		{
			ProjectItem n = new ProjectItem();
			n.Create();
			mList.Add(n);
			mCurrentProject = n;
			n.OnOpenProject();
			MenubarTop.SetProjectText(n.titre);

			SequenceManager.Clean();

			string sourceDir = Path.GetFullPath(Application.dataPath + "/../Chutier");

			string targetDir = n.GetChutierPath();
			CopyDir.Copy(sourceDir, targetDir);

			FileExplorer.NeedUpdateAll(true);
			return n;
		}

		/// <summary>
		/// Deletion happens only after the user confirms in the dialog callback; a null project or
		/// a missing folder does nothing.
		/// </summary>
		public static void DeleteProject(ProjectItem prj)
		{
			if (prj == null) return;
			if (Directory.Exists(prj.path) == true)
			{
				WindowDialog.Open(WindowDialog.eType.EcraserProjet,
					(DialogBox.eResponse rep2, object[] parametres2) => {
						switch (rep2)
						{
							case DialogBox.eResponse.OK:
								{
									try
									{
										// Full paths are compared because the given item and the
										// current project can be different objects for the same
										// folder; the current project is closed before its folder
										// is removed.
										if (mCurrentProject != null && Path.GetFullPath(mCurrentProject.path) == Path.GetFullPath(prj.path))
										{
											Close();
										}
										Directory.Delete(prj.path, true);
										FileExplorer.UpdateAll(true);

										if (WindowProjects.IsOpen())
										{
											WindowProjects.UpdateDisplay();
										}
									}
									catch (System.Exception)
									{
										DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null,
															Localisation.GetString("Dialog_ERROR_002") + ":\n" + prj.path);
									}
								}
								break;
							case DialogBox.eResponse.CANCEL:
								{
								}
							break;
						}
					}
				, null
				);
			}
		}

		/// <summary>
		/// Opening also writes a fresh last-used time to disk, which moves the project to the top
		/// of the next sorted list.
		/// </summary>
		public static void Open(ProjectItem prj)
		{
			mCurrentProject = prj;
			prj.OnOpenProject();
			MenubarTop.SetProjectText(prj.titre);

			SequenceManager.Clean();

			FileExplorer.UpdateAll(true);
		}

		public static void Save()
		{
			if (mCurrentProject == null) return;

			mCurrentProject.SaveSettingsFile();
		}

		/// <summary>
		/// Clears the current project, so Save and SetContenu do nothing until another project is
		/// opened or created.
		/// </summary>
		public static void Close()
		{
			mCurrentProject = null;
			SequenceManager.Clean();

			FileExplorer.UpdateAll(true);
		}

		/// <summary>
		/// The new titre is saved to project.cfg at once and shown in the menu bar.
		/// </summary>
		public static void SetContenu(string str)
		{
			if (mCurrentProject == null) return;

			mCurrentProject.titre = str;
			mCurrentProject.SaveSettingsFile();

			MenubarTop.SetProjectText(str);
		}
	}
}
