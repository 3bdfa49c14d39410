/*
 * Runs a spelling round: each question shows one child of itemSequence, and the player builds its
 * name letter by letter with the button sequences, then presses the bifa button to check. A letter
 * button copies its current child index into the next slot in letters and shows that slot. A
 * button whose shown child is named "x" hides the last filled slot. CheckAnswer joins the names of
 * the visible slots and compares the result, ignoring case, with the shown child's name. A correct
 * word locks input and spawns goodFX, whose done event either ends the game or calls DoAsk, which
 * picks the next item and clears all slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.Events;
using EduUtils.GameUtil;

public class TypeWordsGenericGame : StarsMainGameScript<string> {

	public ParticleSystemCleaner goodFX;

	public AudioClip[] requirementClips;
	public AudioClip goodFXClip;
	public AudioClip badFXClip;

	public GameObject relistenButton;
	public GameObject bifaButton;

	public ObjectSequence itemSequence;
	/// <summary>
	/// Slots are filled left to right. Each slot's children must be in the same order as the
	/// buttons' children, because a slot is set by the button's child index and read back by name.
	/// </summary>
	public ObjectSequence[] letters;
	public ObjectSequence[] buttonSequences;

	public bool randomizeItems;

	public Transform letterParent;
	/// <summary>
	/// Indexed by the item index, so entry i places the letter row for item i; a null entry leaves
	/// the row where it was.
	/// </summary>
	public Transform[] letterPositions;

	private int currentItemIndex;
	private Randomizer rndItem;

	private bool canClick;
	/// <summary>
	/// Number of filled slots and index of the next one to fill, from 0 up to the length of the
	/// item's name.
	/// </summary>
	private int letterIndex;

	private IEnumerator doClickEffect;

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

		rndItem = new Randomizer (itemSequence.children, true);
		currentItemIndex = -1;

		// The relisten button is optional; without it, no voice can be replayed.
		if (relistenButton != null) {
			relistenButton.AddComponent <MouseEventSystem> ().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate (DoRelisten);
		}

		bifaButton.AddComponent <MouseEventSystem> ().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate (DoBifa);

		foreach (ObjectSequence _buttonSequence in buttonSequences) {
			_buttonSequence.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += new GenericMouseEvent<ObjectSequence>.MouseDelegate(ButtonClicked);
		}

		DoAsk ();
	} 


	private void DoAsk () {

		RegisterQuestion();

		// get the item
		if (randomizeItems) {
			currentItemIndex = rndItem.getRandom (false);
		} else {
			currentItemIndex++;
		}

		// set the letters' word 
		itemSequence.setCurrentChildIndex (currentItemIndex);

		// position and deactivate letters
		if (letterParent != null && letterPositions [currentItemIndex] != null) {
			letterParent.position =  letterPositions [currentItemIndex].position;
		}

		foreach (ObjectSequence _letter in letters) {
			if (_letter.gameObject.activeSelf) {
				_letter.gameObject.SetActive (false);
			}
		}

		// DoAsk hides all slots above, so the typed word starts empty for each item.
		letterIndex = 0;

		sManager.CleanUp ();
		sManager.StopAll ();

		canClick = true;
	}


	private void ButtonClicked (ObjectSequence target, MouseEventType type) {

		if (type == MouseEventType.MOUSE_DOWN && canClick) {

			// erase letter
			if (target.CurrentChild.name == "x") {

				// At 0 no slot is filled, and the erase press does nothing.
				if (letterIndex > 0) {
					letterIndex--;
					letters [letterIndex].gameObject.SetActive (false);
				}

				return;
			}

			// add letter
			if (letterIndex < itemSequence.CurrentChild.name.Length) {
				letters[letterIndex].setCurrentChildIndex (target.CurrentChildIndex);
				letters [letterIndex].gameObject.SetActive (true);

				letterIndex++;
			}

		} 


	}


	private void GoodFX_ParticleSystemDone (ParticleSystemEvent target) {

		bool endGame = false;

		if (randomizeItems) {
			if (!rndItem.randomRule.hasNumbersLeft ()) {
				endGame = true;
			}
		} else if (currentItemIndex >= itemSequence.children.Length - 1) {
			endGame = true;
		}

		if (endGame) {
			Debug.Log ("END GAME!");

			die ();
		} else {
			DoAsk ();
		}

	}


	private void DoBifa(GameObject target, MouseEventType type) {

		if (type == MouseEventType.MOUSE_DOWN && canClick) {

			doClickEffect = DoClickEffect ();
			StartCoroutine (doClickEffect);

		}

	}


	private IEnumerator DoClickEffect () {
		
		// The button is shrunk to 80% as press feedback, the answer is checked in the same frame,
		// and the scale is restored 0.08 s later.
		bifaButton.transform.localScale = Vector3.one * 0.8f;

		CheckAnswer ();

		yield return new WaitForSeconds (0.08f);

		bifaButton.transform.localScale = Vector3.one;

	}


	private void CheckAnswer () {
		
		// set the guessed string
		string _guessed = "";

		// Slots are joined in array order, skipping hidden ones. Example: visible slots "S", "o",
		// "l" give "Sol", which matches an item named "sol" because both sides are lowercased.
		foreach (ObjectSequence _letter in letters) {
			if (_letter.gameObject.activeSelf) {
				_guessed += _letter.CurrentChild.name;
			}
		}

		// check if both strings are the same
		if (itemSequence.CurrentChild.name.ToLower() == _guessed.ToLower ()) {

			// stop checking if we get inside this if statement
			canClick = false;

			Debug.Log ("Good!");

			goodFXSoundClip.Play ();

			RegisterAnswer (_guessed, true);

			ParticleSystemCleaner _goodFXClone = Instantiate (goodFX, itemSequence.CurrentChild.transform.position, Quaternion.identity);
			_goodFXClone.ParticleSystemDone += new ParticleSystemEvent.ParticlySystemDoneDelegate (GoodFX_ParticleSystemDone);


		} else {

			// A wrong word is registered with the typed string, and the bad sound played, only
			// when IsUniqueBadAnswer accepts it; the typed letters stay in place for editing.
			if (IsUniqueBadAnswer (_guessed)) {
				RegisterAnswer (_guessed, false);

				Debug.Log ("Bad!");

				badFXSoundClip.Play ();
			}

		}

	}

	private void DoRelisten(GameObject target, MouseEventType type) {
		if (type == MouseEventType.MOUSE_DOWN && canClick) {
			if (!sManager.IsPlaying (requirementClipsList [currentItemIndex])) {
				requirementClipsList [currentItemIndex].Play ();
			}
		}
	}


}
