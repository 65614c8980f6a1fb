/*
 * Enumerations for how video frames are oriented and how alpha or stereo views are packed into
 * them, plus an interface that exposes frames as textures.
 */
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public enum Orientation
    {
        Landscape,
        LandscapeFlipped,
        Portrait,
        PortraitFlipped
    }

    public enum AlphaPacking
    {
        None,
        TopBottom,
        LeftRight
    }

    public enum StereoPacking
    {
        None,
        TopBottom,
        LeftRight,
        CustomUV
    }

    public interface IMediaProducer
    {
        //////////////////////////////////////////////////// Image Textures
        int GetTextureCount();
        Texture GetTexture(int index = 0);
        int GetTextureFrameCount();
        long GetTextureTimeStamp();


        /// <summary>
        /// Tells callers whether the texture must be flipped vertically when drawn.
        /// </summary>
        bool RequiresVerticalFlip();
    }
}
