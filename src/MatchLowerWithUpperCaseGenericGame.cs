/*
 * Runs a single board where words are matched in pairs by the third underscore-separated part of
 * their current child's name, ignoring case. DoAsk attaches click handlers and, when
 * randomizeWords is set, picks each word's child through one Randomizer built on
 * words[0].children. WordClicked keeps one selection in selectedWord; a matching second word
 * removes both from play, and when at most badWordCount words remain the final effect's end calls
 * die.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class MatchLowerWithUpperCaseGenericGame : StarsMainGameScript<ObjectSequence>
{
    public ParticleSystemCleaner goodFX;
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public ObjectSequence[] words;
    /// <summary>
    /// Number of words left unmatched when the board counts as done.
    /// </summary>
    public int badWordCount = 1;
    public bool randomizeWords;

    Randomizer rndWord;
    ObjectSequence selectedWord;
    int numberOfWordsRemaining;

    bool canClick;

    SoundManager sManager;
    SoundClip goodFXSoundClip;
    SoundClip badFXSoundClip;
    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXSoundClip = sManager.addSound(goodFXClip);
        badFXSoundClip = sManager.addSound(badFXClip);

        rndWord = new Randomizer(words[0].children, true);

        DoAsk();
    }

    void DoAsk()
    {
        foreach (ObjectSequence word in words)
        {
            // DoAsk runs only from Start, so each word gets one handler.
            word.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += WordClicked;
            if (randomizeWords)
            {
                word.setCurrentChildIndex(rndWord.getRandom());
            }
        }

        numberOfWordsRemaining = words.Length;
        canClick = true;
    }

    void WordClicked(ObjectSequence target, MouseEventType type)
    {
        if (type != MouseEventType.Down || !canClick) return;

        if (selectedWord == null)
        {
            RegisterQuestion();
            selectedWord = target;
            // Child 1 of the word's inner ObjectSequence marks it as selected; child 0 restores
            // it.
            selectedWord.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(1);
        }
        else
        {
            if (selectedWord == target)
            {
                RegisterAnswer(target, true);
                selectedWord.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(0);
                selectedWord = null;
            }
            else
            {
                // For example, names x_y_A and z_w_a both give a; a name with fewer than three
                // parts would throw here.
                string selectedName = selectedWord.CurrentChild.name.Split('_')[2].ToLower();
                string targetName = target.CurrentChild.name.Split('_')[2].ToLower();
                if (selectedName == targetName)
                {
                    // Unsubscribing both words keeps a matched pair from being selected again.
                    target.gameObject.GetComponent<SequenceMouseEvent>().MouseEvent -= WordClicked;
                    selectedWord.gameObject.GetComponent<SequenceMouseEvent>().MouseEvent -= WordClicked;

                    target.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(1);
                    selectedWord = null;
                    Debug.Log("Good!");
                    goodFXSoundClip.Play();
                    RegisterAnswer(target, true);

                    // With 7 words and badWordCount 1, the third match leaves 1 and finishes the
                    // board.
                    numberOfWordsRemaining -= 2;
                    if (numberOfWordsRemaining <= badWordCount)
                    {
                        canClick = false;
                        ParticleSystemCleaner cleaner = Instantiate(goodFX, target.transform.position, Quaternion.identity);
                        cleaner.ParticleSystemDone += GoodFX_ParticleSystemDone;
                    }
                    else
                    {
                        // Earlier matches play the effect without a done handler, so play
                        // continues.
                        Instantiate(goodFX, target.transform.position, Quaternion.identity);
                    }
                }
                else
                {
                    if (IsUniqueBadAnswer(target))
                    {
                        RegisterAnswer(target, false);
                        Debug.Log("Bad!");
                        badFXSoundClip.Play();
                    }

                }

            }
        }
    }

    void GoodFX_ParticleSystemDone(ParticleSystemEvent target)
    {
        Debug.Log("END GAME!");
        die();
    }
}
