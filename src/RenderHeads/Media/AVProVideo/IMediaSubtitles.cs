/*
 * Interface for loading subtitles from SRT text and reading the current subtitle.
 */
namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaSubtitles
    {
        bool LoadSubtitlesSRT(string data);

        int GetSubtitleIndex();

        string GetSubtitleText();
    }
}
