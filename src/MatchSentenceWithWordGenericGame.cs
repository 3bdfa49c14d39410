using UnityEngine;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.Events;
using EduUtils.GameUtil;

/// <summary>
/// Matching game: the player links each sentence to its word by clicking one side and then the
/// other; answers are recorded by GameObject.
/// </summary>
public class MatchSentenceWithWordGenericGame : StarsMainGameScript<GameObject> {

	public ParticleSystemCleaner goodFX;

	public AudioClip goodFXClip;
	public AudioClip badFXClip;

	// sentences that match with words below
	public GameObject[] sentences;

	// words that match with sentences above
	public GameObject[] words;

	// line color is  the color of the line that links the sentence to a word
	// need to have a material too
	public Material lineRendererMaterial;
	public Color lineRendererColor = Color.black;
	public float lineRendererWidth = 0.1f;

	// win condition matches only the amount of left sentences or right words
	// leftSideWinCondition = true -> win condition matches the sentances' (left) amount
	// leftSideWinCondition = false -> win condition matches the words' (right) amount
	public bool leftSideWinCondition = true;

	private bool canClick;

	private GameObject sentenceSelected;
	private GameObject wordSelected;

	/// <summary>
	/// The live guide line that follows the mouse while one side is selected; at most one exists at
	/// a time.
	/// </summary>
	LineRenderer lineRenderer;

	/// <summary>
	/// Counts confirmed pairs; compared against the chosen column's length to end the game.
	/// </summary>
	private int goodAnswersCount;

	private EduUtils.Sound.SoundManager sManager;
	private EduUtils.Sound.SoundClip goodFXSoundClip;
	private EduUtils.Sound.SoundClip badFXSoundClip;

	private void Start () {

		EduUtils.Sound.SoundManager.reset ();
		sManager = EduUtils.Sound.SoundManager.getInstance ();

		goodFXSoundClip = sManager.addSound (goodFXClip);
		badFXSoundClip = sManager.addSound (badFXClip);
			
		foreach (GameObject _sentence in sentences) {
			_sentence.AddComponent<MouseEventSystem>().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate(SentenceClicked);
		}

		foreach (GameObject _word in words) {
			_word.AddComponent<MouseEventSystem>().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate(WordClicked);
		}

		DoAsk ();

	}

	/// <summary>
	/// Called only from Start; later questions are registered from DoGoodAnswer without resetting
	/// the selection.
	/// </summary>
	private void DoAsk () {

		// callback
		RegisterQuestion();

		// start clicking again
		canClick = true;

	}


	// clicked sentences stuff
	private void SentenceClicked (GameObject target, MouseEventType type) {

		// Each sentence needs child 0 as its selection arrow and child 1 as the line anchor.
		if (type == MouseEventType.MOUSE_DOWN && canClick) {

			// if no word is selected
			if (wordSelected == null) {

				// With nothing selected on either side, this click starts a new selection and a
				// guide line from the anchor.
				if (sentenceSelected == null) {

					// set the sentence that was clicked
					sentenceSelected = target;

					// set the arrow that says the sentence is selected
					target.transform.GetChild(0).gameObject.SetActive(true);

					// destroy the line if needed to make a new one
					DestroyLineRenderer();

					// create a line to help the player choose the right pair
					Vector3 _pos = target.transform.GetChild(1).position;
					// Start and end are the same point; Update then stretches the end towards the
					// mouse.
					InitializeLineRenderer(_pos, _pos, out lineRenderer);
				}

				else {

					// clicked sentence go unselected
					if (target == sentenceSelected) {

						DestroyLineRenderer();

						target.transform.GetChild(0).gameObject.SetActive(false);

						sentenceSelected = null;
					}

					// select other sentence
					else {

						// deselect prior sentence
						sentenceSelected.transform.GetChild(0).gameObject.SetActive(false);

						// set the new sentence
						sentenceSelected = target;

						// set the arrow that says the sentence is selected
						target.transform.GetChild(0).gameObject.SetActive(true);

						// destroy the line if needed to make a new one
						DestroyLineRenderer();

						// create a line to help the player choose the right pair
						Vector3 _pos = target.transform.GetChild(1).position;
						InitializeLineRenderer(_pos, _pos, out lineRenderer);
					}

				}

			} 

			// word is selected
			else {

				// match is correct
				if (target.GetComponent<MatchingBox>().macthingBox == wordSelected) {

					// prevent from clicking on both right answers
					target.GetComponent<MouseEventSystem>().MouseEvent -= new GenericMouseEvent<GameObject>.MouseDelegate(SentenceClicked);

					// Passes the sentence first; DoGoodAnswer draws the finished line from the
					// word to the sentence here.
					DoGoodAnswer (target, wordSelected);

				} else {

					// Wrong picks are recorded by the clicked object, and only the first time each
					// object is picked wrongly.
					if (IsUniqueBadAnswer (target)) {
						RegisterAnswer(target, false);

						Debug.Log ("Bad!");
						badFXSoundClip.Play ();
					}
					
				}

			}

		}

	}

