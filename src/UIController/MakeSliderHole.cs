/*
 * Opens and closes a gap named Hole among the answer slider's children so a dragged answer has a
 * visible place to land. Grabbing an answer widens the hole to the width reported by
 * ConstrainWidthToAnswers and moves it to the grabbed index; dropping shrinks it back to -42 wide.
 * Container events re-seat the hole on setup and collapse it 0.1 real seconds after the answers
 * are reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Descripcion: este componente se usa para crear un hueco en el slider horizontal de respuestas
/// </summary>

namespace UIController
{
    public class MakeSliderHole : MonoBehaviour
    {
        [SerializeField] RectTransform content = default;
        [SerializeField] float animTime = default;
        [SerializeField] HorizontalLayoutGroup layout = default;
        RectTransform hole;
        City.QuestionContainer container;
        SimpleDraggable simple;
        int lastIndex;
        float width;

        private void Awake()
        {
            hole = transform.Q<RectTransform>("Hole");
            container = GetComponentInParent<City.QuestionContainer>();
        }
        private void OnEnable()
        {
            container.OnUISeted += Init;
            container.OnAnswersReseted += CallDelayReset;

            SimpleDraggable.OnDropEvent += Close;
            SimpleDraggable.OnGrabEvent += Open;

            ConstrainWidthToAnswers.OnWidthSeted += SetWidth;

            LeanTween.moveX(content, 0, 0).setIgnoreTimeScale(true);
        }
        private void OnDisable()
        {
            container.OnUISeted -= Init;
            container.OnAnswersReseted -= CallDelayReset;
            ConstrainWidthToAnswers.OnWidthSeted -= SetWidth;

            SimpleDraggable.OnDropEvent -= Close;
            SimpleDraggable.OnGrabEvent -= Open;
        }

        void SetWidth(float w)
        {
            width = w;
            // Collapses the hole at once, then CallClose animates to the same closed size after
            // 0.1 seconds.
            hole.sizeDelta = new Vector2(-42, hole.sizeDelta.y);
            CallClose();
        }

        void CallDelayReset() { StartCoroutine(DelayReset(0.1f)); }
        IEnumerator CloseDelayed(float time)
        {

            yield return new WaitForSecondsRealtime(time);
            Close();
        }
        void Close()
        {
            LeanTween.cancel(hole);
            LeanTween.size(hole, new Vector2(-42, 490), animTime).setIgnoreTimeScale(true);
        }
        void CallClose() { StartCoroutine(CloseDelayed(0.1f)); }

        void Open(int index)
        {
            LeanTween.cancel(hole);
            // Index -1 animates the opening; any other index opens the hole instantly at the
            // position SetDrag then gives it.
            if (index == -1) LeanTween.size(hole, new Vector2(width, 490), animTime).setIgnoreTimeScale(true);
            else LeanTween.size(hole, new Vector2(width, 490), 0).setIgnoreTimeScale(true);
            SetDrag(index);
        }

        IEnumerator DelayReset(float time)
        {
            yield return new WaitForSecondsRealtime(time);
            LeanTween.cancel(hole);
            LeanTween.size(hole, new Vector2(-42, 490), 0).setIgnoreTimeScale(true);
        }

        void Init()
        {
            hole.SetSiblingIndex(-1);
            // Reads back the index Unity actually assigned, which SetDrag compares against.
            lastIndex = hole.GetSiblingIndex();
        }
        void SetDrag(int index)
        {
            if (index == -1) return;
            // Moving right skips the hole's own old slot: lastIndex 2 and index 4 put it at 3,
            // while lastIndex 5 and index 2 put it at 2.
            hole.SetSiblingIndex(lastIndex <= index ? index - 1 : index);
            lastIndex = index;
        }
    }
}
