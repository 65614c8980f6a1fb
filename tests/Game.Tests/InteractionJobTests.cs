using System.IO;
using System.Linq;
using Xunit;
using static EditorJobTests;

/// <summary>Interactions edited in the editor's ZoneOptions panels, from its start.</summary>
public class InteractionJobTests : System.IDisposable
{
    public void Dispose() => new EditorJobTests().Dispose();

    const string Panel = "Canvas/Layout1/TopPart/HorizontalLayout/LeftPart/Content_Zone/VerticalLayout/ZoneOptions/Window_Options/Scroll View/Viewport/Content/";

    [Fact]
    public void AQuizzsQuestionOptionsAndAnswersAreEditedAndSaved()
    {
        string data = NewData(), q = Panel + "Line_Quizz(Clone)", choice = q + "/LineC/Quizz_line_choix/Scroll View/Viewport/Content/line_quizz_choix(Clone)";
        string output = Run(data, NewProject + NewSequence + "click Canvas/ToolbarTop/Button_Quizz\nwait 1\ntype " + q + "/LineA/line_question/InputField Capital?\n" +
            "click " + q + "/LineB/Options/line_autorizeAbord/Toggle\ntype " + q + "/LineB/Options/line_maximalResponse/InputField 2\n" +
            "type " + choice + "#1/InputField Paris\nclick " + choice + "#1/Check_vrai/Toggle\nclick " + choice + "#2/Button_Add\nwait 1\ntype " + choice + "#2/InputField Lyon\n" +
            "click " + choice + "#3/Button_Delete\nwait 1\nkey LeftControl+S\nwait 1\nquit\n");
        Assert.DoesNotContain("[Exception]", output);
        string seq = File.ReadAllText(Directory.GetFiles(Chutier(data), "*.seq").Single());
        Assert.Contains("mQuestion=\"Capital?\" mCategorie=\"\" mCategorieID=\"\" mAutorizeUserAbord=\"True\" mMinimalResponsesCount=\"1\" mMaximalResponsesCount=\"2\" Count=\"2\">", seq);
        Assert.Contains("<REPONSE label=\"Paris\" isTrue=\"True\" />\n        <REPONSE label=\"Lyon\" isTrue=\"False\" />", seq.Replace("\r", ""));
    }

    [Fact]
    public void AClipGetsAPauseWhoseFlagsAreSavedAndUndone()
    {
        string data = NewData(), i = Panel + "Line_base(Clone)/Right/Interactivitee";
        string output = Run(data, NewProject + NewSequence + TimelineJobTests.DropVideo() + "click " + TimelineJobTests.Clip + "\nwait 1\nselect " + i + "/line_interaction/Dropdown 1\nwait 1\n" +
            "select " + i + "/line_launchOption/Dropdown 1\nclick " + i + "/line_infiniteWakeUp/Toggle\nwait 1\nkey LeftControl+S\nwait 1\nkey LeftControl+Z\nwait 1\n" +
            string.Format(TimelineJobTests.SaveAs, "Undone") + "quit\n");
        Assert.DoesNotContain("[Exception]", output);
        string interaction = "<INTERACTION InteractionType=\"Pause\" HideClipWhenInteractionActivated=\"False\" InfiniteWakeUp=\"{0}\" AutoLaunchContent=\"True\"";
        Assert.Contains(string.Format(interaction, "True"), File.ReadAllText(Directory.GetFiles(Chutier(data), "SequenceFile_*.seq").Single()));
        Assert.Contains(string.Format(interaction, "False"), File.ReadAllText(Path.Combine(Chutier(data), "Undone.seq")));
    }
}
