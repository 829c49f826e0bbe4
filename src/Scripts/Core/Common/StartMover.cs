/*
 * On start, records the object's current world position as the target and jumps its RectTransform
 * to startAnchoredPos. After moveAfterTime seconds it tweens back to the recorded position over
 * moveTime seconds with iTween.
 */
using UnityEngine;

namespace Scripts.Core.Common
{
    public class StartMover : MonoBehaviour
    {
        [SerializeField]
        private Vector2 startAnchoredPos;

        private Vector3 toPos;

        [SerializeField]
        private float moveAfterTime = 1f;

        [SerializeField]
        private float moveTime = 2f;

        private void Start()
        {
            // Captured before the anchored position is overwritten, so the layout position becomes
            // the tween target.
            toPos = transform.position;
            GetComponent<RectTransform>().anchoredPosition = startAnchoredPos;
            var vPos = transform.position;
            transform.position = vPos;
            Invoke("MoveAfter", moveAfterTime);
        }

        private void MoveAfter()
        {
            iTween.MoveTo(gameObject, toPos, moveTime);
        }
    }
}
