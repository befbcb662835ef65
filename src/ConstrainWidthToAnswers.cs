using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class to adjust the width of the container and the answers that are inside
/// based on the text of the question
/// </summary>
public class ConstrainWidthToAnswers : MonoBehaviour
{
    [SerializeField] Transform questionsContainer;

    RectTransform[] answers;


    private City.QuestionContainer container;

    /// <summary>
    /// Action that is responsible for warning when the question container has already been adjusted.
    /// </summary>
    public static event Action<float> OnWidthSeted;

    private void Awake()
    {
        container = GetComponentInParent<City.QuestionContainer>();
    }
    private void OnEnable()
    {
        // The container is resolved in Awake, so this component must sit under a
        // QuestionContainer.
        container.OnUISeted += DelayedSetWidth;
    }
    private void OnDisable()
    {
        container.OnUISeted -= DelayedSetWidth;
    }

    private void DelayedSetWidth()
    {
        // Even a zero wait delays the resize past the current frame, after the answers are laid
        // out.
        StartCoroutine(SetWidth(0));

        Debug.Log("Aumentar delay en caso de que falle :v");
    }

    /// <summary>
    /// Method that adjusts the width of the parent container with respect to that
    /// of the response containers, then it is adjusted to the answer.
    /// </summary>
    /// <param name="time">Seconds to wait before adjusting</param>
    private IEnumerator SetWidth(float time)
    {
        yield return new WaitForSecondsRealtime(time);

        AnswerOption a = questionsContainer.GetComponentInChildren<AnswerOption>();
        Vector2 size = Vector2.zero;
        if (a)
        {
            RectTransform rt = (RectTransform)a.transform;
            size = rt.sizeDelta;

            // Every child of this object needs a LayoutElement, or the loop throws.
            answers = new RectTransform[transform.childCount];
            for (int i = 0; i < transform.childCount; i++)
            {
                answers[i] = transform.GetChild(i).transform as RectTransform;

                answers[i].GetComponent<LayoutElement>().minWidth = size.x;
                // Each answer is 5 units shorter than the first answer option, e.g. 80 becomes 75.
                answers[i].GetComponent<LayoutElement>().minHeight = size.y - 5;
                answers[i].sizeDelta = new Vector2(size.x, size.y - 5);
            }


        }
        // Listeners get the width 0.1 seconds after the resize, or 0 when no answer option was
        // found.
        yield return new WaitForSecondsRealtime(0.1f);
        OnWidthSeted?.Invoke(size.x);
    }


}
