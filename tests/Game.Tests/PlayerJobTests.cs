/*
 * Builds player content in-process: a test-pattern video from ffmpeg and a desc.fvo byte stream
 * written by the same managers the editor saves with. It seeds both into the server's data folder,
 * then runs the built host in player mode with a command script. Assertions read the printed
 * dumps, split on the end-of-dump marker, and the answers file the server keeps under reponses.
 * Fvo fills and empties InteractionsManager's static list, and the label test uses TagsManager's,
 * and the assembly's disabled test parallelisation keeps that shared state from overlapping. Every
 * PlayerJobTests test stops its server in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MimeVex;
using Xunit;

/// <summary>The player's jobs from its start, against the server stand-in.</summary>
public class PlayerJobTests
{
    /// <summary>
    /// Fills both login fields and presses Enter; Answers later reads the file named after the
    /// username typed here.
    /// </summary>
    const string Login = "type Canvas/WindowLogin/Root/Image/InputFieldUsername learner\n" +
                         "type Canvas/WindowLogin/Root/Image/InputFieldPassword learner-pass\n" +
                         "click Canvas/WindowLogin/Root/Image/ButtonEnter\n";
    /// <summary>
    /// The first menu entry, named after the contenu_1 code that contents.json lists; every content
    /// test clicks its ItemImage.
    /// </summary>
    const string Item = "Canvas/WindowsMenuPrincipal/Root/Scroll View/Viewport/Content/ContentLayout/ItemMenu_contenu_1";
    const string ItemImage = Item + "/HorizontalLayout/Left_Media/HorizontalLayout/Left_Image/ImageVideo/Image";
    const string Play = "Canvas/VisuSequence/Root/Image/VideoReader/customTransport/ButtonPlay";

    /// <summary>
    /// TestEnv.Home lasts the whole run, so a clip of a given length is rendered once and reused.
    /// Otherwise ffmpeg's lavfi testsrc renders seconds × 10 frames at 160x90, and a non-zero exit
    /// fails the test. ffmpeg must be on the PATH.
    /// </summary>
    internal static string MakeVideo(int seconds)
    {
        string path = Path.Combine(TestEnv.Home, "clip" + seconds + ".mp4");
        if (File.Exists(path)) return path;
        var p = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y -f lavfi -i testsrc=duration=" + seconds + ":size=160x90:rate=10 -pix_fmt yuv420p \"" + path + "\"") { UseShellExecute = false });
        p.WaitForExit();
        Assert.Equal(0, p.ExitCode);
        return path;
    }

    /// <summary>desc.fvo of the given interactions, in the order of SequenceManager.ExportFilePourLecteur (which needs the editor's timeline only for the last block, empty here).</summary>
    static byte[] Fvo(params Interaction[] interactions)
    {
        // The list is static and shared: it is cleared before filling to drop earlier entries, and
        // cleared again after writing so later tests find it empty.
        InteractionsManager.mInteractionList.Clear();
        InteractionsManager.mInteractionList.AddRange(interactions);
        var ms = new MemoryStream();
        DaldeVio.SequenceManager.WriteString(ms, Settings.EDITOR_VERSION);
        DaldeVio.SequenceManager.WriteFloat(ms, Settings.EDITOR_SEQUENCE_FILE_VERSION);
        CategoriesManager.WriteSequence(ms);
        SkinManager.WriteSequence(ms);
        TagsManager.WriteSequence(ms);
        TextZoneClipManager.WriteSequence(ms);
        ShapeManager.WriteSequence(ms);
        MarkerManager.WriteSequence(ms);
        InteractionsManager.WriteSequence(ms);
        DaldeVio.SequenceManager.WriteInt(ms, 0);
        InteractionsManager.mInteractionList.Clear();
        return ms.ToArray();
    }

    /// <summary>The server stand-in holding contenu_1 with the video and the fvo.</summary>
    static (Microsoft.AspNetCore.Builder.WebApplication app, string host, string data) Server(string video, byte[] fvo, string texte = "Demo") => TestEnv.StartServer(data =>
    {
        // One content, contenu_1, localised in French; texte becomes its title, which lets the
        // semicolon test put in Demo; part 1.
        File.WriteAllText(Path.Combine(data, "contents.json"),
            "[{\"id\":1,\"code\":\"contenu_1\",\"titre\":\"Demo\",\"token\":\"t1\",\"date_maj\":\"2026-12-01 10:00:00\",\"localisations\":{\"French\":{\"texte\":\"" + texte + "\"}}}]");
        // The video and desc.fvo go under mimevexdata/contenu_1/French; when fvo is null only the
        // video exists, which is what the download tests use.
        string dir = Path.Combine(data, "mimevexdata", "contenu_1", "French");
        Directory.CreateDirectory(dir);
        File.Copy(video, Path.Combine(dir, "video.mp4"));
        if (fvo != null) File.WriteAllBytes(Path.Combine(dir, "desc.fvo"), fvo);
    });

    /// <summary>
    /// Runs once, before the class's first test: player mode is set before the managers' Init
    /// calls, and Fvo and the tag test use these managers afterwards.
    /// </summary>
    static PlayerJobTests()
    {
        MainLogicBase.SetMode(MainLogicBase.eMode.Player);
        TagsManager.Init();
        InteractionsManager.Init();
        TextZoneClipManager.Init();
        ShapeManager.Init();
    }

    static string Answers(string data) => File.ReadAllText(Path.Combine(data, "reponses", "learner.json"));

    [Fact]
    public void ASautJumpsOverAPauseAndALateStandAlonePauseLetsPlayGoOn()
    {
        // With the jump at 500 aiming at 00:03 and pauses at 1500 and 4000, the test expects the
        // first pause to fall inside the jumped span and the second after it.
        var saut = new Interaction_Saut(500f, null) { mMarqueurDest = "00:03" };
        var skipped = new Interaction_Pause(1500f, null);
        var late = new Interaction_Pause(4000f, null);
        var server = Server(MakeVideo(6), Fvo(saut, skipped, late));
        try
        {
            // Waits for start-up, logs in and clicks the item image twice with a wait between the
            // clicks, then presses Play after a long wait for the late pause.
            string output = TestEnv.RunHost("player", server.host,
                "wait 4\n" + Login + "wait 3\nclick " + ItemImage + "\nwait 3\nclick " + ItemImage + "\n" +
                "wait 6\nclick " + Play + "\nwait 4\nquit\n");
            string answers = Answers(server.data);
            Assert.Contains("\"code\":\"" + saut.mID + "\"", answers);
            Assert.Contains("\"code\":\"" + late.mID + "\"", answers);
            Assert.DoesNotContain(skipped.mID, answers);
            Assert.Contains("\"nombreTermine\":1", answers);
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void ALabelTagAtTheVideosStartLaunchesItself()
    {
        var tag = new Tag(eTagType.Label, new UnityEngine.Vector3(0.5f, 0.5f, 0), 0f, null) { mLabel = "Start", mAutoLaunchContent = true };
        // Fvo runs while Server's arguments are evaluated, so the tag must be in
        // TagsManager.mTagList before that call; it is cleared straight after so it stays out of
        // later fvo files.
        TagsManager.mTagList.Add(tag);
        var server = Server(MakeVideo(2), Fvo());
        TagsManager.mTagList.Clear();
        try
        {
            TestEnv.RunHost("player", server.host, "wait 4\n" + Login + "wait 3\nclick " + ItemImage + "\nwait 3\nclick " + ItemImage + "\nwait 5\nquit\n");
            // The tag must appear in the answers with no click on it.
            Assert.Contains("\"code\":\"" + tag.mId + "\"", Answers(server.data));
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void AnswersThatTheServerFailsToKeepAreSentAgainAtTheNextStart()
    {
        var pause = new Interaction_Pause(500f, null);
        var server = Server(MakeVideo(2), Fvo(pause));
        try
        {
            // A file where the server keeps its answers' folder makes it fail them.
            string home = Path.Combine(TestEnv.Home, "host-" + Guid.NewGuid().ToString("N")), reponses = Path.Combine(server.data, "reponses");
            File.WriteAllText(reponses, "");
            TestEnv.RunHost("player", server.host, "wait 4\n" + Login + "wait 3\nclick " + ItemImage + "\nwait 3\nclick " + ItemImage + "\n" +
                "wait 3\nclick " + Play + "\nwait 4\nquit\n", home: home);
            File.Delete(reponses);
            // The second run shares the first run's home and only logs in; its answer reaches the
            // server only now, once the blocking file is gone.
            TestEnv.RunHost("player", server.host, "wait 4\n" + Login + "wait 3\nquit\n", home: home);
            Assert.Contains("\"code\":\"" + pause.mID + "\"", Answers(server.data));
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void TheCiblesQuestionOpensIsAnsweredAndCloses()
    {
        var cibles = new Interaction_Cibles(500f, null) { mQuestionString = "Place the cat" };
        // Fixed ids z1 and c1 are set, the zone gets a three-point outline and the target is
        // linked to it; mTitresList[0] is indexed directly, so the new interaction must already
        // hold one title.
        var zone = cibles.AddZone();
        zone.id = "z1";
        zone.homPointsList.AddRange(new[] { new UnityEngine.Vector2(0.1f, 0.1f), new UnityEngine.Vector2(0.1f, 0.5f), new UnityEngine.Vector2(0.5f, 0.5f) });
        var cible = cibles.AddCible();
        cible.id = "c1";
        cible.label = "Cat";
        cible.mAssociatedZonesList.Add(zone);
        cibles.mTitresList[0].text = "Animals";
        cibles.mTitresList[0].fontName = "Arial";
        var server = Server(MakeVideo(3), Fvo(cibles));
        try
        {
            string question = "Canvas/VisuSequence/Root/Image/VideoReader/VideoBackground/VideoBackgroundGoodSize/Video/RootQuestions/QuestionCibles(Clone)";
            // dumps[0] is taken while the question shows, and dumps[1] after Button_Check and then
            // Button_Continuer, when the check button must be gone.
            string output = TestEnv.RunHost("player", server.host,
                "wait 4\n" + Login + "wait 3\nclick " + ItemImage + "\nwait 3\nclick " + ItemImage + "\n" +
                "wait 2\ndump " + question + "\nclick " + question + "/Button_Check\nwait 1\nclick " + question + "/Button_Continuer\n" +
                "wait 1\ndump " + question + "\nwait 3\nquit\n");
            Assert.DoesNotContain("Exception", output);
            var dumps = output.Split("--- end of dump");
            Assert.Contains("[Text \"Place the cat\"]", dumps[0]);
            Assert.DoesNotContain("Button_Check", dumps[1]);
            string answers = Answers(server.data);
            Assert.Contains("\"code\":\"" + cibles.mID + "\",\"libelle\":\"Place the cat\"", answers);
            Assert.Contains("\"type\":\"Cibles\"", answers);
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void AGuestLogsInToTheMenu()
    {
        var server = TestEnv.StartServer();
        try
        {
            // RunHost returns stderr as well as stdout, so the StreamingAssets check covers both
            // streams.
            string output = TestEnv.RunHost("player", server.host,
                "wait 4\nclick Canvas/WindowLogin/Root/Image/ButtonGuest\nwait 2\ndump Canvas/WindowBarre\ndump Canvas/WindowsMenuPrincipal\nquit\n", args: "--player-mode RegisteredUserOrGuest");
            var dumps = output.Split("--- end of dump");
            Assert.Contains("Button_Logout", dumps[0]);
            Assert.Contains("Bibliotheque", dumps[1]);
            Assert.DoesNotContain("StreamingAssets", output);
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void ADownloadedContentStaysOnEscapeAndIsDeletedOnReturn()
    {
        var server = Server(MakeVideo(3), null);
        try
        {
            // dumps[0], after one click, shows the download at 100%. Escape dismisses the first
            // Delete, so dumps[1] has no confirmation; the second Delete shows it in dumps[2], and
            // Return confirms, so dumps[3] shows the item back at 0% with the A telecharger text.
            string output = TestEnv.RunHost("player", server.host,
                "wait 4\n" + Login + "wait 3\nclick " + ItemImage + "\nwait 3\ndump " + Item + "\nclick " + Item + "/HorizontalLayout/Right_Trash/ButtonDelete\nwait 1\n" +
                "key Escape\nwait 1\ndump Canvas/DialogBox\nclick " + Item + "/HorizontalLayout/Right_Trash/ButtonDelete\nwait 1\ndump Canvas/DialogBox\nkey Return\nwait 1\ndump " + Item + "\nquit\n");
            var dumps = output.Split("--- end of dump");
            Assert.Contains("[Text \"100%\"]", dumps[0]);
            Assert.DoesNotContain("Supprimer", dumps[1]);
            Assert.Contains("[Text \"Supprimer cet element ?\"]", dumps[2]);
            Assert.Contains("[Text \"A telecharger\"]", dumps[3]);
            Assert.Contains("[Text \"0%\"]", dumps[3]);
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void ADownloadedContentWithASemicolonInItsTitleIsStillDownloadedAtTheNextStart()
    {
        var server = Server(MakeVideo(3), null, "Demo; part 1");
        try
        {
            // Both runs share this fixed home; the second only logs in and dumps, so the 100% it
            // shows comes from what the first run left there.
            string home = Path.Combine(TestEnv.Home, "host-semicolon");
            TestEnv.RunHost("player", server.host, "wait 4\n" + Login + "wait 3\nclick " + ItemImage + "\nwait 3\nquit\n", home: home);
            string output = TestEnv.RunHost("player", server.host, "wait 4\n" + Login + "wait 3\ndump " + Item + "\nquit\n", home: home);
            Assert.Contains("[Text \"Demo; part 1\"]", output);
            Assert.Contains("[Text \"100%\"]", output);
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void TheDebugWindowAndTheRequestsPanelOpenAndClose()
    {
        var server = TestEnv.StartServer();
        try
        {
            // Each helper runs twice and toggles: the first debug dump must show CadreOther and
            // the second must not. requests presses Ctrl+1 and prints the IMGUI output with gui.
            string debug = "click Canvas/WindowBarre/Root/HorizontalLayer/Right/Button_Debug\nwait 1\ndump Canvas/WindowDebug\n", requests = "key LeftControl+Alpha1\nwait 0.5\ngui\n";
            string output = TestEnv.RunHost("player", server.host, "wait 4\n" + debug + debug + requests + requests + "quit\n");
            var dumps = output.Split("--- end of dump");
            Assert.Contains("CadreOther", dumps[0]);
            Assert.DoesNotContain("CadreOther", dumps[1]);
            // Ctrl+1 shows the IMGUI panel of the requests made, and hides it again.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(dumps[2], "\\[GUI \"REQUEST\"\\]"));
            Assert.Contains("[GUI \"0 ---------------------------------------\"]", dumps[2]);
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void AServerSavedInTheSettingsIsKeptAtTheNextStart()
    {
        var server = TestEnv.StartServer();
        try
        {
            string home = Path.Combine(TestEnv.Home, "host-settings");
            // Both runs get the same unreachable address on the command line; the first saves the
            // real host in the settings window, and the second still logs in, so the saved value
            // has to win over --server.
            string first = TestEnv.RunHost("player", "127.0.0.1:1/none", "wait 3\nclick Canvas/WindowBarre/Root/HorizontalLayer/Right/Button_Settings\nwait 1\n" +
                "type Canvas/WindowSettings/Root/Image/InputFieldIPServer " + server.host + "\nclick Canvas/WindowSettings/Root/Image/Buttons/ButtonApply\nwait 1\ndump Canvas\nquit\n", home: home);
            string second = TestEnv.RunHost("player", "127.0.0.1:1/none", "wait 4\n" + Login + "wait 3\ndump Canvas/WindowBarre\nquit\n", home: home);
            // LastIndexOf finds the final WindowBarre dump, taken after the login.
            Assert.Contains("Button_Logout", second.Substring(second.LastIndexOf("WindowBarre")));
        }
        finally { server.app.StopAsync().Wait(); }
    }
}

/// <summary>The answer records that the player sends, and the cache index that its requests keep.</summary>
public class AnswerAndCacheTests
{
    static AnswerAndCacheTests()
    {
        MainLogicBase.SetMode(MainLogicBase.eMode.Player);
        TagsManager.Init();
        InteractionsManager.Init();
    }

    /// <summary>
    /// Wraps the question in a fresh Contenu for contenu_1 in French and returns the first entry of
    /// mQuestionsList, the one just added.
    /// </summary>
    static AldaRix.UsersResponsesSystem.Question Record(QuestionBase q)
    {
        var c = new AldaRix.UsersResponsesSystem.Contenu("contenu_1", UnityEngine.SystemLanguage.French);
        c.AddQuestion(q, false);
        return c.mQuestionsList[0];
    }

    [Fact]
    public void PauseSautAndTagAnswersCarryTheirCodeLabelAndType()
    {
        var pause = new Interaction_Pause(1000f, null);
        // UpdateQuestionByTag is called on each item before its mQuestion is read in the loop
        // below.
        pause.UpdateQuestionByTag();
        var saut = new Interaction_Saut(2000f, null) { mMarqueurDest = "00:05" };
        saut.UpdateQuestionByTag();
        var tag = new Tag(eTagType.QuestionChoixSimple, new UnityEngine.Vector3(0.5f, 0.5f, 0), 3000f, null) { mIntro = "Which?", mStatements = "Right\nWrong" };
        tag.UpdateQuestionByTag();

        // Expected types are Pause, Jump and Quizz; the tag's label is its mIntro, while the
        // interactions' labels come from GetQuestionString.
        foreach (var (q, id, label, type) in new[] { (pause.mQuestion, pause.mID, pause.GetQuestionString(), "Pause"), (saut.mQuestion, saut.mID, saut.GetQuestionString(), "Jump"), (tag.mQuestion, tag.mId, "Which?", "Quizz") })
        {
            var r = Record(q);
            Assert.Equal((id, label, type), (r.id, r.libelle, r.type));
        }
        // Each line of mStatements gives one response id; sorting makes the check independent of
        // response order.
        Assert.Equal(new[] { "Right", "Wrong" }, Record(tag.mQuestion).mResponses.Select(x => x.id).OrderBy(x => x));
    }

    [Fact]
    public void TheCacheIndexIsSavedAndReadBack()
    {
        CacheSystem.Cache.Init();
        // A fresh URL makes this a new entry on every run; the u8 literal supplies the payload as
        // UTF-8 bytes.
        CacheSystem.Cache.AddItem("http://127.0.0.1/item-" + Guid.NewGuid().ToString("N"), "payload"u8.ToArray());
        CacheSystem.Cache.SaveItemsData();
        using var reader = new StreamReader(CacheSystem.Cache.CacheFullPath + "items_data.xml");
        var list = (CacheSystem.CacheItemList)new System.Xml.Serialization.XmlSerializer(typeof(CacheSystem.CacheItemList)).Deserialize(reader);
        // The index read back must hold as many items as the cache reports, and the last item,
        // expected to be the one just added, must point to a file holding the payload.
        Assert.Equal(CacheSystem.Cache.GetItemsCount(), list.CacheItems.Count);
        Assert.Equal("payload", File.ReadAllText(CacheSystem.Cache.CacheFullPath + list.CacheItems[^1].Filename));
    }
}
