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

    /// <summary>
    /// The export window's row for the current sequence; its Line parts hold the export, upload,
    /// cloud and folder buttons.
    /// </summary>
    internal const string ExportRow = "Canvas/WindowExport/Root/Window/Part2/Scroll View/Viewport/Content/ExportItem(Clone)";

    /// <summary>A sequence with the test video at 30 s and a text at 0 s, saved.</summary>
    internal static string VideoAndText() => NewProject + NewSequence + TimelineJobTests.DropVideo() + "click Canvas/ToolbarTop/Button_Text\nwait 1\nkey LeftControl+S\nwait 1\n";
    /// <summary>
    /// Opens the export window, presses the row's export button, then waits 40 s for the export to
    /// finish.
    /// </summary>
    internal const string Export = "key LeftControl+E\nwait 2\nclick " + ExportRow + "/Line/Part_Export/Button_EXPORT\nwait 40\n";

    static double Duration(string mp4)
    {
        // Asks ffprobe for the container duration in seconds only; the invariant culture parses
        // its dot decimal on any locale.
        var p = Process.Start(new ProcessStartInfo("ffprobe", "-v error -show_entries format=duration -of csv=p=0 \"" + mp4 + "\"") { RedirectStandardOutput = true });
        string s = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return double.Parse(s.Trim(), CultureInfo.InvariantCulture);
    }

    [Fact]
    public void ASequenceIsExportedToItsDescriptionAndAnMp4OfItsLength()
    {
        string data = NewData();
        string output = Run(data, VideoAndText() + Export + "dump " + ExportRow + "/Line/Part_Export\nquit\n");
        NoException(output);
        Assert.Contains("[Text \"ExportFinish\"]", Dumps(output)[0]);
        string export = Directory.GetDirectories(Path.Combine(data, "MimeVexExport")).Single();
        Assert.True(new FileInfo(Path.Combine(export, "desc.fvo")).Length > 0);
        // The 3 s test clip dropped at 30 s makes a sequence of about 30 + 3 = 33 s.
        Assert.InRange(Duration(Path.Combine(export, "video.mp4")), 32.9, 33.2);
    }

    const string LoginFields = "Canvas/WindowLoginEditeur/Root/Window/PartLeft";
    /// <summary>
    /// Opens the login window from the top bar, types user editor with the given password, and
    /// connects.
    /// </summary>
    static string LogIn(string password) => "click Canvas/BareTop/bt_login\nwait 1\ntype " + LoginFields + "/InputFieldUsername editor\ntype " + LoginFields + "/InputFieldPassword " + password +
        "\nclick " + LoginFields + "/ButtonConnecter\nwait 2\n";

    [Fact]
    public void AWrongPasswordGetsItsDialogThenTheEditorLogsInAndOut()
    {
        var server = TestEnv.StartServer();
        try
        {
            // A wrong password raises the error dialog; after OK the right password is typed and
            // the login window closes, and two more clicks on the login button end with that
            // window showing its connect button again.
            string output = Run(NewData(), "wait 2\n" + LogIn("wrong") + "dump Canvas/DialogBox\nclick " + Dialog + "/Down/Button_OK\n" +
                "type " + LoginFields + "/InputFieldPassword editor-pass\nclick " + LoginFields + "/ButtonConnecter\nwait 2\ndump Canvas/WindowLoginEditeur\n" +
                "click Canvas/BareTop/bt_login\nwait 2\nclick Canvas/BareTop/bt_login\nwait 1\ndump Canvas/WindowLoginEditeur\nquit\n", server.host);
            NoException(output);
            var dumps = Dumps(output);
            Assert.Contains("[Text \"Erreur de connexion\"]", dumps[0]);
            Assert.DoesNotContain("ButtonConnecter", dumps[1]);
            Assert.Contains("ButtonConnecter", dumps[2]);
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void AnExportIsUploadedAndThePlayerDownloadsAndPlaysIt()
    {
        var server = TestEnv.StartServer();
        try
        {
            // Adds a quiz to the saved sequence, logs in, exports and uploads, then clicks the
            // row's cloud and folder buttons.
            string output = Run(NewData(), VideoAndText() + "click Canvas/ToolbarTop/Button_Quizz\nwait 1\nkey LeftControl+S\nwait 1\n" + LogIn("editor-pass") + Export +
                "click " + ExportRow + "/Line/Part_Upload/Button_UPLOAD\nwait 10\ndump " + ExportRow + "/Line/Part_Export\n" +
                "click " + ExportRow + "/Line/Part_Buttons/ButtonOpenCloud\nclick " + ExportRow + "/Line/Part_Buttons/ButtonOpenFolder\nwait 1\nquit\n", server.host);
            NoException(output);
            Assert.Contains("[Text \"UploadFinish\"]", output);
            // The token of the first entry in the server's content list is the one the cloud
            // button's URL must carry.
            string token = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(server.data, "contents.json")))[0]["token"].ToString();
            Assert.Contains("OpenURL http://" + server.host + "/api/login-ok?url=video#" + token, output);
            Assert.Contains("EditorOnExportSuccess", File.ReadAllText(Path.Combine(server.data, "collect.log")));
            Assert.Contains("\"titre\": \"Safety\"", File.ReadAllText(Path.Combine(server.data, "contents.json")));
            foreach (var f in new[] { "video.mp4", "desc.fvo" }) Assert.True(File.Exists(Path.Combine(server.data, "mimevexdata", "contenu_1", "French", f)));

            string item = "Canvas/WindowsMenuPrincipal/Root/Scroll View/Viewport/Content/ContentLayout/ItemMenu_contenu_1", image = item + "/HorizontalLayout/Left_Media/HorizontalLayout/Left_Image/ImageVideo/Image";
            // The player logs in as the learner, opens the uploaded content from its image and
            // plays it.
            output = TestEnv.RunHost("player", server.host, "wait 4\ntype Canvas/WindowLogin/Root/Image/InputFieldUsername learner\ntype Canvas/WindowLogin/Root/Image/InputFieldPassword learner-pass\n" +
                "click Canvas/WindowLogin/Root/Image/ButtonEnter\nwait 3\nclick " + image + "\nwait 3\ndump " + item + "\nclick " + image + "\nwait 4\nclick Canvas/VisuSequence/Root/Image/VideoReader/customTransport/ButtonPlay\nwait 2\ndump Canvas/VisuSequence\nquit\n");
            var dumps = Dumps(output);
            Assert.Contains("[Text \"Fire drill\"]", dumps[0]);
            Assert.Contains("[Text \"100%\"]", dumps[0]);
            // The player's time display shows 32 or 33 s for the played video.
            Assert.Matches("DurationText \\[Text \"00:3[23]\"\\]", dumps[1]);
            // The stand-alone quiz made in the editor opens by itself.
            Assert.Contains("QuestionQuizz(Clone)", dumps[1]);
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void ExportDirectlyExportsAndUploads()
    {
        var server = TestEnv.StartServer();
        try
        {
            // Holding LeftControl while clicking the toolbar's export button runs the export and
            // the upload in one step; the 45 s wait covers both.
            string output = Run(NewData(), VideoAndText() + LogIn("editor-pass") + "hold LeftControl\nclick Canvas/ToolbarTop/Button_Export\nrelease\nwait 45\nquit\n", server.host);
            NoException(output);
            foreach (var f in new[] { "video.mp4", "desc.fvo" }) Assert.True(File.Exists(Path.Combine(server.data, "mimevexdata", "contenu_1", "French", f)));
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void AnUploadGoesOnWhenAnotherSequencesExportRowIsReplaced()
    {
        var server = TestEnv.StartServer();
        try
        {
            // "First" gets a row; its copy "Other" is exported, and while it uploads, "First" is saved over and its row made anew.
            string output = Run(NewData(), VideoAndText() + LogIn("editor-pass") + string.Format(TimelineJobTests.SaveAs, "First") + "key LeftControl+E\nwait 2\n" + string.Format(TimelineJobTests.SaveAs, "Other") + Export +
                string.Format(TimelineJobTests.SaveAs, "First") + "click " + Dialog + "/Down/Button_OK\nwait 1\nclick " + ExportRow + "/Line/Part_Upload/Button_UPLOAD\nwait 0.15\nkey LeftControl+E\nwait 10\nquit\n", server.host);
            NoException(output);
            Assert.Contains("SetState : UploadFinish", output);
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void AnUploadTooBigForTheServerIsRefused()
    {
        var server = TestEnv.StartServer(data =>
        {
            var settings = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "settings.json")));
            settings["maxUploadSize"] = 1000;
            File.WriteAllText(Path.Combine(data, "settings.json"), settings.ToJsonString());
        });
        try
        {
            string output = Run(NewData(), VideoAndText() + LogIn("editor-pass") + Export + "click " + ExportRow + "/Line/Part_Upload/Button_UPLOAD\nwait 3\ndump Canvas/DialogBox\nquit\n", server.host);
            Assert.Contains("l'export est trop gros", Dumps(output)[0]);
            // The refused upload leaves the server's content list empty.
            Assert.Equal("[]", File.ReadAllText(Path.Combine(server.data, "contents.json")));
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void AFileOfTheServersMediaBinIsDownloadedIntoTheMediaBin()
    {
        // The server's media bin gets the 3 s test clip as remote.mp4 before the server starts.
        var server = TestEnv.StartServer(data => { Directory.CreateDirectory(Path.Combine(data, "chutier")); File.Copy(PlayerJobTests.MakeVideo(3), Path.Combine(data, "chutier", "remote.mp4")); });
        try
        {
            string data = NewData();
            string output = Run(data, NewProject + LogIn("editor-pass") + "click " + FE + "/HorizontalLayout/Part2/VerticalLayout/Buttons/Button_Download\nwait 2\n" +
                "click Canvas/WindowUploadFile/Root/Window/Part2/Scroll View/Viewport/Content/Item/LineOfFileList/Button\nwait 4\nquit\n", server.host);
            NoException(output);
            // The same byte length on both sides shows that the whole file came down into the
            // project's media bin.
            Assert.Equal(new FileInfo(Path.Combine(server.data, "chutier", "remote.mp4")).Length, new FileInfo(Path.Combine(Chutier(data), "remote.mp4")).Length);
        }
        finally { server.app.StopAsync().Wait(); }
    }
}
