/*
 * Describes one cached entry: the source url, the stored file name inside the cache directory,
 * when it was last used, its byte size, and the source file's write time captured at creation. It
 * is serialized as an item element whose properties become XML attributes, except Type.
 */
using System;
using UnityEngine;
using System.Xml;
using System.IO;
using System.Xml.Serialization;

namespace CacheSystem
{
	// Cache item class
	[XmlRoot("item")]
	public class CacheItem
	{
		private string url;
		private string filename;
		private Type type;
		private DateTime lastUsed;
		private DateTime sourceLastWriteTime;

		/// <summary>
		/// Not set by either constructor, so it stays 0 unless assigned.
		/// </summary>
		private int size;
		
		/// <summary>
		/// Needed by XmlSerializer, which fills the properties from the attributes afterwards.
		/// </summary>
		public CacheItem()
		{
		}
		
		/// <summary>
		/// Rejects a null or empty url or filename; originalFilename is only probed on disk, and
		/// when it is not an existing file the source time becomes DateTime.MinValue.
		/// </summary>
		private void Init(string url, string originalFilename, string filename, DateTime lastUsed)
		{
			if(url == null)
				throw new ArgumentNullException("url");
			
			if(url == string.Empty)
				throw new ArgumentException("Equals String.Empty", "url");
			
			if(filename == null)
				throw new ArgumentNullException("filename");
			
			if(filename == string.Empty)
				throw new ArgumentException("Equals String.Empty", "filename");
			
			this.url = url;
			this.filename = filename;
			this.lastUsed = lastUsed;

			if(File.Exists(originalFilename))
			{
				sourceLastWriteTime = File.GetLastWriteTime(originalFilename);
			}else{
				sourceLastWriteTime = DateTime.MinValue;
			}
		}
		
		public CacheItem(string url, string originalFilename, string filename, DateTime lastUsed)
		{
			Init(url, originalFilename, filename, lastUsed);
		}

		[XmlAttribute("url")]
		public string URL
		{
			get{return url;}
			set{url = value;}
		}

		[XmlAttribute("filename")]
		public string Filename
		{
			get{return filename;}
			set{filename = value;}
		}

		[XmlIgnore]
		public Type Type
		{
			get{return type;}
			set{type = value;}
		}

		[XmlAttribute("last_used")]
		public DateTime LastUsed
		{
			get{return lastUsed;}
			set{lastUsed = value;}
		}

		[XmlAttribute("source_last_write_time")]
		public DateTime SourceLastWriteTime
		{
			get{return sourceLastWriteTime;}
			set{sourceLastWriteTime = value;}
		}

		[XmlAttribute("size")]
		public int Size
		{
			get{return size;}
			set{size = value;}
		}
	}
}
