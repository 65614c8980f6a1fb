/*
 * Drives the editor through scripted input commands and checks its dump output, its files on disk
 * and its saved settings. Run writes the static ConfigManager settings to the settings file, then
 * starts the editor host with the script; each test makes a fresh data folder with NewData, and
 * Dispose puts the default data folder back because ConfigManager is process-wide state that every
 * test shares. Dumps splits the host output at the end-of-dump marker, so index n holds the text
 * of the n-th dump command and a last element holds what follows the final marker. ExportJobTests
 * reuses the path constants and the NewProject and NewSequence scripts.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The editor's jobs from its start, driven by input commands, with its data folder in a temp folder.</summary>
public class EditorJobTests : IDisposable
{
    /// <summary>
    /// Root of the file explorer; Files and the media bin test's tree and list paths are built on
    /// it.
    /// </summary>
    internal const string FE = "Canvas/Layout1/TopPart/HorizontalLayout/LeftPart/Content_Zone/VerticalLayout/ZoneOptions/FileExplorer";
    internal const string Files = FE + "/HorizontalLayout/Part2/VerticalLayout/FileList/Scroll View/Viewport/Content";
    internal const string Dialog = "Canvas/DialogBox/DialogBox_GenericOk(Clone)/Win";
    internal const string DialogField = Dialog + "/Middle/PartField/Field_Text/Foreground/InputField";
    /// <summary>
    /// Ends with '#' so that a test appends an item number, as in Menu + "3".
    /// </summary>
    internal const string Menu = "Canvas/ContextualMenu/Menu/ItemContextualMenu(Clone)#";
    internal const string Projects = "Canvas/WindowProjects/Root/Window";
    internal const string Row = Projects + "/Part2/Scroll View/Viewport/Content/Item/LineOfFileList";
    /// <summary>
    /// Script that creates a project titled Safety from the projects window; every later check for
    /// "Safety" depends on it.
    /// </summary>
    internal const string NewProject = "wait 2\nclick " + Projects + "/BarreNewProject/Button_NEWPROJECT\nwait 2\n" +
        "type Canvas/WindowProjectSettings/Root/Window/Middle/line_Contenu/InputField Safety\n" +
        "click Canvas/WindowProjectSettings/Root/Window/Down/buttons/Button_OK\nwait 2\n";
    /// <summary>
    /// Script that makes a sequence titled Fire drill with Ctrl+N inside an open project.
    /// </summary>
    internal const string NewSequence = "key LeftControl+N\nwait 1\ntype Canvas/WindowSequenceSettings/Root/Window/Middle/line_Titre/InputField Fire drill\n" +
        "click Canvas/WindowSequenceSettings/Root/Window/Down/buttons/Button_OK\nwait 1\n";

    /// <summary>Runs the editor with its data folder set in mimevexeditor.cfg, as WindowParametres saves it, and its GAME_HOME in it.</summary>
    internal static string Run(string data, string commands, string server = "127.0.0.1:1/none")
    {
        // The folder is made here, so NewData can hand back a path that does not exist yet.
        Directory.CreateDirectory(data);
        // A new data object drops any values an earlier test left in the static ConfigManager
        // before the fields are set and saved.
        ConfigManager.mData = new ConfigManager.data();
        ConfigManager.userDataPath = data;
        ConfigManager.userVideoExportFfmpegGopSize = 20;
        // The editor host gets these values from the saved settings file, so they are written
        // before it starts.
        ConfigManager.SaveSettingsFile();
        // GAME_HOME goes under the data folder as home, which is where the splitter test later
        // reads persistent/PlayerPrefs.txt.
        return TestEnv.RunHost("editor", server, commands, 150, home: Path.Combine(data, "home"));
    }

    /// <summary>The default data folder comes back after each test.</summary>
    public void Dispose() { ConfigManager.userDataPath = MimeVex.Settings.DataPath; ConfigManager.SaveSettingsFile(); }

    /// <summary>
    /// Unique folder name under TestEnv.Home; the folder itself is not created here.
    /// </summary>
    internal static string NewData() => Path.Combine(TestEnv.Home, "editor-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Single throws unless the data folder holds exactly one project, so this works only after one
    /// project has been made.
    /// </summary>
    internal static string Chutier(string data) => Directory.GetDirectories(Path.Combine(data, "Project")).Single() + "/Chutier";
    /// <summary>The text of the project's one saved sequence.</summary>
    internal static string SavedSequence(string data) => File.ReadAllText(Directory.GetFiles(Chutier(data), "*.seq").Single());
    /// <summary>
    /// With k dump commands that all finish there are k+1 pieces, so a test that counts fewer
    /// learns that the run ended before a later dump.
    /// </summary>
    internal static string[] Dumps(string output) => output.Split("--- end of dump");
    internal static void NoException(string output) => Assert.DoesNotContain("[Exception]", output);

    [Fact]
    public void TheEditorStartsToTheProjectsWindow()
    {
        string output = Run(NewData(), "wait 2\ndump Canvas/WindowProjects\nquit\n");
        Assert.DoesNotContain("[Error]", output);
        NoException(output);
        // The first dump is of the projects window, which shows its new-project button.
        Assert.Contains("Button_NEWPROJECT", Dumps(output)[0]);
    }

    [Fact]
    public void AProjectIsCreatedRenamedClosedOpenedAndDeleted()
    {
        string data = NewData();
        // After the project is made, item 3 of the File menu is picked before the projects window
        // is dumped.
        string output = Run(data, NewProject + "click Canvas/BareTop/MenuItemList/BarreTop_ItemMenu_Fichier\nwait 1\nclick " + Menu + "3\nwait 2\ndump Canvas/WindowProjects\nquit\n");
        NoException(output);
        // Single also asserts that the run made exactly one project folder.
        string project = Directory.GetDirectories(Path.Combine(data, "Project")).Single();
        Assert.StartsWith("MimevexProject_", Path.GetFileName(project));
        Assert.Contains("<titre>Safety</titre>", File.ReadAllText(project + "/project.cfg"));
        Assert.True(Directory.Exists(project + "/Chutier"));
        Assert.Contains("[Text \"Safety\"]", Dumps(output)[0]);

        // Second run on the same data folder: it opens the project from its row, dumps the top
        // bar, picks item 2 of the File menu, then deletes the project from its row and confirms
        // the dialog.
        output = Run(data, "wait 2\nclick " + Row + "/Button\nwait 2\ndump Canvas/BareTop\n" +
            "click Canvas/BareTop/MenuItemList/BarreTop_ItemMenu_Fichier\nwait 1\nclick " + Menu + "2\nwait 2\n" +
            "click " + Row + "/Part_Buttons/ButtonOpenFolder\nclick " + Row + "/Part_Buttons/ButtonSupp\nwait 1\ndump Canvas/DialogBox\n" +
            "click " + Dialog + "/Down/Button_OK\nwait 2\ndump Canvas/WindowProjects\nquit\n");
        NoException(output);
        var dumps = Dumps(output);
        Assert.Contains("ProjectText [Text \"Safety\"]", dumps[0]);
        Assert.Contains("Supprimer ce projet", dumps[1]);
        // After the confirm the projects window has no row left, and the folder is gone from disk.
        Assert.DoesNotContain("LineOfFileList", dumps[2]);
        Assert.False(Directory.Exists(project));
    }

    [Fact]
    public void SequencesAreCreatedSavedClonedCopiedSavedAsAndOpened()
    {
        string data = NewData();
        // Item 10 of the language dropdown gives the English language checked below; Ctrl+Shift+S
        // then saves a copy titled Fire drill 2, the copy button and Ctrl+S under the name Named
        // follow, and the final Save As runs into a name already in use.
        string output = Run(data, NewProject + "key LeftControl+N\nwait 1\n" +
            "type Canvas/WindowSequenceSettings/Root/Window/Middle/line_Titre/InputField Fire drill\n" +
            "select Canvas/WindowSequenceSettings/Root/Window/Middle/line_language/Dropdown 10\n" +
            "click Canvas/WindowSequenceSettings/Root/Window/Down/buttons/Button_OK\nwait 1\n" +
            "key LeftControl+LeftShift+S\nwait 1\ntype Canvas/WindowSequenceSettings/Root/Window/Middle/line_Titre/InputField Fire drill 2\n" +
            "click Canvas/WindowSequenceSettings/Root/Window/Down/buttons/Button_OK\nwait 1\n" +
            "click Canvas/ToolbarTimeline_OLD/Button_Copy\nwait 1\nclick " + Dialog + "/Down/Button_OK\nwait 1\n" +
            "key LeftControl+S\nwait 1\ntype " + DialogField + " Named\nclick " + Dialog + "/Down/Button_OK\nwait 1\n" +
            "click Canvas/ToolbarTimeline_OLD/Button_SaveAs\nwait 1\nclick " + Dialog + "/Down/Button_OK\nwait 1\ndump Canvas/DialogBox\n" +
            "click " + Dialog + "/Down/Button_OK\nwait 1\nquit\n");
        NoException(output);
        // The only dump is the dialog saying that a file of that name already exists.
        Assert.Contains("Un fichier de ce nom existe deja", Dumps(output)[0]);
        string chutier = Chutier(data);
        var seqs = Directory.GetFiles(chutier, "*.seq").Select(f => File.ReadAllText(f)).ToArray();
        // The run leaves three sequence files in the media bin folder.
        Assert.Equal(3, seqs.Length);
        Assert.Contains(seqs, s => s.Contains("mLanguage=\"English\" mTitre=\"Fire drill\""));
        Assert.Contains(seqs, s => s.Contains("mTitre=\"Fire drill 2\""));
        Assert.Contains("mTitre=\"Fire drill 2\"", File.ReadAllText(chutier + "/Named.seq"));

        // Removing the SequenceFile_ files leaves Named.seq for the next run, whose two clicks on
        // the list's row open a sequence; the top bar then shows Named.seq's title.
        foreach (var f in Directory.GetFiles(chutier, "SequenceFile_*.seq")) File.Delete(f);
        output = Run(data, "wait 2\nclick " + Row + "/Button\nwait 3\nclick " + Files + "/ContentFile(Clone)/LineOfFileList\nclick " + Files + "/ContentFile(Clone)/LineOfFileList\n" +
            "wait 2\ndump Canvas/BareTop\nquit\n");
        NoException(output);
        Assert.Contains("SequenceText [Text \"Fire drill 2\"]", Dumps(output)[0]);

        // Copies Named.seq with its file version lowered from 2.6 to 2.0 and its title changed,
        // then removes Named.seq so that Old.seq is the file opened next.
        File.WriteAllText(chutier + "/Old.seq", File.ReadAllText(chutier + "/Named.seq").Replace("SequenceFileVersion=\"2.6\"", "SequenceFileVersion=\"2.0\"").Replace("Fire drill 2", "Old one"));
        File.Delete(chutier + "/Named.seq");
        // Kept to prove that the Ctrl+S at the end of the next run leaves the refused file byte
        // for byte the same.
        string old = File.ReadAllText(chutier + "/Old.seq");
        output = Run(data, "wait 2\nclick " + Row + "/Button\nwait 3\nclick " + Files + "/ContentFile(Clone)/LineOfFileList\nclick " + Files + "/ContentFile(Clone)/LineOfFileList\n" +
            "wait 2\ndump Canvas/DialogBox\ndump Canvas/BareTop\nclick " + Dialog + "/Down/Button_OK\nwait 1\nkey LeftControl+S\nwait 1\nquit\n");
        // The dialog says the file is not read by this editor, and the top bar does not take the
        // file's title.
        Assert.Contains("n'est pas lu par cet editeur", Dumps(output)[0]);
        Assert.DoesNotContain("Old one", Dumps(output)[1]);
        Assert.Equal(old, File.ReadAllText(chutier + "/Old.seq"));
    }

    [Fact]
    public void TheMediaBinImportsMakesRenamesShowsAndDeletesAndKeepsItsThumbnails()
    {
        // tree and list are the explorer's folder tree panel and file list panel.
        string data = NewData(), tree = FE + "/HorizontalLayout/Part1/VerticalLayout/Tree/Scroll View/Viewport/Content", list = FE + "/HorizontalLayout/Part2/VerticalLayout";
        // Imports a 3 second clip by typing its path into the file browser; the script is run
        // twice, so the second import of the same file raises a dialog.
        string import = "click " + list + "/Buttons/Button_Importer\nwait 1\ntype Canvas/FileBrowserManager(Clone)/FileBrowser_Open/InputFieldPath " + PlayerJobTests.MakeVideo(3) + "\nwait 3\n";
        // After the import the clip is shown, a folder is made and renamed Videos from the tree's
        // context menu, item 3 of the file's context menu is picked, the list switches to
        // thumbnails and F5 refreshes it.
        string output = Run(data, NewProject + import + import + "dump Canvas/DialogBox\nclick " + Dialog + "/Down/Button_OK\n" +
            "click " + Files + "/ContentFile(Clone)/LineOfFileList\nwait 2\ndump " + FE + "/HorizontalLayout/Part3\ndump Canvas/Layout1/TopPart/HorizontalLayout/RightPart/Content_Screen/VisuChutier\n" +
            "click " + FE + "/HorizontalLayout/Part1/VerticalLayout/ZoneButton/Button_NouveauDossier\nwait 2\n" +
            "rightclick " + tree + "/ContentFilename(Clone)#2/LineOfTree 300 400\nwait 1\nclick " + Menu + "2 310 390\nwait 1\ntype " + DialogField + " Videos\nclick " + Dialog + "/Down/Button_OK\nwait 2\n" +
            "dump " + tree + "\nrightclick " + Files + "/ContentFile(Clone)/LineOfFileList 300 400\nwait 1\nclick " + Menu + "3 310 350\nwait 1\n" +
            "click " + list + "/FileList/Barre/Button_display_vignetes\nwait 2\nkey F5\nwait 2\ndump " + list + "/FileList\nquit\n");
        NoException(output);
        var dumps = Dumps(output);
        // dumps[0] is the dialog for the repeated import; dumps[1] and dumps[2] show the clip's 3
        // seconds in the details panel and in the preview.
        Assert.Contains("il n'est pas importe", dumps[0]);
        Assert.Contains("[Text \"3.00 Sec\"]", dumps[1]);
        Assert.Contains("DurationText [Text \"00:03\"]", dumps[2]);
        Assert.Contains("[Text \"Videos\"]", dumps[3]);
        Assert.Contains("ItemOfVigneteList", dumps[4]);
        // This log line appears in the first run, while the clip's thumbnail does not exist yet.
        Assert.Contains("Thumb n'existe pas", output);
        string chutier = Chutier(data);
        Assert.True(Directory.Exists(chutier + "/Videos"));
        // The media features cache beside the media bin folder holds a Video record for the clip.
        Assert.Contains("clip3.mp4;Video;", File.ReadAllText(chutier + "/../CacheMediaFeature.cmf"));

        // Second run deletes the clip through item 1 of its context menu and the confirm dialog;
        // the missing-thumbnail line no longer appears, so the thumbnail was kept from the first
        // run.
        output = Run(data, "wait 2\nclick " + Row + "/Button\nwait 3\nrightclick " + Files + "/ContentFile(Clone)/LineOfFileList 300 400\nwait 1\nclick " + Menu + "1 310 390\nwait 1\n" +
            "click " + Dialog + "/Down/Button_OK\nwait 2\nquit\n");
        NoException(output);
        Assert.DoesNotContain("Thumb n'existe pas", output);
        Assert.False(File.Exists(chutier + "/clip3.mp4"));
    }

    [Fact]
    public void TheSettingsSetTheDataFolderTheGopAndTheLanguage()
    {
        // other is a second data folder, made before its path is typed into the settings window.
        string data = NewData(), other = NewData(), p = "Canvas/WindowParametres/Root/Window/";
        Directory.CreateDirectory(other);
        // Cancels the projects window, opens the settings with Ctrl+T, picks language 1, sets the
        // data folder to other and the GOP size to 30, and confirms the save dialog.
        string output = Run(data, "wait 2\nclick " + Projects + "/BarreDown/Button_CANCEL\nkey LeftControl+T\nwait 1\nselect " + p + "Middle/line_language/Dropdown 1\nwait 1\n" +
            "dump Canvas/Layout1/TopPart/HorizontalLayout/LeftPart/Content_Zone/Onglets/Chutier/Content_Parametres\n" +
            "type " + p + "Middle/line_DataPath/InputField " + other + "\ntype " + p + "Middle/line_GOP/InputField 30\nclick " + p + "Down/buttons/Button_Valider\nwait 1\n" +
            "dump Canvas/DialogBox\nclick " + Dialog + "/Down/Button_OK\nwait 2\ndump Canvas/BareTop\n");
        NoException(output);
        var dumps = Dumps(output);
        Assert.Contains("[Text \"Editor version: ", dumps[0]);
        Assert.Contains("Dropdown_Skin [Dropdown 0 \"Default\"", dumps[0]);
        Assert.Contains("Save these settings?", dumps[1]);
        // Three pieces mean only two dumps finished: after the save is confirmed the top bar dump
        // never completes in the output.
        Assert.Equal(3, dumps.Length);
        // The settings file is read under the default data path, where Run writes it, and now
        // holds the typed folder and 30.
        string cfg = File.ReadAllText(MimeVex.Settings.DataPath + "/mimevexeditor.cfg");
        Assert.Contains("<userDataPath>" + other + "</userDataPath>", cfg);
        Assert.Contains("<userVideoExportFfmpegGopSize>30</userVideoExportFfmpegGopSize>", cfg);
    }

    [Fact]
    public void TheTopMenusOpenAndReachTheirHandlersAndTheLanguageSwitches()
    {
        // Prefix to which each step appends the name of a top menu.
        string bar = "click Canvas/BareTop/MenuItemList/BarreTop_ItemMenu_";
        string output = Run(NewData(), "wait 2\nclick " + Projects + "/BarreDown/Button_CANCEL\nwait 1\n" +
            bar + "Fichier\nwait 1\ndump Canvas/ContextualMenu\nclick " + Menu + "8\nwait 1\ndump Canvas/WindowParametres\n" +
            "select Canvas/WindowParametres/Root/Window/Middle/line_language/Dropdown 1\nclick Canvas/WindowParametres/Root/Window/Down/buttons/Button_Close\nwait 1\n" +
            bar + "Edition\nwait 1\ndump Canvas/ContextualMenu\nclick " + Menu + "1\nwait 1\n" +
            bar + "Affichage\nwait 1\ndump Canvas/ContextualMenu\nclick " + Menu + "2\nwait 1\ndump Canvas/Layout2\n" +
            bar + "Aide\nwait 1\ndump Canvas/ContextualMenu\nclick " + Menu + "3\nwait 1\ndump Canvas/WindowAbout\nquit\n");
        NoException(output);
        var dumps = Dumps(output);
        // dumps[0] is the File menu, still in French; its item 8 opens the settings window that
        // dumps[1] shows.
        Assert.Contains("[Text \"Quitter\"]", dumps[0]);
        Assert.Contains("line_DataPath", dumps[1]);
        // The language switched to English in the settings window.
        Assert.Contains("[Text \"Redo\"]", dumps[2]);
        Assert.Contains("[Text \"Layout 2\"]", dumps[3]);
        Assert.Contains("Content_Screen", dumps[4]);
        Assert.Contains("[Text \"About\"]", dumps[5]);
        Assert.Contains("Root", dumps[6]);
        // Item 1 of the Edition menu reached its handler, as this log line shows.
        Assert.Contains("Done Action: Annuler", output);
    }

    [Fact]
    public void ASplitterDraggedAndTheLayoutChosenComeBackAtTheNextStart()
    {
        string data = NewData();
        // Single fails unless the prefs file has exactly one line for the left part's key.
        string leftPart() => File.ReadAllLines(Path.Combine(data, "home", "persistent", "PlayerPrefs.txt")).Single(l => l.StartsWith("Layout1_LeftPart\t"));
        NoException(Run(data, "wait 2\nclick " + Projects + "/BarreDown/Button_CANCEL\nwait 1\ndrag Canvas/Layout1/TopPart/HorizontalLayout/Hand 900 360\nwait 1\n" +
            "click Canvas/BareTop/MenuItemList/BarreTop_ItemMenu_Affichage\nwait 1\nclick " + Menu + "2\nwait 1\nquit\n"));
        // The splitter's row starts at x 640 on the placeholders' screen: the left part is 260 wide.
        Assert.Equal("Layout1_LeftPart\t260", leftPart());
        // The start reads them back, shows the second layout, and saves the size again as it shows the layout.
        string output = Run(data, "wait 2\nclick " + Projects + "/BarreDown/Button_CANCEL\nwait 1\ndump Canvas/Layout2\ndump Canvas/Layout1\nquit\n");
        NoException(output);
        // After the restart the second layout holds the screen content and the first one does not.
        Assert.Contains("Content_Screen", Dumps(output)[0]);
        Assert.DoesNotContain("Content_Screen", Dumps(output)[1]);
        Assert.Equal("Layout1_LeftPart\t260", leftPart());
    }

    [Fact]
    public void AToolbarButtonsTooltipShowsWhileThePointerRestsOnIt()
    {
        // Each hover waits 0.5 s before the tooltip layer is dumped.
        string output = Run(NewData(), "wait 2\nclick " + Projects + "/BarreDown/Button_CANCEL\nhover Canvas/ToolbarTop/Button_Text\nwait 0.5\ndump Canvas/Tooltips\n" +
            "hover Canvas/BareTop\nwait 0.5\ndump Canvas/Tooltips\nquit\n");
        NoException(output);
        Assert.Contains("[Text \"Ajouter un texte\"]", Dumps(output)[0]);
        // Once the pointer has moved to the top bar, the tooltip layer holds no text element.
        Assert.DoesNotContain("Text", Dumps(output)[1]);
    }

    [Fact]
    public void HelpAndTheLogsFolderOpenAndQuitAsksFirst()
    {
        string data = NewData();
        // Clicks the help button and item 2 of the Aide menu, then cancels the dialog from the
        // close button and confirms the one raised by Ctrl+Q.
        string output = Run(data, "wait 2\nclick " + Projects + "/BarreDown/Button_CANCEL\nclick Canvas/BareTop/bt_help\n" +
            "click Canvas/BareTop/MenuItemList/BarreTop_ItemMenu_Aide\nwait 1\nclick " + Menu + "2\nwait 1\n" +
            "click Canvas/BareTop/bt_close\nwait 1\ndump Canvas/DialogBox\nclick " + Dialog + "/Down/Button_CANCEL\nwait 1\n" +
            "key LeftControl+Q\nwait 1\nclick " + Dialog + "/Down/Button_OK\nwait 2\ndump Canvas/BareTop\n");
        NoException(output);
        var dumps = Dumps(output);
        Assert.Contains("Quitter l'editeur ?", dumps[0]);
        // Only the first dump finished: the confirmed quit ended the run before the top bar dump.
        Assert.Equal(2, dumps.Length);
        Assert.Contains("OpenURL " + MimeVex.Settings.UrlForHelpEditeur, output);
        Assert.Contains("Done Action: OpenLogsFolder", output);
        // The run's log file, under the settings' data folder, holds its lines.
        string log = Directory.GetFiles(MimeVex.Settings.DataPath + "/Logs", "LogCustomMimevexEditeur_*.txt")
            .Select(File.ReadAllText).Single(t => t.Contains("LogCustom create on " + data));
        // In the log file the action line carries the Log tag.
        Assert.Contains("[Log]", log.Split('\n').Single(l => l.EndsWith("Done Action: OpenLogsFolder")));
    }

    [Fact]
    public void ProjectCfgRoundTripsAndABadOneKeepsTheDefaults()
    {
        string dir = NewData();
        Directory.CreateDirectory(dir);
        // Builds a project in a folder of its own and saves its project.cfg; reading it back gives
        // the title, the tick count and the media bin path below that folder.
        var prj = new DaldeVio.ProjectItem { path = dir, titre = "Safety", lastUsedDateTicks = 42 };
        prj.SaveSettingsFile();
        var back = new DaldeVio.ProjectItem(dir);
        Assert.Equal(("Safety", 42L, dir + "/Chutier"), (back.titre, back.lastUsedDateTicks, back.GetChutierPath()));

        // A truncated XML file, for which the load keeps an empty title and zero ticks.
        File.WriteAllText(dir + "/project.cfg", "<ProjectItem><titre>");
        // The language and the dialog box are set up under Canvas first, because the failing
        // load's trace is looked for in the Canvas dump below.
        Localisation.ReadLanguage();
        DialogBox.Init(UnityEngine.GameObject.Find("Canvas"), 100);
        var bad = new DaldeVio.ProjectItem(dir);
        Assert.Equal((string.Empty, 0L), (bad.titre, bad.lastUsedDateTicks));
        // Another test may have put a DialogBox under the Canvas before this one.
        Assert.Contains("LoadSettingsFile", UnityEngine.Loop.Dump("Canvas"));
    }

    [Fact]
    public void ConfigManagerReadsItsFileAndRewritesABadOne()
    {
        // The saved settings are copied to a file of their own, which later writes to the live
        // settings file do not change.
        string file = Path.Combine(TestEnv.Home, "cfg-" + Guid.NewGuid().ToString("N") + ".cfg");
        ConfigManager.mData = new ConfigManager.data();
        ConfigManager.userDataPath = "/data/one";
        ConfigManager.userVideoExportFfmpegGopSize = 12;
        ConfigManager.SaveSettingsFile();
        File.Copy(MimeVex.Settings.DataPath + "/mimevexeditor.cfg", file);
        ConfigManager.userDataPath = "/data/two";
        // Loading restores /data/one and 12, replacing the /data/two set just before.
        ConfigManager.LoadSettingsFile(file);
        Assert.Equal(("/data/one", 12), (ConfigManager.userDataPath, ConfigManager.userVideoExportFfmpegGopSize));
        // The projects path follows the loaded data folder with /Project added.
        Assert.Equal("/data/one/Project", MimeVex.Settings.ProjectsPath);

        // For text that is not XML, the value set in memory stays and the live settings file is
        // rewritten with it.
        File.WriteAllText(file, "not xml");
        ConfigManager.userDataPath = "/data/three";
        ConfigManager.LoadSettingsFile(file);
        Assert.Equal("/data/three", ConfigManager.userDataPath);
        Assert.Contains("<userDataPath>/data/three</userDataPath>", File.ReadAllText(MimeVex.Settings.DataPath + "/mimevexeditor.cfg"));
    }

    [Fact]
    public void TheMediaFeaturesCacheKeepsItsRecordsAndDropsTheBadOnes()
    {
        string dir = NewData();
        Directory.CreateDirectory(dir);
        // The media files are real, so their write times can be compared with the cache later.
        string video = dir + "/a.mp4", image = dir + "/b.png", cmf = dir + "/CacheMediaFeature.cmf";
        File.WriteAllText(video, "v");
        File.WriteAllText(image, "i");
        DaldeVio.nsFileExplorer.CacheMediaFeaturesManager.LoadDatas(cmf);
        DaldeVio.nsFileExplorer.CacheMediaFeaturesManager.AddMediaVideo(video, 160, 90, 3000, true, false);
        DaldeVio.nsFileExplorer.CacheMediaFeaturesManager.AddMediaImage(image, 64, 32);
        DaldeVio.nsFileExplorer.CacheMediaFeaturesManager.SaveDatas(cmf);
        // Appends two more records, a Sequence one and a shorter Video one, both for files that do
        // not exist.
        File.AppendAllText(cmf, "\n" + dir + "/c.seq;Sequence;0\n" + dir + "/d.mp4;Video;1;2");

        DaldeVio.nsFileExplorer.CacheMediaFeaturesManager.LoadDatas(cmf);
        Assert.True(DaldeVio.nsFileExplorer.CacheMediaFeaturesManager.GetMediaFeatureVideo(video, out int w, out int h, out float d, out bool v, out bool a));
        Assert.Equal((160, 90, 3000f, true, false), (w, h, d, v, a));
        Assert.True(DaldeVio.nsFileExplorer.CacheMediaFeaturesManager.GetMediaFeatureImage(image, out w, out h));
        Assert.Equal((64, 32), (w, h));
        // The reload left the file with only the two saved records, so the appended ones were
        // dropped.
        Assert.Equal(2, File.ReadAllLines(cmf).Length);
        Assert.True(DaldeVio.nsFileExplorer.CacheMediaFeaturesManager.HasMediaWithSameDate(video));
        // Moving the video's write time one hour ahead makes it differ from the date in the cache.
        File.SetLastWriteTime(video, DateTime.Now.AddHours(1));
        Assert.False(DaldeVio.nsFileExplorer.CacheMediaFeaturesManager.HasMediaWithSameDate(video));
    }
}
