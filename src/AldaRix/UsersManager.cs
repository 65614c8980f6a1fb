/*
 * Keeps the signed-in user, their session token and a cached list of known users, all in static
 * fields that every caller shares. Login asks the web service when the network is available and
 * falls back to checking the cached list; a successful online login adds or refreshes that user,
 * plus any extra users the service returns, in the cache. The cache is read from and saved to a
 * text file with one ';'-separated line per user, so LoadUsersFile must fill the list before an
 * offline login can find anyone. Outcomes reach the rest of the program through
 * EventsManagerLecteur events or callbacks, not return values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using AldaRix.UsersResponsesSystem;

using ContentSystem;
using static LogManager;
using MimeVex;

namespace AldaRix
{
	public class UsersManager
	{
		/// <summary>
		/// Session token from the last online login. It is an empty string after a local login and
		/// null before any login or after logout, and UserIsConnectedWithToken tests it to tell the
		/// two kinds of session apart.
		/// </summary>
		static string						mToken		   = null;
		/// <summary>
		/// User currently signed in. Null means nobody is signed in, which IsUserConnected and
		/// GetUserContentList test.
		/// </summary>
		static UserDesc						mUserConnected = null;
		
		/// <summary>
		/// Cache of known users, mirrored to the users file. The add methods keep at most one entry
		/// per username.
		/// </summary>
		static List<UserDesc>				mUsersList	   = new List<UserDesc>();


		public UsersManager()
		{}
		/// <summary>
		/// Resets only the connected user. The token and the cached list keep their values.
		/// </summary>
		public static void	Init()
		{
			mUserConnected = null;
		}
		public static void	Process()
		{		
		}
        /// <summary>
        /// Empties the cache and overwrites the file with empty content, which LoadUsersFile then
        /// reads as a file with no users.
        /// </summary>
        public static void CleanAll()
        {
			mUsersList.Clear();
			WriteUsersFile();
        }

		public static bool IsUserConnected()
		{
			return !(mUserConnected == null);
		}
		public static UserDesc GetUserConnected()
		{
			return mUserConnected;
		}

		public static void Login(string prenom, string nom, string password)
		{
			// Adding a char to a string concatenates them, so the username is the first character
			// of prenom followed by nom: "Ab" and "Cd" give "ACd". An empty prenom throws here.
			string username = prenom[0] + nom;
			Login(username, password);
		}
		public static void	Login(string username, string password)
		{
			// Set only when there is no network, so the local check after the if runs only in that
			// case. When online, the fallback to the cache happens inside the callback, and only
			// on a "Request error" reply.
			bool tryLocalAfter = false;

			if (IsUserConnected())
			{
				EventsManagerLecteur.OnUserClicLogin_UserAlreadyConnected();
				return;
			}
			if (MainLogicBase.NetworkAvailable() == true)
			{
				// A spinner is shown on the object named "Canvas" while the reply is awaited. The
				// callback stops it first, on every outcome.
				Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<Canvas>(), "Login", 1f, Color.white, Color.black, true);

				Webservice.Login(username, password, delegate (bool _res, string[] _tabString, object[] tabUser)
				{
					Sablier.StopSablier();

					if (_res == true)
					{
						try
						{
							// On success the reply holds [0] "lastname;firstname", [1] the token,
							// [2] the last UserDesc argument, [3] the role and [4] the encrypted
							// password. A missing entry, or a name with no ';', throws into the
							// catch below.
							mToken = _tabString[1];
							string[] nameTab = _tabString[0].Split(';');
							string lastname  = nameTab[0];
							string firstname = nameTab[1];
							string role		 = _tabString[3];
							string crypted	 = _tabString[4];

						
							mUserConnected = new UserDesc(lastname, firstname, username, crypted, role, _tabString[2]);
                        
							// Caching the user here is what lets Login_Local find them later when
							// there is no network.
							ANewUserNeedToBeAdded(mUserConnected);
							if (tabUser != null)
							{
								ManyUsersNeedToBeAdded((UserDesc[])tabUser);
							}
							EventsManagerLecteur.OnUserLogin_LoginOk(mUserConnected);
						}
						catch (Exception)
						{
							// The log shows only the length of each field, not its text.
							string dbg = string.Empty;
							foreach (string s in _tabString)
							{
								dbg = dbg + (string.IsNullOrEmpty(s) ? "<empty>" : "<" + s.Length + " chars>") + "\n";
							}

							UnityEngine.Debug.LogError("ERRROR !!!! Login incoherence des datas\n" + dbg);
							EventsManagerLecteur.OnUserClicLogin_LoginExplicitError("Login incoherence des datas");
						}
					}
					else if (_tabString[0] == "Request error")
					{
						// A "Request error" reply means the service could not be reached, so the
						// same credentials are checked against the cached list.
						Login_Local(username, password);
					}
					else
					{
						// Other failures arrive as "code;message". Code 0 means the user is
						// unknown, so any cached copy is dropped and offline login can no longer
						// succeed for them. Other codes show the message, and a reply without
						// exactly one ';' is shown as it is.
						string[] split = _tabString[0].Split(';');
						if (split.Length == 2)
						{
							int code = int.Parse(split[0]);
							string message = split[1];
							if (code == 0) // (UNKNOW_USER)
							{
								AUserMustBeRemovedIfExist(username);
								EventsManagerLecteur.OnUserClicLogin_UserUnknowInDatabase();
							}
							else
							{
								EventsManagerLecteur.OnUserClicLogin_LoginExplicitError(message);
							}
						}
				    	else // Error connu ?
						{
							EventsManagerLecteur.OnUserClicLogin_LoginExplicitError(_tabString[0]);
						}			
					}
					


				});
			}
			else
			{
				tryLocalAfter = true;
			}
			if (tryLocalAfter == true)
			{
				Login_Local(username, password);
			}
		}
		/// <summary>
		/// Decrypts the cached password and compares it exactly with the one given. The token is
		/// set to empty, so UserIsConnectedWithToken is false and Logout will not call the web
		/// service. Unlike Login, it does not check whether someone is already connected.
		/// </summary>
		public static void Login_Local(string username, string password)
        {
			UserDesc user = UsersListContainGivenUser(username);
            if (user != null)
			{
				string unCryptedPassword = UserDesc.UnCryptPassword(user.cryptedPassword);
                if (unCryptedPassword == password)
                {
                    mToken = string.Empty;
                    mUserConnected = user;
                    EventsManagerLecteur.OnUserLogin_LoginOk(mUserConnected);
                }
                else
                {
					EventsManagerLecteur.OnUserClicLogin_BadLogInfo();
                }
            }
            else
            {
			   EventsManagerLecteur.OnUserClicLogin_UserUnknowInLocalFile();
            }
        }
		/// <summary>
		/// Parses the reply the same way as Login and, on success, also sets the connected user and
		/// token. It skips the connected check, the spinner, the cache update and the events, and
		/// reports only through cb, with (false, null) on any failure.
		/// </summary>
		public static void LoginSpecial(string username , string password, System.Action<bool, UserDesc> cb)
		{
			Webservice.Login(username, password, delegate (bool _res, string[] _tabString, object[] userList)
			{
				if (_res == true)
				{
					try
					{
						mToken = _tabString[1];
						string[] nameTab = _tabString[0].Split(';');
						string lastname = nameTab[0];
						string firstname = nameTab[1];
						string role = _tabString[3];
						string crypted = _tabString[4];
						mUserConnected = new UserDesc(lastname, firstname, username, crypted, role, _tabString[2]);
						cb(true, mUserConnected);
					}
					catch (Exception)
					{
						string dbg = string.Empty;
						foreach (string s in _tabString)
						{
							dbg = dbg + (string.IsNullOrEmpty(s) ? "<empty>" : "<" + s.Length + " chars>") + "\n";
						}

						UnityEngine.Debug.LogError("ERRROR !!!! LoginSpecial incoherence des datas\n" + dbg);
						cb(false, null);
					}					
				}
				else
				{
					cb(false, null);
				}
			});												   
		}
		/// <summary>
		/// cb may be null. With nobody connected it gets false.
		/// </summary>
		public static void Logout(System.Action<bool> cb)
		{
			if (IsUserConnected() == false)
			{
				EventsManagerLecteur.OnUserLogout_NoUserConnected();
				if (cb != null)
					cb(false);
				return;
			}
			if (UserIsConnectedWithToken())
			{
				Webservice.Logout(mToken, delegate (bool _res, string _err)
				{
					// State is cleared before _res is checked, so even a failed server logout
					// leaves nobody connected locally.
					mUserConnected = null;
					mToken = null;

                    if (_res == true)
					{
                        if (cb != null)
							cb(true);
					}
					else
					{
						EventsManagerLecteur.OnUserLogout_Error(_err);
                        if (cb != null)
							cb(false);
					}
				});
			}
			else
			{
				// A local session has no server session to close, so clearing it always counts as
				// success.
				mUserConnected = null;
				mToken = null;

				if (cb != null)
					cb(true);
			}
		}

		public static bool UserIsConnectedWithToken()
		{
			return !string.IsNullOrEmpty(mToken);
		}
        /// <summary>
        /// Returns null for an empty token too, so callers never get an empty string.
        /// </summary>
        public static string GetToken()
        {
            if (UserIsConnectedWithToken() == false)
            {
                return null;
            }
            return mToken;
        }

		/// <summary>
		/// Removing and then appending keeps one entry per username, and a replaced user moves to
		/// the end of the list. The file is rewritten on every call.
		/// </summary>
		public static void ANewUserNeedToBeAdded(UserDesc desc)
		{
			
			UserDesc existingUser = UsersListContainGivenUser(desc.username);
			if (existingUser != null)
			{
				mUsersList.Remove(existingUser);
			}			
				
			mUsersList.Add(desc);
			WriteUsersFile();
		}
		public static void ManyUsersNeedToBeAdded(UserDesc[] users)
		{
			if (users != null)
			{
				foreach (UserDesc u in users)
				{
            		UserDesc existingUser = UsersListContainGivenUser(u.username);
                	if (existingUser != null)
                	{
                    	mUsersList.Remove(existingUser);
                	}               
                
                	mUsersList.Add(u);        
				}			
            	
			}
            // The file is rewritten even when users is null, in which case the list is unchanged.
            WriteUsersFile();
		}
		/// <summary>
		/// Changes only the in-memory list and does not call WriteUsersFile.
		/// </summary>
		public static void AUserMustBeRemovedIfExist(string username)
        {
            UserDesc existingUser = UsersListContainGivenUser(username);
            if (existingUser != null)
            {
                mUsersList.Remove(existingUser);
            }
		}
		/// <summary>
		/// Linear scan with an exact, case-sensitive comparison. Returns the first match, or null
		/// when there is none.
		/// </summary>
		public static UserDesc UsersListContainGivenUser(string username)
		{
			foreach(UserDesc u in mUsersList)
			{
				if (u.username == username)
				{
					return u;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds a new list on each call, so callers may change it freely. Allowed content names
		/// that ContentsManager does not know are skipped and logged. The result is empty when
		/// nobody is connected.
		/// </summary>
		public static List<ContentDesc> GetUserContentList()
		{
			List<ContentDesc> returnedList = new List<ContentDesc>();
			if (IsUserConnected() == true)
			{
				foreach (string contenuName in mUserConnected.mContenusAutorises)
				{
					ContentDesc contenu = ContentsManager.ContentsListContainGivenName(contenuName);
					if (contenu != null)
					{
						returnedList.Add(contenu);						
					}
					else
					{
						LogManager.LogError(eLogCat.UsersManager + string.Empty, "BuildUserContentList: Le user est aboné à un contenus qui n'existe pas !! Normal ? - " + mUserConnected.prenom + "-" + mUserConnected.nom + "-" + contenuName, true); 
					}
				}
			}
			return returnedList;
		}

		public static void LoadUsersFile()
        {
            try
            {
				// Cleared before reading, so a missing or failing file leaves the list empty
				// rather than stale.
				mUsersList.Clear();
	            if (File.Exists(Settings.LecteurUsersPathname) == true)
	            {
	                string content = File.ReadAllText(Settings.LecteurUsersPathname);
					// Guards against an empty file, which WriteUsersFile produces for an empty
					// list. Without it, Split would yield one empty line with one field and log an
					// error.
					if (content == string.Empty)
					{
						return;
					}
					string[] lines = content.Split('\n');

					foreach (string line in lines)
                    {
						string[] data = line.Split(';');
						// Each line needs exactly six ';'-separated fields, and the last is split
						// on ',', so a last field "x,y" gives allowed contents {"x","y"}. The
						// first bad line stops reading, and the lines before it stay loaded.
						if (data.Length != 6)
						{
							UnityEngine.Debug.LogError("Pas le bom nombre de parametres dans Users: " + line);
							break;
						}
						string lastname = data[0];
						string firstname = data[1];
						string username = data[2];
						string crypt = data[3];
						string role = data[4];
						string[] contenusAutories = data[5].Split(',');

						mUsersList.Add(new UserDesc(lastname, firstname, username, string.Empty, crypt, role, contenusAutories));
                    }
	            }
				else
				{
					UnityEngine.Debug.Log("No Users file exist (not a problem).");
				}
            }
            catch (Exception _e)
            {
                UnityEngine.Debug.LogError(_e.Message);
                // Any read failure is logged and shown in a dialog with a localised message, and
                // is not rethrown.
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error,  null,  Localisation.GetString("Dialog_ERROR_023")  + "\nAldaRix.UsersManager.LoadUsersFile");
            }
        }
		/// <summary>
		/// Overwrites the whole file with one line per user:
		/// prenom;nom;username;cryptedPassword;role;contents. Lines are joined by '\n' with no
		/// trailing newline, so reading back gives exactly one line per user. The data directory is
		/// created first if it is missing.
		/// </summary>
		public static void WriteUsersFile()
		{
			try
			{
				if (Directory.Exists(Settings.LecteurDataPath) == false)
				{
					Directory.CreateDirectory(Settings.LecteurDataPath);
				}

				string contentToJson = string.Empty;
				foreach (UserDesc u in mUsersList)
				{
					contentToJson = contentToJson 
					+ (contentToJson == string.Empty ? string.Empty : "\n")
					+ u.prenom + ";" + u.nom + ";" + u.username + ";" + u.cryptedPassword + ";" 
					+ u.role + ";" + u.GetContenusInString();
				}

				File.WriteAllText(Settings.LecteurUsersPathname, contentToJson);
				UnityEngine.Debug.Log("WriteContenuFile: " + Settings.LecteurUsersPathname);
			}
			catch (Exception e)
			{
                UnityEngine.Debug.LogError(e.Message);                
                // A failure is logged and shown in a dialog with the exception text, and is not
                // rethrown.
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error,  null,  Localisation.GetString("Dialog_ERROR_023") + "\nAldaRix.UsersManager.WriteUsersFile\n" + e.Message);
            }
		}
		public static void SimulWriteUsersFile()
		{
			if (Directory.Exists(Settings.LecteurDataPath) == false)
			{
				Directory.CreateDirectory(Settings.LecteurDataPath);
			}

			List<UserDesc> localList = new List<UserDesc>();
			string contentToJson = string.Empty;
			foreach (UserDesc u in localList)
			{
				string crypt = DataEncryptor.Encrypt(u.cryptedPassword, Settings.SaveUsersInfoCryptPassword);
				contentToJson = contentToJson
				+ (contentToJson == string.Empty ? string.Empty : "\n")
				+ u.prenom + ";" + u.nom + ";" + u.username + ";" + crypt + ";"
				+ u.role + ";" + u.GetContenusInString();
			}

			try
			{
				File.WriteAllText(Settings.LecteurUsersPathname, contentToJson);
			}
			catch (Exception)
			{
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error,  null,  Localisation.GetString("Dialog_ERROR_023")  + "\nAldaRix.UsersManager.SimulWriteUsersFile");
			}
		}
		/// <summary>
		/// Returns the live list itself, so a caller who changes it changes the cache without the
		/// file being rewritten.
		/// </summary>
		public static List<UserDesc> GetUsersList()
		{
			return mUsersList;
		}
	}
}
