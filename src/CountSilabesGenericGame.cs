/*
 * Runs a syllable-counting round: each question shows one child of silabeObjectSequence, and the
 * player presses the number button whose position matches that child's NumberOfSilabes value.
 * Start registers the sounds and click handlers, then DoAsk picks the next child, either from the
 * randomizer or in order, and re-enables clicks. A correct click locks input, marks the button and
 * spawns goodFX. When that effect reports it is done, GoodFX_ParticleSystemDone either ends the
 * game with die or asks the next question. requirementClips are indexed by the same child index,
 * so clip i belongs to child i.
 */
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.Events;
using EduUtils.GameUtil;

/// <summary>
/// Read from the current child of silabeObjectSequence when a number button is pressed; its count
/// selects the expected button.
/// </summary>
public class NumberOfSilabes : MonoBehaviour {
	public int numberOfSilabes = 1;
}

public class CountSilabesGenericGame : StarsMainGameScript<int> {

	public ParticleSystemCleaner goodFX;

	public AudioClip[] requirementClips;
	public AudioClip goodFXClip;
	public AudioClip badFXClip;

	public GameObject relistenButton;

	public ObjectSequence silabeObjectSequence;
	public GameObject[] numberButtons;

	public bool randomizeSilabeObject;

	/// <summary>
	/// Index of the shown child; it also selects the voice clip that relisten plays.
	/// </summary>
	private int currentObjectIndex; 
	private Randomizer rndSilabeObject;

	private bool canClick;

	private EduUtils.Sound.SoundManager sManager;
	private EduUtils.Sound.SoundClip goodFXSoundClip;
	private EduUtils.Sound.SoundClip badFXSoundClip;
	private List<EduUtils.Sound.SoundClip> requirementClipsList;

	void Start () {

		EduUtils.Sound.SoundManager.reset ();
		sManager = EduUtils.Sound.SoundManager.getInstance ();

		goodFXSoundClip = sManager.addSound (goodFXClip);
		badFXSoundClip = sManager.addSound (badFXClip);

		requirementClipsList = sManager.addSounds (requirementClips, "VOICE");

		rndSilabeObject = new Randomizer (silabeObjectSequence.children, true);

		relistenButton.AddComponent <MouseEventSystem> ().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate (DoRelisten);

		foreach (GameObject _numberButton in numberButtons) {
			_numberButton.AddComponent <MouseEventSystem> ().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate (NumberButtonClicked);
		}

		// Starts at -1 so that the first in-order DoAsk moves to child 0.
		currentObjectIndex = -1;

		DoAsk ();

	} 
		
	private void DoRelisten(GameObject target, MouseEventType type) {

		if (type == MouseEventType.MOUSE_DOWN && canClick) {
			if (!sManager.IsPlaying (requirementClipsList [currentObjectIndex])) {
				requirementClipsList [currentObjectIndex].Play ();
			}
		}

	}

	private void NumberButtonClicked (GameObject target, MouseEventType type) {

		if (type == MouseEventType.MOUSE_DOWN && canClick) {

			// get the button index and compare to the number of syllables
			int _buttonIndex = System.Array.IndexOf (numberButtons, target);
			int _numberOfSilabes = silabeObjectSequence.CurrentChild.GetComponent<NumberOfSilabes>().numberOfSilabes;

			// Buttons are zero-based and counts are one-based, so a word with 3 syllables is
			// answered by numberButtons[2].
			if (_buttonIndex == _numberOfSilabes - 1) {

				// stop checking if we get inside this if statement
				canClick = false;

				Debug.Log ("Good!");

				goodFXSoundClip.Play ();

				RegisterAnswer(_buttonIndex, true);

				// Child 1 of the button is turned on to mark the correct answer; DoAsk hides it
				// again on every button.
				target.transform.GetChild(1).gameObject.SetActive (true);

				ParticleSystemCleaner _goodFXClone = Instantiate (goodFX, silabeObjectSequence.CurrentChild.transform.position, Quaternion.identity);
				_goodFXClone.ParticleSystemDone += new ParticleSystemEvent.ParticlySystemDoneDelegate (GoodFX_ParticleSystemDone);

			} else {

				// A wrong button is registered, and the bad sound played, only when
				// IsUniqueBadAnswer accepts that index.
				if (IsUniqueBadAnswer (_buttonIndex)) {
					RegisterAnswer(_buttonIndex, false);

					Debug.Log ("Bad!");

					badFXSoundClip.Play ();
				}

			}
		}
	}

	private void GoodFX_ParticleSystemDone (ParticleSystemEvent target) {
		
		bool endGame = false;

		if (randomizeSilabeObject) {
			if (!rndSilabeObject.randomRule.hasNumbersLeft ()) {
				endGame = true;
			}
		} else if (currentObjectIndex >= silabeObjectSequence.children.Length - 1) {
			endGame = true;
		}

		if (endGame) {
			Debug.Log ("END GAME!");

			die ();
		} else {
			DoAsk ();
		}

	}
		
	private void DoAsk () {
		
		// callback
		RegisterQuestion();

		foreach (GameObject _numberButton in numberButtons) {
			_numberButton.transform.GetChild(1).gameObject.SetActive (false);
		}

		// get different items
		if (randomizeSilabeObject) {
			currentObjectIndex = rndSilabeObject.getRandom(false);
		} else {
			currentObjectIndex++;
		}
			

		silabeObjectSequence.setCurrentChildIndex (currentObjectIndex);
		sManager.CleanUp ();
		sManager.StopAll ();

		// Clicks stay locked from a correct answer until here, so the relisten and number buttons
		// ignore presses while goodFX plays.
		canClick = true;

	}

}
