/*
 * Runs a round-based game in which each item has two frames, and the player must click, in order,
 * the word that belongs in each frame. DoAsk picks the item, lays out the words from its
 * WordsOrder and finds the two correct slots. ImageClicked checks a click against the frame now
 * waiting and tweens a correct word onto it. TargetMoveDone then either opens the second frame or,
 * after both, schedules NextRound or EndGame. The blink coroutine, canClick and currentCadruIndex
 * are shared across these steps, and canClick stays false from a correct click until the next
 * frame is ready.
 */
using System;
using System.Collections;
using DG.Tweening;
using EduUtils;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using UnityEngine.EventSystems;
using EventSystem = UnityEngine.EventSystems.EventSystem;

public class ChooseTwoFromFour : StarsMainGameScript<ObjectSequence>
{
    
    public ParticleSystemCleaner goodFX;
    public AudioClip goodFXClip, badFXClip;
    public ObjectSequence[] words;
    public ObjectSequence itemSequence;
    public MultiDimensionalSpriteArray[] cadre;
    public bool randomizeItems;

    private int currentSentenceIndex;
    private Randomizer rndSentence; 
    private float moveTime = 0.5f;
    private bool canClick;

    /// <summary>
    /// Slots in words whose shown child is the first and second correct answer; each stays -1 when
    /// no child name matches, so no click counts as correct for that frame.
    /// </summary>
    private int goodImageIndex1;
    private int goodImageIndex2;

    /// <summary>
    /// Latest blink enumerator, kept so a correct click can stop the running one.
    /// </summary>
    private IEnumerator doBlink;    
    /// <summary>
    /// Frame of the current item waiting for its word: 0 first, 1 second, 2 once both are filled.
    /// </summary>
    private int currentCadruIndex;

    /// <summary>
    /// Correct words are tweened onto frames, so their start positions are recorded once and
    /// restored each round.
    /// </summary>
    private Vector3[] wordOriginalPositions;
    private WordsOrder wordsOrder;
    
    private SoundManager sManager;
    private SoundClip goodFXSoundClip, badFXSoundClip;    
    
    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXSoundClip = sManager.addSound(goodFXClip);
        badFXSoundClip = sManager.addSound(badFXClip);
        
