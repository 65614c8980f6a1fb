using System;
using UnityEngine;
using UnityEngine.Events;

namespace MimeVex
{
	/// <summary>
	/// A text zone over the video: it wraps one TitreEditable (prefab "Prefabs/TitreEditable") and
	/// reports its moves and resizes as a pair of events, one before and one after the change.
	/// </summary>
	public class TextZone
	{
		public enum eTypeChange { TextZonePos, TextZoneSize, Text, Font, FontSize, Color }

		public class SomethingChangeEvent : UnityEvent<TextZone, bool, eTypeChange> { }

		public GameObject mGo;
		public SomethingChangeEvent OnSomethingChange = new SomethingChangeEvent();

		protected TitreEditable mTitre;
		protected InterfaceLecteurVideo mInterfaceLecteurVideo;
		string mFontName = string.Empty;

		public TextZone(Action<TextZone> onClic, string label, InterfaceLecteurVideo ilv, GameObject parent)
		{
			mInterfaceLecteurVideo = ilv;
			mGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/TitreEditable"));
			mGo.transform.SetParent(parent.transform, false);
			UITools.ResetScale(mGo, true);
			mTitre = mGo.GetComponent<TitreEditable>();
			// The edit buttons and the handles show in the editor only.
			mTitre.autorizeEditMode = MainLogicBase.GetMode() == MainLogicBase.eMode.Editor;
			mTitre.Init();
			mTitre.SetText(label);
			mTitre.OnClic.AddListener((t) => { if (onClic != null) onClic(this); });
			// The end of a move or resize is reported as the state before it, then the state after.
			mTitre.OnEndPositionChange.AddListener((t, end, start) =>
			{
				mTitre.SetPositionHom(start);
				OnSomethingChange.Invoke(this, true, eTypeChange.TextZonePos);
				mTitre.SetPositionHom(end);
				OnSomethingChange.Invoke(this, false, eTypeChange.TextZonePos);
			});
			mTitre.OnEndSizeChange.AddListener((t, end, start) =>
			{
				mTitre.SetSizeHom(start);
				OnSomethingChange.Invoke(this, true, eTypeChange.TextZoneSize);
				mTitre.SetSizeHom(end);
				OnSomethingChange.Invoke(this, false, eTypeChange.TextZoneSize);
			});
			// Edits made on the zone itself (its text, its font size buttons, its colour pickers) are reported once made.
			mTitre.OnTextChange.AddListener((t, s) => Edited(eTypeChange.Text));
			mTitre.OnFontSizeChange.AddListener((t, v) => Edited(eTypeChange.FontSize));
			mTitre.OnColorTextChange.AddListener((t, c) => Edited(eTypeChange.Color));
			mTitre.OnColorBackgroundChange.AddListener((t, c) => Edited(eTypeChange.Color));
		}

		bool mSetting;
		void Change(bool notify, eTypeChange type, Action set)
		{
			if (notify) OnSomethingChange.Invoke(this, true, type);
			mSetting = true;
			set();
			mSetting = false;
			if (notify) OnSomethingChange.Invoke(this, false, type);
		}
		/// <summary>A change that the zone's own controls made; the ones made through the setters above are reported by them.</summary>
		void Edited(eTypeChange type)
		{
			if (mSetting) return;
			OnSomethingChange.Invoke(this, true, type);
			OnSomethingChange.Invoke(this, false, type);
		}

		public string GetText() { return mTitre.GetText(); }
		public void SetText(string s, bool notify = true) { Change(notify, eTypeChange.Text, () => mTitre.SetText(s)); }

		public string GetFontName() { return mFontName; }
		public void SetFontName(string name, bool notify = true) { SetFontByName(name, notify); }

