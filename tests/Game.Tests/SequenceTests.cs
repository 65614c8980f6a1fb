/*
 * Round-trips each sequence item through two writers and back: ToXml wraps a WriteSequence call in
 * a ROOT element and FromXml places a reader on it, while ToStream gives the same object's binary
 * writer a fresh MemoryStream and returns a copy set at position zero. Each test builds an item,
 * writes it both ways and builds new items from the reader or the stream. It then compares them
 * with Fields, which flattens public value and string fields into one string, and adds separate
 * checks for the lists and references that Fields skips. Tests that change the static file version
 * save it and restore it, because every test shares it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using MimeVex;
using UnityEngine;
using Xunit;

/// <summary>Interactions, tags, text zones and shapes written to the .seq XML and the .fvo stream, and read back.</summary>
public class SequenceTests
{
    /// <summary>
    /// Runs once, before the class is first used, so every item is built and read in player mode
    /// with these managers already initialised.
    /// </summary>
    static SequenceTests()
    {
        MainLogicBase.SetMode(MainLogicBase.eMode.Player);
        TagsManager.Init();
        InteractionsManager.Init();
        TextZoneClipManager.Init();
        ShapeManager.Init();
    }

    static string ToXml(Action<XmlTextWriter> write)
    {
        var sw = new StringWriter();
        // The writer is disposed inside the using, so its output is flushed into the StringWriter
        // before ToString reads it; the result is one ROOT element holding whatever write emitted.
        using (var w = new XmlTextWriter(sw)) { w.WriteStartElement("ROOT"); write(w); w.WriteEndElement(); }
        return sw.ToString();
    }

    /// <summary>A reader standing on ROOT, or on the first element under it.</summary>
    static XmlTextReader FromXml(string xml, bool intoFirstChild = true)
    {
        var r = new XmlTextReader(new StringReader(xml));
        DaldeVio.SequenceManager.ReadUntilNextElement(r, "ROOT");
        // Items written straight under ROOT, with no wrapping element, are read with
        // intoFirstChild false, so the reader stays on ROOT.
        if (intoFirstChild) DaldeVio.SequenceManager.ReadUntilNextElement(r);
        return r;
    }

    static MemoryStream ToStream(Action<MemoryStream> write)
    {
        var ms = new MemoryStream();
        write(ms);
        // Copies the written bytes into a new stream so that reading starts at zero; ToArray takes
        // the whole buffer, wherever write left the position.
        return new MemoryStream(ms.ToArray());
    }

    /// <summary>
    /// Lists and other reference fields are skipped, so tests compare those separately; entries
    /// look like mQuestionString=Capital? and are joined by |.
    /// </summary>
    static string Fields(object o) => string.Join("|", o.GetType().GetFields().Where(f => f.FieldType.IsValueType || f.FieldType == typeof(string)).Select(f => f.Name + "=" + f.GetValue(o)));

    static Interaction_Quizz Quizz()
    {
        // A quiz at 1500 ms with one true and one false answer, so both the answer list and its
        // flags are checked after reading.
        var q = new Interaction_Quizz(1500f, null);
        q.mQuestionString = "Capital?";
        q.mCategorie = "Geo";
        q.mAutoLaunchContent = false; // as a file written before stand-alone items auto-launched
        q.mInfiniteWakeUp = true;
        q.mMinimalResponsesCount = 1;
        q.mMaximalResponsesCount = 2;
        q.mReponsesList.Add(new Interaction_Quizz.cReponse { label = "Paris", isTrue = true });
        q.mReponsesList.Add(new Interaction_Quizz.cReponse { label = "Lyon", isTrue = false });
        return q;
    }

    [Fact]
    public void AQuizzComesBackFromBothFormats()
    {
        var q = Quizz();
        // The XML path wraps WriteSequence in an INTERACTION element and places the reader on it;
        // the binary path writes the same quiz straight into a stream.
        var fromXml = new Interaction_Quizz(FromXml(ToXml(w => { w.WriteStartElement("INTERACTION"); q.WriteSequence(w); w.WriteEndElement(); })), null);
        var fromFvo = new Interaction_Quizz(ToStream(q.WriteSequence));

        foreach (var r in new[] { fromXml, fromFvo })
        {
            Assert.Equal(Fields(q), Fields(r));
            // Answers are compared in list order as label plus flag, for example ParisTrue and
            // LyonFalse.
            Assert.Equal(q.mReponsesList.Select(x => x.label + x.isTrue), r.mReponsesList.Select(x => x.label + x.isTrue));
        }
        Assert.Equal(1500f, fromFvo.GetStartMs());
        Assert.False(fromFvo.HaveAssociatedClip());
    }

    [Fact]
    public void ASondageComesBackFromBothFormats()
    {
        var s = new Interaction_Sondage(800f, null) { mQuestionString = "Favourite?", mCategorie = "Fire", mCategorieID = "f1", mAutorizeUserAbord = true, mMinimalResponsesCount = 2 };
        // AddReponse appends and returns the new answer, so each label is set in place and must
        // come back in the order Red, Blue.
        s.AddReponse().label = "Red";
        s.AddReponse().label = "Blue";
        var fromXml = new Interaction_Sondage(FromXml(ToXml(w => { w.WriteStartElement("INTERACTION"); s.WriteSequence(w); w.WriteEndElement(); })), null);
        var fromFvo = new Interaction_Sondage(ToStream(s.WriteSequence));

        foreach (var r in new[] { fromXml, fromFvo })
        {
            Assert.Equal(Fields(s), Fields(r));
            Assert.Equal(new[] { "Red", "Blue" }, r.mReponsesList.Select(x => x.label));
        }
    }

    [Fact]
    public void AnInteractionOfNoKindAndAJumpWithNoDestinationComeBackFromTheFvo()
    {
        var no = new Interaction_No(500f, null);
        var saut = new Interaction_Saut(2000f, null) { mLoopVideoDuringUserResponse = true };
        // Both items go into one stream and are read back from it in order, so each constructor
        // must consume exactly its own bytes, or the jump would start reading at the wrong place.
        var ms = ToStream(m => { no.WriteSequence(m); saut.WriteSequence(m); });
        Assert.Equal(Fields(no), Fields(new Interaction_No(ms)));
        var back = new Interaction_Saut(ms);
        Assert.Equal(Fields(saut), Fields(back));
        // The jump was given no destination, and it comes back as an empty string rather than
        // null.
        Assert.Equal("", back.mMarqueurDest);
    }

    [Fact]
    public void APauseAndAJumpComeBackFromTheSeqAndAPauseOfAnOldFileKeepsItsClicToPlay()
    {
        var pause = new Interaction_Pause(1000f, null) { mClicToPlay = true };
        var saut = new Interaction_Saut(2000f, null) { mMarqueurDest = "3" };
        string Xml(Interaction i) => ToXml(w => { w.WriteStartElement("INTERACTION"); i.WriteSequence(w); w.WriteEndElement(); });
        // The file version is static and shared by all tests, so it is saved here and restored in
        // finally, even when an assert fails.
        float version = DaldeVio.SequenceManager.mCurrentSequenceFileVersion;
        try
        {
            DaldeVio.SequenceManager.mCurrentSequenceFileVersion = Settings.EDITOR_SEQUENCE_FILE_VERSION;
            Assert.Equal(Fields(pause), Fields(new Interaction_Pause(FromXml(Xml(pause)), null)));
            Assert.Equal(Fields(saut), Fields(new Interaction_Saut(FromXml(Xml(saut)), null)));
            // Files before 2.3 had no click-to-play.
            DaldeVio.SequenceManager.mCurrentSequenceFileVersion = 2.2f;
            // With the version at 2.2, the same XML, written with mClicToPlay true, reads back
            // false.
            Assert.False(new Interaction_Pause(FromXml(Xml(pause)), null).mClicToPlay);
        }
        finally { DaldeVio.SequenceManager.mCurrentSequenceFileVersion = version; }
    }

    [Fact]
    public void ACategoryAndItsChildComeBackFromBothFormats()
    {
        float version = DaldeVio.SequenceManager.mCurrentSequenceFileVersion;
        DaldeVio.SequenceManager.mCurrentSequenceFileVersion = Settings.EDITOR_SEQUENCE_FILE_VERSION;
        // Clean empties the shared category registry; a null parent makes Fire a top-level
        // category, and Smoke becomes its child.
        CategoriesManager.Clean();
        var fire = CategoriesManager.AddCategorie(null, "Fire");
        var smoke = CategoriesManager.AddCategorie(fire, "Smoke");
        // Only the parent is written, and its child must come back with it.
        string xml = ToXml(fire.WriteSequence);
        var ms = ToStream(fire.WriteSequence);
        try
        {
            foreach (Func<Categorie> read in new Func<Categorie>[] { () => new Categorie(FromXml(xml, false), null), () => new Categorie(ms, null) })
            {
                // The registry is emptied before each read, so the asserts see only what reading
                // rebuilt: the same ids, the parent link and the by-id entry pointing at the child
                // that was read.
                CategoriesManager.Clean();
                var back = read();
                Assert.Equal((fire.mID, "Fire"), (back.mID, back.mLabel));
                var child = back.mChilds["Smoke"];
                Assert.Equal((smoke.mID, back), (child.mID, child.mParent));
                Assert.Same(child, CategoriesManager.mAllCategoriesByID[smoke.mID]);
            }
        }
        finally { DaldeVio.SequenceManager.mCurrentSequenceFileVersion = version; }
    }

    [Fact]
    public void TargetsZonesAndTitlesComeBackFromBothFormats()
    {
        var c = new Interaction_Cibles(0f, null);
        c.mQuestionString = "Place them";
        // The ids and the title's font are filled by the screen objects in the program.
        var zone = c.AddZone();
        zone.id = "z1";
        zone.homPointsList.AddRange(new[] { new Vector2(0.1f, 0.1f), new Vector2(0.1f, 0.5f), new Vector2(0.5f, 0.5f) });
        var cible = c.AddCible();
        cible.id = "c1";
        cible.label = "Cat";
        cible.mAssociatedZonesList.Add(zone);
        // A title already exists at index 0 without being added, and after reading there is
        // exactly one.
        c.mTitresList[0].id = "t1";
        c.mTitresList[0].text = "Animals";
        c.mTitresList[0].fontName = "Arial";

        var fromXml = new Interaction_Cibles(FromXml(ToXml(w => { w.WriteStartElement("INTERACTION"); c.WriteSequence(w); w.WriteEndElement(); })), null);
        var fromFvo = new Interaction_Cibles(ToStream(c.WriteSequence));

        foreach (var r in new[] { fromXml, fromFvo })
        {
            Assert.Equal(Fields(c), Fields(r));
            Assert.Equal(zone.homPointsList, r.mZonesList.Single().homPointsList);
            Assert.Equal("Cat", r.mCiblesList.Single().label);
            Assert.Equal(r.mZonesList.Single().id, r.mCiblesList.Single().mAssociatedZonesList.Single().id);
            Assert.Equal("Animals", r.mTitresList.Single().text);
        }
    }

    [Theory]
    [InlineData(eTagType.Label)]
    [InlineData(eTagType.QuestionChoixSimple)]
    [InlineData(eTagType.QuestionChoixMultiples)]
    [InlineData(eTagType.CiblesOnVideo)]
    public void ATagOfEachTypeComesBackFromBothFormats(eTagType type)
    {
        // The same values are used for every tag type; mStatements holds a line break that both
        // formats must keep.
        var t = new Tag(type, new Vector3(0.25f, 0.75f, 0), 2000f, null)
        {
            mLabel = "Label", mIntro = "Intro", mStatements = "Right\nWrong", mEndMs = 4500f,
            mPauseVideo = true, mNeverDie = true, mActionOnAllCorrect = "00:10", mCategorie = "Cat"
        };
        var fromXml = new Tag(FromXml(ToXml(t.WriteSequence), false), null);
        var fromFvo = new Tag(ToStream(t.WriteSequence), null);

        Assert.Equal(Fields(t), Fields(fromXml));
        Assert.Equal(Fields(t), Fields(fromFvo));
    }

    [Fact]
    public void TimeTextRoundTripsAndBadTextIsRefused()
    {
        // 65400 ms is 1 minute 5.4 seconds: without hundredths it reads 01:05, with them 01:05.40,
        // and parsing that text gives 65400 again.
        Assert.Equal("01:05", Tag.MS2String(65400f, false));
        Assert.Equal("01:05.40", Tag.MS2String(65400f, true));
        Assert.Equal(65400f, Tag.String2MS2(Tag.MS2String(65400f, true)));
        Assert.Equal(65000f, Tag.String2MS2("01:05"));
        Assert.True(Tag.IsValidStringMS("00:05"));
        Assert.True(Tag.IsValidStringMS("125:59.9"));
        // Refused are empty or null text, a missing colon, seconds of 60 or more, single-digit
        // parts, letters and three decimals; the accepted cases show that minutes may run past two
        // digits and that one decimal is allowed.
        foreach (var bad in new[] { "", "5", "00:60", "1:5", "ab:cd", "00:05.123", null })
            Assert.False(Tag.IsValidStringMS(bad));
    }
}

public class ScreenItemsTests
{
    static ScreenItemsTests()
    {
        MainLogicBase.SetMode(MainLogicBase.eMode.Player);
        TextZoneClipManager.Init();
        ShapeManager.Init();
        TagsManager.Init();
    }

    /// <summary>
    /// Collects every text-zone getter the test sets into one string joined by |, so a single
    /// comparison covers timing, text, font, position, size, colours and the image button.
    /// </summary>
    static string Values(TextZoneClip t) => string.Join("|", t.mStartMs, t.mEndMs, t.GetText(), t.GetFontStyle(), t.GetHomFontSize(), t.GetPositionHom(), t.GetSizeHom(),
        t.GetColorText(), t.GetColorTextBackground(), t.GetImageButtonColorBackground(), t.GetImageButtonColorCadre(), t.GetImageButtonCadreHeight(), t.IsShowImageButton());

    static string ToXml(System.Action<XmlTextWriter> write)
    {
        var sw = new StringWriter();
        using (var w = new XmlTextWriter(sw)) { w.WriteStartElement("ROOT"); write(w); w.WriteEndElement(); }
        return sw.ToString();
    }

    static XmlTextReader Reader(string xml, int elements)
    {
        var r = new XmlTextReader(new StringReader(xml));
        // Advances over the given number of elements: with 2 it passes ROOT and stops on CLIP,
        // where the item's constructor starts reading.
        for (int i = 0; i < elements; i++) DaldeVio.SequenceManager.ReadUntilNextElement(r);
        return r;
    }

    [Fact]
    public void ATextZoneComesBackFromBothFormats()
    {
        var t = new TextZoneClip(null, null, 1000f, 2500f, "Hello", null);
        t.SetFontStyle(FontStyle.Bold, false);
        t.SetHomFontSize(0.05f, false);
        t.SetPositionHom(new Vector3(0.2f, 0.3f, 0), false);
        t.SetSizeHom(new Vector2(0.4f, 0.1f), false);
        t.SetColorText(new Color(1, 0, 0, 1), false);
        t.SetColorTextBackground(new Color(0, 0, 1, 0.5f), false);
        t.SetImageButtonColorCadre(Color.green, false);
        t.SetImageButtonCadreHeight(0.01f, false);
        t.ShowImageButton(true, false);

        // Wrapped in a CLIP element; the binary copy is read from a fresh stream over the written
        // bytes.
        var fromXml = new TextZoneClip(null, null, Reader(ToXml(w => { w.WriteStartElement("CLIP"); t.WriteSequence(w); w.WriteEndElement(); }), 2), null);
        var ms = new MemoryStream();
        t.WriteSequence(ms);
        var fromFvo = new TextZoneClip(new MemoryStream(ms.ToArray()), null, null);

        Assert.Equal(Values(t), Values(fromXml));
        Assert.Equal(Values(t), Values(fromFvo));
    }

    [Fact]
    public void AShapeComesBackFromBothFormats()
    {
        var s = new Shape(null, 500f, 1000f, null);
        s.SetColor(new Color(0.2f, 0.4f, 0.6f, 0.8f));
        s.SetPointsList(new System.Collections.Generic.List<Vector2> { new Vector2(0.1f, 0.1f), new Vector2(0.9f, 0.2f), new Vector2(0.5f, 0.8f) });

        var fromXml = new Shape(null, Reader(ToXml(w => { w.WriteStartElement("CLIP"); s.WriteSequence(w); w.WriteEndElement(); }), 2), null);
        var ms = new MemoryStream();
        s.WriteSequence(ms);
        var fromFvo = new Shape(new MemoryStream(ms.ToArray()), null, null);

        foreach (var r in new[] { fromXml, fromFvo })
        {
            Assert.Equal(s.mStartMs + "|" + s.mEndMs + "|" + s.GetColor(), r.mStartMs + "|" + r.mEndMs + "|" + r.GetColor());
            Assert.Equal(s.GetPointsList(), r.GetPointsList());
        }
        // The screen rectangle is the points' bounding box: x runs from 0.1 to 0.9, giving a width
        // of 0.8, and y runs from 0.1 to 0.8, giving a height of 0.7.
        Assert.Equal(new Rect(0.1f, 0.1f, 0.8f, 0.7f).ToString(), fromFvo.GetScreenRectHom().ToString());
    }

    [Fact]
    public void TheShippedSkinIsListedAndTheSelectionTravelsInTheFvo()
    {
        // After Init the shipped Default skin is selected, so the index equals its place in the
        // list.
        SkinManager.Init();
        Assert.Contains("Default", SkinManager.GetSkinList());
        Assert.Equal(SkinManager.GetSkinList().IndexOf("Default"), SkinManager.GetSkinIndex());

        var ms = new MemoryStream();
        SkinManager.WriteSequence(ms);
        // An unknown name leaves the index at -1, so it is the read that follows which restores
        // Default.
        SkinManager.SelectSkin("Unknown");
        Assert.Equal(-1, SkinManager.GetSkinIndex());
        SkinManager.ReadSequence(new MemoryStream(ms.ToArray()));
        Assert.Equal(SkinManager.GetSkinList().IndexOf("Default"), SkinManager.GetSkinIndex());
        // A tag built under the root tags carries a Button component.
        Assert.NotNull(SkinManager.BuildTag(TagsManager.mRootTags).GetComponent<UnityEngine.UI.Button>());
    }
}
