/*
 * Shows one puzzle-selection button as one of five alternative child objects and sends their
 * clicks to the PuzzleManager singleton. CreateListeners stores the puzzle index and wires a click
 * handler on each assigned object. The Set methods choose which object is visible, activating one
 * and hiding the others.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleButton : MonoBehaviour {
	public GameObject mButtonUnlock;
	public GameObject mButtonLock;
	public GameObject mButtonCompleted;
	public GameObject mButtonUnlockGame;
	public GameObject mButtonCommingSoon;
	/// <summary>
	/// The click lambdas read this when they run, not when they are created, so they use the index
	/// from the latest CreateListeners call.
	/// </summary>
	int mButtonIndex;

	public void CreateListeners (int buttonIndex) {
		mButtonIndex = buttonIndex;

		// Unlocked and completed objects both open the puzzle at the stored index, while locked
		// and coming-soon objects both call PuzzleLock.
		if (mButtonUnlock) {
			// Clearing first means a repeated CreateListeners call replaces the handler instead of
			// adding a second one that would also fire.
			mButtonUnlock.GetComponent<Button> ().onClick.RemoveAllListeners ();
			mButtonUnlock.GetComponent<Button> ().onClick.AddListener (
				() => {
					Singleton<PuzzleManager>.Instance.InitPuzzle (mButtonIndex);
				}
			);
		}

		if (mButtonLock) {
			mButtonLock.GetComponent<Button> ().onClick.RemoveAllListeners ();
			mButtonLock.GetComponent<Button> ().onClick.AddListener (
				() => {
					Singleton<PuzzleManager>.Instance.PuzzleLock ();
				}
			);
		}

		if (mButtonCompleted) {
			mButtonCompleted.GetComponent<Button> ().onClick.RemoveAllListeners ();
			mButtonCompleted.GetComponent<Button> ().onClick.AddListener (
				() => {
					Singleton<PuzzleManager>.Instance.InitPuzzle (mButtonIndex);
				}
			);
		}

		if (mButtonUnlockGame) {
			mButtonUnlockGame.GetComponent<Button> ().onClick.RemoveAllListeners ();
			mButtonUnlockGame.GetComponent<Button> ().onClick.AddListener (
				() => {
					Singleton<PuzzleManager>.Instance.ParentalControlClick ();
					Singleton<PuzzleManager>.Instance.PlayCelebrate();
				}
			);
		}

		if (mButtonCommingSoon) {
			mButtonCommingSoon.GetComponent<Button> ().onClick.RemoveAllListeners ();
			mButtonCommingSoon.GetComponent<Button> ().onClick.AddListener (
				() => {
					Singleton<PuzzleManager>.Instance.PuzzleLock ();
				}
			);
		}

	}

	public GameObject GetButtonUnlock () {
		return mButtonUnlock;
	}

	public GameObject GetButtonLock () {
		return mButtonLock;
	}

	/// <summary>
	/// Every Set method needs the first four objects assigned, and only the coming-soon object is
	/// checked before use.
	/// </summary>
	public void SetLock () {
		mButtonLock.SetActive (true);
		mButtonUnlock.SetActive (false);
		mButtonCompleted.SetActive (false);
		mButtonUnlockGame.SetActive (false);
		if (mButtonCommingSoon) {
			mButtonCommingSoon.SetActive (false);
		}
		

	}

	public void SetUnlock () {
		mButtonLock.SetActive (false);
		mButtonUnlock.SetActive (true);
		mButtonCompleted.SetActive (false);
		mButtonUnlockGame.SetActive (false);
		if (mButtonCommingSoon) {
			mButtonCommingSoon.SetActive (false);
		}
	}

	public void SetCompleted () {
		mButtonLock.SetActive (false);
		mButtonUnlock.SetActive (false);
		mButtonCompleted.SetActive (true);
		mButtonUnlockGame.SetActive (false);
		if (mButtonCommingSoon) {
			mButtonCommingSoon.SetActive (false);
		}
	}

	public void SetUnlockGame () {
		mButtonLock.SetActive (false);
		mButtonUnlock.SetActive (false);
		mButtonCompleted.SetActive (false);
		mButtonUnlockGame.SetActive (true);
		if (mButtonCommingSoon) {
			mButtonCommingSoon.SetActive (false);
		}

	}
	/// <summary>
	/// Unlike the other states, this one fails unless mButtonCommingSoon is assigned.
	/// </summary>
	public void SetCommingsoon () {
		mButtonLock.SetActive (false);
		mButtonUnlock.SetActive (false);
		mButtonCompleted.SetActive (false);
		mButtonUnlockGame.SetActive (false);
		mButtonCommingSoon.SetActive (true);
	}
}