		/// <summary>Fonts are resources under "Fonts/"; an empty name keeps the current font.</summary>
		public void SetFontByName(string name, bool notify = true)
		{
			if (string.IsNullOrEmpty(name))
				return;
			Change(notify, eTypeChange.Font, () => { mFontName = name; mTitre.SetFont(Resources.Load<Font>("Fonts/" + name)); });
		}
		public Font LoadFontByName(string name) { SetFontByName(name, false); return GetFont(); }
		public Font GetFont() { return mTitre.GetFont(); }
		public void SetFont(Font f, bool notify = true) { Change(notify, eTypeChange.Font, () => { mFontName = f == null ? string.Empty : f.name; mTitre.SetFont(f); }); }

		public FontStyle GetFontStyle() { return mTitre.GetFontStyle(); }
		public void SetFontStyle(FontStyle s, bool notify = true) { Change(notify, eTypeChange.Font, () => mTitre.SetFontStyle(s)); }

		public float GetHomFontSize() { return mTitre.GetHomFontSize(); }
		public void SetHomFontSize(float v, bool notify = true) { Change(notify, eTypeChange.FontSize, () => mTitre.SetHomFontSize(v)); }
		public int GetComputedFontSize() { return mTitre.GetComputedFontSize(); }
		public float ComputedHomFontSize(int displayedFontSize) { return mTitre.ComputedHomFontSize(displayedFontSize); }

		public Vector3 GetPositionHom() { return mTitre.GetPositionHom(); }
		public void SetPositionHom(Vector3 p, bool notify = true) { Change(notify, eTypeChange.TextZonePos, () => mTitre.SetPositionHom(p)); }
		public Vector2 GetSizeHom() { return mTitre.GetSizeHom(); }
		public void SetSizeHom(Vector2 s, bool notify = true) { Change(notify, eTypeChange.TextZoneSize, () => mTitre.SetSizeHom(s)); }

		public Color GetColorText() { return mTitre.GetColorText(); }
		public void SetColorText(Color c, bool notify = true) { Change(notify, eTypeChange.Color, () => mTitre.SetColorText(c)); }
		public Color GetColorTextBackground() { return mTitre.GetColorTextBackground(); }
		public void SetColorTextBackground(Color c, bool notify = true) { Change(notify, eTypeChange.Color, () => mTitre.SetColorTextBackground(c)); }
		public Color GetImageButtonColorBackground() { return mTitre.GetImageButtonColorBackground(); }
		public void SetImageButtonColorBackground(Color c, bool notify = true) { Change(notify, eTypeChange.Color, () => mTitre.SetImageButtonColorBackground(c)); }
		public Color GetImageButtonColorCadre() { return mTitre.GetImageButtonColorCadre(); }
		public void SetImageButtonColorCadre(Color c, bool notify = true) { Change(notify, eTypeChange.Color, () => mTitre.SetImageButtonColorCadre(c)); }

		public float GetImageButtonCadreHeight() { return mTitre.GetImageButtonCadreHeight(); }
		public void SetImageButtonCadreHeight(float v, bool notify = true) { Change(notify, eTypeChange.TextZoneSize, () => mTitre.SetImageButtonCadreHeight(v)); }
		public bool IsShowImageButton() { return mTitre.IsShowImageButton(); }
		public void ShowImageButton(bool show, bool notify = true) { Change(notify, eTypeChange.TextZoneSize, () => mTitre.ShowImageButton(show)); }
		public void ShowCadre(bool show) { mTitre.ShowCadre(show); }

		public Rect GetScreenRectHom() { return mTitre.GetScreenRectHom(); }
		public Vector2 GetDownLeftPositionHom() { return mTitre.GetDownLeftPositionHom(); }

		/// <summary>Places the zone again from its homogeneous values, for a new size of the video.</summary>
		public virtual void Redraw()
		{
			mTitre.SetPositionHom(mTitre.GetPositionHom());
			mTitre.SetSizeHom(mTitre.GetSizeHom());
			mTitre.SetHomFontSize(mTitre.GetHomFontSize());
		}

		public virtual void Destroy()
		{
			GameObject.Destroy(mGo);
		}

		public virtual void DoGUI(string prevTab, bool onlyImportant)
		{
			mTitre.DoGUI(prevTab, onlyImportant);
		}
	}
}
