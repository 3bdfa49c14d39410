/*
 * Runs a matching game in which the player links each of an item's two frames to its correct word
 * by clicking one and then the other. Either can be clicked first, and the frames can be filled in
 * any order. Selecting a word or frame starts a line whose far end follows the mouse in Update;
 * clicking the same object again cancels it, and clicking another of the same kind moves the
 * selection. A correct pair gets a fixed line, and both objects join disabledWords. After two
 * pairs a particle effect plays, and when it finishes either the game ends or DoAsk starts the
 * next item.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using EduUtils;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class TwoFromFourWithLines : StarsMainGameScript<ObjectSequence>
{
    public ParticleSystemCleaner goodFX;
    public AudioClip goodFXClip, badFXClip;
    public ObjectSequence[] words;
    public ObjectSequence itemSequence;
    public MultiDimensionalSpriteArray[] cadre;
    public Material lineRendererMaterial;
    public bool randomizeItems;
    public Color lineRendererColor = Color.black;
    public float lineRendererWidth = 0.1f;

    private int currentSentenceIndex;
    private Randomizer rndSentence;
    private float moveTime = 0.5f;
    private bool canClick;

    private int goodImageIndex1;
    private int goodImageIndex2;

    /// <summary>
    /// Counts correct pairs in the current item; the item closes when it reaches 2.
    /// </summary>
    private int currentCadruIndex;

    private Vector3[] wordOriginalPositions;
    private WordsOrder wordsOrder;

    /// <summary>
    /// Only one of these is set while a pair waits for its second click; a correct pair sets both
    /// briefly before TargetMoveDone clears them.
    /// </summary>
    private ObjectSequence sentenceSelected;
    private ObjectSequence wordSelected;
    /// <summary>
    /// Rubber-band line from the selected object, replaced on every new selection.
    /// </summary>
    private LineRenderer lineRenderer;
    /// <summary>
    /// Words and frames already matched in this item; clicks on them are ignored. Rebuilt in DoAsk.
    /// </summary>
    private List<ObjectSequence> disabledWords;
    /// <summary>
    /// Fixed lines of correct pairs, destroyed once the item's effect finishes.
    /// </summary>
    private List<LineRenderer> lineRenderersToDelete;
    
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
        // Frames of every item get the handler; SentenceClicked then looks the frame up in the
        // current item's row.
        for (int i = 0; i < cadre.Length; i++)
        {
            for (int j = 0; j < cadre[i].Length; j++)
            {
                cadre[i][j].gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += SentenceClicked;
            }
        }
        
        wordOriginalPositions = new Vector3[words.Length];
        for (int i = 0; i < words.Length; i++)
        {
            wordOriginalPositions[i] = words[i].transform.position;
            words[i].gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += WordClicked;
        }
        DoAsk();
    }

    void DoAsk()
    {
        RegisterQuestion();
        // Fresh lists each item; GoodEffectDone has already destroyed the previous lines.
        disabledWords = new List<ObjectSequence>();
        lineRenderersToDelete = new List<LineRenderer>();
        for (int i = 0; i < words.Length; i++)
        {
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
            // Sequential mode walks the children in order; with 3 children the items use 0, 1 and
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
            // contains 1corect or 2corect, ignoring case, is the word for frame 0 or frame 1.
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
        
        // Both frames are set up at once because either can be matched first.
        cadre[currentSentenceIndex][0].setCurrentChildIndex(currentSentenceIndex);
        cadre[currentSentenceIndex][1].setCurrentChildIndex(currentSentenceIndex);
        
        currentCadruIndex = 0;
        sManager.CleanUp();
        sManager.StopAll();
        canClick = true;
        
    }

    private void SentenceClicked(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            // Frames already matched are in disabledWords and ignore clicks.
            if (canClick && !disabledWords.Contains(target))
            {
                // With no word waiting, this click selects, deselects or switches the frame.
                if (wordSelected == null)
                {
                    if (sentenceSelected == null)
                    {
                        sentenceSelected = target;
                        // Any earlier line is destroyed, and the new one starts with both ends on
                        // the frame until Update drags its end.
                        DestroyLineRenderer(lineRenderer);
                        Vector3 startPosition = target.transform.position;
                        Vector3 endPosition = target.transform.position;
                        lineRenderer = InitializeLineRenderer(startPosition, endPosition);
                    }
                    else
                    {
                        // Clicking the selected frame again cancels the selection and its line.
                        if (ReferenceEquals(target, sentenceSelected))
                        {
                            DestroyLineRenderer(lineRenderer);
                            sentenceSelected = null;
                        }
                        else
                        {
                            sentenceSelected = target;
                            DestroyLineRenderer(lineRenderer);
                            Vector3 startPosition = target.transform.position;
                            Vector3 endPosition = target.transform.position;
                            lineRenderer = InitializeLineRenderer(startPosition, endPosition);
                        }
                    }
                }
                else
                {
                    // With a word waiting, the pair is correct when frame 0 meets the first
                    // correct slot or frame 1 meets the second. With goodImageIndex1 = 2 and
                    // goodImageIndex2 = 0, word 2 then frame 0 is right, and word 2 then frame 1
                    // is wrong.
                    int wordIndex = Array.IndexOf(words, wordSelected);
                    // A frame outside the current item's row gives -1 and fails both checks.
                    int cadreIndex = Array.IndexOf(cadre[currentSentenceIndex].elements ,target);

                    if ((cadreIndex == 0 && wordIndex == goodImageIndex1) ||
                        (cadreIndex == 1 && wordIndex == goodImageIndex2))
                    {
                        disabledWords.Add(wordSelected);
                        disabledWords.Add(target);
                        sentenceSelected = target;
                        DoGoodAnswer(target, wordSelected, true);
                    }
                    else
                    {                                                        
                        // The waiting word stays selected after a wrong pair; the miss is scored
                        // and sounded only when IsUniqueBadAnswer returns true.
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
    }
    
    private void WordClicked(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (canClick && !disabledWords.Contains(target))
            {
                // With no frame waiting, this click selects, deselects or switches the word; child
                // 0 of the word's shown child serves as its selection mark.
                if (sentenceSelected == null)
                {
                    if (wordSelected == null)
                    {
                        wordSelected = target;
                        target.CurrentChild.transform.GetChild(0).gameObject.SetActive(true);
                        DestroyLineRenderer(lineRenderer);
                        Vector3 startPosition = target.transform.position;
                        Vector3 endPosition = target.transform.position;
                        lineRenderer = InitializeLineRenderer(startPosition, endPosition);
                    }
                    else
                    {
                        if (ReferenceEquals(wordSelected, target))
                        {
                            DestroyLineRenderer(lineRenderer);
                            target.CurrentChild.transform.GetChild(0).gameObject.SetActive(false);
                            wordSelected = null;
                        }
                        else
                        {
                            // Switching words turns the old word's mark off before marking the new
                            // one.
                            wordSelected.CurrentChild.transform.GetChild(0).gameObject.SetActive(false);
                            wordSelected = target;
                            target.CurrentChild.transform.GetChild(0).gameObject.SetActive(true);
                            DestroyLineRenderer(lineRenderer);
                            Vector3 startPosition = target.transform.position;
                            Vector3 endPosition = target.transform.position;
                            lineRenderer = InitializeLineRenderer(startPosition, endPosition);
                        }
                    }
                }
                else
                {
                    // With a frame waiting, the same pair rule as in SentenceClicked applies, with
                    // the roles of word and frame swapped.
                    int wordIndex = Array.IndexOf(words, target);
                    int cadreIndex = Array.IndexOf(cadre[currentSentenceIndex].elements ,sentenceSelected);

                    if ((cadreIndex == 0 && wordIndex == goodImageIndex1) ||
                        (cadreIndex == 1 && wordIndex == goodImageIndex2))
                    {
                        disabledWords.Add(target);
                        disabledWords.Add(sentenceSelected);
                        wordSelected = target;
                        DoGoodAnswer(target, sentenceSelected);
                    }
                    else
                    {                                                        
                        // The miss is scored against the clicked word, and only when
                        // IsUniqueBadAnswer returns true.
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
    }

    /// <summary>
    /// Locks clicks and scores target. It then clears the word's selection mark, draws the fixed
    /// line and removes the rubber band before TargetMoveDone counts the pair.
    /// </summary>
    private void DoGoodAnswer(ObjectSequence target, ObjectSequence otherTarget, bool isFromSentence = false)
    {
        canClick = false;
        Debug.Log("Good!");            
        RegisterAnswer(target,true);
        // True means target is the frame and otherTarget the word, so the mark is cleared on
        // whichever argument is the word.
        if (isFromSentence)
        {
            otherTarget.CurrentChild.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            target.CurrentChild.transform.GetChild(0).gameObject.SetActive(false);   
        }
        
        // draw final line
        // The finished line joins the second child of each object, not their centres.
        Vector3 finalStartPosition = otherTarget.transform.GetChild(1).position;
        Vector3 finalEndPosition = target.transform.GetChild(1).position;
        LineRenderer finalLineRenderer = InitializeLineRenderer(finalStartPosition, finalEndPosition);
        // Kept so GoodEffectDone can remove it when the item ends.
        lineRenderersToDelete.Add(finalLineRenderer);

        DestroyLineRenderer(lineRenderer);

        TargetMoveDone();
    }

    /// <summary>
    /// Each line gets its own new GameObject at startPosition, styled from the inspector fields;
    /// only points 0 and 1 are set, so Update moves the end through point 1.
    /// </summary>
    private LineRenderer InitializeLineRenderer(Vector3 startPosition, Vector3 endPosition)
    {
        GameObject myLine = new GameObject();
        myLine.transform.position = startPosition;
        var lineRenderer = myLine.AddComponent<LineRenderer>();
        lineRenderer.material = lineRendererMaterial;
        lineRenderer.startColor = lineRendererColor;
        lineRenderer.endColor = lineRendererColor;
        lineRenderer.startWidth = lineRendererWidth;
        lineRenderer.endWidth = lineRendererWidth;
        lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        lineRenderer.receiveShadows = false;
        // Six cap vertices round the ends; sortingOrder -1 on layer1 draws the line beneath
        // renderers with a higher order on that layer.
        lineRenderer.numCapVertices = 6;
        lineRenderer.sortingLayerName = "layer1";
        lineRenderer.sortingOrder = -1;

        lineRenderer.SetPosition(0, startPosition);
        lineRenderer.SetPosition(1, endPosition);
        return lineRenderer;
    }
    
    private void DestroyLineRenderer (LineRenderer lineRenderer)
    {
        // Null is a no-op, so callers can pass lineRenderer before any line exists.
        if (lineRenderer != null)
        {
            Destroy(lineRenderer.gameObject);
            lineRenderer = null;
        }
    }

    void Update()
    {
        // While clicks are allowed and a rubber band exists, its end follows the mouse, projected
        // through EDUCam's camera onto z = 0.
        if (canClick && lineRenderer != null)
        {
            Vector3 mousePos = EDUCam.Instance.attachedCamera.ScreenToWorldPoint (Input.mousePosition);
            mousePos.z = 0;
            lineRenderer.SetPosition (1, mousePos);  
        }
    }

    private void TargetMoveDone()
    {
        // Both selections are cleared so the next click starts a new pair.
        sentenceSelected = null;
        wordSelected = null;
        currentCadruIndex++;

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
                goodFXSoundClip.Play();
                // The effect spawns at the world origin, and nothing more happens until its
                // ParticleSystemDone event ends the game.
                Instantiate(goodFX,Vector3.zero, Quaternion.identity).ParticleSystemDone += EndGameEffectDone;
                return;
            }

            goodFXSoundClip.Play();
            // Here the effect's completion starts the next item through GoodEffectDone.
            Instantiate(goodFX,Vector3.zero, Quaternion.identity).ParticleSystemDone += GoodEffectDone;            
        }
        else
        {
            // After the first pair, play simply continues on the same item.
            canClick = true;
        }
    }

    private void EndGameEffectDone(ParticleSystemEvent target)
    {
        Debug.Log("END GAME!");        
        die();
    }
    
    private void GoodEffectDone(ParticleSystemEvent target)
    {
        // Removes this item's fixed lines before DoAsk builds fresh lists.
        foreach (LineRenderer line in lineRenderersToDelete)
        {
            Destroy(line.gameObject);
        }
        DoAsk();
    }

}
