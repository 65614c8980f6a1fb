/*
 * Loads a one-second generated test video into a LecteurVideo and follows its states and times
 * through load, play to the end, seek and a failed load. MainDebugTests starts the host in three
 * debug scenes and checks their GUI lines and dumps, one of them uploading a file to a local
 * server and comparing the bytes received.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>A LecteurVideo driving the AVPro stand-in over a short video made with ffmpeg's testsrc.</summary>
public class LecteurVideoTests
{
    /// <summary>
    /// Made once per test home and reused: if the file exists, ffmpeg is not run again.
    /// </summary>
    internal static string MakeVideo()
    {
        string path = Path.Combine(TestEnv.Home, "clip.mp4");
        if (File.Exists(path)) return path;
        // One second at 10 frames per second and 160x90; -y overwrites and -v error keeps ffmpeg
        // quiet.
        var p = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y -f lavfi -i testsrc=duration=1:size=160x90:rate=10 -pix_fmt yuv420p \"" + path + "\"") { UseShellExecute = false });
        p.WaitForExit();
        // A failed encode stops the test here instead of at load.
        Assert.Equal(0, p.ExitCode);
        return path;
    }

    [Fact]
    public void AVideoLoadsPlaysToTheEndAndSeeks()
    {
        var lecteur = GameObject.Find("Canvas/TestVideo/VideoReader").AddComponent<LecteurVideo>();
        string err;
        bool loaded = false;
        // Load returns at once; the callback marks the media as ready, and the frame loop waits on
        // that flag.
        Assert.True(lecteur.Load(MakeVideo(), out err, mp => loaded = true));
        TestEnv.FramesUntil(() => loaded);
        Assert.Equal(LecteurVideoBase.eState.Stopped, lecteur.GetState());
        // The duration is 1000 ms, compared to one decimal place.
        Assert.Equal(1000f, lecteur.GetVideoMaxMs(), 1);

        lecteur.Play();
        Assert.Equal(LecteurVideoBase.eState.Playing, lecteur.GetState());
        // A position past 200 ms shows time advancing before the wait for the end.
        TestEnv.FramesUntil(() => lecteur.GetCurrentPositionMs() > 200);
        TestEnv.FramesUntil(() => lecteur.GetState() == LecteurVideoBase.eState.FinishedPlaying);
        // After finishing, the position rests at the full 1000 ms.
        Assert.Equal(1000f, lecteur.GetCurrentPositionMs(), 1);

        // A seek after the end sets the position exactly and leaves the player Stopped.
        lecteur.SeekAtMs(400f, null);
        Assert.Equal(400f, lecteur.GetCurrentPositionMs());
        Assert.Equal(LecteurVideoBase.eState.Stopped, lecteur.GetState());

        // The load without a callback returns false for a missing file and names that file in the
        // error.
        Assert.False(lecteur.Load(Path.Combine(TestEnv.Home, "missing.mp4"), out err));
        Assert.Contains("missing.mp4", err);
    }
}

/// <summary>
/// Each test runs the host in one debug scene through a script and reads its GUI lines or dumps.
/// </summary>
public class MainDebugTests
{
    [Fact]
    public void TheDebugSceneOfMainLoadsAndPlaysTheContentVideo()
    {
        // The video is copied into the cache path under home that the MAIN scene is run with, for
        // contenu_18 in French.
        string home = Path.Combine(TestEnv.Home, "debug-main"), path = Path.Combine(home, "cache", "MimeVexData", "contenu_18", "French", "video.mp4");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.Copy(PlayerJobTests.MakeVideo(3), path, true);
        string output = TestEnv.RunHost("debug MAIN", "127.0.0.1:1/none", "wait 1\ngui Load new AV in UI\nwait 2\ngui Play\nwait 1\ngui\nquit\n", home: home);
        // The last bare gui command lists the GUI, which must show a loaded player in the Playing
        // state.
        Assert.Contains("[GUI \"Lecteur: not null  -  Playing", output);
    }

    [Fact]
    public void TheDebugSceneOfTestShowsTheLogsInTheLogViewer()
    {
        string output = TestEnv.RunHost("debug Test", "127.0.0.1:1/none", "wait 1\ngui LogManager\nwait 1\ngui Add Log\nwait 1\ndump Canvas_LogManager\n" +
            "click Canvas_LogManager/LogManager(Clone)/Button_Quit\nwait 1\ndump Canvas_LogManager\nquit\n");
        // dumps[0] is taken with the log viewer open and dumps[1] after its quit button.
        var dumps = output.Split("--- end of dump");
        Assert.Contains("[Text \"mon log ", dumps[0]);
        Assert.Contains("[Text \"ma Cat\"]", dumps[0]);
        Assert.DoesNotContain("ItemLog", dumps[1]);
    }

    [Fact]
    public void TheDebugSceneOfHttpTestUploadsItsFileToTheServer()
    {
        var server = TestEnv.StartServer();
        try
        {
            // The bytes need not form a real image: after the upload they are compared byte for
            // byte with what the server stored.
            var png = new byte[5000];
            new System.Random(1).NextBytes(png);
            Directory.CreateDirectory(Path.Combine(System.AppContext.BaseDirectory, "Data"));
            File.WriteAllBytes(Path.Combine(System.AppContext.BaseDirectory, "Data", "Test3.png"), png);
            string output = TestEnv.RunHost("debug HttpTest", server.host, "wait 1\nclick Canvas/HttpTest/uploadFileButton\nwait 2\ndump Canvas/HttpTest/infos\nquit\n");
            Assert.Contains("Complete", output.Split("--- end of dump")[0]);
            Assert.Equal(png, File.ReadAllBytes(Path.Combine(server.data, "received")));
        }
        finally { server.app.StopAsync().Wait(); }
    }
}
