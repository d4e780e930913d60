/*
 * A doll piece the player drags and drops. It snaps into its own slot when dropped within
 * mSnapDistance of it; otherwise the manager sends it back to the pads. SetOriginalParent must
 * run, and mPuzzleManager must be set, before any drop, because OnEndDrag measures against the
 * parent and local position recorded there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PuzzlePiece : MonoBehaviour, IDragHandler, IEndDragHandler {
    public PuzzleManager mPuzzleManager;
    public float mSnapDistance = 50;

    Transform mOriginalParent;
    Vector3 mOriginalPosition;
    Vector2 mOriginalSize;
    bool mIsFromLeft;
    bool mPlaced;

    public void SetOriginalParent(Transform parent) {
        mOriginalParent = parent;
        mOriginalPosition = transform.localPosition;
        // Scale is kept as x and y only; SetSize later restores it with z set to 1.
        mOriginalSize = transform.localScale;
        mPlaced = false;
    }

    public Vector2 GetOriginalSize() {
        return mOriginalSize;
    }

    public void SetSize(Vector2 size) {
        transform.localScale = new Vector3(size.x, size.y, 1);
    }

    public void SetIsFromLeft(bool isFromLeft) {
        mIsFromLeft = isFromLeft;
    }

    public void OnDrag(PointerEventData eventData) {
        // Once placed, the piece ignores further drags.
        if (!mPlaced) {
            transform.position = eventData.position;
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (mPlaced) {
            return;
        }
        // With mSnapDistance 50 and the slot at world (512, 534), a drop at (540, 560) is about
        // 38.2 away and snaps, while a drop at (512, 600) is 66 away and goes back to the pads.
        if (Vector3.Distance(eventData.position, mOriginalParent.TransformPoint(mOriginalPosition)) <= mSnapDistance) {
            mPlaced = true;
            transform.SetParent(mOriginalParent, false);
            transform.localPosition = mOriginalPosition;
            SetSize(mOriginalSize);
            GetComponent<Outline>().enabled = false;
            mPuzzleManager.PlayPieceSucess();
            mPuzzleManager.SuccessPiece(mIsFromLeft);
        } else {
            mPuzzleManager.PlayPieceWrong();
            mPuzzleManager.PositionateInPastillas(this, mIsFromLeft);
        }
    }
}
