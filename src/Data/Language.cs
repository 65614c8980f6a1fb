/*
 * Pairs a language code with its label; the debug text shows only the code.
 */
using UnityEngine;

namespace Data
{
	public class Language : BaseInfoDebug {
		public string language;
		public string libelle;

		public Language(string _language, string _libelle)
		{
			language = _language;
			libelle = _libelle;
		}

		public override string ToString (string prefix)
		{
			return language;
		}
	}
}
