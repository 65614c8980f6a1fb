/*
 * Wraps the backend's HTTP API: each public method builds a GET or form POST URL from the host API
 * base, an endpoint constant and an appVersion parameter, queues it with the request manager, and
 * reports back through a callback when the answer arrives. Responses are parsed with JsonFx into
 * string-keyed dictionaries and pass through IsStatusOk, which accepts only objects whose status
 * field converts to true. Content lists become content descriptors, and their themes and
 * sub-themes are registered with the folders manager along the way. GetGenericRequest adds an
 * optional response cache keyed by URL, so a cached read answers before the call returns.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using MimeVex;
using JSON = System.Collections.Generic.Dictionary<string, object>;

/// <summary>
/// Every request method is static and reports through its callback, not a return value. The only
/// exception is the upload, which also returns its request object.
/// </summary>
public class Webservice {

	#region PHP
	/// <summary>
	/// Endpoint path segments appended to the host API base. Several of them are also JSON keys
	/// read from responses (contenus, localisations, parameters, login), so renaming one changes
	/// both the URL and the field read.
	/// </summary>
	public const string PHP_GetVersion = "version";
	public const string PHP_GetContenus = "contenus";
	public const string PHP_CheckContenus = "existContenus";
	public const string PHP_GetLanguages = "langues";
	public const string PHP_GetLocalisations = "localisations";
	public const string PHP_GetParams = "parameters";
	public const string PHP_SendReponse = "reponses";
	public const string PHP_Login = "login";
	public const string PHP_Logout = "logout";
	public const string PHP_LoginLink = "login-ok";

	// Interface de login
	public const string PHP_LoginEditeur = "editeur/login";
	public const string PHP_LogoutEditeur = "editeur/logout";
	// GET : view contenus créés
	public const string PHP_ContenusEditeur = "editeur/contenus";
	/// <summary>
	/// The response lists the editor's files as an array under the chutier key.
	/// </summary>
	public const string PHP_ContenusChutierEditeur = "editeur/chutier";
	/// <summary>
	/// Queried with the apikey and a dataSize byte count before an upload is started.
	/// </summary>
	public const string PHP_PermissionToUploadEditeur = "editeur/permissionToUpload";
	// GET : create contenu
	public const string PHP_CreateContenusEditeur = "editeur/create-contenu";
	// GET : update contenu existing translation
	public const string PHP_UpdateContenusEditeur = "editeur/update-contenu";
	// POST : upload fvo/mp4 for a translation
	public const string PHP_UploadContenuEditeur = "editeur/upload";
	#endregion

	/// <summary>
	/// Editor-side view of one content: its flags and identifiers from the editeur/contenus answer,
	/// plus one Localisation per language the server reports for it.
	/// </summary>
	public class ContenuEditeur {
		public bool active;
		public int id;
		public string titre;
		public string code;
		public string token;

		/// <summary>
		/// Starts empty and is filled by GetContenusEditeur after construction. A content without a
		/// localisations key therefore keeps an empty list, never null.
		/// </summary>
		public List<Localisation> localisations = new List<Localisation> ();

		/// <summary>
		/// One language version of an editor content: the fvo and mp4 file references, their
		/// last-update stamps read as 64-bit numbers, and the language code.
		/// </summary>
		public class Localisation {
			public string fvo;
			public string mp4;

			public long fvoLastUpdated;
			public long mp4LastUpdated;
			/// <summary>
			/// Language code compared by LangueExist.
			/// </summary>
			public string code;

			public Localisation(string _fvo, string _mp4, long _fvoLastUpdated, long _mp4LastUpdated, string _code) {
				fvo = _fvo;
				mp4 = _mp4;
				fvoLastUpdated = _fvoLastUpdated;
				mp4LastUpdated = _mp4LastUpdated;
				code =  _code;

				Debug.Log("     Localisation: " + code);
			}
		}

		public ContenuEditeur(bool _active, int _id, string _titre, string _code, string _token) {
			active = _active;
			id = _id;
			titre = _titre;
			code = _code;
			token = _token;

			Debug.Log ("Contenu: " + code + "   " + titre + "   " + id);
		}

		/// <summary>
		/// Linear search by exact, case-sensitive string equality over localisations. Returns false
		/// when the list is empty.
		/// </summary>
		public bool LangueExist(string code) {
			for (int i = 0; i < localisations.Count; i++) {
				if (localisations[i].code == code) {
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// One file in the editor's drop area, as described by an entry of the chutier response. The
	/// constructor leaves tex null.
	/// </summary>
	public class ContenuChutierEditeur {
		public string path;
		public string dateModification;
		public string nom;
		/// <summary>
		/// GetContenusChutierEditeur reads this with a direct int unbox, so the JSON value must
		/// deserialize as an int.
		/// </summary>
		public int size;
		public string thumb;
		public string description;

		public Texture2D tex;
		public System.Action callbackOnThumbBecomeReady;

		public ContenuChutierEditeur(string _path
			, string _dateModification
			, string _nom
			, int _size
			, string _thumb
			, string _description) {

			path = _path;
			dateModification = _dateModification;
			nom = _nom;
			size = _size;
			thumb = _thumb;
			description = _description;
		}

		/// <summary>
		/// Unity textures hold native memory that needs explicit destruction. This destroys the
		/// texture and clears the field, so a second call does nothing.
		/// </summary>
		public void Destroy() {
			if (tex != null) {
				GameObject.Destroy (tex);
				tex = null;
			}
		}
	}

	public delegate void resultCallback (RequestManager.cRequest req, object userObject, object resultObject);

	//##########################################################
	//							Method 
	//##########################################################
	static RequestManager.requestCallback loginRequestCallback;


	static RequestManager.requestCallback loginEditeurRequestCallback;

	/// <summary>
	/// Turns one content object from a JSON answer into a ContentDesc. Missing code, id or date_maj
	/// are only logged, themes[0] and themes[1] become theme and sub-theme, and each localisation
	/// carrying all six fields becomes a localized entry. Unlike the loop in GetContenus, the
	/// descriptor is returned even when reading localisations throws, keeping any entries added
	/// before the failure.
	/// </summary>
	public static ContentSystem.ContentDesc DecodeContenu(object objectFromJson) {
		JSON dicDescContent = (JSON) objectFromJson;

		// The result is not used; this call only logs which required keys are absent.
		TestPresenceInDictionary(dicDescContent, new string[] {"code", "id", "date_maj"} );
		// Gestion des themes
		string theme = string.Empty;
		string sousTheme = string.Empty;
		// The themes key must exist but may be null. Its array gives up to two levels:
		// ["Safety","Fire"] yields theme Safety and sub-theme Fire, while ["Safety"] yields only
		// the theme.
		if (dicDescContent["themes"] != null) {
			object[] themesOfContentArray = (object[])dicDescContent["themes"];
			theme = themesOfContentArray.Length >= 1 ? (string)themesOfContentArray[0] : string.Empty;
			sousTheme = themesOfContentArray.Length >= 2 ? (string)themesOfContentArray[1] : string.Empty;
		}
		// Registration with the folders manager happens here, before the content is built, and
		// only when a theme is present. A sub-theme without a theme is dropped.
		if (!string.IsNullOrEmpty(theme)) {
			if (!string.IsNullOrEmpty(sousTheme)) {
				// on ajoute le sousthème au thème
				AldaRix.FoldersManager.AddSubTheme(theme, sousTheme);
			} else {
				// on ajoute le thème dans la liste des themes
				AldaRix.FoldersManager.AddTheme(theme);
			}
		}

		// Gestion du contenu
		ContentSystem.ContentDesc currentContent = new ContentSystem.ContentDesc(
			ContentSystem.eContentFromType.External,
			dicDescContent["code"] as string,
			System.Convert.ToInt32(dicDescContent["id"]),
			dicDescContent["date_maj"] as string,
			theme,
			sousTheme,
			false
		);

		// Any exception in this block, such as localisations being absent or not an array of
		// objects, is logged as a corrupt content and stops the loop for this content.
		try {
			JSON[] localisations = (JSON[])dicDescContent[Webservice.PHP_GetLocalisations];
			foreach (JSON localisation in localisations) {
				// A localisation missing any of the six keys is skipped on its own, without
				// failing the whole content.
				if (TestPresenceInDictionary(localisation, new string[] {"langue", "texte", "fvo", "mp4", "fvo_last_updated", "mp4_last_updated"} )) {

					SystemLanguage systemLanguage = SystemLanguage.Unknown;
					// The langue string must match a SystemLanguage enum name such as French.
					// Otherwise the entry is still kept, with SystemLanguage.Unknown.
					try {
						systemLanguage = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), localisation["langue"] as string);
					}
					catch (System.Exception) {
						Debug.LogError("Cette langue n'est pas reconnue par Unity: " + localisation["langue"]);
					}

					bool hasFvo = false;
					bool hasMp4 = false;
					string fvo = string.Empty;
					string mp4 = string.Empty;

					// Only a non-empty string counts. A null or non-string value leaves fvo as an
					// empty string.
					if (localisation["fvo"] is string && !string.IsNullOrEmpty(localisation["fvo"] as string)) {
						hasFvo = true;
						fvo = localisation["fvo"] as string;
					}

					if (localisation["mp4"] is string && !string.IsNullOrEmpty(localisation["mp4"] as string)) {
						hasMp4 = true;
						mp4 = localisation["mp4"] as string;
					}

					// The mp4 decides the type. mp4 with fvo gives TaggedVideo, mp4 alone gives
					// VideoOnly, and no mp4 gives Corrupted even when an fvo exists. Unknow never
					// survives this block.
					ContentSystem.LocalizedContentDesc.eType type = ContentSystem.LocalizedContentDesc.eType.Unknow;
					if (hasMp4) {
						if (hasFvo) {
							type = ContentSystem.LocalizedContentDesc.eType.TaggedVideo;
						} else {
							type = ContentSystem.LocalizedContentDesc.eType.VideoOnly;
						}
					} else {
						type = ContentSystem.LocalizedContentDesc.eType.Corrupted;
						Debug.LogError("Il y a un type CORRUPTED sur \"" + currentContent.code + "\" dans le localisation " + localisation["langue"] + ".\nIl n'y a pas de champs FVO ni MP4 ...");
					}
					Debug.LogWarning(type);

					// Convert accepts any numeric JSON value and turns null into 0. The int result
					// is then widened to long.
					long mp4LastUpdated = System.Convert.ToInt32(localisation["mp4_last_updated"]);
					long fvoLastUpdated = System.Convert.ToInt32(localisation["fvo_last_updated"]);

					// The final argument is always an empty string for external localisations.
					ContentSystem.LocalizedContentDesc newLocalizedContent = currentContent.AddLocalizedContent(
						ContentSystem.eContentFromType.External,
						systemLanguage,
						localisation["texte"] as string,
						type,
						mp4,
						fvo,
						mp4LastUpdated,
						fvoLastUpdated,
						string.Empty
					);
				}
			}
		} catch (System.Exception) {
			Debug.LogError("Contenu corrompu: " + dicDescContent["code"]);
		}

		return currentContent;
	}

	//##########################################################
	//							Methodes 
	//##########################################################

	public static void Login(string login, string password, System.Action<bool, string[], object[]> callback) {
		// Authenticates a user. On success the callback gets true, a five-slot string array and,
		// for non-learner roles, the learners attached to the account. The slots are: [0]
		// "prenom;nom", [1] apikey, [2] comma-joined content codes, [3] role, [4]
		// encryptedPassword. On any failure the array has one slot holding the error text, and the
		// user array is null. The password is encrypted first and then URL-escaped so the
		// encrypted form survives the query string.
		string encryptedPassword = WWW.EscapeURL (UserDesc.CryptPassword (password));
		RequestManager.AddRequest(MimeVex.Settings.GetHostServerApi () + Webservice.PHP_Login + "?" + "username=" + WWW.EscapeURL(login) + "&encryptedPassword=" + encryptedPassword + "&appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, new RequestManager.requestCallback((RequestManager.cRequest req) =>
        {
            if (string.IsNullOrEmpty(req.www.error))
            {
                JSON dic;
                string err;
                // IsStatusOk parses the body and rejects it unless status is true. In that case
                // err carries the server message.
                if (Webservice.IsStatusOk(req.www.text, out dic, out err))
                {
                    string[] res = new string[5];
                    res[0] = dic["prenom"] + ";" + dic["nom"];
                    res[1] = dic["apikey"] as string;
                    res[3] = dic["role"] as string;
                    res[4] = dic["encryptedPassword"] as string;
                    List<ContentSystem.ContentDesc> contentsDescOfUserJustLogged = new List<ContentSystem.ContentDesc>();

                    // Récup des contenus
                    object[] contenusJson = dic.ContainsKey(Webservice.PHP_GetContenus) ? (object[])dic[Webservice.PHP_GetContenus] : null;
                    string contenusIdsJoinned = string.Empty;
                    if (contenusJson != null && contenusJson.Length > 0)
                    {
                        foreach (JSON oneContenu in (object[])dic[Webservice.PHP_GetContenus])
                        {
                            // Each entry goes through DecodeContenu, which also registers its
                            // themes as it runs.
                            ContentSystem.ContentDesc c = Webservice.DecodeContenu (oneContenu);
                            contentsDescOfUserJustLogged.Add(c);
                        }
					}
					// Instanciation des users
					List<UserDesc> users = new List<UserDesc> ();
					// Learner records are read only when the logged role is not ROLE_APPRENANT. A
					// learner therefore always gets an empty user array.
					if (res[3] != "ROLE_APPRENANT") {
						if (dic.ContainsKey ("apprenants")) {
							// apprenants must deserialize as an array of objects, or this cast
							// throws.
							JSON[] apprenants = (JSON[])dic ["apprenants"];
							foreach (JSON apprenant in apprenants) {
								List<string> userCodeContents = new List<string> ();
								if (apprenant.ContainsKey (Webservice.PHP_GetContenus)) {
									// A learner's contenus may be absent or null; both give an
									// empty code list.
									if (apprenant [Webservice.PHP_GetContenus] != null) {
										JSON[] contents = (JSON[])apprenant [Webservice.PHP_GetContenus];
										foreach (JSON content in contents) {
											userCodeContents.Add (content ["code"] as string);
										}
									}
								}
								// Learners without an encryptedPassword are logged and left out,
								// so the returned array can be shorter than apprenants.
								if (apprenant ["encryptedPassword"] == null) {
									Debug.LogError ("Ce User n'a pas de password car il n'est plus conforme sur le BO (cree il y a trop longtemps): " + apprenant [Webservice.PHP_Login]);
								} else {
									// Each learner is built with a null fourth argument and the
									// fixed role ROLE_APPRENANT, whatever the record holds.
									UserDesc u = new UserDesc (apprenant ["prenom"] as string,
										apprenant ["nom"] as string,
										apprenant [Webservice.PHP_Login] as string,
										null,
										apprenant ["encryptedPassword"] as string,
										"ROLE_APPRENANT",
										userCodeContents.ToArray ());

									users.Add (u);
								}
							}
						}
					}
                    // Builds the slot-2 string: codes A, B and C give "A,B,C", and no contents
                    // give an empty string.
                    foreach (ContentSystem.ContentDesc c in contentsDescOfUserJustLogged)
                    {
                        contenusIdsJoinned = contenusIdsJoinned + (contenusIdsJoinned == string.Empty ? string.Empty : ",") + c.code;
                    }
                    res [2] = contenusIdsJoinned;

                    // The content manager receives the decoded list before the callback runs, so
                    // the caller sees the contents already integrated.
                    AldaRix.ContentsManager.IntegrateContentListOfUserJustLogged(contentsDescOfUserJustLogged);

                    if (callback != null) callback(true, res, users.ToArray());
				} else {
					string[] res = new string[1];
					res [0] = err;
					if (callback != null) callback (false, res, null);
				}
			} else {
				// Transport errors report the fixed text Request error instead of any server
				// message.
				LogManager.LogError("WebServiceDornenex", "Login request error.\n" + req.www.error, true);
				string[] res = new string[1];
				res[0] = "Request error";
				if (callback != null) callback (false, res, null);
			}
		}));
	}

	/// <summary>
	/// Ends a session for an apikey. The callback gets (true, null) on success, "Error" when status
	/// is false, and "Request error" on a transport failure. Unlike LogoutEditeur, the server's
	/// error text is not passed on.
	/// </summary>
	public static void Logout(string token, System.Action<bool, string> callback) {
		RequestManager.AddRequest (MimeVex.Settings.GetHostServerApi () + Webservice.PHP_Logout + "?" + "apikey=" + token + "&appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, new RequestManager.requestCallback ((RequestManager.cRequest req) => {
			if (string.IsNullOrEmpty (req.www.error)) {
				// Exceptions thrown inside this block, the callback included, are logged and
				// reported as JSON Error.
				try {
					JSON dic;
					string err;
					if (Webservice.IsStatusOk(req.www.text, out dic, out err)) {
						if (callback != null) callback (true, null);
					} else {
						if (callback != null) callback (false, "Error");
					}
					Debug.Log (req.www.text);
				} catch (System.Exception ex) {
					LogManager.LogWarning("WS", "JSon not lisible: " + req.www.text + "\n" + req.www.url + "\n" + ex, true);
					if (callback != null) callback (false, "JSON Error");
				}
			} else {
				LogManager.LogError("WebServiceDornenex", "Logout request error.\n" + req.www.url + "\n" + req.www.error, true);
				if (callback != null) callback (false, "Request error");
			}
		}));
	}

	/// <summary>
	/// Fetches the editor's drop-area files and builds one ContenuChutierEditeur per entry. The
	/// success callback gets the list, possibly empty, and an empty string. Failures get null and
	/// either the server error or the transport error.
	/// </summary>
	public static void GetContenusChutierEditeur(string token, System.Action<bool, List<ContenuChutierEditeur>, string> callback) {
		RequestManager.AddRequest (MimeVex.Settings.GetHostServerApi () + Webservice.PHP_ContenusChutierEditeur + "?" + "apikey=" + token + "&appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, new RequestManager.requestCallback ((RequestManager.cRequest req) => {
			if (string.IsNullOrEmpty (req.www.error)) {
				List<ContenuChutierEditeur> retour = new List<ContenuChutierEditeur>();
				JSON dic;
				string err;
				if (Webservice.IsStatusOk(req.www.text, out dic, out err)) {
					// chutier must be present as an array. Each entry needs string fields and an
					// int size, because the direct casts throw on other types.
					object[] contenusChutier = (object[])dic["chutier"];

					if (contenusChutier.Length > 0) {
						JSON[] chutier = (JSON[])dic["chutier"];
						foreach (JSON oneContenu in chutier) {
							string path    		   = (string)oneContenu["path"];					// Chemin du fichier
							string dateModification= (string)oneContenu["dateModification"];        // Date et heure de modification
							string nom 			   = (string)oneContenu["nom"];                   	// Nom du fichier
							int    size 		   = (int)oneContenu["size"];                       // Taille du fichier
							string thumb 		   = (string)oneContenu["thumb"];
							string description 	   = (string)oneContenu["description"];          	// Description fourni par l'utilisateur

							ContenuChutierEditeur c = new ContenuChutierEditeur(path, dateModification, nom, size, thumb, description);

							retour.Add(c);
						}
					}

					if (callback != null) callback (true, retour, string.Empty);
					Debug.Log (req.www.text);
				} else {
					if (callback != null) callback (false, null, err);
				}
			} else {
				LogManager.LogError("WebServiceDornenex", "GetContenusEditeur request error.\n" + req.www.url + "\n" + req.www.error, true);
				if (callback != null) callback (false, null, req.www.error);
			}
		}));
	}

	/// <summary>
	/// Fetches the contents created by the editor account. Each object needs active as a bool and
	/// id as an int because both are unboxed directly, while titre, code and token may be null.
	/// Localisations are optional per content, and their timestamps go through Convert, so any
	/// numeric type works.
	/// </summary>
	public static void GetContenusEditeur(string token, System.Action<bool, List<ContenuEditeur>, string> callback) {
		RequestManager.AddRequest (MimeVex.Settings.GetHostServerApi () + Webservice.PHP_ContenusEditeur + "?" + "apikey=" + token + "&appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, new RequestManager.requestCallback ((RequestManager.cRequest req) => {
			if (string.IsNullOrEmpty (req.www.error)) {
				List<ContenuEditeur> retour = new List<ContenuEditeur>();
				JSON dic;
				string err;
				if (Webservice.IsStatusOk(req.www.text, out dic, out err)) {
					object[] contenus = (object[])dic[Webservice.PHP_GetContenus];

					if (contenus.Length > 0) {
						foreach (object oneContenu in contenus) {
							JSON c = oneContenu as JSON;
							ContenuEditeur contenuEditeur = new ContenuEditeur(
								(bool) c["active"],
								(int) c["id"],
								c["titre"] as string,
								c["code"] as string,
								c["token"] as string
							);

							if (c.ContainsKey (Webservice.PHP_GetLocalisations)) {
								object[] localisations = (object[])c [Webservice.PHP_GetLocalisations];

								if (localisations.Length > 0) {
									foreach (object localisation in localisations) {
										JSON loca = localisation as JSON;

										// These keys are camelCase fvoLastUpdated and
										// mp4LastUpdated plus code. They differ from the
										// snake_case keys DecodeContenu reads from the public
										// contenus list.
										ContenuEditeur.Localisation l = new ContenuEditeur.Localisation (
											loca ["fvo"] as string,
											loca ["mp4"] as string,
											System.Convert.ToInt64(loca ["fvoLastUpdated"]),
											System.Convert.ToInt64(loca ["mp4LastUpdated"]),
											loca ["code"] as string
										);

										contenuEditeur.localisations.Add (l);
									}
								}
							}

							retour.Add (contenuEditeur);
						}
					}

					// The list reaches the callback even when empty; a null list means failure.
					if (callback != null) callback (true, retour, string.Empty);
					Debug.Log (req.www.text);
				} else {
					if (callback != null) callback (false, null, err);
				}
			} else {
				LogManager.LogError("WebServiceDornenex", "GetContenusEditeur request error.\n" + req.www.url + "\n" + req.www.error, true);
				if (callback != null) callback (false, null, req.www.error);
			}
		}));
	}

	/// <summary>
	/// Creates a content with a title and an initial language. The callback gets the new id, or -1
	/// with the error text on failure. Only the title is URL-escaped; the token and language go in
	/// as passed.
	/// </summary>
	public static void CreateContenusEditeur(string token, string titre, string langue, System.Action<bool, int, string> callback) {
		RequestManager.AddRequest (MimeVex.Settings.GetHostServerApi () + Webservice.PHP_CreateContenusEditeur + "?" + "apikey=" + token + "&title=" + WWW.EscapeURL(titre) + "&language=" + langue + "&appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, new RequestManager.requestCallback ((RequestManager.cRequest req) => {
			if (string.IsNullOrEmpty (req.www.error)) {
				JSON dic;
				string err;
				if (Webservice.IsStatusOk(req.www.text, out dic, out err)) {
					// id is unboxed directly, so the server must send it as an integer.
					int id = (int)dic["id"];

					if (callback != null) callback (true, id, string.Empty);
					Debug.Log (req.www.text);
				} else {
					if (callback != null) callback (false, -1, err);
				}
			} else {
				LogManager.LogError("WebServiceDornenex", "CreateContenusEditeur request error.\n" + req.www.url + "\n" + req.www.error, true);
				if (callback != null) callback (false, -1, req.www.error);
			}
		}));
	}

	/// <summary>
	/// Adds or refreshes a language on an existing content identified by its token. The callback's
	/// int is always -1, and its string is empty on success or holds the error.
	/// </summary>
	public static void UpdateContenusEditeur(string token, string contenuToken, string langue, System.Action<bool, string, int> callback) {
		RequestManager.AddRequest (MimeVex.Settings.GetHostServerApi () + Webservice.PHP_UpdateContenusEditeur + "?" + "apikey=" + token + "&contenu=" + contenuToken + "&language=" + langue + "&appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, new RequestManager.requestCallback ((RequestManager.cRequest req) => {
			if (string.IsNullOrEmpty (req.www.error)) {
				JSON dic;
				string err;
				if (Webservice.IsStatusOk(req.www.text, out dic, out err)) {
					if (callback != null) callback (true, string.Empty, -1);
					Debug.Log (req.www.text);
				} else {
					if (callback != null) callback (false, err, -1);
				}
			} else {
				LogManager.LogError("WebServiceDornenex", "UpdateContenusEditeur request error.\n" + req.www.url + "\n" + req.www.error, true);
				if (callback != null) callback (false, req.www.error, -1);
			}
		}));
	}

	/// <summary>
	/// Uploads one local file for a content's language through the file request manager, passing
	/// fileType and an escaped libelle in the query. Only a Complete result reports true; Error and
	/// every other result report false. Returns the request object so the caller keeps a handle on
	/// the transfer.
	/// </summary>
	public static RequestManagerUNet.cRequest UploadContenuEditeur(string token, string contenuToken, string fileType, string langue, string libelle, string pathname, System.Action<bool> callbackEnd, System.Action<float> callbackEachFrame) {
		RequestManagerUNet.cRequest client = FileRequestManager.FileUpload (MimeVex.Settings.GetHostServerApi () + Webservice.PHP_UploadContenuEditeur + "?" + "apikey=" + token + "&contenu=" + contenuToken + "&type=" + fileType + "&language=" + langue + "&libelleTraduction=" + WWW.EscapeURL(libelle) + "&appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, pathname,
			new System.Action<FileRequestManager.eRequestResult, string>((FileRequestManager.eRequestResult res, string str) => {
				switch (res) {
				case FileRequestManager.eRequestResult.Complete:
					if (callbackEnd != null) callbackEnd(true);
					break;
				case FileRequestManager.eRequestResult.Error:
					if (callbackEnd != null) callbackEnd(false);
					break;
				default:
					if (callbackEnd != null) callbackEnd(false);
					break;
				}
			})
			, new System.Action<float, float>((float prog, float prog2) => {
				if (callbackEachFrame != null) callbackEachFrame(prog);
			})
		);
		return client;
	}

	/// <summary>
	/// Asks whether an upload of dataSize bytes is allowed. On success the callback gets true, the
	/// code field and an empty string, since err stays empty when status is ok. Every failure gives
	/// false and two nulls. The request goes through the cache, so with caching on, a repeated call
	/// with the same token and size reuses the first answer.
	/// </summary>
	public static void PermissionToUpload(string token, long dataSize, System.Action<bool, string, string> callback) {
		GetGenericRequest<JSON>(MimeVex.Settings.GetHostServerApi () + Webservice.PHP_PermissionToUploadEditeur + "?" + "apikey=" + token + "&dataSize=" + dataSize + "&appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, (object result) => {
			if (result != null) {
				JSON dic;
				string err;
				if (Webservice.IsStatusOk(result, out dic,out err)) {
					string code= (string)dic["code"];
					string codeTranslation= (string)dic["codeTranslation"];
					if(callback!=null) callback(true,code,err);
				} else {
					Debug.Log(err);
					if(callback!=null) callback(false,null,null);
				}
			} else {
				LogManager.LogError (eLogCat.WebserviceDornenex.ToString (), "Loading Database Error, Network acces error !", true);
				if(callback!=null) callback(false,null,null);
			}
		}, true);

	}

	/// <summary>
	/// Sends str unescaped to the encrypt endpoint and only logs the raw answer. Nothing is
	/// returned to the caller.
	/// </summary>
	public static void TestCrypt(string str) {
		RequestManager.AddRequest(MimeVex.Settings.GetHostServerApi () + "encrypt" + "?" + "string=" + str+"&appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, (RequestManager.cRequest req) => {
			if (string.IsNullOrEmpty (req.www.error)) {
				Debug.Log (req.www.text);
			} else {
				LogManager.LogError("WebServiceDornenex", "TestCrypt request error.\n" + req.www.url + "\n" + req.www.error, true);
			}
		});
	}

	/// <summary>
	/// Same as TestCrypt, but against the decrypt endpoint.
	/// </summary>
	public static void TestDeCrypt(string str) {
		RequestManager.AddRequest(MimeVex.Settings.GetHostServerApi () + "decrypt" + "?" + "string=" + str+"&appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, (RequestManager.cRequest req) => {
			if (string.IsNullOrEmpty (req.www.error)) {
				Debug.Log (req.www.text);
			} else {
				LogManager.LogError("WebServiceDornenex", "TestDeCrypt request error.\n" + req.www.url + "\n" + req.www.error, true);
			}
		});
	}

	public static void TestCryptComplet(string strUnCrypted) {
		string uncrypted = UserDesc.UnCryptPassword("ENCRYPTED_PASSWORD_PLACEHOLDER");
		Debug.LogWarning(uncrypted);
	}

	/// <summary>
	/// Editor login. On success the callback gets true, "prenom;nom", the role and the apikey. On
	/// failure the second argument carries the error and the rest are null. Unlike Login, no
	/// contents or learners are read.
	/// </summary>
	public static void LoginEditeur(string login, string password, System.Action<bool, string, string, string> callback) {
        string encryptedPassword = WWW.EscapeURL (UserDesc.CryptPassword (password));
		RequestManager.AddRequest(MimeVex.Settings.GetHostServerApi () + Webservice.PHP_LoginEditeur + "?" + "username=" + WWW.EscapeURL(login) + "&encryptedPassword=" + encryptedPassword + "&appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, new RequestManager.requestCallback((RequestManager.cRequest req) => {
            if (string.IsNullOrEmpty(req.www.error)) {
                JSON dic;
                string err;
                if (Webservice.IsStatusOk(req.www.text, out dic, out err))
                {
                    if (callback != null) callback(true, dic["prenom"] + ";" + dic["nom"], dic["role"] as string, dic["apikey"] as string);
				} else {
					if (callback != null) callback (false, err, null, null);
				}
			} else {
				LogManager.LogError("WebServiceDornenex", "Login request error.\n" + req.www.error, true);
				if (callback != null) callback (false, "Request error", null, null);
			}
		}));
    }

	/// <summary>
	/// Closes an editor session with the same callback contract as Logout, except that a false
	/// status passes on the server's error text.
	/// </summary>
	public static void LogoutEditeur(string token, System.Action<bool, string> callback) {
		RequestManager.AddRequest(MimeVex.Settings.GetHostServerApi () + Webservice.PHP_LogoutEditeur + "?" + "apikey=" + token + "&appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, (RequestManager.cRequest req) => {
			if (string.IsNullOrEmpty (req.www.error)) {
				try {
					JSON dic;
					string err;
					if (Webservice.IsStatusOk(req.www.text, out dic, out err)) {
						if (callback != null) callback (true, null);
					} else {
						if (callback != null) callback (false, err);
					}
					Debug.Log (req.www.text);
				} catch (Exception ex) {
					LogManager.LogWarning("WS", "JSon not lisible: " + req.www.text + "\n" + req.www.url + "\n" + ex, true);
					if (callback != null) callback (false, "JSON Error");
				}
			} else {
				LogManager.LogError("WebServiceDornenex", "Logout request error.\n" + req.www.url + "\n" + req.www.error, true);
				if (callback != null) callback (false, "Request error");
			}
		});
	}

	/// <summary>
	/// Tests the presence in dictionary. Print Errors in Editor
	/// </summary>
	/// <returns><c>true</c>, if all the keys are present, <c>false</c> otherwise.</returns>
	/// <param name="keys">Keys.</param>
	public static bool TestPresenceInDictionary(JSON dic, params string[] keys) {
		// Checks every key instead of stopping at the first miss, so one call logs all absent
		// keys. An empty key list returns true.
		bool b = true;
		for (int i = 0; i < keys.Length; i++) {
			if (!dic.ContainsKey (keys[i])) {
				Debug.LogError ("La Key " + keys [i] + "  n'existe pas !!!");
				b = false;
			}
		}
		return b;
	}
		
	/// <summary>
	/// Runs a GET and passes the deserialized T, or null on any failure, to the callback. With
	/// useCache and the global cache setting on, a URL already cached is answered from the cache
	/// without a request, and the callback runs before this method returns. A fresh successful
	/// answer is stored under the full URL and the cache index saved whenever useCache is true,
	/// even if the global setting is off.
	/// </summary>
	public static void GetGenericRequest<T>(string url, System.Action<object> callback, bool useCache = true) {
		if (useCache && Settings.WebSeviceUseCacheForRequest && CacheSystem.Cache.HasItem(url)) {
			Debug.LogWarning("Take request on Cache " + url);
			string pathToCache = CacheSystem.Cache.GetItemPath(url);
			byte[] dataFromCache = CacheSystem.Cache.GetItemBytes(url);
			string textName = System.Text.Encoding.UTF8.GetString(dataFromCache);
			// An empty cached body counts as a cache error and yields null; no new request is
			// made.
			if (!string.IsNullOrEmpty(textName)) {
				GetGenericRequest_InterpreteJson<T>(textName, url, callback);
			} else {
				LogManager.LogError("WebServiceDornenex", "GetGenericRequest request error on Cache.\n" + url, true);
				if (callback != null) callback(null);
			}
		} else {
			RequestManager.AddRequest(url, (RequestManager.cRequest req) => {
				if (string.IsNullOrEmpty (req.www.error)) {
					// The raw text is stored before it is parsed, whatever it contains.
					if (useCache) {
						CacheSystem.Cache.AddItem(url, System.Text.Encoding.UTF8.GetBytes(req.www.text));
						CacheSystem.Cache.SaveItemsData();
					}
					TimingManager.StartTimer("Interprete JSON");
					GetGenericRequest_InterpreteJson<T>(req.www.text, url, callback);
					TimingManager.StopTimer("Interprete JSON");
				} else {
					LogManager.LogError("WebServiceDornenex", "GetGenericRequest request error.\n" + url + "\n" + req.www.error, true);
					if (callback != null) callback(null);
				}
			});
		}
	}

	/// <summary>
	/// Form POST variant with no cache. Failures log the URL and pass null.
	/// </summary>
	public static void GetGenericRequest<T>(string url, WWWForm form, System.Action<object> callback) {
		RequestManager.AddRequest(url, form, (RequestManager.cRequest req) => {
			if (string.IsNullOrEmpty (req.www.error)) {
				GetGenericRequest_InterpreteJson<T>(req.www.text, url, callback);
			} else {
				LogManager.LogError("WebServiceDornenex", "GetGenericRequest request error.\n" + url + "\n" + req.www.error, true);
				if (callback != null) callback(null);
			}
		});
	}

	/// <summary>
	/// Same as the WWWForm overload but takes plain field pairs; SendReponses uses it to post its
	/// payload.
	/// </summary>
	public static void GetGenericRequest<T>(string url, Dictionary<string, string> formFields, System.Action<object> callback) {
		RequestManager.AddRequest(url, formFields, (RequestManager.cRequest req) => {
			if (string.IsNullOrEmpty (req.www.error)) {
				GetGenericRequest_InterpreteJson<T>(req.www.text, url, callback);
			} else {
				LogManager.LogError("WebServiceDornenex", "GetGenericRequest request error.\n" + url + "\n" + req.www.error, true);
				if (callback != null) callback(null);
			}
		});
	}

	/// <summary>
	/// Deserializes json as T with JsonFx and passes the result, or null if parsing fails, to the
	/// callback at most once. The callback runs outside the try, so its own exceptions are not
	/// turned into a null result.
	/// </summary>
	public static void GetGenericRequest_InterpreteJson<T>(string json, string url, System.Action<object> callback) {
		object dic = null;
		try {
			T resultToDic = JsonFx.Json.JsonReader.Deserialize<T>(json);
			dic = resultToDic;
		} catch (System.Exception ex) {
			LogManager.LogWarning("WS", "JSon not lisible: " + json + "\n" + url + "\n" + ex, true);
			dic = null;
		}
		if (callback != null) callback(dic);
	}

	/// <summary>
	/// Posts the answers payload as form fields apikey and json. The callback gets the raw result
	/// and a status text: OK when status is true with no error object; the server's code and
	/// message when an error object comes with a true status; an empty string when status is false
	/// or the request failed.
	/// </summary>
	public static void SendReponses(System.Action<object, object> callback, string json, string userToken) {
		Dictionary<string, string> formFields = new Dictionary<string, string>();
		formFields.Add("apikey", userToken);
		formFields.Add("json", json);

		GetGenericRequest<JSON>(MimeVex.Settings.GetHostServerApi () + Webservice.PHP_SendReponse + "?" + "appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, formFields, (object result) => {
			string err = string.Empty;
			JSON dic;
			string statusErr;
			if (Webservice.IsStatusOk(result, out dic, out statusErr)) {
				if (dic.ContainsKey("error"))
				{
					// error must be an object holding code and message keys.
					JSON objError = (JSON)dic["error"];
					LogManager.LogError(eLogCat.WebserviceDornenex.ToString(), "SendReponse Error : " + objError["code"] + "," + objError["message"],true);
					err = "SendReponse Error : " + objError["code"] + "," + objError["message"];
				}
				else
				{
					err = "OK";
				}
			}
			if (callback != null) callback(result, err);
		});
	}

	/// <summary>
	/// Reads the server version from the literal key webservice.version, a single key containing a
	/// dot rather than a nested path. Network or status failures give null. userObject is handed
	/// back untouched so callers can match replies to calls.
	/// </summary>
	public static void GetVersion(System.Action<object, object> callback, object userObject) {
		GetGenericRequest<JSON>(MimeVex.Settings.GetHostServerApi () + Webservice.PHP_GetVersion + "?" + "appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, (object result) => {
			object version = null;
			if (result != null) {
				JSON dic;
				string err;
				if (Webservice.IsStatusOk(result, out dic, out err)) {
					version = dic["webservice.version"];
					if (callback != null) callback(userObject, version);
				} else {
					if (callback != null) callback(userObject, null);
				}
			} else {
				LogManager.LogError (eLogCat.WebserviceDornenex.ToString (), "Loading Database Error, Network acces error !", true);
				if (callback != null) callback(userObject, null);
			}
		}, true);
	}

	/// <summary>
	/// Asks the server which locally known contents still exist. The callback gets the contenus
	/// sub-object of the answer, or null when the request, parsing or status fails, or when that
	/// value is not an object.
	/// </summary>
	public static void CheckContenus(System.Action<object, object> callback, object userObject) {
		string contenusStr = AldaRix.ContentsManager.BuildStringOfContenusCodes();

		GetGenericRequest<JSON>(MimeVex.Settings.GetHostServerApi () + Webservice.PHP_CheckContenus + "?" + "contenus=" + contenusStr + "&appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, (object result) => {
			object objToRet = null;
			JSON dic;
			string err;
			if (Webservice.IsStatusOk(result, out dic, out err)) {
				JSON retContenusOkKo = dic[Webservice.PHP_GetContenus] as JSON;
				objToRet = retContenusOkKo;
			}
			if (callback != null) callback(userObject, objToRet);
		}, true);
	}

	/// <summary>
	/// Downloads the public content catalogue and builds a ContentDesc per entry, using the same
	/// theme and localisation rules as DecodeContenu. The body is parsed as a map of object arrays,
	/// so a top-level value of another shape makes parsing fail and the callback get null. A
	/// content whose localisations throw is left out of the list.
	/// </summary>
	public static void GetContenus(System.Action<object, object> callback, object userObject) {
		GetGenericRequest<Dictionary<string, JSON[]>>(MimeVex.Settings.GetHostServerApi () + Webservice.PHP_GetContenus + "?" + "appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, (object result) => {
			object contentToRet = null;
			if (result != null) {
				Dictionary<string, JSON[]> dic = (Dictionary<string, JSON[]>)result;
				List<ContentSystem.ContentDesc> dataToReturn = new List<ContentSystem.ContentDesc>();
				foreach (JSON dicDescContent in dic[Webservice.PHP_GetContenus]) {
					TestPresenceInDictionary(dicDescContent, new string[] {"code", "id", "date_maj"} );
					// Gestion des themes
					string theme = string.Empty;
					string sousTheme = string.Empty;
					if (dicDescContent["themes"] != null) {
						object[] themesOfContentArray = (object[])dicDescContent["themes"];
						theme = themesOfContentArray.Length >= 1 ? (string)themesOfContentArray[0] : string.Empty;
						sousTheme = themesOfContentArray.Length >= 2 ? (string)themesOfContentArray[1] : string.Empty;
					}
					if (!string.IsNullOrEmpty(theme)) {
						if (!string.IsNullOrEmpty(sousTheme)) {
							// on ajoute le sousthème au thème
							AldaRix.FoldersManager.AddSubTheme(theme, sousTheme);
						} else {
							// on ajoute le thème dans la liste des themes
							AldaRix.FoldersManager.AddTheme(theme);
						}
					}
					// Gestion du contenu
					ContentSystem.ContentDesc contenuDescriptor = new ContentSystem.ContentDesc(ContentSystem.eContentFromType.External, dicDescContent["code"] as string, System.Convert.ToInt32(dicDescContent["id"]), dicDescContent["date_maj"] as string, theme, sousTheme, false);
					try {
						JSON[] localisations = (JSON[])dicDescContent[Webservice.PHP_GetLocalisations];
						foreach (JSON localisation in localisations) {
							if (TestPresenceInDictionary(localisation, new string[] {"langue", "texte", "fvo", "mp4", "fvo_last_updated", "mp4_last_updated"} )) {

								SystemLanguage systemLanguage = SystemLanguage.Unknown;
								try {
									systemLanguage = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), localisation["langue"] as string);
								}
								catch (System.Exception) {
									Debug.LogError("Cette langue n'est pas reconnue par Unity: " + localisation["langue"]);
								}

								bool hasFvo = false;
								bool hasMp4 = false;
                                string fvo = string.Empty;
                                string mp4 = string.Empty;
								if (localisation["fvo"] is string && !string.IsNullOrEmpty(localisation["fvo"] as string)) {
									hasFvo = true;
									fvo = localisation["fvo"] as string;
								}
								if (localisation["mp4"] is string && !string.IsNullOrEmpty(localisation["mp4"] as string)) {
									hasMp4 = true;
									mp4 = localisation["mp4"] as string;
								}

                                ContentSystem.LocalizedContentDesc.eType type = ContentSystem.LocalizedContentDesc.eType.Unknow;
								if (hasMp4) {
									if (hasFvo) {
										type = ContentSystem.LocalizedContentDesc.eType.TaggedVideo;
									} else {
                                        type = ContentSystem.LocalizedContentDesc.eType.VideoOnly;
									}
								} else {
                                    type = ContentSystem.LocalizedContentDesc.eType.Corrupted;
									Debug.LogError("Il y a un type CORRUPTED sur \"" + contenuDescriptor.code + "\" dans le localisation " + localisation["langue"] + ".\nIl n'y a pas de champs FVO ni MP4 ...");
								}
								Debug.LogWarning(type);

								// Same conversion as in DecodeContenu: null gives 0.
								long mp4LastUpdated = System.Convert.ToInt32(localisation["mp4_last_updated"]);
								long fvoLastUpdated = System.Convert.ToInt32(localisation["fvo_last_updated"]);

								ContentSystem.LocalizedContentDesc newLocalizedContent = contenuDescriptor.AddLocalizedContent(
                                ContentSystem.eContentFromType.External,
									systemLanguage,
									localisation["texte"] as string,
									type,
									mp4,
									fvo,
									mp4LastUpdated,
									fvoLastUpdated,
									string.Empty
								);
							}
						}
						// Reached only when every localisation was read without an exception;
						// otherwise the content is dropped.
						dataToReturn.Add(contenuDescriptor);
					} catch (System.Exception) {
						Debug.LogError("Contenu corrompu: " + dicDescContent["code"]);
					}
				}

				contentToRet = dataToReturn;
			}
			if (callback != null) callback(userObject, contentToRet);
		}, true);
	}
	
	/// <summary>
	/// Fetches configuration parameters and returns one Data.Param per key of the parameters
	/// object, in dictionary enumeration order. Any failure gives null.
	/// </summary>
	public static void GetParams(System.Action<object, object> callback, object userObject) {
		GetGenericRequest<JSON>(MimeVex.Settings.GetHostServerApi () + Webservice.PHP_GetParams + "?" + "appVersion=" + MimeVex.Settings.MIMEVEX_VERSION, (object result) => {
			object paramsToRet = null;

			JSON dic;
			string err;
			if (Webservice.IsStatusOk(result, out dic, out err)) {
				List<Data.Param> dataToReturn = new List<Data.Param>();
				foreach (KeyValuePair<string, object> kvp in (JSON)dic[Webservice.PHP_GetParams]) {
					dataToReturn.Add(new Data.Param(kvp.Key, kvp.Value));
				}
				paramsToRet = dataToReturn;
			}
			if (callback != null) callback(userObject, paramsToRet);
		}, true);
	}

	/// <summary>
	/// Checks the status of a generic result received from the web service.
	/// </summary>
	/// <returns><c>true</c>, if the status is ok, <c>false</c> otherwise.</returns>
	/// <param name="dicObj">Dic object.</param>
	/// <param name="oDic">Out dictionary.</param>
	/// <param name="oErr">Out error.</param>
	public static bool IsStatusOk(object dicObj, out JSON oDic, out string oErr) {
		// Both outputs are set first so every return path leaves them defined.
		oDic = null;
		oErr = string.Empty;
		// A null input, as produced by a failed parse or a network error in the generic request,
		// gets this readable message.
		if (dicObj == null) {
			oErr = "IsStatusOk error: Object not readable";
			return false;
		}
		try {
			JSON dic = (JSON)dicObj;
			// A body without status fails with oErr still empty, so callers see false and no
			// message.
			if (!dic.ContainsKey("status")) {
				return false;
			}
			bool status = Convert.ToBoolean(dic["status"]);	// Because of auth token that don't return a boolean at all !
			// Convert.ToBoolean accepts true/false strings in any case and treats any nonzero
			// number as true. A string such as "1" or a token throws FormatException and ends in
			// the catch.
			if (!Convert.ToBoolean(dic["status"])) {
				// error is read only on failure. A missing or malformed error object also ends in
				// the catch, whose message becomes oErr.
				Debug.LogError("IsStatusOk error: " + GetErrorMessage(dic["error"]));
				oErr = "Error : " + GetErrorMessage(dic["error"]);
				return false;
			} else {
				oDic = dic;
				return true;
			}
		} catch (System.Exception exception) {
			Debug.LogError("IsStatusOk error: " + exception.Message);
			oErr = "Error : " +  exception.Message;
			return false;
		}
	}

	/// <summary>
	/// Parses the text first. On a parse error obj stays null, so the object overload reports
	/// Object not readable.
	/// </summary>
	public static bool IsStatusOk(string json, out JSON oDic,  out string oErr) {
		object obj = null;
		try {
			obj = JsonFx.Json.JsonReader.Deserialize<object>(json);
		} catch (System.Exception exception) {
			Debug.LogError("IsStatusOk error: " + exception.Message);
		}
		return IsStatusOk(obj, out oDic, out oErr);
	}

	/// <summary>
	/// Returns the message field of an error object, or Error unknow for null. The code key must
	/// exist and convert to int, because it is read first.
	/// </summary>
	public static string GetErrorMessage(object errorObj) {
		if (errorObj == null) {
			return "Error unknow";
		}
		JSON objError = (JSON)errorObj;
		int errorCode = Convert.ToInt32(objError["code"]);
		string errorMessage = objError["message"] as string;
		string errorMethod = objError["method"] as string;
		return errorMessage;
	}

	/// <summary>
	/// Returns the numeric code of an error object, or -1 for null. Convert is used, so a numeric
	/// string such as "42" gives 42.
	/// </summary>
	public static int GetErrorCode(object errorObj) {
		if (errorObj == null) {
			return -1;
		}
		JSON objError = (JSON)errorObj;
		int errorCode = Convert.ToInt32(objError["code"]);
		string errorMessage = objError["message"] as string;
		string errorMethod = objError["method"] as string;
		return errorCode;
	}
}
