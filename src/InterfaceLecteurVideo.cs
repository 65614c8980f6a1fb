/*
 * Contract for a video player with tags: it converts tag positions between the homogeneous, UI
 * local and screen forms named in its methods, plays, stops and seeks in milliseconds, and returns
 * the root GameObjects from GetRootPistes and GetRootPiste.
 */
using UnityEngine;


public interface InterfaceLecteurVideo{
	bool VideoIsNotStarted();
	Vector2 GetUIDisplayRectSize();
	Vector2 ConvertTagHomogeneousCoord2UILocalPosition( Vector2 homPos);
	Vector2 ConvertTagUILocalPosition2HomogeneousCoord( Vector2 uiPos);
	Vector2 ConvertTagScreenPosition2HomogeneousCoord(Vector2 screenPos);
	Vector2 ConvertTagScreenPosition2UILocalPosition( Vector2 screenPos );
	Vector2 ConvertTagUILocalPosition2ScreenPosition(Vector3 worldPos);
	Vector2 FiltreTagPosition(Vector2 uiPos);
	float GetVideoMaxMs();
	float GetCurrentPositionMs();
	GameObject GetBackgroundGoodResolution();
	void Play();
	bool IsPlaying();
	void Stop();
	void Close();
	void SeekAtMs( float ms, System.Action cbEnd, bool playAfterSeek=false);
	GameObject GetRootPistes();
	/// <summary>
	/// By default a missing entry is created rather than left absent.
	/// </summary>
	GameObject GetRootPiste(int pisteIndex, bool createIfNotExist = true );
	GameObject CreatePiste(int pisteIndex);



}

/// <summary>
/// Channels that can be picked as colour components: RGB, alpha and HSV.
/// </summary>
public enum ColorValues { R, G, B, A, Hue, Saturation, Value }
