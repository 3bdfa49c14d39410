/*
 * Runs a word-building round: the player clicks syllable buttons, and each syllable's letters are
 * written into consecutive letter slots. A check button compares the spelled word with the current
 * item's name. Start stores the slots' starting positions, hooks the reload and check buttons and
 * asks the first item. DoAsk picks an item, hooks its syllable buttons and clears the slots.
 * ButtonClicked fills the slots, DoReload undoes the current attempt, and CheckAnswer scores it.
 * Scoring a correct word spawns goodFX, whose finish either ends the game or asks again.
 * silabeIndex and letterIndex track how many syllables and letters are placed.
 */
using DG.Tweening;
using EduUtils.Common;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Visual;
using EduUtils.Sound;
using EduUtils.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class RearangeSilabesGenericGame : StarsMainGameScript<string>
{
    /// <summary>
    /// Horizontal shift applied when an "i" is placed, so the following letters close up around it.
    /// </summary>
    public float moveWhenLetterIAmount = 0.3f;
    public ParticleSystemCleaner goodFX;
    public AudioClip goodFXClip, badFXClip;
    public GameObject reloadButton, bifaButton;

    public ObjectSequence itemSequence;
    /// <summary>
    /// Indexed by item index, so entry k holds the syllable buttons for child k of itemSequence.
    /// </summary>
    public MultiDimensionalSpriteArray[] silabeButtonsSequences;
    public ObjectSequence[] letterSequences;
    public bool randomizeItems = false;

    int currentItemIndex = 0;
    Randomizer rndItem;


    bool canClick = false;
    IEnumerator doClickEffect;
    int silabeIndex = 0,letterIndex = 0;
    bool canClickBifa = true;
    /// <summary>
    /// Starting positions of the letter slots, used by ResetLetterSequences to undo the "i" shifts.
    /// </summary>
    Vector3[] letterOriginalPositions;

    // Sound effects
    SoundManager sManager;
    SoundClip goodFXSoundClip, badFXSoundClip;




    void Start()
    {
        // pentru audio
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        goodFXSoundClip = sManager.addSound(goodFXClip);
        badFXSoundClip = sManager.addSound(badFXClip);



        letterOriginalPositions = new Vector3[letterSequences.Length];
        for(int i = 0; i < letterSequences.Length; i++)
        {
            letterOriginalPositions[i] = letterSequences[i].transform.position;
        }
        rndItem = new Randomizer(itemSequence.children, true);
        // Starting at -1 makes the first sequential DoAsk show item 0.
        currentItemIndex = -1;

        reloadButton.AddComponent<MouseEventSystem>().MouseEvent += DoReload;
        bifaButton.AddComponent<MouseEventSystem>().MouseEvent += DoBifa;

        DoAsk();
    }

    void DoAsk()
    {
        RegisterQuestion();
        if (randomizeItems == true)
        {
            currentItemIndex = rndItem.getRandom(false);
        }
        else
        {
            currentItemIndex++;
        }
            

        itemSequence.setCurrentChildIndex(currentItemIndex);

        for (int i = 0; i < silabeButtonsSequences[currentItemIndex].elements.Length; i++)
        {
            // The click handler is attached when an item is shown; a button becomes clickable only
            // after its item has been asked.
            silabeButtonsSequences[currentItemIndex][i].gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += ButtonClicked;
        }

        // Clearing the slots before resetting the counters gives each item an empty word with
        // slots in their starting places.
        ResetLetterSequences();

        silabeIndex = 0;
        letterIndex = 0;

        sManager.CleanUp();
        sManager.StopAll();

        canClickBifa = true;
        canClick = true;
    }

    void ButtonClicked(ObjectSequence target, MouseEventType type)
    {
        // The number of syllables accepted is capped by the child count of the current item: with
        // 2 children, a third click is ignored until reload.
        if (type == MouseEventType.MouseDown && canClick == true && silabeIndex < itemSequence.CurrentChild.transform.childCount)
        {
            // Each character of the button's shown child name fills the next slot, so the total
            // letters placed must stay below letterSequences.Length.
            for(int i = 0; i < target.CurrentChild.name.Length; i++)
            {
                int currentLetterIndex = GetLetterIndex(target.CurrentChild.name[i].ToString().ToLower(), letterSequences[letterIndex]);
                
                letterSequences[letterIndex].setCurrentChildIndex(currentLetterIndex);
                letterSequences[letterIndex].gameObject.SetActive(true);

                // Shifts are cumulative. With amount 0.3 and an "i" in slot 2, slot 2 moves 0.3
                // left and every later slot moves 0.6 left. A second "i" moves the slots after it
                // again.
                if(letterSequences[letterIndex].CurrentChild.name.ToLower() == "i")
                {
                    for(int j = letterIndex; j < letterSequences.Length; j++)
                    {
                        Vector3 position = letterSequences[j].transform.position;
                        if(j == letterIndex)
                        {
                            position.x -= moveWhenLetterIAmount;
                        }
                        else
                        {
                            position.x -= moveWhenLetterIAmount * 2;
                        }
                        letterSequences[j].transform.position = position;
                    }
                }
                
                letterIndex++;
            }
            // A used syllable button is hidden until DoReload shows it again.
            target.gameObject.SetActive(false);
            silabeIndex++;
        }
    }

    /// <summary>
    /// Finds the child of a slot whose name equals the letter, ignoring the child name's case; when
    /// no child matches, it returns 0 and the slot shows its first child.
    /// </summary>
    int GetLetterIndex(string silabeLetter, ObjectSequence letterSequence)
    {
        for(int i = 0; i < letterSequence.children.Length; i++)
        {
            if (letterSequence.children[i].name.ToLower() == silabeLetter)
                return i;
        }
        return 0;
    }

    void DoBifa(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MouseDown && canClick == true && canClickBifa == true)
        {
            doClickEffect = DoClickEffect();
            StartCoroutine(doClickEffect);
        }
        
    }


    IEnumerator DoClickEffect()
    {
        // The check button shrinks to 0.8 and the answer is scored at once; after 0.08 seconds the
        // scale returns to 1.
        bifaButton.transform.localScale = Vector3.one * 0.8f;

        CheckAnswer();


        yield return new WaitForSeconds(0.08f);
        bifaButton.transform.localScale = Vector3.one;
    }

    void CheckAnswer()
    {
        string currentAnswer = "";
        // Only slots filled in this attempt are read, and only the active ones contribute their
        // names to the word.
        for(int i = 0; i < letterIndex; i++)
        {
            if (letterSequences[i].gameObject.activeSelf == true)
                currentAnswer += letterSequences[i].CurrentChild.name;
        }

        // The comparison ignores case on both sides, so the item's name must spell exactly the
        // letters placed.
        if(itemSequence.CurrentChild.name.ToLower() == currentAnswer.ToLower())
        {
            canClick = false;
            Debug.Log("Good!");
            goodFXSoundClip.Play();

            RegisterAnswer(currentAnswer,true);

            ParticleSystemCleaner currentGoodFx = Instantiate(goodFX, bifaButton.transform.position, Quaternion.identity);
            currentGoodFx.ParticleSystemDone += GoodFX_ParticleSystemDone;
            
        }
        else
        {
            // A wrong word is recorded and sounded only when IsUniqueBadAnswer returns true.
            if (IsUniqueBadAnswer(currentAnswer) == true)
            {
                RegisterAnswer(currentAnswer, false);
                Debug.Log("Bad!");
                badFXSoundClip.Play();
            }
        }

        // Once every syllable is placed, checking is closed until DoReload or the next DoAsk sets
        // canClickBifa again.
        if (silabeIndex >= itemSequence.CurrentChild.transform.childCount)
        {
            canClickBifa = false;
        }
    }

    void GoodFX_ParticleSystemDone(ParticleSystemEvent target)
    {
        // In sequential mode the game ends after the last item: with 6 children, index 5 satisfies
        // 5 >= 5.
        bool endGame = false;

        if (randomizeItems == true)
        {
            if (rndItem.randomRule.hasNumbersLeft() == false)
            {
                endGame = true;
            }
        }
        else if (currentItemIndex >= itemSequence.children.Length - 1)
        {
            endGame = true;
        }

        if (endGame == true)
        {
            Debug.Log("END GAME!");
            die();
        }
        else DoAsk();


    }

    /// <summary>
    /// Undoes the current attempt without changing the item: every hidden syllable button is shown
    /// again, the slots are cleared, the counters are reset and checking is reopened.
    /// </summary>
    void DoReload(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MouseDown && canClick == true)
        {
            for (int i = 0; i < silabeButtonsSequences[currentItemIndex].elements.Length; i++)
            {
                if(silabeButtonsSequences[currentItemIndex][i].gameObject.activeSelf == false)
                    silabeButtonsSequences[currentItemIndex][i].gameObject.SetActive(true);
            }

            ResetLetterSequences();

            silabeIndex = 0;
            letterIndex = 0;

            canClickBifa = true;
        }
    }

    /// <summary>
    /// Hides every slot and moves it back to its stored starting position, removing any shifts made
    /// for "i".
    /// </summary>
    void ResetLetterSequences()
    {
        for (int i = 0; i < letterSequences.Length; i++)
        {
            if (letterSequences[i].gameObject.activeSelf == true)
                letterSequences[i].gameObject.SetActive(false);

            if(letterSequences[i].transform.position != letterOriginalPositions[i])
                letterSequences[i].transform.position = letterOriginalPositions[i];
        }
    }

    
}
