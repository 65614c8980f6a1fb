/*
 * Holds a label with its translations keyed by language, and lists them one per line for
 * debugging.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Data
{
	public class LocalisationData : BaseInfoDebug {
		public string libelle;
		public Dictionary<string, string> mLocalisationByLanguage;

		public LocalisationData(string _libele,Dictionary<string, string> loc)
		{
			libelle = _libele;
			mLocalisationByLanguage = loc;
		}

		public override string ToString (string prefix)
		{
			// A null dictionary gives an empty string, without the label. For example, label "lbl"
			// with one pair en/a gives "lbl\nen: a".
			if (mLocalisationByLanguage == null)
				return string.Empty;

			string st=libelle;
			int i = 0;
			foreach (KeyValuePair<string, string> kv in mLocalisationByLanguage) 
			{
				st += "\n";
				st += kv.Key + ": "+kv.Value;
				i++;
			}

			return st;
		}
	}
}
