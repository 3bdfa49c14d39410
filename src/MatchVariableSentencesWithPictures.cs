/*
 * Runs a matching round in which the player links a sentence to a picture by clicking one, then
 * the other. Each round DoAsk shows the next child of sentenceSequence, arranges the images by its
 * WordsOrder and marks as correct the first image whose shown child name contains "corect". The
 * first click on either side selects that item and starts a line that Update stretches to the
 * mouse. A click on the other side is then scored. A correct pair draws a fixed line, clears both
 * selections and spawns goodFX, whose finish event either asks the next sentence or ends the game.
 * canClick, the two selection fields and the two line renderers are shared by all these handlers.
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
using System.Linq;

public class MatchVariableSentencesWithPictures : StarsMainGameScript<GameObject>
{
    public ParticleSystemCleaner goodFX;
    public AudioClip goodFXClip, badFXClip;
    public ObjectSequence sentenceSequence;
    public GameObject[] sentences;
    public ObjectSequence[] images;

    public Material lineRendererMaterial;
    public Color lineRendererColor = Color.black;
    public float lineRendererWidth = 0.1f;
    /// <summary>
    /// Not read by the code shown here.
    /// </summary>
    public bool leftSideWinCondition = true;

    bool canClick = false;

    /// <summary>
    /// At most one of sentenceSelected and imageSelected is set at a time: each handler only
    /// selects when the other side is empty, and scores otherwise.
    /// </summary>
    GameObject sentenceSelected;
    ObjectSequence imageSelected;

    /// <summary>
    /// lineRenderer is the line that follows the mouse while something is selected;
    /// permanentLineRenderer is the line drawn for a correct match and kept until the goodFX effect
    /// finishes.
    /// </summary>
    LineRenderer lineRenderer;

    int currentSentenceIndex;
    int goodImageIndex = 0;
    WordsOrder wordsOrder;

    LineRenderer permanentLineRenderer;

    // Sound effects
    SoundManager sManager;
    SoundClip goodFXSoundClip,badFXSoundClip;



    void Start()
    {
        // pentru audio
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        goodFXSoundClip = sManager.addSound(goodFXClip);
        badFXSoundClip = sManager.addSound(badFXClip);




        foreach (GameObject currentSentence in sentences)
        {
            currentSentence.AddComponent<MouseEventSystem>().MouseEvent += SentenceClicked;
        }
        foreach(ObjectSequence currentImage in images)
        {
            currentImage.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += ImageClicked;
        }
        // Starting at -1 makes the first DoAsk show sentence 0.
        currentSentenceIndex = -1;
        DoAsk();   
    }

    void DoAsk()
    {
        RegisterQuestion();
        // Sentences are always taken in order here; there is no random mode.
        currentSentenceIndex++;
        sentenceSequence.setCurrentChildIndex(currentSentenceIndex);
        wordsOrder = sentenceSequence.CurrentChild.GetComponent<WordsOrder>();
        // If no shown image name contains "corect", this stays -1 and no image can be scored as
        // correct.
        goodImageIndex = -1;

        for (int i = 0; i < images.Length; i++)
        {
            // wordOrdes needs at least images.Length entries, since entry i chooses the child
            // shown by image i.
            images[i].setCurrentChildIndex(wordsOrder.wordOrdes[i]);
            if (goodImageIndex == -1 && images[i].CurrentChild.name.ToLower().Contains("corect"))
            {
                goodImageIndex = i;
            }
        }


        canClick = true;
    }
    
    void SentenceClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MouseDown && canClick == true)
        {
            if (imageSelected == null)
            {
                
                if (sentenceSelected == null)
                {
                    sentenceSelected = target;
                    // Child 0 of a sentence is switched on while it is selected, and child 1 is
                    // the anchor point the line starts from.
                    target.transform.GetChild(0).gameObject.SetActive(true);
                    
                    DestroyLineRenderer(lineRenderer);
                    Vector3 secondPosition = target.transform.GetChild(1).position;
                    // Start and end begin at the same anchor; Update then moves end point 1 to the
                    // mouse.
                    InitializeLineRenderer(secondPosition, secondPosition, out lineRenderer);

                }
                else
                {
                    // Click pe acelas sentence
                    if (target == sentenceSelected)
                    {
                        // Clicking the selected sentence again deselects it and removes its line.
                        DestroyLineRenderer(lineRenderer);
                        target.transform.GetChild(0).gameObject.SetActive(false);
                        sentenceSelected = null;
                    }
                    else
                    {
                        // Selecting a different sentence moves the selection: the old one's child
                        // 0 is switched off and a fresh line starts from the new anchor.
                        sentenceSelected.transform.GetChild(0).gameObject.SetActive(false);
                        sentenceSelected = target;
                        target.transform.GetChild(0).gameObject.SetActive(true);


                        DestroyLineRenderer(lineRenderer);
                        Vector3 secondPosition = target.transform.GetChild(1).position;
                        InitializeLineRenderer(secondPosition, secondPosition, out lineRenderer);
                    }
                    

                }

                
            }
            else
            {
                //Raspunsul corect
                if (System.Array.IndexOf(images, imageSelected) == goodImageIndex)
                {
                    // Correctness depends only on the selected image, so any sentence clicked now
                    // completes the match. Unsubscribing means this sentence ignores clicks for
                    // the rest of the game.
                    target.GetComponent<MouseEventSystem>().MouseEvent -= SentenceClicked;
                    DoGoodSentenceAnswer(target,imageSelected);
                }
                else
                {
                    // A wrong pair is recorded and sounded only when IsUniqueBadAnswer returns
                    // true, and both selections are kept.
                    if (IsUniqueBadAnswer(target) == true)
                    {
                        RegisterAnswer(target, false);
                        Debug.Log("Bad!");
                        badFXSoundClip.Play();
                    }
                    
                }
            }
        }
    }

    void ImageClicked(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.MouseDown && canClick == true)
        {
            if (sentenceSelected == null)
            {

                if (imageSelected == null)
                {
                    imageSelected = target;
                    // For an image, the switch is child 0 of its current child, so the mark
                    // follows whichever picture the sequence shows.
                    target.CurrentChild.transform.GetChild(0).gameObject.SetActive(true);
                    DestroyLineRenderer(lineRenderer);
                    // The moving line of an image starts at its last transform child.
                    Vector3 secondPosition = target.transform.GetChild(target.children.Length - 1).position;
                    InitializeLineRenderer(secondPosition, secondPosition, out lineRenderer);

                }
                else
                {
                    //Dupa ce am ales o imagine
                    // Click pe acelas imageSelected
                    if (imageSelected == target)
                    {
                        DestroyLineRenderer(lineRenderer);
                        target.CurrentChild.transform.GetChild(0).gameObject.SetActive(false);
                        imageSelected = null;
                    }
                    else
                    {
                        imageSelected.CurrentChild.transform.GetChild(0).gameObject.SetActive(false);
                        imageSelected = target;
                        target.CurrentChild.transform.GetChild(0).gameObject.SetActive(true);


                        DestroyLineRenderer(lineRenderer);

                        Vector3 secondPosition = target.transform.GetChild(target.children.Length - 1).position;
                        InitializeLineRenderer(secondPosition, secondPosition, out lineRenderer);
                    }


                }
            }
            else
            {
                //Raspunsul corect
                if (System.Array.IndexOf(images, target) == goodImageIndex)
                {
                    // The matched sentence is the one already selected, so that sentence is
                    // unsubscribed from further clicks.
                    sentenceSelected.GetComponent<MouseEventSystem>().MouseEvent -= SentenceClicked;
                    DoGoodImageAnswer(target, sentenceSelected);
                }
                else
                {
                    if (IsUniqueBadAnswer(target.gameObject) == true)
                    {
                        RegisterAnswer(target.gameObject, false);
                        Debug.Log("Bad!");
                        badFXSoundClip.Play();
                    }
                }
            }
        }
    }

    void DoGoodSentenceAnswer(GameObject target,ObjectSequence otherTarget)
    {
        // Clicks stay closed until DoAsk runs again after the effect, or for good once the game
        // ends.
        canClick = false;

        Debug.Log("Good!");
        goodFXSoundClip.Play();

        RegisterAnswer(target,true);

        target.transform.GetChild(0).gameObject.SetActive(false);
        otherTarget.CurrentChild.transform.GetChild(0).gameObject.SetActive(false);

        Vector3 secondPosition = otherTarget.transform.GetChild(1).position;
        Vector3 firstPosition = target.transform.GetChild(1).position;


        // The fixed line runs from the image's child 1 to the sentence's child 1; it is kept in
        // permanentLineRenderer and removed in GoodFX_ParticleSystemDone.
        InitializeLineRenderer(secondPosition, firstPosition, out permanentLineRenderer);

        // The line that followed the mouse is removed and both selections cleared, so the next
        // round starts with nothing selected.
        DestroyLineRenderer(lineRenderer);

        sentenceSelected = null;
        imageSelected = null;
        
        // After the last sentence, the effect's finish ends the game instead of asking again; with
        // 4 children, index 3 satisfies 3 >= 3.
        if (currentSentenceIndex >= sentenceSequence.children.Length - 1)
        {
            ParticleSystemCleaner currentGoodFx = Instantiate(goodFX, target.transform.position, Quaternion.identity);
            currentGoodFx.ParticleSystemDone += EndGame_ParticleSystemDone;
        }
        else
        {
            ParticleSystemCleaner currentGoodFx = Instantiate(goodFX, target.transform.position, Quaternion.identity);
            currentGoodFx.ParticleSystemDone += GoodFX_ParticleSystemDone;
        }
    }

    /// <summary>
    /// Mirror of DoGoodSentenceAnswer for a match completed by clicking the image; the fixed line
    /// runs from the sentence's child 1 to the image's child 1.
    /// </summary>
    void DoGoodImageAnswer(ObjectSequence target, GameObject otherTarget)
    {
        canClick = false;

        Debug.Log("Good!");
        goodFXSoundClip.Play();

        RegisterAnswer(target.gameObject, true);

        target.CurrentChild.transform.GetChild(0).gameObject.SetActive(false);
        otherTarget.transform.GetChild(0).gameObject.SetActive(false);

        Vector3 firstPosition = otherTarget.transform.GetChild(1).position;
        Vector3 secondPosition = target.transform.GetChild(1).position;


        InitializeLineRenderer(firstPosition, secondPosition, out permanentLineRenderer);

        DestroyLineRenderer(lineRenderer);

        sentenceSelected = null;
        imageSelected = null;

        if (currentSentenceIndex >= sentenceSequence.children.Length - 1)
        {
            ParticleSystemCleaner currentGoodFx = Instantiate(goodFX, target.transform.position, Quaternion.identity);
            currentGoodFx.ParticleSystemDone += EndGame_ParticleSystemDone;
        }
        else
        {
            ParticleSystemCleaner currentGoodFx = Instantiate(goodFX, target.transform.position, Quaternion.identity);
            currentGoodFx.ParticleSystemDone += GoodFX_ParticleSystemDone;
        }
    }

    void EndGame_ParticleSystemDone(ParticleSystemEvent target)
    {
        Debug.Log("END GAME!");
        die();

    }

    void GoodFX_ParticleSystemDone(ParticleSystemEvent target)
    {
        // The fixed line of the solved round is cleared before the next sentence is shown.
        DestroyLineRenderer(permanentLineRenderer);
        DoAsk();

    }

    /// <summary>
    /// Builds a separate GameObject holding one two-point line with the configured material, color
    /// and width, no shadows and rounded ends. It is drawn on sorting layer "layer1" at order -1,
    /// behind renderers at order 0 in that layer. The new renderer is returned through the out
    /// parameter.
    /// </summary>
    void InitializeLineRenderer(Vector3 startPosition, Vector3 endPosition,out LineRenderer lineRenderer)
    {
        GameObject lineRendererObject = new GameObject();
        lineRendererObject.transform.position = startPosition;
        lineRenderer = lineRendererObject.AddComponent<LineRenderer>();
        lineRenderer.material = lineRendererMaterial;
        lineRenderer.startColor = lineRendererColor;
        lineRenderer.endColor = lineRendererColor;
        lineRenderer.startWidth = lineRendererWidth;
        lineRenderer.endWidth = lineRendererWidth;
        lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        lineRenderer.receiveShadows = false;
        lineRenderer.numCapVertices = 6;
        lineRenderer.sortingLayerName = "layer1";
        lineRenderer.sortingOrder = -1;

        lineRenderer.SetPosition(0, startPosition);
        lineRenderer.SetPosition(1, endPosition);

    }

    /// <summary>
    /// Destroys the GameObject that holds the line; a null renderer is skipped.
    /// </summary>
    void DestroyLineRenderer(LineRenderer lineRenderer)
    {
        if(lineRenderer != null)
        {
            Destroy(lineRenderer.gameObject);
            lineRenderer = null;
        }
    }

    void Update()
    {
        if(canClick == true && lineRenderer != null)
        {
            // The mouse position is converted to world space and z is set to 0 so the line end
            // stays on the scene plane.
            Vector3 mousePosition = EDUCam.Instance.attachedCamera.ScreenToWorldPoint(Input.mousePosition);
            mousePosition.z = 0;
            // Unity's equality treats a destroyed renderer as null, so a line removed by
            // DestroyLineRenderer is no longer updated here.
            lineRenderer.SetPosition(1, mousePosition);
        }
    }
}
