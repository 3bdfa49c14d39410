/*
 * Plays each line-drawing or pairing game through a fixed sequence of taps and checks the
 * bad-answer clip, the lines drawn between matched objects, and the good and bad counts recorded
 * when play reaches the Outro scene. Scenes are built with Seq, whose children are sequences of
 * state objects, and with Pick, whose child 0 is a highlight and child 1 a line anchor. Tap clicks
 * components and game objects alike, and Lines steps one frame before reading the line renderers
 * so the latest taps show up.
 */
using System.Linq;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

public class MatchGamesTests : EngineTest
{
    readonly AudioClip bad = Clip("bad");

    T Game<T>(string fx = "goodFX") where T : Component
    {
        var game = Go("game").AddComponent<T>();
        // Fields are set by name through reflection so one helper fits every game type;
        // ObjectColorMatch keeps its effect in starsFX, hence the fx parameter.
        typeof(T).GetField(fx).SetValue(game, Effect());
        typeof(T).GetField("goodFXClip").SetValue(game, Clip("good"));
        typeof(T).GetField("badFXClip").SetValue(game, bad);
        return game;
    }

    /// <summary>A sequence at x whose children (at y 1) are sequences of the given grandchildren.</summary>
    static ObjectSequence Seq(string name, GameObject parent, float x, string[] kids, params string[] grand)
    {
        GameObject go = Go(name, parent, x);
        foreach (string kid in kids)
        {
            GameObject child = Go(kid, go, x, 1);
            foreach (string g in grand) Go(g, child, x, 1);
            child.AddComponent<ObjectSequence>();
        }
        return go.AddComponent<ObjectSequence>();
    }

    /// <summary>An object at x with child 0 its highlight and child 1 its line anchor.</summary>
    static GameObject Pick(string name, GameObject parent, float x)
    {
        GameObject go = Go(name, parent, x);
        Go("highlight", go, x);
        Go("anchor", go, x, 1);
        return go;
    }

    static GameObject Obj(object o) => o is Component c ? c.gameObject : (GameObject)o;
    static Vector3 Anchor(object o) => Obj(o).transform.GetChild(1).position;

    static void Tap(params object[] targets)
    {
        foreach (object t in targets) Host.Click(Obj(t));
    }

    bool Playing(AudioClip clip) => SoundManager.getInstance().IsPlaying(clip);

    static LineRenderer[] Lines()
    {
        Host.Step();
        return Object.FindObjectsOfType<LineRenderer>();
    }

    /// <summary>
    /// Accepts a line drawn in either direction between the two points.
    /// </summary>
    static bool Joined(Vector3 a, Vector3 b) => Lines().Any(l =>
        l.GetPosition(0) == a && l.GetPosition(1) == b || l.GetPosition(0) == b && l.GetPosition(1) == a);

