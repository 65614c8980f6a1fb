/*
 * Holds six public sprites, one per item kind: text, shape, button, image, video and sound.
 */
using UnityEngine;
using UnityEngine.UI;
using MimeVex;
using DaldeVio.nsVideoLine;

public class ZoneOptions_LineBaseIcons : MonoBehaviour
{
    public Sprite iconText;
    public Sprite iconShape;
    public Sprite iconButton;
    public Sprite iconImage;
    public Sprite iconVideo;
    public Sprite iconSound;

    void Start()
    {
    }

    void Update()
    {
    }
}
