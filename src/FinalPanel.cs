using UnityEngine;

/// <summary>
/// End panel that QuestionCounter opens when all 52 questions are answered; found in the scene the
/// first time _Instance is read.
/// </summary>
public class FinalPanel : MonoBehaviour
{
    [SerializeField] private RectTransform panel;

    private static FinalPanel instance;

    public static FinalPanel _Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<FinalPanel>();
            }

            return instance;
        }
    }

    public void Open()
    {
        panel.gameObject.SetActive(true);
    }
}
