/*
 * Keeps the state of the open sequence in static fields: its path, file version, language, content
 * text and title. It moves a sequence between the editor's managers and two disk formats. The
 * first is an XML sequence file, loaded by Load and UpdateByXmlSequence and saved by Save and
 * BuildSequenceXml. The second is a binary player file built in a MemoryStream with the
 * length-prefixed, fixed-width helpers and read back by ImportFilePourLecteur. Init must run
 * first, because Clean, the XML reader and writer, and the timeline queries all use the timeline
 * reference it looks up.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using MimeVex;
using DaldeVio.nsFileExplorer;
using DaldeVio.nsSelectionManager;
using DaldeVio.nsVideoLine;
using JsonFx.Json;
using UnityEngine;

namespace DaldeVio
{
	public class SequenceManager
	{
		/// <summary>
		/// Null means no sequence is named. SequenceIsNamed tests this, and Save does nothing while
		/// it is null.
		/// </summary>
		public static string mCurrentSequencePath = null;

		/// <summary>
		/// Set from the XML MIMEVEX header or the binary header, then compared against the minimal
		/// supported version before anything else is read.
		/// </summary>
		public static float mCurrentSequenceFileVersion = 0;
		/// <summary>
		/// These three are filled from MIMEVEX attributes and reset to empty by Clean. An absent
		/// attribute stores null here, because GetAttribute returns null.
		/// </summary>
		public static string mLanguage = "";
		public static string mContenu = "";
		public static string mTitre = "";


		//------------------------------------------------------------------
		//Ref sur la timeline d'edition
		private static TimeLineEditeur mTimeLine = null;

		//------------------------------------------------------------------
		public static void Init()
		{
			// Unity returns null when no TimeLineEditeur exists in the scene, and every later use
			// of mTimeLine would then throw a NullReferenceException.
			mTimeLine = MonoBehaviour.FindObjectOfType<TimeLineEditeur>();
		}

		//------------------------------------------------------------------
		public static void Process()
		{
			//rien
		}

		//------------------------------------------------------------------
		public static void CleanForPlayer()
		{
			// Empties only the content managers. Selection, timeline, path, metadata and UI are
			// left as they are, unlike Clean.
			TagsManager.Clean();
			TextZoneClipManager.Clean();
			ShapeManager.Clean();
			InteractionsManager.Clean();
			MarkerManager.Clean();
		}

		//------------------------------------------------------------------
		public static void Clean()
		{
			// Selection is cleared first, then every manager and the timeline, then the path,
			// metadata, title bar and explorer state.
			SelectionManager.UnSelectAll();

			TagsManager.Clean();
			TextZoneClipManager.Clean();
			ShapeManager.Clean();
			InteractionsManager.Clean();
			MarkerManager.Clean();
			mTimeLine.Clean();

			// With the path gone, SequenceIsNamed is false, so Save writes nothing until a new
			// path is set.
			mCurrentSequencePath = null;

			mLanguage = "";
			mContenu = "";
			mTitre = "";

			MenubarTop.SetSequenceText("");

			// On remet le fileExplorer par défaut
			ZoneOptions.OpenWindow( ZoneOptions.eWindowType.FileExplorer );

			// On retire le filtre en cours
			FileExplorer.RemoveFilter();
		}

        //------------------------------------------------------------------
        public static void CleanSequenceName()
        {
            // Only the path is dropped. The contents and metadata stay, so the next Save is
            // skipped until a path is set again.
            mCurrentSequencePath = null;
        }

		//------------------------------------------------------------------
		public static void Load(string pathname)
		{
			// The hourglass started here is stopped inside the deferred callback on both its
			// success and its refused-version exits.
			Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<Canvas>(),"Load Sequence", 1.0f,Color.white,Color.black,true);

			// Clean runs at once, before any waiting, so the previous sequence is gone even if the
			// read later fails.
			Clean();
			// Polls until the explorer stops processing, with a limit of 300. When the limit is
			// reached, result is false: the load still goes on after logging.
			AsynchronousTaskManager.WaitTrue(300, ()=> 
			{
				return !FileExplorer.ExplorerIsProcessing();
			},
			(result) =>
			{
				if(result == false)
				{
					Debug.LogError("Le Load de la sequence a attendu trop longtemps la fin de l'update de l'explorer !");
				}
				// Pour eviter les erreurs quand le fileExplorer n'a pas finis son construct
				AsynchronousTaskManager.ExecuteInSomeFrames(2, (args)=>
				{
					try
					{
						// This second check, two frames later, only logs; reading continues either
						// way.
						if(FileExplorer.ExplorerIsProcessing())
						{
							Debug.LogError("ANORMAL");
						}

						// On Read And Process le fichier
						string lFileContent = File.ReadAllText(pathname);
						bool lOutHasIncoherenceInCategorys;
						// A refused file keeps the mask and gets no path, so no save writes over it.
						if(!UpdateByXmlSequence(lFileContent, out lOutHasIncoherenceInCategorys))
						{
							Sablier.StopSablier();
							return;
						}
						// The no-sequence mask is hidden only after the parse accepted the
						// version.
						MainLogicEditeur.mTimeLine.ShowMaskNoSequence(false);

						// On regle le texte de nom
						MenubarTop.SetSequenceText(mTitre);
					}
					catch(IOException e)
					{
						// Only IOException is caught here. Any other exception from the parse is
						// not handled in this callback.
						DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[1]{Localisation.GetString("Dialog_ERROR_023")+"\nDaldeVio.SequenceManager.Load\n"+pathname+"\n"+e.Message});
					}
					
					// The path is set even when the file could not be read.
					SetSequencePathfile(pathname);
					// Reached after a successful read or after a caught IOException.
					Sablier.StopSablier();
				});
			});			
		}

		//------------------------------------------------------------------
		public static void Save()
		{
			// Without a path, nothing is written and no dialog is shown.
			if(!SequenceIsNamed())
				return;

			Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<Canvas>(),"Load Sequence", 1.0f,Color.white,Color.black,true);

			// The XML is built before the try, so exceptions thrown while building it are not
			// caught by this handler.
			string Xml = BuildSequenceXml();
			try
			{
				// WriteAllText creates the file or replaces its whole content.
				File.WriteAllText(mCurrentSequencePath, Xml );

				// On regle le texte de nom (le titre)
				MenubarTop.SetSequenceText( mTitre );
			}
			catch(IOException e)
			{
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[1]{Localisation.GetString("Dialog_ERROR_023")+"\nDaldeVio.SequenceManager.Save\n"+e.Message});
			}
			Sablier.StopSablier();
		}

		//------------------------------------------------------------------
		public static bool SequenceIsNamed()
		{
			return (mCurrentSequencePath != null);
		}

		//------------------------------------------------------------------
		public static string GetSequenceName()
		{
			// Example: "C:/seq/intro.xml" gives "intro". A null path returns null.
			return Path.GetFileNameWithoutExtension(mCurrentSequencePath);
		}

		//------------------------------------------------------------------
		public static string GetSequencePathfile()
		{
			return mCurrentSequencePath;
		}

		//------------------------------------------------------------------
		public static void SetSequencePathfile(string pathfile)
		{
			mCurrentSequencePath = pathfile;
		}

		//------------------------------------------------------------------		
		/// <summary>False when the file's version is refused.</summary>
		public static bool UpdateByXmlSequence(string progress, out bool oIncoherenceDetected)
		{
			oIncoherenceDetected = false;

			Debug.Log("UpdateUserByProgression");
			Debug.Log(progress);

			// Parses an XML string, not a file path; Load passes in the file's text.
			using(StringReader tStringReader = new StringReader(progress))
			using(XmlTextReader rdr = new XmlTextReader(tStringReader) )
			{
				// With no resolver, external DTDs and entities are not fetched.
				rdr.XmlResolver = null;
				// Every node is visited in document order, and any matching element name is
				// dispatched at whatever depth it appears. Each ReadSequence gets the reader on
				// its element and may advance it; the loop resumes from wherever that left the
				// reader.
				while(rdr.Read())
				{
					if(rdr.NodeType == XmlNodeType.Element)
					{							
						switch(rdr.Name)
						{
							case "MIMEVEX":
							{
								string editorVersion = rdr.GetAttribute("EditorVersion");
								// A missing SequenceFileVersion attribute passes null to
								// ParseFloat, which then throws.
								mCurrentSequenceFileVersion = ParseFloat(rdr.GetAttribute("SequenceFileVersion"));
								// A version below the minimum raises the event and stops before
								// any later element is read, so the caller keeps the mask.
								if(mCurrentSequenceFileVersion < Settings.EDITOR_SUPPORTED_MINIMAL_SEQUENCE_FILE_VERSION)
								{
									EventsManagerEditeur.OnReadSequenceFileBadVersion(editorVersion, ""+mCurrentSequenceFileVersion);
									return false;
								}
								else
								{
									// Traces: version 1.0 reads neither language nor title.
									// Versions 1.5 and 2.0 (the test is <=) read language and
									// mContenu. Version 2.1 reads language and mTitre and sets
									// mContenu to "NOT USED". Older files keep the empty title
									// left by Clean.
									if(mCurrentSequenceFileVersion >= 1.1f)
									{
										mLanguage = rdr.GetAttribute("mLanguage");

										if( mCurrentSequenceFileVersion <= 2.0f )
										{
											mContenu = rdr.GetAttribute("mContenu");
										}
										else
										{
											mTitre = rdr.GetAttribute("mTitre");
											mContenu = "NOT USED";
										}
									}
								}
								break;
							}
							case "TIMELINE":
							{
								// Needs Init to have set mTimeLine.
								mTimeLine.ReadSequence(rdr);
								break;
							}
							case "TAGS":
							{
								TagsManager.ReadSequence(rdr);
								break;
							}
							case "MARKERS":
							{
								MarkerManager.ReadSequence(rdr);
								break;
							}							
							case "CATEGORIES":
							{
								CategoriesManager.ReadSequence(rdr);
								break;
							}
							// TEXTZONES is recognised, but nothing is read from it.
							case "TEXTZONES":
							{
								break;
							}
						}
					}
				}
			}
			// Also true when the text has no MIMEVEX element; the version field then keeps its
			// earlier value.
			return true;
		}

        /// <summary>
        /// Reads only the MIMEVEX header of a file, without touching the static fields. All three
        /// outputs start as "" and stay that way for versions below 1.1 or on an IOException.
        /// </summary>
        public static void ReadSequenceSettings(string pathname, out string contenu, out string langue, out string titre)
        {
            contenu = "";
            langue = "";
            titre = "";

            try
            {
                // On Read And Process le fichier
                string lFileContent = File.ReadAllText(pathname);
                using( StringReader tStringReader = new StringReader(lFileContent) )
                using(XmlTextReader rdr = new XmlTextReader(tStringReader))
                {
                    rdr.XmlResolver = null;
                    while(rdr.Read())
                    {
                        if(rdr.NodeType == XmlNodeType.Element)
                        {							
                            switch(rdr.Name)
                            {
                                case "MIMEVEX":
                                {
                                    // Only IOException is caught, so a malformed version string
                                    // throws out of this method.
                                    float SequenceFileVersion = ParseFloat(rdr.GetAttribute("SequenceFileVersion"));

                                    if(SequenceFileVersion >= 1.1f)
                                    {
                                        langue = rdr.GetAttribute("mLanguage");

                                        // Unlike UpdateByXmlSequence, both mContenu and mTitre are
                                        // read for every version from 1.1 on. An absent attribute
                                        // gives null.
                                        contenu = rdr.GetAttribute("mContenu");
                                        titre = rdr.GetAttribute("mTitre");
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch(IOException e)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[1]{Localisation.GetString("Dialog_ERROR_023")+"\nDaldeVio.SequenceManager.Load\n"+pathname+"\n"+e.Message});
            }
        }

		//------------------------------------------------------------------

		//------------------------------------------------------------------ XML NOT FOR PLAYER
		public static void WriteString(XmlTextWriter writer, string tag, string value)
		{
			// Writes <tag>value</tag>; the writer escapes the text.
			writer.WriteStartElement(tag);

			writer.WriteString(value);

			writer.WriteEndElement();
		}

		//------------------------------------------------------------------
		public static void WriteAttribute(XmlTextWriter writer, string tag, string value)
		{
			// Must be called while an element start tag is still open, before any child content is
			// written.
			writer.WriteStartAttribute(tag);

			writer.WriteString(value);

			writer.WriteEndAttribute();
		}

		//------------------------------------------------------------------
		public static void WriteAttribute<T>(XmlTextWriter writer, string id, T value)
		{
			// Dispatches on typeof(T). Example: Vector3(1.5, 2, 0) is written as "1.5;2;0". Any
			// other type writes nothing and only logs.
			if (typeof(T) == typeof(Vector3))
			{
				Vector3 lValue = (Vector3)(object)value;

				// Components are joined with ';' in the invariant culture; ReadAttribute splits on
				// ';' and reads either decimal separator, so older files written with a comma load.
				WriteAttribute(writer,id, F(lValue.x)+";"+F(lValue.y)+";"+F(lValue.z));
			}
			else
			if (typeof(T) == typeof(Vector2))
			{
				Vector2 lValue = (Vector2)(object)value;

				WriteAttribute(writer,id, F(lValue.x)+";"+F(lValue.y) );
			}
			else
			if (typeof(T) == typeof(Color))
			{
				Color lValue = (Color)(object)value;

				// Four parts in r;g;b;a order, matching ReadAttribute's Color branch.
				WriteAttribute(writer,id, F(lValue.r)+";"+F(lValue.g)+";"+F(lValue.b)+";"+F(lValue.a) );
			}
			else
			{
				Debug.LogError("Not support Read Generic type: "+typeof(T));
			}
		}

		//------------------------------------------------------------------
		public static void WriteAttribute(XmlTextWriter writer, string tag, byte[] data)
		{
			// WriteBinHex writes each byte as two hex characters. Null data throws on data.Length.
			writer.WriteStartAttribute(tag);

			writer.WriteBinHex(data, 0, data.Length);

			writer.WriteEndAttribute();
		}

		//------------------------------------------------------------------
		public static void ReadUntilNextElement(XmlTextReader rdr, string waitedNodeName = null)
		{
			// Always advances at least one node, so calling it while on an element moves to the
			// next element.
			do
			{
				rdr.Read();
			}
			while(rdr.NodeType != XmlNodeType.Element);

			// A mismatch is only logged. The reader stays on the element it found.
			if(waitedNodeName != null && rdr.Name != waitedNodeName)
			{
				Debug.LogError("LoadSave Error : Bad node. Waited "+waitedNodeName+" but found "+rdr.Name);
			}
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Numbers are written in the invariant culture. A comma is read as the decimal separator
		/// too, as files written under a culture that uses one have it.
		/// </summary>
		public static float ParseFloat(string s)
		{
			// Example: "1,5" becomes "1.5" and parses to 1.5. A null string throws.
			return float.Parse(s.Replace(',', '.'), CultureInfo.InvariantCulture);
		}

		static string F(float f)
		{
			// The invariant culture always writes '.', so 0.5 is "0.5" under any system culture.
			return f.ToString(CultureInfo.InvariantCulture);
		}

		//------------------------------------------------------------------
		public static T ReadAttribute<T>(XmlTextReader rdr, string id)
		{
			// The attribute must exist and have enough ';' parts. A missing attribute throws on
			// Split, too few parts throws IndexOutOfRangeException, and extra parts are ignored.
			// An unsupported T returns default(T).
			if (typeof(T) == typeof(Vector3))
			{
				string content = rdr.GetAttribute(id);

				string[] lData = content.Split(';');

				Vector3 v3 = new Vector3(ParseFloat(lData[0]),ParseFloat(lData[1]),ParseFloat(lData[2]));

				return (T)(object)v3;
			}
			else
			if (typeof(T) == typeof(Vector2))
			{
				string content = rdr.GetAttribute(id);

				string[] lData = content.Split(';');

				Vector2 v2 = new Vector2(ParseFloat(lData[0]),ParseFloat(lData[1]));

				return (T)(object)v2;
			}
			else
			if (typeof(T) == typeof(Color))
			{
				string content = rdr.GetAttribute(id);

				string[] lData = content.Split(';');

				Color col = new Color(ParseFloat(lData[0]),ParseFloat(lData[1]),ParseFloat(lData[2]),ParseFloat(lData[3]));

				return (T)(object)col;
			}
			else
			{
				Debug.LogError("Not support Read Generic type: "+typeof(T));
				return default(T);
			}
		}

		//------------------------------------------------------------------ BINARY
		//------------------------------------------------------------------
		public static void WriteString(MemoryStream ms, string value)
		{
			// UTF-8 byte count, not character count, goes into the prefix, so a two-byte character
			// such as "é" counts as 2. A null string is written empty.
			byte[] buff = Encoding.UTF8.GetBytes(value ?? string.Empty);

			// Example: "é" becomes a 4-byte prefix holding 2, then 2 bytes, 6 bytes in all.
			WriteBuffer(ms, buff);
		}

		//------------------------------------------------------------------
		public static void WriteBuffer(MemoryStream ms, byte[] buff)
		{
			// Every buffer is a 4-byte length followed by exactly that many bytes; ReadBuffer
			// depends on this.
			WriteInt(ms, buff.Length);
			ms.Write(buff, 0, buff.Length);
		}

		//------------------------------------------------------------------
		public static void WriteInt(MemoryStream ms, int value)
		{
			// BitConverter uses the machine's byte order, and ReadInt decodes it the same way.
			ms.Write(System.BitConverter.GetBytes(value), 0, 4);
		}

		//------------------------------------------------------------------
		public static void WriteFloat(MemoryStream ms, float value)
		{
			// Each float is widened to an 8-byte double. ReadFloat narrows it back, and
			// float-to-double-to-float gives the exact value again.
			ms.Write(System.BitConverter.GetBytes((double)value), 0, 8);
		}

		//------------------------------------------------------------------
		public static void WriteBool(MemoryStream ms, bool value)
		{
			// One byte: 1 for true, 0 for false.
			ms.Write(System.BitConverter.GetBytes(value), 0, 1);
		}

		//------------------------------------------------------------------
		public static void WriteVector2(MemoryStream ms, Vector2 value)
		{
			// A Vector2 takes 16 bytes, a Vector3 24, and a Vector4 or Color 32.
			WriteFloat(ms, value.x);
			WriteFloat(ms, value.y);
		}

		//------------------------------------------------------------------
		public static void WriteVector3(MemoryStream ms, Vector3 value)
		{
			WriteFloat(ms, value.x);
			WriteFloat(ms, value.y);
			WriteFloat(ms, value.z);
		}

		//------------------------------------------------------------------
		public static void WriteVector4(MemoryStream ms, Vector4 value)
		{
			WriteFloat(ms, value.x);
			WriteFloat(ms, value.y);
			WriteFloat(ms, value.z);
			WriteFloat(ms, value.w);
		}

		//------------------------------------------------------------------
		public static void WriteColor(MemoryStream ms, Color value)
		{
			WriteFloat(ms, value.r);
			WriteFloat(ms, value.g);
			WriteFloat(ms, value.b);
			WriteFloat(ms, value.a);
		}

		// <<READ FUNCTIONS>> /////////////////////////////////////////////////////////

		//------------------------------------------------------------------
		public static string ReadString(MemoryStream ms)
		{
			// Decodes the length-prefixed bytes from WriteString as UTF-8.
			byte[] buff = ReadBuffer(ms);

			return Encoding.UTF8.GetString(buff);
		}

		//------------------------------------------------------------------
		public static byte[] ReadBuffer(MemoryStream ms)
		{
			int length = ReadInt(ms);

			// Example: with Length 10 and Position 4 after the prefix, a length of 7 throws, since
			// only 6 bytes remain.
			if(length < 0 || length > ms.Length - ms.Position)
			{
				throw new FormatException("Invalid buffer length: "+length);
			}

			byte[] data = new byte[length];

			ms.Read(data, 0, length);

			return data;
		}

		//------------------------------------------------------------------
		public static int ReadInt(MemoryStream ms)
		{
			byte[] data = new byte[4];

			// At the end of the stream the unread bytes stay zero, so an exhausted stream reads as
			// 0.
			ms.Read(data, 0, 4);

			return BitConverter.ToInt32(data, 0);
		}

		//------------------------------------------------------------------
		public static float ReadFloat(MemoryStream ms)
		{
			byte[] data = new byte[8];

			ms.Read(data, 0, 8);

			// Same zero-fill as ReadInt: an exhausted stream reads as 0.
			return (float)BitConverter.ToDouble(data, 0);
		}

		//------------------------------------------------------------------
		public static bool ReadBool(MemoryStream ms)
		{
			byte[] data = new byte[1];

			ms.Read(data, 0, 1);

			// Any non-zero byte reads as true; a missing byte reads as false.
			return BitConverter.ToBoolean(data, 0);
		}

		//------------------------------------------------------------------
		public static Vector2 ReadVector2(MemoryStream ms)
		{
			// Fields are assigned one by one, and the order x then y matches WriteVector2.
			Vector2 val;

			val.x = ReadFloat(ms);
			val.y = ReadFloat(ms);

			return val;
		}

		//------------------------------------------------------------------
		public static Vector3 ReadVector3(MemoryStream ms)
		{
			Vector3 val;

			val.x = ReadFloat(ms);
			val.y = ReadFloat(ms);
			val.z = ReadFloat(ms);

			return val;
		}

		//------------------------------------------------------------------
		public static Vector4 ReadVector4(MemoryStream ms)
		{
			Vector4 val;

			val.x = ReadFloat(ms);
			val.y = ReadFloat(ms);
			val.z = ReadFloat(ms);
			val.w = ReadFloat(ms);

			return val;
		}

		//------------------------------------------------------------------
		public static Color ReadColor(MemoryStream ms)
		{
			Color val;

			val.r = ReadFloat(ms);
			val.g = ReadFloat(ms);
			val.b = ReadFloat(ms);
			val.a = ReadFloat(ms);

			return val;
		}

		//------------------------------------------------------------------
		public static string[] ReadAllLines(MemoryStream ms)
		{
			List<string> lines = new List<string>();
			// Disposing the StreamReader also closes ms. Lines are read from the stream's current
			// position.
			using (StreamReader reader = new StreamReader(ms))
			{
				while (!reader.EndOfStream)
				{
					lines.Add(reader.ReadLine());
				}
			}
			return lines.ToArray();
		}

		//------------------------------------------------------------------ XML + BINARY
		//------------------------------------------------------------------
		public static string BuildSequenceXml()
		{
			// Builds the whole sequence as indented XML in memory. The header attributes must come
			// before any manager writes a child element, because the writer can't add attributes
			// after that. mContenu is not written.
			string Xml = null;

			using(StringWriter stringWriter = new StringWriter())
			{
		
				XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
				xmlWriter.Formatting = Formatting.Indented;

				xmlWriter.WriteStartDocument();
				xmlWriter.WriteStartElement("MIMEVEX");
				{
					WriteAttribute(xmlWriter, "EditorVersion", Settings.EDITOR_VERSION);
					// Written in the invariant culture so that ParseFloat reads it back.
					WriteAttribute(xmlWriter, "SequenceFileVersion", Settings.EDITOR_SEQUENCE_FILE_VERSION.ToString(CultureInfo.InvariantCulture));

					WriteAttribute(xmlWriter,"mLanguage",mLanguage);
					WriteAttribute(xmlWriter,"mTitre",mTitre);
					// Categories
					CategoriesManager.WriteSequence(xmlWriter);
					//Timeline
					mTimeLine.WriteSequence(xmlWriter);

					//Tags Management
					TagsManager.WriteSequence(xmlWriter);					

					//MarkerManagement
					MarkerManager.WriteSequence(xmlWriter);
				}
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndDocument();

				Xml = stringWriter.ToString();
			}

			return Xml;
		}

		//------------------------------------------------------------------
		public static bool ExportFilePourLecteur(string path)
		{
			// The binary file has no tags, only a version string, an 8-byte version and then each
			// manager's section. ImportFilePourLecteur must read the sections in exactly this
			// order.
			try
			{
				if (!Directory.Exists(path))
				{
					// CreateDirectory also creates any missing parent folders.
					Directory.CreateDirectory(path);
				}

				string lFilePath = path+"/"+Settings.ExportFvoName;

				MemoryStream lFvo = new MemoryStream();

				//Version
				WriteString(lFvo,Settings.EDITOR_VERSION);
				WriteFloat(lFvo, Settings.EDITOR_SEQUENCE_FILE_VERSION);

				// Categories
				CategoriesManager.WriteSequence(lFvo);
				// Skins for Clips
				SkinManager.WriteSequence(lFvo);
				//Tags
				TagsManager.WriteSequence(lFvo);
				//TextZoneClipsManager
				TextZoneClipManager.WriteSequence(lFvo);
				//Shape Clips
				ShapeManager.WriteSequence(lFvo);
				//Markers
				MarkerManager.WriteSequence(lFvo);
				//Interactions
				InteractionsManager.WriteSequence(lFvo);

				// ############ DYNAMIQUE
				// ISOLATED DYNAMIQUE
				IsolatedDynamicClipManager.WriteSequence(lFvo);

				// On écrit tout ce fvo en une fois pour que ça marche
				byte[] lBuffer = lFvo.ToArray();
				lFvo.Position = 0;
				// Creates the file or replaces its content with the whole buffer.
				File.WriteAllBytes(lFilePath, lBuffer);

				// On ferme le fichier
				lFvo.Close();

				return true;
			}
			catch(Exception e)
			{
                // Every exception is caught. It is logged with its stack trace, and the dialog
                // leaves out the exception message.
                Debug.LogError(e.ToString());
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[1]{Localisation.GetString("Dialog_ERROR_023")+"\nDaldeVio.SequenceManager.ExportFilePourLecteur"});
				return false;
			}
		}

		//------------------------------------------------------------------
		public static bool ImportFilePourLecteur(string path)
		{
			// A missing folder or file returns false without any dialog.
			try
			{
				if (!Directory.Exists(path))
				{
					return false;
				}

				string lFilePath = path+"/desc.fvo";

				if (!File.Exists(lFilePath))
				{
					return false;
				}

				byte[] lBuffer = File.ReadAllBytes(lFilePath);
				MemoryStream lMemStream = new MemoryStream(lBuffer);
				//Version
				string editorVersion = ReadString(lMemStream);
				// Mirrors the export header: a length-prefixed UTF-8 string, then an 8-byte
				// version.
				mCurrentSequenceFileVersion = ReadFloat(lMemStream);

				// Below the player's minimum, the event is raised and no section is read.
				if(mCurrentSequenceFileVersion < Settings.LECTEUR_SUPPORTED_MINIMAL_FVO_FILE_VERSION)
				{
					AldaRix.EventsManagerLecteur.OnReadSequenceFileBadVersion(editorVersion, ""+mCurrentSequenceFileVersion);
					return false;
				}

				// Categories
				CategoriesManager.ReadSequence(lMemStream);
				// Skins for Clips
				SkinManager.ReadSequence(lMemStream);
				//Tags 
				TagsManager.ReadSequence(lMemStream);
				//TextZoneClipsManager
				TextZoneClipManager.ReadSequence(lMemStream);
				//Shape Clips
				ShapeManager.ReadSequence(lMemStream);
				//Markers
				MarkerManager.ReadSequence(lMemStream);
				//Interactions
				InteractionsManager.ReadSequence(lMemStream);

				// ############ DYNAMIQUE
				// ISOLATED DYNAMIQUE
				IsolatedDynamicClipManager.ReadSequence(lMemStream);

				// On ferme le fichier
				lMemStream.Close();

				// Sections are read in the same order the export writes them.
				return true;
			}
			catch(IOException e)
			{
                // IOException and every other exception, such as the FormatException from
                // ReadBuffer's length check, show different dialog strings. Sections read before
                // the failure stay loaded.
                Debug.LogError(e.ToString());
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[1]{Localisation.GetString("Dialog_ERROR_023")+"\nDaldeVio.SequenceManager.ImportFilePourLecteur\n"+e.Message});
				return false;
			}
			catch(Exception e)
			{
                Debug.LogError(e.ToString());
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[1]{Localisation.GetString("Dialog_ERROR_033")+"\nDaldeVio.SequenceManager.ImportFilePourLecteur\n"+e.Message});
				return false;
			}
		}

				// ################## INTERFACE PUBLIQUE POUR MISE EN VALEUR SEQUENCE ##################
		public static int GetVideoLinesCount()
		{
			// videoLines is counted with Count, while audioLines uses Length.
			return mTimeLine.videoLines.Count;
		}

		public static List<GraphicItem> GetVideosListForVideoLine(int videoLineIndex, bool ignoreMuteVideo = false)
		{
			// Three different results: null for an index past the end, an empty list for a hidden
			// line or a muted line when ignoreMuteVideo is set, otherwise the line's own list. A
			// negative index is not checked here.
			if(videoLineIndex >= GetVideoLinesCount())
				return null;
			
			// Si dans l'editeur l'item est "caché visuellement"
			if(!mTimeLine.videoLines[videoLineIndex].IsVisualisationActive())
				return new List<GraphicItem>();
			
			// si on s'en fout du audio
			if(ignoreMuteVideo && !mTimeLine.videoLines[videoLineIndex].IsAudioActive())
				return new List<GraphicItem>();

			// on recupere les videos de la ligne vidéo
			List<GraphicItem> videoLineGraphicItems = mTimeLine.videoLines[videoLineIndex].GetVideosList();

			// on retourne la liste
			return videoLineGraphicItems;
		}

		public static int GetAudioLinesCount()
		{
			return mTimeLine.audioLines.Length;
		}

        //////////////////////////////////////////////////////

        public static void SetLanguage(string str) { mLanguage = str; }
        /// <summary>
        /// These accessors read and write the same static fields as the parsers. Only language and
        /// title are written by BuildSequenceXml.
        /// </summary>
        public static string GetLanguage() { return mLanguage; }

        public static void SetContenu(string str) { mContenu = str; }
        public static string GetContenu() { return mContenu; }

        public static void SetTitre(string str) { mTitre = str; }
        public static string GetTitre() { return mTitre; }


    }
}
