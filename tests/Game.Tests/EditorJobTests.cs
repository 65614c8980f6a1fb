using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The editor's jobs from its start, driven by input commands, with its data folder in a temp folder.</summary>
public class EditorJobTests
{
    internal const string FE = "Canvas/Layout1/TopPart/HorizontalLayout/LeftPart/Content_Zone/VerticalLayout/ZoneOptions/FileExplorer";
    internal const string Files = FE + "/HorizontalLayout/Part2/VerticalLayout/FileList/Scroll View/Viewport/Content";
    internal const string Dialog = "Canvas/DialogBox/DialogBox_GenericOk(Clone)/Win";
    internal const string DialogField = Dialog + "/Middle/PartField/Field_Text/Foreground/InputField";
    internal const string Menu = "Canvas/ContextualMenu/Menu/ItemContextualMenu(Clone)#";
    internal const string Projects = "Canvas/WindowProjects/Root/Window";
    internal const string Row = Projects + "/Part2/Scroll View/Viewport/Content/Item/LineOfFileList";
    internal const string NewProject = "wait 2\nclick " + Projects + "/BarreNewProject/Button_NEWPROJECT\nwait 2\n" +
        "type Canvas/WindowProjectSettings/Root/Window/Middle/line_Contenu/InputField Safety\n" +
        "click Canvas/WindowProjectSettings/Root/Window/Down/buttons/Button_OK\nwait 2\n";
    internal const string NewSequence = "key LeftControl+N\nwait 1\ntype Canvas/WindowSequenceSettings/Root/Window/Middle/line_Titre/InputField Fire drill\n" +
        "click Canvas/WindowSequenceSettings/Root/Window/Down/buttons/Button_OK\nwait 1\n";

    /// <summary>Runs the editor with its data folder set in mimevexeditor.cfg, as WindowParametres saves it; the default comes back after.</summary>
    internal static string Run(string data, string commands, string args = "")
    {
        Directory.CreateDirectory(data);
        ConfigManager.mData = new ConfigManager.data();
        ConfigManager.userDataPath = data;
        ConfigManager.SaveSettingsFile();
        try { return TestEnv.RunHost("editor", "127.0.0.1:1/none", commands, 90, args: args); }
        finally { ConfigManager.userDataPath = MimeVex.Settings.DataPath; ConfigManager.SaveSettingsFile(); }
    }

    internal static string NewData() => Path.Combine(TestEnv.Home, "editor-" + Guid.NewGuid().ToString("N"));
    internal static string Chutier(string data) => Directory.GetDirectories(Path.Combine(data, "Project")).Single() + "/Chutier";
    static string[] Dumps(string output) => output.Split("--- end of dump");
    static void NoException(string output) => Assert.DoesNotContain("[Exception]", output);

    [Fact]
    public void TheEditorStartsToTheProjectsWindow()
    {
        string output = Run(NewData(), "wait 2\ndump Canvas/WindowProjects\nquit\n");
        Assert.DoesNotContain("[Error]", output);
        NoException(output);
        Assert.Contains("Button_NEWPROJECT", Dumps(output)[0]);
    }

    [Fact]
    public void AProjectIsCreatedRenamedClosedOpenedAndDeleted()
    {
        string data = NewData();
        string output = Run(data, NewProject + "click Canvas/BareTop/MenuItemList/BarreTop_ItemMenu_Fichier\nwait 1\nclick " + Menu + "3\nwait 2\ndump Canvas/WindowProjects\nquit\n");
        NoException(output);
        string project = Directory.GetDirectories(Path.Combine(data, "Project")).Single();
        Assert.StartsWith("MimevexProject_", Path.GetFileName(project));
        Assert.Contains("<titre>Safety</titre>", File.ReadAllText(project + "/project.cfg"));
        Assert.True(Directory.Exists(project + "/Chutier"));
        Assert.Contains("[Text \"Safety\"]", Dumps(output)[0]);

        output = Run(data, "wait 2\nclick " + Row + "/Button\nwait 2\ndump Canvas/BareTop\n" +
            "click Canvas/BareTop/MenuItemList/BarreTop_ItemMenu_Fichier\nwait 1\nclick " + Menu + "2\nwait 2\n" +
            "click " + Row + "/Part_Buttons/ButtonOpenFolder\nclick " + Row + "/Part_Buttons/ButtonSupp\nwait 1\ndump Canvas/DialogBox\n" +
            "click " + Dialog + "/Down/Button_OK\nwait 2\ndump Canvas/WindowProjects\nquit\n");
        NoException(output);
        var dumps = Dumps(output);
        Assert.Contains("ProjectText [Text \"Safety\"]", dumps[0]);
        Assert.Contains("Supprimer ce projet", dumps[1]);
        Assert.DoesNotContain("LineOfFileList", dumps[2]);
        Assert.False(Directory.Exists(project));
    }

    [Fact]
    public void SequencesAreCreatedSavedClonedCopiedSavedAsAndOpened()
    {
        string data = NewData();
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
        Assert.Contains("Un fichier de ce nom existe deja", Dumps(output)[0]);
        string chutier = Chutier(data);
        var seqs = Directory.GetFiles(chutier, "*.seq").Select(f => File.ReadAllText(f)).ToArray();
        Assert.Equal(3, seqs.Length);
        Assert.Contains(seqs, s => s.Contains("mLanguage=\"English\" mTitre=\"Fire drill\""));
        Assert.Contains(seqs, s => s.Contains("mTitre=\"Fire drill 2\""));
        Assert.Contains("mTitre=\"Fire drill 2\"", File.ReadAllText(chutier + "/Named.seq"));

        foreach (var f in Directory.GetFiles(chutier, "SequenceFile_*.seq")) File.Delete(f);
        output = Run(data, "wait 2\nclick " + Row + "/Button\nwait 3\nclick " + Files + "/ContentFile(Clone)/LineOfFileList\nclick " + Files + "/ContentFile(Clone)/LineOfFileList\n" +
            "wait 2\ndump Canvas/BareTop\nquit\n");
        NoException(output);
        Assert.Contains("SequenceText [Text \"Fire drill 2\"]", Dumps(output)[0]);
    }
}