        rndSentence = new Randomizer(itemSequence.children, true);
        // Starts at -1 so the first sequential increment in DoAsk lands on child 0.
        currentSentenceIndex = -1;
        wordOriginalPositions = new Vector3[words.Length];
        for (int i = 0; i < words.Length; i++)
        {
            wordOriginalPositions[i] = words[i].transform.position;
            // Each word keeps this handler, except that a correct word is unsubscribed until
            // NextRound adds it back.
            words[i].gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += ImageClicked;            
        }
        DoAsk();
    }

    void DoAsk()
    {
        RegisterQuestion();
        for (int i = 0; i < words.Length; i++)
        {
            // Puts back any word that the previous round moved onto a frame.
            if (words[i].transform.position != wordOriginalPositions[i])
            {
                words[i].transform.position = wordOriginalPositions[i];
            }
        }
        if (randomizeItems)
        {
            currentSentenceIndex = rndSentence.getRandom(false);
        }
        else
        {
            // Sequential mode walks the children in order; with 3 children the rounds use 0, 1 and
            // 2.
            currentSentenceIndex++;
        }

        itemSequence.setCurrentChildIndex(currentSentenceIndex);

        wordsOrder = itemSequence.CurrentChild.GetComponent<WordsOrder>();

        goodImageIndex1 = -1;
        goodImageIndex2 = -1;
        for (int i = 0; i < words.Length; i++)
        {
            // Slot i shows the child given by wordOrdes[i]; the first slot whose child name
            // contains 1corect or 2corect, ignoring case, becomes the answer for frame 0 or frame
            // 1.
            words[i].setCurrentChildIndex(wordsOrder.wordOrdes[i]);
            if (goodImageIndex1 == -1 && words[i].CurrentChild.name.ToLower().Contains("1corect"))
            {
                goodImageIndex1 = i;
            }

            if (goodImageIndex2 == -1 && words[i].CurrentChild.name.ToLower().Contains("2corect"))
            {
                goodImageIndex2 = i;
            }
        }
        
        Debug.Log("goodImageIndex1: " + goodImageIndex1);
        Debug.Log("goodImageIndex2: " + goodImageIndex2);

        // blink
        cadre[currentSentenceIndex][0].setCurrentChildIndex(currentSentenceIndex);
        // The first frame blinks to show it is waiting; the second stays hidden until the first is
        // filled.
        doBlink = DoBlink(cadre[currentSentenceIndex][0].gameObject);
        StartCoroutine(doBlink);
        
        
        // deactivate others
        cadre[currentSentenceIndex][1].setCurrentChildIndex(currentSentenceIndex);        
        cadre[currentSentenceIndex][1].gameObject.SetActive(false);
        
        currentCadruIndex = 0;
        sManager.CleanUp();
        sManager.StopAll();
        // Sounds are stopped before clicks are allowed again.
        canClick = true;
    }

    private IEnumerator DoBlink(GameObject cadru)
    {
        // Toggles the frame every 0.4 s by restarting itself and storing the new enumerator in
        // doBlink, so StopCoroutine(doBlink) stops the instance now waiting.
        yield return new WaitForSeconds(0.4f);
        cadru.SetActive(!cadru.activeSelf);
        doBlink = DoBlink(cadru);
        StartCoroutine(doBlink);
    }

    private void ImageClicked(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (canClick)
            {
                // Gives -1 for an object that is not one of the words, which matches no correct
                // slot unless that slot is also -1.
                int index = Array.IndexOf(words, target);

                int goodIndex = -1;

                // The answer is checked only against the frame now waiting, so the second word
                // clicked first counts as wrong.
                if (currentCadruIndex == 0)
                {
                    goodIndex = goodImageIndex1;
                }
                else
                {
                    goodIndex = goodImageIndex2;
                }

                if (index == goodIndex)
                {
                    canClick = false;
                    StopCoroutine(doBlink);
                    // The blink may have left the frame hidden at the moment of the click, so it
                    // is shown before the word lands.
                    if (cadre[currentSentenceIndex][currentCadruIndex].gameObject.activeSelf == false)
                    {
                        cadre[currentSentenceIndex][currentCadruIndex].gameObject.SetActive(true);
                    }
                    Debug.Log("Good!");
                    goodFXSoundClip.Play();
                    RegisterAnswer(target,true);                    
                    Instantiate(goodFX, target.transform.position, Quaternion.identity);                    
                                        
                    // Unsubscribing stops the placed word from being clicked again this round.
                    target.GetComponent<SequenceMouseEvent>().MouseEvent -= ImageClicked;
                    
                    // move image to good spot
                    Vector3 desiredPosition = new Vector3(cadre[currentSentenceIndex][currentCadruIndex].transform.position.x,cadre[currentSentenceIndex][currentCadruIndex].transform.position.y);
                    // z is 0 and y sits 0.1 below the frame; a frame at (2, 1, 5) gives (2, 0.9,
                    // 0).
                    desiredPosition.y -= 0.1f;
                    
                    target.transform.DOMove(desiredPosition, moveTime).SetEase(Ease.Linear).OnComplete(delegate { TargetMoveDone(); });                    
                }
                else
                {                                                        
                    // Wrong clicks are scored and sounded only when IsUniqueBadAnswer returns
                    // true.
                    if (IsUniqueBadAnswer(target))
                    {
                        RegisterAnswer(target,false);                        
                        Debug.Log("Bad!");
                        badFXSoundClip.Play();
                    }
                }
            }
        }
    }

    private void TargetMoveDone()
    {
        currentCadruIndex++;

        // After the second correct word the index reaches 2 and the item is done.
        if (currentCadruIndex >= 2)
        {
            bool finished = false;

            if (randomizeItems)
            {
                if (!rndSentence.randomRule.hasNumbersLeft())
                {
                    finished = true;     
                }
            }
            else
            {
                // With 3 children, sequential play ends after index 2.
                if (currentSentenceIndex >= itemSequence.children.Length - 1)
                {
                    finished = true;
                }
            }


            if (finished)
            {
                // Both NextRound and EndGame run after a 2 s pause.
                Invoke("EndGame",2f);
                return;
            }


            Invoke("NextRound",2f);   
        }
        else
        {
            // The second frame becomes visible and blinks, and clicks are allowed again.
            cadre[currentSentenceIndex][currentCadruIndex].gameObject.SetActive(true); 
            doBlink = DoBlink(cadre[currentSentenceIndex][currentCadruIndex].gameObject);
            StartCoroutine(doBlink);
            canClick = true;
        }
    }

    private void NextRound()
    {
        //turn clickable again
        words[goodImageIndex1].gameObject.GetComponent<SequenceMouseEvent>().MouseEvent += ImageClicked;
        words[goodImageIndex2].gameObject.GetComponent<SequenceMouseEvent>().MouseEvent += ImageClicked;
        DoAsk();
    }

    private void EndGame()
    {
        Debug.Log("END GAME!");        
        die();
    }

}