    /// <summary>A first pick draws a line from `from` whose end follows the pointer on the z = 0
    /// plane; a second click on the same object cancels the pick.</summary>
    static void FollowsThenCancels(GameObject target, Vector3 from, GameObject highlight)
    {
        Go("camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        Host.Click(target);
        // The test expects this screen point, seen from the camera at z -10, to land at world
        // point (1, 1, 0).
        Input.mousePosition = new Vector3(810, 540);
        LineRenderer line = Lines().Single();
        Assert.True(line.GetPosition(0) == from && line.GetPosition(1) == new Vector3(1, 1, 0));
        Host.Click(target);
        Assert.Empty(Lines());
        Assert.False(highlight.activeSelf);
    }

    void Ends(int good, int badAnswers)
    {
        // One second outlasts the last 0.5 s good-answer effect.
        Host.Run(1);
        Assert.Equal("Outro", loaded.Last());
        Assert.Equal(good, StarsScoreHelper.lastGoodAnswers);
        Assert.Equal(badAnswers, StarsScoreHelper.lastBadAnswers);
    }

    [Fact]
    public void LowerAndUpperCaseWordsPairByTheThirdNamePart()
    {
        ObjectSequence[] w = null;
        Open("Lower", () =>
        {
            // The third underscore-separated part names the word, so "cat" pairs with "CAT" and
            // "dog" with "Dog", while "sun" has no partner.
            w = new[] { "a_l_cat", "b_U_CAT", "c_l_dog", "d_U_Dog", "e_l_sun" }
                .Select((n, i) => Seq("w" + i, null, i, new[] { n }, "off", "on")).ToArray();
            Game<MatchLowerWithUpperCaseGenericGame>().words = w;
        });
        Host.Step();
        Tap(w[0], w[2], w[2]);
        Assert.True(Playing(bad));
        Tap(w[1]);
        // A correct pair turns the tapped upper-case word's inner sequence to child 1, "on".
        Assert.Equal(1u, w[1].CurrentChild.GetComponent<ObjectSequence>().CurrentChildIndex);
        // Matched words take no taps; 3 words left is more than badWordCount, so play goes on.
        Tap(w[0], w[1], w[2], w[4], w[3]);
        Ends(2, 2);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void ColorBoxesPairByChildIndexOrByName(bool byName)
    {
        ObjectSequence[] top = null, bottom = null;
        Open("Colors", () =>
        {
            top = new[] { 0, 1 }.Select(x => Seq("top", null, x, new[] { "red", "blue" }, "off", "on")).ToArray();
            bottom = new[] { 0, 1 }.Select(x => Seq("bottom", null, x, new[] { "BLUE", "RED" }, "off", "on", "overlay")).ToArray();
            // With these indexes the tops show red then blue and the bottoms BLUE then RED, so
            // index and name pairing disagree.
            top[1].setCurrentChildIndex(1);
            bottom[1].setCurrentChildIndex(1);
            var game = Game<ObjectColorMatch>("starsFX");
            game.topBoxes = top;
            game.bottomBoxes = bottom;
            game.checkMatchingByName = byName;
        });
        Host.Step();
        // By index top 0 pairs with bottom 0; by name ("red", "RED") with bottom 1.
        GameObject good0 = bottom[byName ? 1 : 0].CurrentChild, good1 = bottom[byName ? 0 : 1].CurrentChild;
        Tap(top[0], good1);
        Assert.True(Playing(bad));
        Tap(top[0], good1, top[1], good0, top[1], good0, top[0], good0);
        Host.Run(0.6f);
        Tap(good0, top[1], good1);
        Ends(2, 2);
    }

    [Fact]
    public void PicturesAndSyllableBoxesLinkSetAfterSet()
    {
        GameObject[] box = null, buttons = null;
        GameObject[][] item = null;
        AudioClip[] voice = { Clip("set0"), Clip("set1") };
        Open("Silabes", () =>
        {
            box = new[] { Pick("b0", null, 4), Pick("b1", null, 5) };
            GameObject[] sets = { Go("set0"), Go("set1") };
            item = sets.Select(s => new[] { Pick("i0", s, 2), Pick("i1", s, 3) }).ToArray();
            foreach (GameObject[] set in item)
                for (int i = 0; i < 2; i++) set[i].AddComponent<MatchingBox>().macthingBox = box[i];
            buttons = sets.Select(s => Go("relisten", s)).ToArray();
            var game = Game<MatchObjectsWithSilabesGenericGame>();
            game.sets = sets;
            game.silabeBoxes = box;
            game.setItems = item.Select(i => new MultiDimensionalGameObjectArray { elements = i }).ToArray();
            game.setButtons = buttons.Select(b => new MultiDimensionalGameObjectArray { elements = new[] { b } }).ToArray();
            game.requirementClips = voice.Select(v => new MultiDimensionalAudioClipArray { elements = new[] { v } }).ToArray();
        });
        Host.Step();
        // In this game the pending line starts at the item's own position rather than at its
        // anchor.
        FollowsThenCancels(item[0][0], item[0][0].transform.position, item[0][0].transform.GetChild(0).gameObject);
        Tap(box[0], item[0][1], item[0][1]);
        Assert.True(Playing(bad));
        Tap(item[0][0]);
        // The matched line likewise joins the two objects' positions.
        Assert.True(Joined(box[0].transform.position, item[0][0].transform.position));
        Tap(box[1], item[0][0], item[0][1]);
        Assert.Equal(2, Lines().Length);
        // Once both items of set 0 are linked, 0.6 s outlasts the 0.5 s effect and the lines are
        // gone before set 1 is played.
        Host.Run(0.6f);
        Assert.Empty(Lines());
        // The set 1 relisten button replays that set's requirement clip, voice[1].
        Tap(buttons[1], item[1][1], box[1], item[1][0], box[0]);
        Assert.True(Playing(voice[1]));
        // Two sets of two links give 4 good answers, and the one wrong tap in set 0 is the only
        // bad one.
        Ends(4, 1);
    }

    [Fact]
    public void SentencesAndWordsLinkInEitherOrder()
    {
        GameObject[] s = null, w = null;
        Open("Sentences", () =>
        {
            w = new[] { Pick("w0", null, 2), Pick("w1", null, 3) };
            s = new[] { Pick("s0", null, 0), Pick("s1", null, 1) };
            for (int i = 0; i < 2; i++) s[i].AddComponent<MatchingBox>().macthingBox = w[i];
            var game = Game<MatchSentenceWithWordGenericGame>();
            game.sentences = s;
            game.words = w;
        });
        Host.Step();
        FollowsThenCancels(s[0], Anchor(s[0]), s[0].transform.GetChild(0).gameObject);
        Tap(s[1], w[0], w[0]);
        Assert.True(Playing(bad));
        Tap(w[1]);
        Assert.True(Joined(Anchor(s[1]), Anchor(w[1])));
        // Ends expects a single bad answer, so tapping the already linked s[1] while w[0] is
        // picked is not counted as wrong.
        Tap(w[0], s[1], s[0]);
        Ends(2, 1);
    }

    [Fact]
    public void SentencesAndTheCorectImageLinkItemAfterItem()
    {
        GameObject[] s = null;
        ObjectSequence[] img = null;
        Open("Pictures", () =>
        {
            GameObject list = Go("sentences");
            s = new[] { Pick("s0", list, 0), Pick("s1", list, 0) };
            // With wordOrdes {1, 0} the taps treat img[0] as the right picture for s0, and with
            // {0, 1} img[1] for s1; each time it is the image whose entry is 1, the index of the
            // child named dog_Corect.
            s[0].AddComponent<WordsOrder>().wordOrdes = new[] { 1, 0 };
            s[1].AddComponent<WordsOrder>().wordOrdes = new[] { 0, 1 };
            img = new[] { 2, 3 }.Select(x => Seq("img", null, x, new[] { "cat", "dog_Corect" }, "highlight")).ToArray();
            var game = Game<MatchVariableSentencesWithPictures>();
            game.sentenceSequence = list.AddComponent<ObjectSequence>();
            game.sentences = s;
            game.images = img;
        });
        Host.Step();
        FollowsThenCancels(s[0], Anchor(s[0]), s[0].transform.GetChild(0).gameObject);
        Tap(img[1], s[0], s[0]);
        Assert.True(Playing(bad));
        Tap(img[0], s[0]);
        Assert.True(Joined(Anchor(s[0]), Anchor(img[0])));
        Host.Run(0.6f);
        Assert.Empty(Lines());
        Tap(s[1], img[1]);
        Ends(2, 1);
        // Two sentences count as two questions.
        Assert.Equal(2, StarsScoreHelper.lastQuestions);
    }

    [Fact]
    public void WordsAndGapFramesLinkSentenceAfterSentence()
    {
        ObjectSequence[] w = null;
        ObjectSequence[][] f = null;
        Open("TwoFromFour", () =>
        {
            w = Enumerable.Range(0, 4).Select(x => Seq("w", null, x, new[] { "x", "1corect", "2corect" }, "highlight")).ToArray();
            GameObject items = Go("items");
            // Each order gives, per word, the child shown for that sentence. For item 0, w[0]
            // shows 1corect and w[2] shows 2corect, and the taps link them to gap1 and gap2; for
            // item 1, w[1] shows 1corect and w[0] shows 2corect, linked the same way.
            int[][] orders = { new[] { 1, 0, 2, 0 }, new[] { 2, 1, 0, 0 } };
            f = orders.Select(order =>
            {
                GameObject item = Go("item", items);
                item.AddComponent<WordsOrder>().wordOrdes = order;
                return new[] { Seq("gap1", item, 4, new[] { "a", "b" }), Seq("gap2", item, 5, new[] { "a", "b" }) };
            }).ToArray();
            var game = Game<TwoFromFourWithLines>();
            game.words = w;
            game.itemSequence = items.AddComponent<ObjectSequence>();
            game.cadre = f.Select(c => new MultiDimensionalSpriteArray { elements = c }).ToArray();
        });
        Host.Step();
        // Here the line starts at the word's own position, and the highlight is the first child of
        // the word's shown child.
        FollowsThenCancels(w[0].gameObject, w[0].transform.position, w[0].CurrentChild.transform.GetChild(0).gameObject);
        Tap(f[0][0], w[1], w[1]);
        Assert.True(Playing(bad));
        Tap(w[0]);
        Assert.True(Joined(Anchor(f[0][0]), Anchor(w[0])));
        Tap(w[2], f[0][0], f[0][1]);
        Assert.Equal(2, Lines().Length);
        // After both gaps of item 0 are linked, the lines clear and the next item follows.
        Host.Run(0.6f);
        Assert.Empty(Lines());
        Tap(w[1], f[1][0], f[1][1], w[0]);
        Ends(4, 1);
    }
}
