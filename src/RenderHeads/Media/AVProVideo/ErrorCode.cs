using UnityEngine;
using RenderHeads.Media.AVProVideo;

namespace RenderHeads.Media.AVProVideo
{
    /// <summary>
    /// Codes are spaced by hundreds rather than numbered in sequence, so compare against the named
    /// members, not against ordinals.
    /// </summary>
    public enum ErrorCode
    {
        //Default OK
        None = 0,
        //LoadFailed
        LoadFailed = 100,
        //ErrorDecodingVideo - Usually with windows this can mean that the video codec was not found, or the video is corrupt
        DecodeFailed = 200
    }
}
