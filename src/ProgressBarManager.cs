/*
 * Fills mBar to current over total; for example, 1 of 4 gives 0.25.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarManager : MonoBehaviour {
    public Image mBar;

    public void SetProgress(int current, int total) {
        mBar.fillAmount = (float)current / total;
    }
}
