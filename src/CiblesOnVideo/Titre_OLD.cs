/*
 * Wraps an instance of the TitreEditable prefab and saves its state to, or loads it from, a
 * semicolon-separated statement string. The constructor parents and resets the instance, mirrors
 * font-size edits into mFontSize, and forwards the prefab's delete event to cbOnDelete.
 * UpdateByStatement parses a statement and applies text and colours at once, but applies position,
 * size and font size only after parsing. BuildStatement writes the same keys back, reading
 * position, size, text and colours live from the component. Redraw reapplies the stored position,
 * size and font size.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace CiblesOnVideo
{
	public class Titre_OLD
	{
		public GameObject titre;
		public bool mEditionMode;
	
		/// <summary>
		/// Only UpdateByStatement sets mPos and mSize, so they stay at zero until its first call.
		/// </summary>
		Vector2 mPos;
		Vector2 mSize;
		/// <summary>
		/// Kept current by the OnFontSizeChange listener, so BuildStatement writes the latest font
		/// size.
		/// </summary>
		public float mFontSize = 0.023f;

		public Titre_OLD(GameObject parent, bool editionMode, System.Action<Titre_OLD> cbOnDelete)
		{
			mEditionMode = editionMode;

			titre = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/TitreEditable"));
			titre.name = "Titre";
			titre.transform.SetParent(parent.transform);
			UITools.ResetScale( titre, true );
			UITools.SetPosition( titre, 0,0 );
			titre.SetActive(true);

			TitreEditable te = titre.GetComponent<TitreEditable>();
			te.mFontSizeHom = mFontSize;
			te.OnFontSizeChange.AddListener((TitreEditable t, float fontSize)=>{
				mFontSize = fontSize; 
			});
			te.OnColorTextChange.AddListener((TitreEditable t, Color col)=>{
			});
			te.OnColorBackgroundChange.AddListener((TitreEditable t, Color col)=>{
			});
			// The prefab allows editing only when the title was created in edition mode.
			te.autorizeEditMode = mEditionMode;
			te.onDelete += (object sender, EventArgs args) => 
			{
				if (cbOnDelete != null)
					cbOnDelete(this);
			};
		}
		

		/// <summary>
		/// Expects pairs such as "pos=0.1,0.2;fontSize=0.03;text=Hi". Each segment must contain
		/// '=', and the text must not contain ';' or '=', because splitting would cut it. Unknown
		/// keys are ignored, and keys absent from the string leave the previous values in place.
		/// </summary>
		public void UpdateByStatement( string statements )
		{
			string[] stats = statements.Split(';');
			
			TitreEditable te = titre.GetComponent<TitreEditable>();
			foreach( string s in stats )
			{
				string[] data = s.Split('=');
				// Only the part between the first and second '=' is kept.
				string v = data[1];
				switch(data[0])
				{
				case "pos":
					string[] p = v.Split(',');
					// float.Parse uses the invariant culture, so the decimal separator is always '.'
					// and does not clash with the ',' used between values.
					mPos = new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture));
					break;
				case "size":
					string[] sz = v.Split(',');
					mSize = new Vector2(float.Parse(sz[0], CultureInfo.InvariantCulture), float.Parse(sz[1], CultureInfo.InvariantCulture));
					break;
				case "fontSize":
					mFontSize = float.Parse(v, CultureInfo.InvariantCulture);
					break;
				case "text":
					te.SetText(v);
					break;
				case "textColor":
					string[] tc = v.Split(',');
					// Colours need four components in r,g,b,a order.
					SetColorText(new Color( float.Parse(tc[0], CultureInfo.InvariantCulture), float.Parse(tc[1], CultureInfo.InvariantCulture), float.Parse(tc[2], CultureInfo.InvariantCulture), float.Parse(tc[3], CultureInfo.InvariantCulture)));
					break;
				case "backgroundColor":
					string[] bc = v.Split(',');
					SetColorBackground(new Color( float.Parse(bc[0], CultureInfo.InvariantCulture), float.Parse(bc[1], CultureInfo.InvariantCulture), float.Parse(bc[2], CultureInfo.InvariantCulture), float.Parse(bc[3], CultureInfo.InvariantCulture)));
					break;
				}
			}
			// Position, size and font size are applied once after the loop, so their order in the
			// string does not matter.
			te.SetPositionHom(mPos);
			te.SetSizeHom(mSize);
			te.SetHomFontSize(mFontSize);
		}
		
		public string BuildStatement( int index )
		{
			string statement = "";
			
			// Invariant culture keeps '.' as the decimal mark, so the output parses back through
			// UpdateByStatement.
			statement += "pos=" + GetPosition().x.ToString(CultureInfo.InvariantCulture) + "," + GetPosition().y.ToString(CultureInfo.InvariantCulture);
			statement += ";size=" + GetSize().x.ToString(CultureInfo.InvariantCulture) + "," + GetSize().y.ToString(CultureInfo.InvariantCulture);
			statement += ";fontSize=" + mFontSize.ToString(CultureInfo.InvariantCulture);
			// The text is written as is, with no escaping.
			statement += ";text=" + GetText();
			statement += ";textColor=" + GetColorText().r.ToString(CultureInfo.InvariantCulture) +"," + GetColorText().g.ToString(CultureInfo.InvariantCulture) +"," + GetColorText().b.ToString(CultureInfo.InvariantCulture) +"," + GetColorText().a.ToString(CultureInfo.InvariantCulture);
			statement += ";backgroundColor=" + GetColorBackground().r.ToString(CultureInfo.InvariantCulture) +"," + GetColorBackground().g.ToString(CultureInfo.InvariantCulture) +"," + GetColorBackground().b.ToString(CultureInfo.InvariantCulture) +"," + GetColorBackground().a.ToString(CultureInfo.InvariantCulture);
			return statement;
		}

		/// <summary>
		/// Reapplies the values from the last UpdateByStatement, not the component's current ones.
		/// </summary>
		public void Redraw()
		{
			TitreEditable te = titre.GetComponent<TitreEditable>();
			te.SetPositionHom(mPos);
			te.SetSizeHom(mSize);
			te.SetHomFontSize(mFontSize);
		}

		public Vector2 GetPosition()
		{
			return titre.GetComponent<TitreEditable>().GetPositionHom();
		}

		public Vector2 GetSize()
		{
			return titre.GetComponent<TitreEditable>().GetSizeHom();
		}

		public Color GetColorText()
		{
			return titre.GetComponent<TitreEditable>().GetColorText();
		}
		public void SetColorText(Color c)
		{
			titre.GetComponent<TitreEditable>().SetColorText(c);
		}
		public Color GetColorBackground()
		{
			return titre.GetComponent<TitreEditable>().GetColorTextBackground();
		}
		public void SetColorBackground(Color c)
		{
			titre.GetComponent<TitreEditable>().SetColorTextBackground(c);
		}

		public string GetText()
		{
			return titre.GetComponent<TitreEditable>().GetText();
		}

		public void Destroy()
		{
			GameObject.Destroy( titre );
		}
	}
}
