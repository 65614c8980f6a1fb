/*
 * A single static list of export items, shared by every caller, backs all methods here. AddExport
 * builds an item, appends it and then raises EventsManagerEditeur.OnAddExport. Process calls each
 * item's Process, the lookup matches items by path, and DeleteExport destroys an item before
 * removing it.
 */
using System.Collections.Generic;
using UnityEngine;
namespace DaldeVio
{
	public class ExportsManager : MonoBehaviour
	{

		private static GameObject mButtonAddExport = null;
		static private List<nsExportManager.ExportItem> mList = new List<nsExportManager.ExportItem>();

		#region Init

		public static void Init ()
		{
		}

		#endregion


		#region Charger

		public static void Process()
		{
			// Counts down so that an item removed from mList during its own Process call does not
			// make the loop skip the next one.
			for (int i = mList.Count - 1; i >= 0; i--)
			{
				mList[i].Process();
			}
		}
		#endregion

		#region Exports Item
		public static bool SequenceExprtAlreadyExist(string sequencePathname, out nsExportManager.ExportItem oIt)
		{
			oIt = null;
			foreach (nsExportManager.ExportItem it in mList)
			{
				// Exact, case-sensitive comparison; the first match wins.
				if (it.mPath == sequencePathname)
				{
					oIt = it;
					return true;
				}
			}
			return false;
		}

		public static nsExportManager.ExportItem AddExport(ExportItemUI ui, string localizedTitle, string sequenceName, string path, bool generateFfmpegCommandLineButNotExecute, string langue, string contenu)
		{
			nsExportManager.ExportItem it = new nsExportManager.ExportItem(ui, localizedTitle, sequenceName, path, generateFfmpegCommandLineButNotExecute, langue, contenu);
			mList.Add(it);
			EventsManagerEditeur.OnAddExport(it);
			return it;
		}

		public static void DeleteExport(nsExportManager.ExportItem it)
		{
			it.Destroy();
			mList.Remove(it);
		}


		#endregion





		static string mCodeContenuUsedToUpload;
		static string mLanguageUsedToUpload;

	}
}
