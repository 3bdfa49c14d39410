/*
 * Matches items of the current set with silabe boxes by clicking one of each, drawing a line from
 * the first pick that follows the mouse. The selection may start from either side: SetItemClicked
 * and SilabeBoxClicked share silabeBoxSelected and setItemSelected, and a pair is right when the
 * item's MatchingBox points at the box. DoGoodAnswer leaves a fixed line between the pair and
 * counts answers; when the count reaches the limit, the effect's end reaches
 * GoodFX_ParticleSystemDone, which ends the game or calls DoAsk for another set. Update keeps the
 * following line's end on the mouse while clicks are allowed.
 */
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class MatchObjectsWithSilabesGenericGame : StarsMainGameScript<string>
{
    public ParticleSystemCleaner goodFX;
    /// <summary>
    /// Per set, one voice clip per relisten button, loaded into requirementClipsArray in the same
    /// shape.
    /// </summary>
    public MultiDimensionalAudioClipArray[] requirementClips;
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public GameObject[] sets;
    public MultiDimensionalGameObjectArray[] setButtons;
    public MultiDimensionalGameObjectArray[] setItems;
    public GameObject[] silabeBoxes;
    public Material lineRendererMaterial;
    public bool hasRelistenButtons = true;
    public Color lineRendererColor = Color.black;
    public float lineRendererWidth = 0.1f;
    public bool randomizeSets;
    /// <summary>
    /// When true, the set finishes once every silabe box is matched; otherwise once every item of
    /// the set is.
    /// </summary>
    public bool checkFinishByBottomBoxes = true;

    int currentSetIndex;
    Randomizer rndSet;
    bool canClick;
    GameObject silabeBoxSelected;
    GameObject setItemSelected;
    LineRenderer lineRenderer;
    /// <summary>
    /// Starts at -1 per set, so it equals the number of good answers minus one.
    /// </summary>
    int goodAnswersCount;

    SoundManager sManager;
    SoundClip goodFXSoundClip;
    SoundClip badFXSoundClip;
    SoundClip[][] requirementClipsArray;
    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXSoundClip = sManager.addSound(goodFXClip);
        badFXSoundClip = sManager.addSound(badFXClip);
        requirementClipsArray = new SoundClip[requirementClips.Length][];
        for (int i = 0; i < requirementClips.Length; i++)
        {
            requirementClipsArray[i] = new SoundClip[requirementClips[i].elements.Length];
            for (int j = 0; j < requirementClips[i].elements.Length; j++)
            {
                requirementClipsArray[i][j] = sManager.addSound(requirementClips[i][j],"VOICE");
            }
        }
       
        // Picks set indices from sets; the same rule tells GoodFX_ParticleSystemDone whether sets
        // remain.
        rndSet = new Randomizer(sets, true);

        foreach (GameObject silabeBox in silabeBoxes)
        {
            // Boxes get their handler once here, while items and buttons are wired per set in
            // DoAsk.
            silabeBox.GetOrAddComponent<MouseEventSystem>().MouseEvent += SilabeBoxClicked;
        }

        currentSetIndex = -1;
        DoAsk();
    }

    void DoAsk()
    {
        RegisterQuestion();
        foreach (GameObject set in sets)
        {
            // Only the chosen set stays active; fixed lines from the last set are its children and
            // hide with it.
            if (set.activeSelf) set.SetActive(false);
        }

        if (randomizeSets)
        {
            currentSetIndex = rndSet.getRandom();
        }
        else
        {
            currentSetIndex++;
        }
        sets[currentSetIndex].SetActive(true);

        for (int i = 0; i < setItems[currentSetIndex].Length; i++)
        {
            setItems[currentSetIndex][i].AddComponent<MouseEventSystem>().MouseEvent += SetItemClicked;
        }

        if (hasRelistenButtons)
        {
            for (int i = 0; i < setButtons[currentSetIndex].Length; i++)
            {
                setButtons[currentSetIndex][i].AddComponent<MouseEventSystem>().MouseEvent += SetButtonsClicked;
            }
        }
        goodAnswersCount = -1;
        sManager.CleanUp();
        sManager.StopAll();
        canClick = true;
    }

    void SetItemClicked(GameObject target, MouseEventType type)
    {
        if (type != MouseEventType.Down || !canClick) return;

        if (silabeBoxSelected == null)
        {
            // With no box picked, clicks on items only move the selection: a first click selects,
            // the same item deselects, another item takes over.
            if (setItemSelected == null)
            {
                setItemSelected = target;
                // Child 0 of an item or box serves as its selection highlight.
                target.transform.GetChild(0).gameObject.SetActive(true);
                DestroyLineRenderer();
                // A new line starts and ends at the pick; Update then moves its end to the mouse.
                lineRenderer = InitializeLineRenderer(target.transform.position, target.transform.position, lineRenderer);
            }
            else
            {
                if (target == setItemSelected)
                {
                    DestroyLineRenderer();
                    target.transform.GetChild(0).gameObject.SetActive(false);
                    setItemSelected = null;
                }
                else
                {
                    setItemSelected.transform.GetChild(0).gameObject.SetActive(false);
                    setItemSelected = target;
                    target.transform.GetChild(0).gameObject.SetActive(true);
                    DestroyLineRenderer();
                    lineRenderer = InitializeLineRenderer(target.transform.position, target.transform.position, lineRenderer);
                }
            }
        }
        else
        {
            MatchingBox matchingBox = target.GetComponent<MatchingBox>();
            // An item without MatchingBox can never match, so it counts as a miss with null in
            // place of the box in its identifier.
            if (matchingBox == null)
            {
                DoBadAnswer(target, null);
                return;
            }
            if (matchingBox.macthingBox == silabeBoxSelected)
            {
                // The matched item stops reacting to clicks; the box keeps its handler.
                target.GetComponent<MouseEventSystem>().MouseEvent -= SetItemClicked;

                DoGoodAnswer(target, silabeBoxSelected);
            }
            else
            {
                DoBadAnswer(target, silabeBoxSelected);
            }
        }
    }

    void SilabeBoxClicked(GameObject target, MouseEventType type)
    {
        if (type != MouseEventType.Down || !canClick) return;

        if (setItemSelected == null)
        {
            if (silabeBoxSelected == null)
            {
                silabeBoxSelected = target;
                target.transform.GetChild(0).gameObject.SetActive(true);
                DestroyLineRenderer();
                lineRenderer = InitializeLineRenderer(target.transform.position, target.transform.position, lineRenderer);
            }
            else
            {
                if (silabeBoxSelected == target)
                {
                    DestroyLineRenderer();
                    target.transform.GetChild(0).gameObject.SetActive(false);
                    silabeBoxSelected = null;
                }
                else
                {
                    silabeBoxSelected.transform.GetChild(0).gameObject.SetActive(false);
                    silabeBoxSelected = target;
                    target.transform.GetChild(0).gameObject.SetActive(true);
                    DestroyLineRenderer();
                    lineRenderer = InitializeLineRenderer(target.transform.position, target.transform.position, lineRenderer);
                }
                
            }
        }
        else
        {
            // With an item picked, the clicked box is compared to the box the item's MatchingBox
            // names.
            MatchingBox matchingBox = setItemSelected.GetComponent<MatchingBox>();
            if (matchingBox == null)
            {
                DoBadAnswer(target, null);
                return;
            }
            if (target == matchingBox.macthingBox)
            {
                setItemSelected.GetComponent<MouseEventSystem>().MouseEvent -= SetItemClicked;

                DoGoodAnswer(target, setItemSelected);
            }
            else
            {
                // The miss is keyed by the clicked box and the expected box, not by the item.
                DoBadAnswer(target, matchingBox.macthingBox);
            }
        }
    }

    void DoGoodAnswer(GameObject target, GameObject otherTarget)
    {
        Debug.Log("Good!");
        goodFXSoundClip.Play();
        RegisterAnswer(target.name, true);

        target.transform.GetChild(0).gameObject.SetActive(false);
        otherTarget.transform.GetChild(0).gameObject.SetActive(false);

        // This line is not stored in the field, so it stays fixed and survives DestroyLineRenderer
        // below, which removes only the line that follows the mouse.
        InitializeLineRenderer(otherTarget.transform.position, target.transform.position, null);

        DestroyLineRenderer();

        silabeBoxSelected = null;
        setItemSelected = null;
        goodAnswersCount++;
        // For example, with 3 boxes the limit is 2: the counter goes 0, 1, 2 over three good
        // answers, and the third finishes the set.
        int minLimit = checkFinishByBottomBoxes ? silabeBoxes.Length-1 : setItems[currentSetIndex].Length-1;
        if (goodAnswersCount >= minLimit)
        {
            canClick = false;
            ParticleSystemCleaner cleaner = Instantiate(goodFX, target.transform.position, Quaternion.identity);
            cleaner.ParticleSystemDone += GoodFX_ParticleSystemDone;
        }
        else
        {
            // Each good answer that does not finish the set opens a new question for the next
            // pair.
            RegisterQuestion();
            Instantiate(goodFX, target.transform.position, Quaternion.identity);
        }
    }

    void DoBadAnswer(GameObject target, GameObject otherTarget)
    {
        // Instance IDs of both objects, or null, form the key, so repeating the same wrong pair
        // yields the same key for IsUniqueBadAnswer.
        string identifier = ((target == null) ? "null" : target.GetInstanceID().ToString()) + 
            "_" + ((otherTarget == null) ? "null" : otherTarget.GetInstanceID().ToString());
        if (IsUniqueBadAnswer(identifier))
        {
            RegisterAnswer(identifier, false);
            Debug.Log("Bad!");
            badFXSoundClip.Play();
        }
    }

    void GoodFX_ParticleSystemDone(ParticleSystemEvent target)
    {
        bool gameOver = false;
        if (randomizeSets)
        {
            if (!rndSet.randomRule.hasNumbersLeft())
                gameOver = true;
        }
        else
        {
            if (currentSetIndex >= sets.Length - 1)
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

    LineRenderer InitializeLineRenderer(Vector3 startPosition, Vector3 endPosition, LineRenderer lineRenderer)
    {
        // The line object is parented to the current set and placed at the start point.
        lineRenderer = new GameObject() { transform = { parent = sets[currentSetIndex].transform, position = startPosition } }.AddComponent<LineRenderer>();

        lineRenderer.material = lineRendererMaterial;
        lineRenderer.startColor = lineRendererColor;
        lineRenderer.endColor = lineRendererColor;
        lineRenderer.startWidth = lineRendererWidth;
        lineRenderer.endWidth = lineRendererWidth;
        lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        lineRenderer.receiveShadows = false;
        // Six cap vertices round the line's ends.
        lineRenderer.numCapVertices = 6;
        lineRenderer.sortingLayerName = "layer0";
        lineRenderer.sortingOrder = 0;
        lineRenderer.SetPosition(0, startPosition);
        lineRenderer.SetPosition(1, endPosition);

        return lineRenderer;
    }

    void DestroyLineRenderer()
    {
        if (lineRenderer != null)
        {
            Destroy(lineRenderer.gameObject);
            lineRenderer = null;
        }
    }

    void SetButtonsClicked(GameObject target, MouseEventType type)
    {
        if (type != MouseEventType.Down || !canClick || !hasRelistenButtons) return;

        // The button's position in its set maps to the clip at the same position.
        int index = System.Array.IndexOf(setButtons[currentSetIndex].elements, target);
        // A clip already playing is not restarted.
        if (!sManager.IsPlaying(requirementClipsArray[currentSetIndex][index]))
            requirementClipsArray[currentSetIndex][index].Play();
    }

    private void Update()
    {
        if (canClick)
        {
            if (lineRenderer != null)
            {
                Vector3 mousePos =  EDUCam.Instance.attachedCamera.ScreenToWorldPoint(Input.mousePosition);
                // ScreenToWorldPoint returns the camera's depth, so z is set to 0 to keep the end
                // point in the z = 0 plane.
                mousePos.z = 0;
                lineRenderer.SetPosition(1, mousePos);
            }
        }
    }
}

public class MatchingBox : MonoBehaviour
{
    public GameObject macthingBox;
}
