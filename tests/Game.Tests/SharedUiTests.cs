/*
 * Tests two shared UI pieces. The language parser fills Localisation from INI-like text, section
 * by section. DialogBox windows report through a callback, and Process removes closed dialogs one
 * at a time until none is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SharedUiTests
{
    [Fact]
    public void TheLangParserReadsItsSectionsAndSkipsTheBadLines()
    {
        Localisation.Init();
        // Lines are trimmed, $ becomes a space and a literal \n becomes a line break; lines with
        // two equals signs or none are skipped, and a repeated key keeps its first value, Hello
        // World.
        Localisation.IniFileToHastable(new TextAsset("// a comment\n[Italian]\n  Greeting = Hello$World  \nTwo=one\\ntwo\nBroken=a=b\n" +
            "Greeting=again\nNoEquals\n[x]\nAfter=still"));
        Assert.Equal("Hello World", Localisation.GetString("Italian", "Greeting"));
        Assert.Equal("one\ntwo", Localisation.GetString("Italian", "Two"));
        Assert.False(Localisation.ExistString("Italian", "Broken"));
        // "[x]" is too short to open a section: its line is skipped and the next one stays in Italian.
        Assert.True(Localisation.ExistString("Italian", "After"));
        // An unknown key comes back as ## followed by the key, not as null.
        Assert.Equal("## Missing", Localisation.GetString("Italian", "Missing"));
        // Italian lacks the ids of the shipped languages.
        Assert.False(Localisation.checkLang());
    }

    [Fact]
    public void ADialogAnswersOkWithItsValueCancelWithNothingAndATimedOneClosesAlone()
    {
        Localisation.ReadLanguage();
        DialogBox.Init(GameObject.Find("Canvas"), 100);
        var answers = new List<string>();
        // Records each answer as its response name plus the first value, if there is one: OK
        // typed, OK 2, CANCEL.
        Action<DialogBox.eResponse, object[]> answer = (r, v) => answers.Add(r + (v == null ? "" : " " + v[0]));
        // The newest dialog is the canvas's last child, and its Win holds the buttons and fields.
        Transform Last() => DialogBox.mCanvas.transform.GetChild(DialogBox.mCanvas.transform.childCount - 1).Find("Win");
        void Click(string button) => Last().Find("Down/" + button).GetComponent<Button>().onClick.Invoke();

        DialogBox.Open(DialogBox.eType.MessageFieldOkCancel, answer, "Title", "Name?", "first");
        Last().Find("Middle/PartField/Field_Text/Foreground/InputField").GetComponent<InputField>().text = "typed";
        Click("Button_OK");
        var options = new List<Dropdown.OptionData> { new Dropdown.OptionData("a"), new Dropdown.OptionData("b"), new Dropdown.OptionData("c") };
        // The dropdown opens on index 2, and OK returns that index rather than the option's text.
        DialogBox.Open(DialogBox.eType.MessageDropdownOkCancel, answer, "Title", "Which?", options, 2);
        Click("Button_OK");
        DialogBox.Open(DialogBox.eType.MessageOkCancel, answer, "Title", "Sure?");
        Click("Button_CANCEL");
        DialogBox.OpenMessageEphemere(0.3f, answer, "Saved");
        Assert.Equal(new[] { "OK typed", "OK 2", "CANCEL" }, answers);

        // Each closes with its fade, and Process then drops one a call; the timed one closes without an answer.
        TestEnv.FramesUntil(() => { DialogBox.Process(); return !DialogBox.SomethingIsOoen(); });
        Assert.Equal(3, answers.Count);
        Assert.Equal(0, DialogBox.mCanvas.transform.childCount);
    }
}
