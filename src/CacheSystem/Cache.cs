/*
 * Keeps a disk cache of downloaded data: each URL maps to a CacheItem that names a file in a
 * platform-specific cache directory, and the item list and settings are stored as XML beside those
 * files. Init must run first, because EnsureCache resolves the directory, loads cache_settings.xml
 * and items_data.xml, and creates the in-memory list that every other method reads. Lookups go
 * through List.Find or Exists with predicates that read the static itemLookedFor and
 * itemLastWriteTimeLookedFor fields, so each lookup assigns those fields just before it searches.
 * Changes to the list clear areCacheItemsSaved, and SaveItemsData writes only while that flag is
 * false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace CacheSystem
{
	// Static cache class
	[XmlRoot("cache")]
	public sealed class Cache
	{
		/// <summary>
		/// Persisted to cache_settings.xml; a SizeLimit of 0 means no per-item limit, as both
		/// IsCachable and AddItem test.
		/// </summary>
		public class CacheSettings
		{
			private int sizeLimit;
			private int size;
			
			public CacheSettings()
			{
			}

			[XmlAttribute("size_limit")]
			public int SizeLimit
			{
				get{ return sizeLimit; }
				set{ sizeLimit = value; }
			}

			/// <summary>
			/// Running byte total that AddItem raises and removals lower; it is not serialized, so
			/// it starts at 0 after every load.
			/// </summary>
			[XmlIgnore]
			public int Size
			{
				get{return size;}
				set{size = value;}
			}
		}

		/// <summary>
		/// Guards EnsureCache so loading happens once per run, even if Init is called again.
		/// </summary>
		static bool ensured = false;
		/// <summary>
		/// Starts true, so nothing is written until AddItem or ClearItemsData marks the list as
		/// changed.
		/// </summary>
		static bool areCacheItemsSaved = true;
		
		static CacheSettings settings;

		private static string cacheDirFilename = "Caches";
		private static string settingsFileFilename = "cache_settings.xml";
		private static string itemsDataFileFilename = "items_data.xml";
		/// <summary>
		/// EnsureCache sets this with a trailing slash, so file names are appended by plain string
		/// concatenation.
		/// </summary>
		private static string cacheFullPath = string.Empty;
		/// <summary>
		/// Search keys read by the match predicates; callers assign them right before each Find or
		/// Exists.
		/// </summary>
		private static string itemLookedFor = string.Empty;
		private static DateTime itemLastWriteTimeLookedFor = DateTime.MinValue;
		private static List<CacheItem> cacheItems;

		/// <summary>
		/// Comparison point for LastUsedItemMatchPredicate, lowered each time that predicate
		/// matches.
		/// </summary>
		private static System.DateTime lastUsedTime;
		
		public static void Init()
		{
			EnsureCache();
		}

		public static CacheSettings Settings
		{
			get{return settings;}
		}

		public static string CacheFullPath
		{
			get{ return cacheFullPath; }
		}

		public static string GetCacheFullPath()
		{
			return cacheFullPath;
		}

		private static bool cacheItemMatchPredicate(CacheItem item)
		{
			if(itemLookedFor == item.URL)
				return true;
			
			return false;
		}

		/// <summary>
		/// Matches only when both the URL and the recorded SourceLastWriteTime equal the search
		/// keys, so a source file modified since it was cached no longer matches.
		/// </summary>
		private static bool cacheItemMatchPredicate_TakeInCountLastWriteTime(CacheItem item)
		{
			if(itemLookedFor == item.URL && 
				itemLastWriteTimeLookedFor == item.SourceLastWriteTime)
				return true;
			
			return false;
		}

		/// <summary>
		/// Returns 0 before Init has created the list instead of throwing.
		/// </summary>
		public static int GetItemsCount()
		{
			if(cacheItems == null)
				return 0;
			
			return cacheItems.Count;
		}
		
		// Add item without byte stream; designed for when we don't have a web stream
		// Use this method to add an item from WWW (BigCache is downloaded) and don't want to cache it locally
		public static void AddItem(string url)
		{
			// The last path segment becomes the stored file name, e.g. "dir/pic.png" gives
			// "pic.png".
			AddItem(url, Path.GetFileName(url));
		}
		
		// Add item without byte stream; designed for when we don't have a web stream
		// Use this method to add an item from WWW (BigCache is downloaded) and don't want to cache it locally
		// Tho you could load it locally
		public static void AddItem(string url, string localFilename)
		{
			if(areCacheItemsSaved)
				Debug.Log("Cache.AddItem: cache needs to be saved");
			
			areCacheItemsSaved = false;

			Debug.Log("Cache.AddItem added (static): " + url + " ; local: " + localFilename);
			
			// No bytes are written and settings.Size is unchanged; the url doubles as the original
			// filename, so a source write time is recorded only when the url is an existing local
			// path.
			cacheItems.Add(new CacheItem(url, url, localFilename, DateTime.Now));
		}

		public static void AddItem(string url, byte[] bytes)
		{
			AddItem(url, url, bytes);
		}
		
		public static void AddItem(string url, string originalFilename, byte[] bytes)
		{
			if(areCacheItemsSaved)
				Debug.Log("Cache.AddItem: cache needs to be saved");
			
			areCacheItemsSaved = false;

			// size
			int size = bytes.Length;
			
			// With SizeLimit 1000, a 1500-byte item throws here, while a limit of 0 accepts any
			// size.
			if(settings.SizeLimit != 0 && size > settings.SizeLimit)
			{
				throw new InvalidOperationException("Item size is superior to cache size limit. Check first against Cache.Instance.CacheSettings.SizeLimit or with Cache.Instance.IsCachable(string, int).");
			}

			string filename = null;

			// check if item exists
			if(!HasItem(url))
			{
				// A GUID name keeps stored files unique and keeps the original extension, so a
				// source ending in .png is stored as a GUID followed by .png.
				filename = Guid.NewGuid().ToString() + Path.GetExtension(originalFilename);
				
				// make new cache item
				cacheItems.Add(new CacheItem(url, originalFilename, filename, DateTime.Now));
			}else{
				// find existing item
				itemLookedFor = url;
				// HasItem already set itemLookedFor; it is reassigned so the predicate searches
				// for this url.
				CacheItem item = cacheItems.Find(cacheItemMatchPredicate);
				
				// An existing entry reuses its file, which File.Create below overwrites with the
				// new bytes.
				filename = item.Filename;
				
				// update existing item last used time
				item.LastUsed = DateTime.Now;
			}
			
			// Size grows by the full byte count on every call, including overwrites of an existing
			// item.
			settings.Size += size;
			
			// write cache item
			FileStream file = File.Create(cacheFullPath + filename);

			file.Write(bytes, 0, size);
			
			file.Close();

			Debug.Log("Cache.AddItem wrote: " + cacheFullPath + filename);
		}
		
		
		/// <summary>
		/// List.Find stops at the first item for which this returns true, so the result is the
		/// first item whose LastUsed is earlier than the current lastUsedTime; each match also
		/// lowers lastUsedTime to that item's date.
		/// </summary>
		private static bool LastUsedItemMatchPredicate(CacheItem item)
		{
			if(item.LastUsed < lastUsedTime)
			{
				lastUsedTime = item.LastUsed;
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Deletes the file, subtracts the item's recorded Size, drops the entry and calls SaveAll;
		/// an unknown url is ignored.
		/// </summary>
		public static void RemoveItem(string url)
		{
			if(!HasItem(url))
			{
				// item is not present - ok
				return;
			}
			
			// item is present          
			
			// find matching item
			itemLookedFor = url;
			CacheItem item = cacheItems.Find(cacheItemMatchPredicate);

			// remove from fs
			File.Delete(cacheFullPath + item.Filename);
			
			// adjust settings size
			settings.Size -= item.Size;
			
			// remove item from list
			cacheItems.Remove(item);

			SaveAll();

			if(HasItem(url))
				Debug.LogError("URL tjs presente apres remove !!!");
		}
		
		// remove item that was last used the longest time ago
		private static void RemoveLastUsedItem()
		{       
			// find matching item
			CacheItem item = cacheItems.Find(LastUsedItemMatchPredicate);
			
			// remove from fs
			File.Delete(cacheFullPath + item.Filename);
			
			// adjust settings size
			settings.Size -= item.Size;
			
			// remove item from list
			cacheItems.Remove(item);
		}
		
		/// <summary>
		/// Matches on URL only; the source write time is not compared.
		/// </summary>
		public static bool HasItem(string url)
		{
			itemLookedFor = url;
			
			return cacheItems.Exists(cacheItemMatchPredicate);
		}
		
		/// <summary>
		/// Returns false when url is not an existing file; otherwise compares that file's current
		/// write time with the time recorded when the item was added.
		/// </summary>
		public static bool HasItemWithSameLastWriteTime(string url)
		{
			itemLookedFor = url;
			
			if(File.Exists(url) == true)
			{
				itemLastWriteTimeLookedFor = System.IO.File.GetLastWriteTime(url);
				return cacheItems.Exists(cacheItemMatchPredicate_TakeInCountLastWriteTime);
			}
			
			return false;
		}

		/// <summary>
		/// Same test, except that the write time is read from mediaFilename while the entry is
		/// still looked up by url.
		/// </summary>
		public static bool HasItemWithSameLastWriteTime(string url, string mediaFilename)
		{
			itemLookedFor = url;
			
			if(File.Exists(mediaFilename) == true)
			{
				itemLastWriteTimeLookedFor = System.IO.File.GetLastWriteTime(mediaFilename);
				return cacheItems.Exists(cacheItemMatchPredicate_TakeInCountLastWriteTime);
			}
			
			return false;
		}
		
		/// <summary>
		/// The url is not used; only the size is compared, so 500 bytes passes a limit of 500 or a
		/// limit of 0.
		/// </summary>
		public static bool IsCachable(string url, int itemSize)
		{
			return (settings.SizeLimit == 0 || itemSize <= settings.SizeLimit);
		}

		/// <summary>
		/// LastUsed is refreshed in memory only; the new date reaches disk only when the item data
		/// is saved again.
		/// </summary>
		public static byte[] GetItemBytes(string url)
		{
			if(!HasItem(url))
			{
				throw new InvalidOperationException("Cache item with url '" + url +  "' does not exist. Call HasItem(string) first.");
			}
			
			// find matching item
			itemLookedFor = url;
			CacheItem item = cacheItems.Find(cacheItemMatchPredicate);
			
			// update last used date            
			item.LastUsed = DateTime.Now;

			// If the entry exists but its file is gone, the entry is removed and null is returned,
			// so callers must handle null.
			if(File.Exists(cacheFullPath + item.Filename))
			{
				// read bytes from file
				FileStream file = File.Open(cacheFullPath + item.Filename, FileMode.Open);
				// The whole file is read into one array sized from the stream length.
				byte[] bytes = new byte[file.Length];

				file.Read(bytes, 0, (int)file.Length);
				file.Close();

				// return byte[]
				return bytes;
			}
			
			Debug.LogError("Cahce.GetItemBytes: Fichier non existant dans le cache !!!!  " + url);
			
			RemoveItem(url);
			
			return null;
		}

		/// <summary>
		/// Builds the path from the cache directory and stored file name without checking that the
		/// file exists, and refreshes LastUsed.
		/// </summary>
		public static string GetItemPath(string url)
		{
			if(!HasItem(url))
			{
				throw new InvalidOperationException("Cache item with url '" + url +  "' does not exist. Call HasItem(string) first.");
			}
			
			// find matching item
			itemLookedFor = url;
			
			CacheItem item = cacheItems.Find(cacheItemMatchPredicate);
			
			// update last used date            
			item.LastUsed = DateTime.Now;
			
			return cacheFullPath + item.Filename;
		}

		// Save Settings
		public static void SaveSettings()
		{
			// Failures are logged rather than thrown, so callers cannot tell whether the file was
			// written.
			string settingsFileFullPath = cacheFullPath + settingsFileFilename;

			try
			{
				// Write
				TextWriter tw = new StreamWriter(settingsFileFullPath);
				
				XmlSerializer xs = new XmlSerializer(typeof(CacheSettings));
				xs.Serialize(tw, settings);
				tw.Close();
				
				Debug.Log("Cache settings saved to: " + settingsFileFullPath);
			}
			catch(Exception e)
			{
				Debug.LogError("Cache settings NOT saved to: " + settingsFileFullPath);
				Debug.LogError(e.ToString());
			}
		}

		// Save Items Data
		public static void SaveItemsData()
		{
			string itemsDataFileFullPath = cacheFullPath + itemsDataFileFilename;

			// Skips writing while nothing has changed since the last successful save.
			if(areCacheItemsSaved)
			{
				Debug.Log("Cache items data were saved earlier to: " + itemsDataFileFullPath);

				return;
			}

			try
			{
				// Write
				TextWriter tw = new StreamWriter(itemsDataFileFullPath);
				
				XmlSerializer xs = new XmlSerializer(typeof(CacheItemList));
				// The list is wrapped so it serializes under a cache_items root with one item
				// element per entry.
				CacheItemList list = new CacheItemList(cacheItems);
				xs.Serialize(tw, list);
				tw.Close();
				
				Debug.Log("Cache items data saved to: " + itemsDataFileFullPath);

				// Only a successful write clears the dirty state; after an exception, the next
				// call tries again.
				areCacheItemsSaved = true;
			}
			catch(Exception e)
			{
				Debug.LogError("Cache items data NOT saved to: " + itemsDataFileFullPath);
				Debug.LogError(e.ToString());
			}
		}

		// Save 
		public static void SaveAll()
		{
			SaveSettings();

			SaveItemsData();
		}

		// Empty the cache
		public static void ClearItemsData()
		{
			if(areCacheItemsSaved)
				Debug.Log("Cache.ClearItemsData: cache needs to be saved");
			
			areCacheItemsSaved = false;

			// Every stored file is deleted before the list is cleared; File.Delete does nothing
			// for names that are already missing.
			foreach(CacheItem i in cacheItems)
			{
				File.Delete(cacheFullPath + i.Filename);
			}
			
			cacheItems.Clear();

			SaveItemsData();

			Debug.Log("Cache cleared.");
		}

		/// <summary>
		/// Only logs whether each entry's file is present; nothing is changed.
		/// </summary>
		public static void CheckItems()
		{
			foreach(CacheItem i in cacheItems)
			{
				if(File.Exists(cacheFullPath + i.Filename))
				{
					Debug.Log("Item is cached: " + cacheFullPath + i.Filename);
				}else{
					Debug.Log("Item is NOT cached: " + cacheFullPath + i.Filename);
				}
			}
		}
		
		private static void EnsureCache()
		{
			if(ensured)
				return;
			
			ensured = true;

			// Desktop players and editors use a Caches folder beside the persistent data folder,
			// iOS uses a Library/Caches folder two levels above the data path, and Android uses a
			// Caches folder inside the persistent data path; on any other platform the path stays
			// empty.
			switch(Application.platform)
			{
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsEditor:
				cacheFullPath = Path.Combine(Application.persistentDataPath + "/..", cacheDirFilename + "/");
				break;
			case RuntimePlatform.IPhonePlayer:
				cacheFullPath = Path.Combine(Application.dataPath, "../../Library/Caches/");
				break;
			case RuntimePlatform.Android:
				cacheFullPath = Path.Combine(Application.persistentDataPath, cacheDirFilename + "/");
				break;
			}
			
			// A failure to create the directory is logged, and loading continues.
			if (!Directory.Exists(cacheFullPath))
			{
				try
				{
					Directory.CreateDirectory(cacheFullPath);
				}
				catch(Exception e)
				{
					Debug.LogError("Create Cache Directory " + cacheFullPath + " error\n" + e.ToString());
				}
			}

			// File data
			string settingsFileFullPath = cacheFullPath + settingsFileFilename;

			// Settings
			if (File.Exists(settingsFileFullPath))
			{
				TextReader tr = new StreamReader(settingsFileFullPath);
				
				try
				{
					XmlSerializer xs = new XmlSerializer(typeof(CacheSettings));
					settings = (CacheSettings)xs.Deserialize(tr);
					
					Debug.Log("Cache settings loaded from: " + settingsFileFullPath);
				}
				catch(Exception e)
				{
					// The failed reader is closed and the file reread only to log its raw text
					// before defaults are used.
					tr.Close();

					tr = new StreamReader(settingsFileFullPath);
					
					Debug.LogError("Cache settings loading failed: " + tr.ReadToEnd());
					
					Debug.LogError(e.Message);
					Debug.LogError(e.StackTrace);
					Debug.LogError(e.Source);

					settings = new CacheSettings();
				}
				finally
				{
					// Closes whichever reader is current: the original one or the one opened in
					// the catch block.
					tr.Close();
				}
			}
			else
			{
				settings = new CacheSettings();
			}

			//
			// Items data
			//
			string itemsDataFileFullPath = cacheFullPath + itemsDataFileFilename;

			if(File.Exists(itemsDataFileFullPath))
			{
				TextReader tr = new StreamReader(itemsDataFileFullPath);
				
				try
				{
					XmlSerializer xs = new XmlSerializer(typeof(CacheItemList));
					CacheItemList list = (CacheItemList)xs.Deserialize(tr);
					// Deserialized items replace the list wholesale; if reading fails, an empty
					// list is used instead.
					cacheItems = list.CacheItems;
				}
				catch(Exception e)
				{
					Debug.LogError(e.Message);
					Debug.LogError(e.StackTrace);
					Debug.LogError(e.Source);

					cacheItems = new List<CacheItem>();
				}
				finally
				{
					tr.Close();
				}
				
				Debug.Log("Cache items data loaded from: " + itemsDataFileFullPath);
			}
			else
			{
				cacheItems = new List<CacheItem>();
			}

			// Requests a garbage collection of generation 0 once loading is done.
			System.GC.Collect(0);
		}

		/// <summary>
		/// Writes the settings and then, if they changed, the item list, the same steps as SaveAll.
		/// </summary>
		private static void OnDestroy()
		{
			Debug.Log("Cache OnDestroy()");

			SaveSettings();
			
			SaveItemsData();
		}
	}
}