	// clicked words stuff
	private void WordClicked (GameObject target, MouseEventType type) {

		if (type == MouseEventType.MOUSE_DOWN && canClick) {

			// if no sentence is selected
			if (sentenceSelected == null) {

				// Mirrors the sentence logic for the word column when no sentence is selected.
				if (wordSelected == null) {

					// set the word that was clicked
					wordSelected = target;

					// set the arrow that says the word is selected
					target.transform.GetChild(0).gameObject.SetActive(true);

					// destroy the line if needed to make a new one
					DestroyLineRenderer();

					Vector3 _pos = target.transform.GetChild(1).position;
					InitializeLineRenderer(_pos, _pos, out lineRenderer);
					
				} 
					
				else {

					// clicked word go unselected
					if (wordSelected == target) {

						DestroyLineRenderer();

						// set the arrow that says the word is unselected
						target.transform.GetChild(0).gameObject.SetActive(false);

						wordSelected = null;

					} else {

						// deselect prior word
						wordSelected.transform.GetChild(0).gameObject.SetActive(false);

						// set the new word
						wordSelected = target;

						// set the arrow that says the word is selected
						target.transform.GetChild(0).gameObject.SetActive(true);

						// destroy the line if needed to make a new one
						DestroyLineRenderer();

						// create a line to help the player choose the right pair
						Vector3 _pos = target.transform.GetChild(1).position;
						InitializeLineRenderer(_pos, _pos, out lineRenderer);

					}
				}

	
			} 

			// sentence is selected
			else {

				// there is a match
				if (sentenceSelected.GetComponent<MatchingBox>().macthingBox == target) {

					// prevent from clicking on both right answers
					sentenceSelected.GetComponent<MouseEventSystem>().MouseEvent -= new GenericMouseEvent<GameObject>.MouseDelegate(SentenceClicked);

					// Passes the word first, so the effect spawns on the word in this direction.
					DoGoodAnswer (target, sentenceSelected);

				} else {

					if (IsUniqueBadAnswer (target)) {
						RegisterAnswer(target, false);

						Debug.Log ("Bad!");
						badFXSoundClip.Play ();
					}

				}

			}

		}

	}


	// goodanswer stuff
	private void DoGoodAnswer (GameObject target, GameObject otherTarget) {

		Debug.Log ("Good!");
		goodFXSoundClip.Play ();

		// set the correct pair either in sentences or words
		RegisterAnswer (target, true);
	
		// deselect the left part of the good answer (target)
		target.transform.GetChild(0).gameObject.SetActive(false);

		// deselect the right part of the good answer (otherTarget)
		otherTarget.transform.GetChild(0).gameObject.SetActive(false);

		// create a line to show correct answer
		LineRenderer _lineRendererGood;
		Vector3 _leftSidePos = otherTarget.transform.GetChild(1).position;
		Vector3 _rightSidePos = target.transform.GetChild(1).position;
		// Stored only in a local, so this line stays in the scene; DestroyLineRenderer only ever
		// removes the guide line.
		InitializeLineRenderer (_leftSidePos, _rightSidePos, out _lineRendererGood);

		// destroy the "creating line" after it is used to check
		DestroyLineRenderer();

		// reset the selected sentence and word
		sentenceSelected = null;
		wordSelected = null;

		// check good answer win condition
		goodAnswersCount++;

		int _answerColumnLength = leftSideWinCondition ? sentences.Length : words.Length;

		// Uses >= so the game still ends if more pairs than the column's length are counted.
		if (goodAnswersCount >= _answerColumnLength) { // game end flag

			// stop line renderer from being create
			canClick = false; 

			// create good fx on last correct match
			ParticleSystemCleaner _goodFXClone = Instantiate (goodFX, target.transform.position, Quaternion.identity);
			_goodFXClone.ParticleSystemDone += new ParticleSystemEvent.ParticlySystemDoneDelegate (GoodFX_ParticleSystemDone);

		} else {

			// callback
			RegisterQuestion();

			// create the good fx
			Instantiate (goodFX, target.transform.position, Quaternion.identity);

		}

	}


	// FX callback stuff
	private void GoodFX_ParticleSystemDone (ParticleSystemEvent target) {

		Debug.Log ("END GAME!");

		die ();

	}


	// if the user does not guess the right answer, we need to delete this line and stuff
	private void InitializeLineRenderer (Vector3 startPosition, Vector3 endPosition, out LineRenderer lineRenderer) {

		GameObject _goToLine = new GameObject ();
		_goToLine.transform.position = startPosition;

		lineRenderer = _goToLine.AddComponent <LineRenderer> ();
		lineRenderer.material = lineRendererMaterial;

		lineRenderer.startColor = lineRendererColor;
		lineRenderer.endColor = lineRendererColor;
		lineRenderer.startWidth = lineRendererWidth;
		lineRenderer.endWidth = lineRendererWidth;

		lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		lineRenderer.receiveShadows = false;
		// Rounded ends so the thick line does not look cut off.
		lineRenderer.numCapVertices = 6;
		// The sorting layer "layer2" must exist in the project's settings for the line to draw in
		// front of the boxes.
		lineRenderer.sortingLayerName = "layer2";

		lineRenderer.SetPosition (0, startPosition);
		lineRenderer.SetPosition (1, endPosition);

	}

	/// <summary>
	/// Safe to call when no guide line exists; it does nothing then.
	/// </summary>
	private void DestroyLineRenderer () {

		if (lineRenderer != null) {
			Destroy (lineRenderer.gameObject);
			lineRenderer = null;
		}

	}

	void Update () {

		if (canClick && lineRenderer != null) {
			
			Vector3 _mousePos = EduUtils.Common.EDUCam.Instance.attachedCamera.ScreenToWorldPoint(Input.mousePosition);
			// The camera gives a point at its own depth; z is forced to 0 to keep the line's end
			// on the 2D plane.
			_mousePos.z = 0;

			lineRenderer.SetPosition (1, _mousePos);

		}

	}

}
