/*
 * Shows and hides the fireworks: StartShow activates each object in mFireworks, and ForceDie
 * deactivates them all again.
 */
using UnityEngine;

public class PartyManager : MonoBehaviour {
    public GameObject[] mFireworks;

    public void StartShow() {
        for (int i = 0; i < mFireworks.Length; i++) {
            mFireworks[i].SetActive(true);
        }
    }

    public void ForceDie() {
        for (int i = 0; i < mFireworks.Length; i++) {
            mFireworks[i].SetActive(false);
        }
    }
}
