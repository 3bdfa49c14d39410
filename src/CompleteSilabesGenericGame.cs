/*
 * Lets the player spell the current item's answer by pressing letter buttons into a row of slots,
 * then checks it with the bifa button. DoAsk picks the item, hides every slot and starts the blink
 * on the first slot; ButtonClicked fills slots or, for the button whose child is named x, clears
 * them, and moves the blink. CheckAnswer builds a string from the visible slots and compares it
 * with the item's name; on success the blink stops and the effect's end leads to
 * GoodFX_ParticleSystemDone, which ends the game or asks the next item. letters and
 * requirementClipsList use the same item index as itemSequence.
 */
using System.Collections;
using System.Collections.Generic;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class CompleteSilabesGenericGame : StarsMainGameScript<string>
{
    public ParticleSystemCleaner goodFX;
    public AudioClip[] requirementClips;
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public GameObject relistenButton;
    public GameObject bifaButton;
    public ObjectSequence itemSequence;
    /// <summary>
    /// One row of slots per item, indexed by currentItemIndex; each slot is an ObjectSequence whose
    /// current child chooses the shown letter.
    /// </summary>
    public MultiDimensionalSpriteArray[] letters;
    public ObjectSequence[] buttonSequences;
    public float blinkTimer = 0.5f;
    public bool randomizeItems;
    int currentItemIndex;
    Randomizer rndItem;
    bool canClick;
    /// <summary>
    /// Index of the next slot to fill; it ranges from 0 to the length of the current item's name.
    /// </summary>
    int letterIndex;
    IEnumerator doClickEffect;
    /// <summary>
    /// The running blink coroutine, kept so it can be stopped when the blink moves or the answer is
    /// right.
    /// </summary>
    IEnumerator doSquareBlink;
    GameObject blinkingSquare;

    SoundManager sManager;
    SoundClip goodFXSoundClip;
    SoundClip badFXSoundClip;
    List<SoundClip> requirementClipsList;
    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXSoundClip = sManager.addSound(goodFXClip);
        badFXSoundClip = sManager.addSound(badFXClip);
        requirementClipsList = sManager.addSounds(requirementClips, "VOICE");

        rndItem = new Randomizer(itemSequence.children, true);

        currentItemIndex = -1;

        if (relistenButton != null)
        {
            relistenButton.AddComponent<MouseEventSystem>().MouseEvent += DoRelisten;
        }
        bifaButton.AddComponent<MouseEventSystem>().MouseEvent += DoBifa;

        foreach (ObjectSequence buttonSequence in buttonSequences)
        {
            buttonSequence.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += ButtonClicked;
        }

        DoAsk();
    }

    void DoAsk()
    {
        RegisterQuestion();

        // Cleared so DoSquareBlinking does not return early when the new item's first square
        // equals one kept from the last item.
        blinkingSquare = null;

        if (randomizeItems)
        {
            currentItemIndex = rndItem.getRandom();
        } else
        {
            currentItemIndex++;
        }

        itemSequence.setCurrentChildIndex(currentItemIndex);

        for (int i = 0; i < letters.Length; i++)
        {
            for (int j = 0; j < letters[i].elements.Length; j++)
            {
                if (letters[i][j].gameObject.activeSelf) letters[i][j].gameObject.SetActive(false);
            }
        }

        letterIndex = 0;
        DoSquareBlinking(letterIndex);
        sManager.CleanUp();
        sManager.StopAll();
        canClick = true;
    }

    void DoSquareBlinking(int letterIndex)
    {
        BlinkingSquareController squareController = letters[currentItemIndex][letterIndex].GetComponent<BlinkingSquareController>();

        // Asking for the square that already blinks leaves the running coroutine alone.
        if (squareController.blinkingSquare == blinkingSquare) return;


        if (doSquareBlink != null)
        {
            StopCoroutine(doSquareBlink);
            doSquareBlink = null;
            // The old square is left visible, since the stopped coroutine may have hidden it.
            blinkingSquare.SetActive(true);
        }
        blinkingSquare = squareController.blinkingSquare;
        doSquareBlink = DoSquareBlink(squareController.blinkingSquare);
        StartCoroutine(doSquareBlink);
    }

    IEnumerator DoSquareBlink(GameObject square)
    {
        while (true)
        {
            // Toggles every blinkTimer seconds; with 0.5 the square is shown for half a second,
            // then hidden for half a second.
            square.SetActive(!square.activeSelf);
            yield return new WaitForSeconds(blinkTimer);
        }
    }

    void ButtonClicked(ObjectSequence target, MouseEventType type)
    {
        if (type != MouseEventType.Down || !canClick) return;

        // The button whose current child is named x works as delete: it steps back one slot, hides
        // that slot and blinks there.
        if (target.CurrentChild.name == "x")
        {
            if (letterIndex > 0)
            {
                letterIndex--;
                letters[currentItemIndex][letterIndex].gameObject.SetActive(false);
                DoSquareBlinking(letterIndex);
            }
        }
        else
        {
            // Slots fill only up to the name's length; with a three-letter name, after the third
            // letter letterIndex is 3, further presses do nothing and the blink stays on the last
            // slot.
            if (letterIndex < itemSequence.CurrentChild.name.Length)
            {
                letters[currentItemIndex][letterIndex].setCurrentChildIndex(target.CurrentChildIndex);
                letters[currentItemIndex][letterIndex].gameObject.SetActive(true);
                letterIndex++;
                if (letterIndex < itemSequence.CurrentChild.name.Length)
                    DoSquareBlinking(letterIndex);
            }
        }
    }

    void DoRelisten(GameObject target, MouseEventType type)
    {
        if (type != MouseEventType.Down || !canClick) return;
        if (!sManager.IsPlaying(requirementClipsList[currentItemIndex]))
            requirementClipsList[currentItemIndex].Play();
    }

    void DoBifa(GameObject target, MouseEventType type)
    {
        if (type != MouseEventType.Down || !canClick) return;

        doClickEffect = DoClickEffect();
        StartCoroutine(doClickEffect);
    }

    IEnumerator DoClickEffect()
    {
        // The button shrinks to 80% for 0.08 seconds as press feedback; the answer is checked at
        // the start of that time.
        bifaButton.transform.localScale = Vector3.one * 0.8f;
        CheckAnswer();
        yield return new WaitForSeconds(0.08f);
        bifaButton.transform.localScale = Vector3.one;
    }

    void CheckAnswer()
    {
        string attempt = "";
        // Hidden slots are skipped, so the attempt holds only filled letters, in slot order.
        for (int i = 0; i < letters[currentItemIndex].Length; i++)
        {
            if (letters[currentItemIndex][i].gameObject.activeSelf)
                attempt += letters[currentItemIndex][i].CurrentChild.name;
        }
        string correctAnswer = itemSequence.CurrentChild.name.ToLower();
        if (correctAnswer == "x") correctAnswer = "xx";

        if (correctAnswer == attempt.ToLower())
        {
            canClick = false;
            Debug.Log("Good!");
            goodFXSoundClip.Play();
            RegisterAnswer(attempt, true);
            // Stopping the blink first leaves its square shown during the effect.
            if (doSquareBlink != null)
            {
                StopCoroutine(doSquareBlink);
                doSquareBlink = null;
                blinkingSquare.SetActive(true);
            }
            ParticleSystemCleaner cleaner = Instantiate(goodFX, itemSequence.CurrentChild.transform.position, Quaternion.identity);
            cleaner.ParticleSystemDone += GoodFX_ParticleSystemDone;
        }
        else
        {
            if (IsUniqueBadAnswer(attempt))
            {
                RegisterAnswer(attempt, false);
                Debug.Log("Bad!");
                badFXSoundClip.Play();
            }
        }
    }

    void GoodFX_ParticleSystemDone(ParticleSystemEvent target)
    {
        bool gameOver = false;
        if (randomizeItems)
        {
            if (!rndItem.randomRule.hasNumbersLeft())
                gameOver = true;
        } else
        {
            // With 4 items, the answer at index 3 ends the game.
            if (currentItemIndex >= itemSequence.children.Length-1)
                gameOver = true;
        }
        if (gameOver)
        {
            Debug.Log("END GAME!");
            die();
        }
        else
            DoAsk();
    }
}
