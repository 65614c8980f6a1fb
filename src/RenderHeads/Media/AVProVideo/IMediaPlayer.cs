/*
 * Interface for a player driven through enable, per-frame update and render calls.
 */
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaPlayer
    {
        void OnEnable();
        void Update();
        void Render();
    }

}
