/*
 * Records a user's answers for each content and language and converts them to and from the nested
 * dictionary and object-array shape used for JSON. User maps an ident of the form code/language to
 * a Contenu. Each Contenu holds launch and finish counters and a list of Question records, and
 * each Question holds its Response entries. Live answers enter through User.AddQuestion, which
 * converts a MimeVex question's response states, and the counters are raised for ContentsManager's
 * current content. BuildJSonObject on each level calls the level below it, and the object
 * constructors rebuild the same tree through BuildDataFromJSonObject, skipping keys they don't
 * handle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

using static MimeVex.MainLogicBase;
using ContentSystem;
using static LogManager;
using System.Linq;

namespace AldaRix.UsersResponsesSystem
{
	/// <summary>
	/// Answers and counters for one content in one language. User keys it by BuildContentIdent.
	/// </summary>
	public class Contenu
	{
		public string								codeContenu;
		public SystemLanguage						language;
		public List<Question>						mQuestionsList	= new List<Question>();

		/// <summary>
		/// Raised by User for each launch and each finish. They are serialised as "nombreDemarrage"
		/// and "nombreTermine".
		/// </summary>
		public int									nombreDeContenusLances;
		public int									nombreDeContenusTermines;


		public Contenu(string _codeContenu, SystemLanguage _language)
		{
            codeContenu = _codeContenu;
            language = _language;
            nombreDeContenusLances = 0;
            nombreDeContenusTermines = 0;
		}
		public Contenu(object obj)
		{
			BuildDataFromJSonObject(obj);
		}
		
        public void Clear()
        {
            mQuestionsList.Clear();
        }
		public void AddQuestion(MimeVex.QuestionBase q, bool isANotAnsweredQuestion)
		{
			List<Response> ResponseList = new List<Response>();
			if (q.mReponsesState != null)
			{
				foreach (KeyValuePair<string, MimeVex.QuestionBase.cResponseStateBase> entry in q.mReponsesState)
				{
					MimeVex.QuestionBase.cResponseStateBase state = entry.Value;
					// Cibles, Jump and Sondage cast directly, so a state of another class throws,
					// while Pause and Quizz use as. Type No adds no response. Each Response gets
					// succes when the state is Success and check from hasBeenSelected.
					switch (q.mInteractionType)
					{
						case MimeVex.eInteractionType.Cibles:
						{
							MimeVex.QuestionCibles.cResponseState stateCible = (MimeVex.QuestionCibles.cResponseState)state;
							ResponseList.Add(new Response(entry.Key, stateCible.label, state.reponseState == MimeVex.QuestionBase.eSuccessState.Success, state.hasBeenSelected));
						}
						break;
						case MimeVex.eInteractionType.Jump:
						{
							MimeVex.QuestionSaut.cResponseState stateJump = (MimeVex.QuestionSaut.cResponseState)state;
							ResponseList.Add(new Response(entry.Key, string.Empty, state.reponseState == MimeVex.QuestionBase.eSuccessState.Success, state.hasBeenSelected));
						}
						break;
						case MimeVex.eInteractionType.No:
						break;
						case MimeVex.eInteractionType.Pause:
						{
							MimeVex.QuestionPause.cResponseState statePause = state as MimeVex.QuestionPause.cResponseState;
							ResponseList.Add(new Response(entry.Key, string.Empty, state.reponseState == MimeVex.QuestionBase.eSuccessState.Success, state.hasBeenSelected));
						}
						break;
						case MimeVex.eInteractionType.Quizz:
						{
							// A tag's choice question is sent as a quizz; its answers have no label.
							MimeVex.QuestionQuizz.cResponseState stateQuizz = state as MimeVex.QuestionQuizz.cResponseState;
							ResponseList.Add(new Response(entry.Key, stateQuizz != null ? stateQuizz.label : string.Empty, state.reponseState == MimeVex.QuestionBase.eSuccessState.Success, state.hasBeenSelected));
						}
						break;
						case MimeVex.eInteractionType.Sondage:
						{
							MimeVex.QuestionSondage.cResponseState stateSondage = (MimeVex.QuestionSondage.cResponseState)state;
							ResponseList.Add(new Response(entry.Key, stateSondage.label, state.reponseState == MimeVex.QuestionBase.eSuccessState.Success, state.hasBeenSelected));
						}
						break;
					}
				}
			}
						
			// The type is stored as its enum name, and both times are cast to int. The Question
			// constructor stamps the datetime, so it records when the question was added here.
			Question quest = new Question(codeContenu, language, q.mInteractionType + string.Empty, q.mId, q.mTitreText, q.mCategorie, (int)q.mTempsImparti, (int)q.mTempsDeReponse, q.IsSucces(), ResponseList);
			mQuestionsList.Add(quest);
		}
		/// <summary>
		/// Test data: five responses with random success, since Random.Range(0,2) yields 0 or 1,
		/// and a response time from 1 to 19, since the integer maximum is exclusive.
		/// </summary>
		public void AddQuestion_DEBUG(int i)
		{
			List<Response> ResponseList = new List<Response>();
			for (int r = 0 ; r < 5 ; r++)
			{
				ResponseList.Add(new Response("Reponses_" + r, string.Empty, UnityEngine.Random.Range(0,2) == 0 ? false : true, false));
			}

			Question quest = new Question(codeContenu, language, "monType", "ID_" + i, "Titre_" + i, "categorie", 30, UnityEngine.Random.Range(1,20), true, ResponseList);
			mQuestionsList.Add(quest);			
		}
		public object BuildJSonObject()
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("code", codeContenu);
			data.Add("language", language);
			data.Add("nombreDemarrage", nombreDeContenusLances);
			data.Add("nombreTermine", nombreDeContenusTermines);
			
			List<object> questList = new List<object>();
			foreach (Question q in mQuestionsList)
			{
				questList.Add(q.BuildJSonObject());
			}
			// Questions are stored under the key "tags", and BuildDataFromJSonObject reads them
			// back from the same key.
			data.Add("tags", questList.ToArray());

			// Categories come from CategoriesManager as a whole, not from this content's
			// questions. BuildDataFromJSonObject does not read them back.
			List<string> strList = MimeVex.CategoriesManager.BuildCategoriesStringList();
			data.Add("categories", strList.ToArray());

			return data;
		}
		public void BuildDataFromJSonObject(object obj)
		{
			// Clear empties only the questions. The counters keep their values unless their keys
			// are present.
			Clear();
			try
			{
				Dictionary<string, object> data = obj as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> _pair in data)
				{
					switch (_pair.Key)
					{
							case "code"				: codeContenu					= _pair.Value as string;												break;
							// Enum.Parse accepts either a language name or a numeric string. An
							// unknown name throws and is rethrown below.
							case "language"			: language						= (SystemLanguage)Enum.Parse(typeof(SystemLanguage), Convert.ToString(_pair.Value));	break;
							case "nombreDemarrage"	: nombreDeContenusLances		= Convert.ToInt32(_pair.Value);											break;
							case "nombreTermine"	: nombreDeContenusTermines		= Convert.ToInt32(_pair.Value);											break;
							case "tags"				: 
							{
								object[] array = _pair.Value as object[];
								foreach (object e in array)
								{
									Question quest = new Question(e);
									mQuestionsList.Add(quest);
								}
							}
							break;
					}
				}
			}			
			catch (Exception e)
            {
                LogManager.Log(eLogCat.UsersManager + string.Empty, "Contenu.BuildDataFromJSonObject: Erreur : " + e.Message, true);
                // Rethrown so that User.BuildDataFromJSonObject can skip this content entry.
                throw;
            }	        
		}
		
	}
	/// <summary>
	/// One recorded question with its responses, serialised under the keys used in BuildJSonObject.
	/// </summary>
	public class Question
	{
		public string							codeContenu;
		public SystemLanguage					language;

        public List<Response>	     			mResponses	= new List<Response>();
		public string							id;
		public string							libelle;
		public string          					categorie;
		public int             					tempsReponse;
		public int             					tempsImparti;
		public bool            					succes;				// Calculateif all responses are ok
		public string		   					type; 				// Type of question (Quizz, cible, sondage, etc)
		public string          					datetime;        	// date time e.ex: 17.11.2020_15:33:12

		public Question(string _codeContenu, SystemLanguage _language, string _type, string _id, string _libelle, string _categorie, int _tempsImparti, int _tempsReponse, bool _succes, List<Response> _responses)
		{
			codeContenu				= _codeContenu;
			language				= _language;
			id						= _id;
			libelle					= _libelle;
			categorie				= _categorie;
			tempsReponse			= _tempsReponse;
			tempsImparti			= _tempsImparti;
			succes					= _succes;
			mResponses				= _responses;
			type					= _type;
			// Components are not zero-padded, so single-digit values print as one digit.
			datetime				= System.DateTime.Now.Day + "." + System.DateTime.Now.Month + "." + System.DateTime.Now.Year + "_" + System.DateTime.Now.Hour + ":" + System.DateTime.Now.Minute + ":" + System.DateTime.Now.Second;
		}
		public Question(object obj)
		{
			BuildDataFromJSonObject(obj);
		}

		public object BuildJSonObject()
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("code", id);
			data.Add("libelle", libelle);
			data.Add("categorie", categorie);
			data.Add("tempsImpartit", tempsImparti);
			data.Add("tempsUser", tempsReponse);
			// Written as the string "100" or "0". On reading, only a value that converts to 100
			// gives succes true.
			data.Add("note", succes ? "100" : "0");
			data.Add("type", type);
			data.Add("datetime", datetime);

			List<object> responseList = new List<object>();
			if (mResponses != null)
			{
				foreach (Response r in mResponses)
				{
					responseList.Add(r.BuildJSonObject());
				}
			}            
			data.Add("reponses", responseList.ToArray());

			return data;
		}
		public void BuildDataFromJSonObject(object obj)
		{
			// Errors are logged and not rethrown, so a question keeps whatever fields were read
			// before the failing key.
			mResponses.Clear();
			try
			{
				Dictionary<string, object> data = obj as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> _pair in data)
				{
					switch (_pair.Key)
					{
							case "code"         : id					= _pair.Value as string;												break;
							case "libelle"      : libelle				= _pair.Value as string;												break;
							case "categorie"	: categorie				= _pair.Value as string;												break;
							case "tempsImpartit": tempsImparti			= Convert.ToInt32(_pair.Value);											break;
							case "tempsUser"    : tempsReponse			= Convert.ToInt32(_pair.Value);											break;
							case "note"         : succes				= Convert.ToInt32(_pair.Value) == 100 ? true : false;					break;
							case "type"         : type					= _pair.Value as string;												break;
							case "datetime"     : datetime				= _pair.Value as string;												break;
							case "reponses"     : 
								{
									object[] array = _pair.Value as object[];
									foreach (object o in array)
									{
										Response resp = new Response(o);
										mResponses.Add(resp);
									}
								}
								break;
					}
				}
			}			
			catch (Exception e)
            {
                LogManager.Log(eLogCat.UsersManager + string.Empty, "Question.BuildDataFromJSonObject: Erreur : " + e.Message, true);
            }	        
		}
	}
	/// <summary>
	/// One answer choice: whether it is correct (succes) and whether it was selected (check).
	/// </summary>
	public class Response
	{
		public string		id;
		public string		libelle;
		public bool			succes;
		public bool			check;
		public Response(string _id, string _libelle, bool _succes, bool _check)
		{
			id	= _id;
			libelle = _libelle;
			succes	= _succes;
			check = _check;
		}


		public Response(object obj)
		{
			BuildDataFromJSonObject(obj);
		}

		public object BuildJSonObject()
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("id", id);
			data.Add("libelle", libelle);
			data.Add("succes", succes);
			// check is serialised under the key "checked".
			data.Add("checked", check);

			return data;
		}
		public void BuildDataFromJSonObject(object obj)
		{
			try
			{
				Dictionary<string, object> data = obj as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> _pair in data)
				{
					switch (_pair.Key)
					{
							case "id"           : id			= _pair.Value as string;												break;
							case "libelle"      : libelle		= _pair.Value as string;												break;
							case "succes"       : succes		= Convert.ToBoolean(_pair.Value);										break;
							case "checked"      : check			= Convert.ToBoolean(_pair.Value);										break;
					}
				}
			}			
			catch (Exception e)
            {
                LogManager.Log(eLogCat.UsersManager + string.Empty, "Response.BuildDataFromJSonObject: Erreur : " + e.Message, true);
            }	        
		}
	}

    /// <summary>
    /// All recorded contents for one user, keyed by code/language.
    /// </summary>
    public class User
	{
		public Dictionary<string, Contenu>		mContenuList	= new Dictionary<string, Contenu>();

		public User()
		{}
		public User(object obj)
		{
			BuildDataFromJSonObject(obj);
		}

        public void Clear()
        {
            mContenuList.Clear();
        }

		/// <summary>
		/// All three overloads must produce the same string, code + "/" + language name, for
		/// example "C1/French". The ContentDesc overload uses the selected localised language.
		/// </summary>
		public string BuildContentIdent(ContentDesc c)
		{
			return c.code + "/" + c.mSelectedLocalizedContent.mSystemLanguage;
		}
		public string BuildContentIdent(string _codeContenu, SystemLanguage _contenuLanguage)
		{
			return _codeContenu + "/" + _contenuLanguage;
		}
		public string BuildContentIdent(Contenu c)
		{
			return c.codeContenu + "/" + c.language;
		}

		/// <summary>
		/// Creates the entry on the first launch and then counts. With no current content it logs
		/// and changes nothing.
		/// </summary>
		public void OnContenuLanceForCurrentContent()
		{
			ContentDesc contenu = ContentsManager.GetCurrentContent();
			if (contenu == null)
			{
				Log(eLogCat.ResponsesManager + string.Empty, "OnContenuLanceForCurrentContent: Impossile lorsqu'il n'y a pas de contenu courant", true);
				return;
			}
			
			string 				contentIdent = BuildContentIdent(contenu);
            if (mContenuList.ContainsKey(contentIdent) == false)
            {
                mContenuList.Add(contentIdent, new Contenu(contenu.code, contenu.mSelectedLocalizedContent.mSystemLanguage));
            }
			mContenuList[contentIdent].nombreDeContenusLances++;
		}
		public void OnContenuTermineForCurrentContent()
		{
			ContentDesc contenu = ContentsManager.GetCurrentContent();
			if (contenu == null)
			{
				Log(eLogCat.ResponsesManager + string.Empty, "OnContenuTermineForCurrentContent: Impossile lorsqu'il n'y a pas de contenu courant", true);
				return;
			}

			string 				contentIdent = BuildContentIdent(contenu);
            if (mContenuList.ContainsKey(contentIdent) == false)
            {
                mContenuList.Add(contentIdent, new Contenu(contenu.code, contenu.mSelectedLocalizedContent.mSystemLanguage));
            }
			mContenuList[contentIdent].nombreDeContenusTermines++;
		}

		/// <summary>
		/// Creates the Contenu for this code and language on first use, then adds the converted
		/// question to it.
		/// </summary>
		public void AddQuestion(string _codeContenu, SystemLanguage _contenuLanguage, MimeVex.QuestionBase q, bool isANotAnsweredQuestion)
		{
			string 				contentIdent = BuildContentIdent(_codeContenu, _contenuLanguage);
            if (mContenuList.ContainsKey(contentIdent) == false)
            {
                mContenuList.Add(contentIdent, new Contenu(_codeContenu, _contenuLanguage));
            }
			mContenuList[contentIdent].AddQuestion(q, isANotAnsweredQuestion);
		}
		/// <summary>
		/// Test data: one French content per i, each receiving two more random questions on every
		/// call.
		/// </summary>
		public void AddQuestion_DEBUG(int i)
		{
			string scodeContenu = "Contenu_" + i;
			string strContenu = BuildContentIdent(scodeContenu, SystemLanguage.French);
            if (mContenuList.ContainsKey(strContenu) == false)
            {
                mContenuList.Add(strContenu, new Contenu(scodeContenu, SystemLanguage.French));
            }
			for (int q = 0 ; q < 2 ; q++)
			{
				mContenuList[strContenu].AddQuestion_DEBUG(q);
			}
		}

		public object BuildJSonObject()
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			
			List<object> conLanList = new List<object>();
			foreach (KeyValuePair<string, Contenu> entry in mContenuList)
			{				
				object conlan = entry.Value.BuildJSonObject();
				conLanList.Add(conlan);
			}
			data.Add("contenus", conLanList.ToArray());
			
			return data;
		}
		public void BuildDataFromJSonObject(object obj)
		{
			Clear();
			try
			{
				Dictionary<string, object> data = obj as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> _pair in data)
				{
					switch (_pair.Key)
					{
							// The "apikey" key is accepted and ignored.
							case "apikey"       : break;
							case "contenus"       : 
								{
									object[] array = _pair.Value as object[];
									foreach (object o in array)
									{
										Contenu contenu;
										try
										{
											// An entry that Contenu cannot parse is skipped, and
											// loading carries on.
											contenu = new Contenu(o);
										}
										catch (Exception)
										{
											continue;
										}
										// Add throws on a duplicate ident. The outer catch logs
										// it, which ends loading, and the entries read so far are
										// kept.
										mContenuList.Add(BuildContentIdent(contenu), contenu);
									}
								}
								break;
					}
				}
			}			
			catch (Exception e)
            {
                LogManager.Log(eLogCat.UsersManager + string.Empty, "UserResponses.BuildDataFromJSonObject: Erreur : " + e.Message, true);
            }	        
		}
	}

}
