using System.IO;
using UnityEngine;
using UnityEngine.UI;
using DaldeVio.nsVideoLine;

/// <summary>
/// Shows the current clip of one timeline video line on the preview screen (prefab
/// "Prefabs/PlaneVideoUi", next to a DisplayUGUI): a video through the DisplayUGUI, an image through
/// mImage, placed and sized from the clip's position, scale and cropping mode.
/// </summary>
public class PlaneVideoUI : MonoBehaviour
{
	public VideoLine videoLine;
	public GameObject mImage;

	GameObject mCadre;
	bool mShowCadre;
	bool mCadreForcedHiden;

	/// <summary>The clip playing on the line, whose framing this plane shows.</summary>
	public GraphicItem currentVideoItem
	{
		get { return videoLine != null ? videoLine.mCurrentClipPlaying as GraphicItem : null; }
	}

	/// <summary>The current clip's own position, so the crop handlers and undo change the same value.</summary>
	public Vector2 mCustomPosition
	{
		get { return currentVideoItem != null ? currentVideoItem.mCustomPosition : Vector2.zero; }
		set { if (currentVideoItem != null) currentVideoItem.mCustomPosition = value; }
	}

	public Vector2 mCustomScale
	{
		get { return currentVideoItem != null ? currentVideoItem.mCustomScale : Vector2.one; }
		set { if (currentVideoItem != null) currentVideoItem.mCustomScale = value; }
	}

	public void Init()
	{
		mImage = transform.Find("Image").gameObject;
		mCadre = transform.Find("Cadre").gameObject;
		if (mImage.GetComponent<RawImage>() == null)
			mImage.AddComponent<RawImage>();
		mImage.SetActive(false);
		ShowVideoDisplayBorders(false);
	}

	public void LoadImage(string path)
	{
		Texture2D tex = new Texture2D(2, 2);
		if (File.Exists(path))
			tex.LoadImage(File.ReadAllBytes(path));
		mImage.GetComponent<RawImage>().texture = tex;
	}

	public void Show(bool show)
	{
		gameObject.SetActive(show);
		if (show)
			UpdatePosition();
	}

	public void ShowVideoDisplayBorders(bool show)
	{
		mShowCadre = show;
		if (mCadre != null)
			mCadre.SetActive(mShowCadre && !mCadreForcedHiden);
	}

	public void UpdateSizeByCropping(CroppingMode cm)
	{
		if (currentVideoItem != null)
			currentVideoItem.ComputeSizeByCropping(cm);
		UpdatePosition();
	}

	/// <summary>The clip's scale is a share of the track, its position an offset from the centre, both in 0..1 units.</summary>
	public void UpdatePosition()
	{
		Vector2 pos = mCustomPosition, scale = mCustomScale;
		RectTransform rt = GetComponent<RectTransform>();
		rt.anchorMin = new Vector2(0.5f - scale.x / 2 + pos.x, 0.5f - scale.y / 2 + pos.y);
		rt.anchorMax = new Vector2(0.5f + scale.x / 2 + pos.x, 0.5f + scale.y / 2 + pos.y);
		rt.offsetMin = Vector2.zero;
		rt.offsetMax = Vector2.zero;
	}

	public void ForceHideCadreTemporary()
	{
		mCadreForcedHiden = true;
		ShowVideoDisplayBorders(mShowCadre);
	}

	public void RestaureFromForceHideCadreTemporary()
	{
		mCadreForcedHiden = false;
		ShowVideoDisplayBorders(mShowCadre);
	}
}
