/*
 * Describes one puzzle entry and builds its selection button from a prefab on first request,
 * caching it for later calls.
 */
using UnityEngine;


[System.Serializable]
public class Item {
	public string mPuzzleName;
	public GameObject mPuzzleButtonPrefab;
	public GameObject mPuzzlePrefab;
	public int mDollIndex;
	public bool mIOSAvailable = true;

	private PuzzleButton mPuzzleButton;

	public PuzzleButton GetPuzzleButton (int puzzleIndex, Transform parent) {
		
		// After the first call, puzzleIndex and parent are ignored and the cached button is
		// returned.
		if (mPuzzleButton == null) {
			
			Debug.Log ("Instance " + mPuzzlePrefab);
			GameObject newButton = MonoBehaviour.Instantiate (mPuzzleButtonPrefab, parent);
			mPuzzleButton = newButton.GetComponent<PuzzleButton> ();
			mPuzzleButton.CreateListeners (puzzleIndex);
		}
		return mPuzzleButton;
	}
}
