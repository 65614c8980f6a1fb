/*
 * Holds one building record with its costs, grid position and footprint, orientation, type, jobs
 * and badges, and can render a short debug summary. Nested Metier and Badge types hold per-job
 * staffing and pay figures and badge labels. The constructor copies its arguments into the
 * matching fields and does no checking.
 */
using UnityEngine;

namespace Data
{
	public class Batiment : BaseInfoDebug {
		public int id;
		public string libelle;
		public string description;
		public int cout_construction;
		public int salaire;
		public int charge;
		public int cout_formation;
		public string modele3d;
		public int posX;
		public int posY;
		public int nb_case_x;
		public int nb_case_y;
		public float orientation;
		public eType type;
		public string code;
		public Metier[] metiers;
		public Badge[] badges;
		public int guide_pas_activite;
		public int guide_en_construction;
		public int guide_du_travail;
		public float malus_initial;

		public Batiment(int _id,string _libelle,string _description,int _cout_construction,int _charge,int _cout_formation, string _modele3d,int _posx,int _posy,int _nb_case_x,int _nb_case_y,float _orientation,eType _type,string _code,Metier[] _metiers,Badge[] _badges,int _guide_pas_activite, int _guide_en_construction,int _guide_du_travail,float _malus)
		{
			id = _id;
			libelle = _libelle;
			description = _description;
			cout_construction = _cout_construction;
			charge = _charge;
			cout_formation = _cout_formation;
			modele3d = _modele3d;
			posX = _posx;
			posY = _posy;

			nb_case_x = _nb_case_x;
			nb_case_y = _nb_case_y;
			orientation = _orientation;
			type = _type;

			code = _code;
			metiers = _metiers;
			badges=_badges;
			guide_pas_activite = _guide_pas_activite;
			guide_en_construction = _guide_en_construction;
			guide_du_travail = _guide_du_travail;
			malus_initial=_malus;
		}

		public override string ToString (string prefix)
		{
			// Builds the job id list with a trailing comma. For example, jobs with ids 3 and 7
			// give "[3,7,]", and a null array gives "[]".
			string m = "[";
			if(metiers!=null)
			{
				foreach(Metier met in metiers)
				{
					m+=met.idMetier+",";
				}
			}
			m+="]";

			string b="[";
			b+="]";

			// Each entry ends with a blank line, so entries stay visually apart when several are
			// joined in the debug window.
			return id+" - "+libelle+"\n    cout : "+cout_construction+"\n    3d : "+modele3d+"\n    metiers: "+m+"\n    attributs: "+b+"\n\n";
		}

		/// <summary>
		/// Every badge value is kept as a string, including max.
		/// </summary>
		public class Badge
		{
			public string attribut;
			public string libelle;
			public string max;
			public Badge(string _attribut,string _libelle,string _max)
			{
				attribut=_attribut;
				libelle=_libelle;
				max=_max;
			}
		}

		public enum eType{Prod,NoProd}
		/// <summary>
		/// Per-job figures for this building; only idMetier appears in the debug text.
		/// </summary>
		public class Metier
		{
			public int idMetier;
			public int effectifIdeal;
			public int salaire;
			public int charge;
			public int licenciement;

			public Metier(int _idMetier,int _effectifIdeal,int _salaire,int _charge,int _licenciement)
			{
				idMetier=_idMetier;
				effectifIdeal=_effectifIdeal;
				salaire=_salaire;
				charge=_charge;
				licenciement=_licenciement;
			}

		}
	}
}
