using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;
using static EditorJobTests;

/// <summary>The editor's export, login and upload from its start, with Debian's ffmpeg and the server stand-in.</summary>
public class ExportJobTests : System.IDisposable
{
    public void Dispose() => new EditorJobTests().Dispose();

    internal const string ExportRow = "Canvas/WindowExport/Root/Window/Part2/Scroll View/Viewport/Content/ExportItem(Clone)";

    /// <summary>A sequence with the test video at 30 s and a text at 0 s, saved, and its export window open.</summary>
    internal static string VideoAndText() => NewProject + NewSequence + "click " + FE + "/HorizontalLayout/Part2/VerticalLayout/Buttons/Button_Importer\nwait 1\n" +
        "type Canvas/FileBrowserManager(Clone)/FileBrowser_Open/InputFieldPath " + PlayerJobTests.MakeVideo(3) + "\nwait 5\n" +
        "drag " + Files + "/ContentFile(Clone)#1/LineOfFileList 650 360\ndrag " + Files + "/ContentFile(Clone)#2/LineOfFileList 650 360\nwait 1\n" +
        "click Canvas/ToolbarTop/Button_Text\nwait 1\nkey LeftControl+S\nwait 1\nkey LeftControl+E\nwait 2\n";

    static double Duration(string mp4)
    {
        var p = Process.Start(new ProcessStartInfo("ffprobe", "-v error -show_entries format=duration -of csv=p=0 \"" + mp4 + "\"") { RedirectStandardOutput = true });
        string s = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return double.Parse(s.Trim(), CultureInfo.InvariantCulture);
    }

    [Fact]
    public void ASequenceIsExportedToItsDescriptionAndAnMp4OfItsLength()
    {
        string data = NewData();
        string output = Run(data, VideoAndText() + "click " + ExportRow + "/Line/Part_Export/Button_EXPORT\nwait 20\ndump " + ExportRow + "/Line/Part_Export\nquit\n");
        Assert.DoesNotContain("[Exception]", output);
        Assert.Contains("[Text \"ExportFinish\"]", output.Split("--- end of dump")[0]);
        string export = Directory.GetDirectories(Path.Combine(data, "MimeVexExport")).Single();
        Assert.True(new FileInfo(Path.Combine(export, "desc.fvo")).Length > 0);
        Assert.InRange(Duration(Path.Combine(export, "video.mp4")), 32.9, 33.2);
    }
}
