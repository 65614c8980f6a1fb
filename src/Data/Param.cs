/*
 * Names a setting and holds its untyped value, shown as "id : value" for debugging.
 */
using UnityEngine;

namespace Data
{
	public class Param : BaseInfoDebug {
		public string id;
		public object value;

		public Param(string _id,object _value)
		{
			id = _id;
			value = _value;
		}

		public override string ToString (string prefix)
		{
			// Only string, int and double values are rendered. For any other type the text after
			// the colon stays empty, so a float 1.5 shows as "id : ".
			string res = string.Empty;

			if(value.GetType()==typeof(string)) {
				res=(string)value;
			}
			if(value.GetType()==typeof(int)) {
				res=string.Empty+System.Convert.ToInt32(value);
			}
			if(value.GetType()==typeof(double))
			{
				res=string.Empty+System.Convert.ToDouble(value);
			}
				
			return id+" : "+res;
		}
	}
}
