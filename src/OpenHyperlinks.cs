/*
 * When the text is clicked, opens the ID of the TextMeshPro link under the pointer as a URL. If no
 * link was hit, it invokes onClick on every active Button under the parent, so clicking plain text
 * acts like pressing those buttons.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(TMP_Text))]
public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData)
    {
        TMP_Text text = GetComponent<TMP_Text>();

        // Returns -1 when the pointer is over no link.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(text, eventData.position, null);

        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = text.textInfo.linkInfo[linkIndex];

            Application.OpenURL(linkInfo.GetLinkID());
        }
        else
        {
            Button[] buttons = transform.parent.GetComponentsInChildren<Button>();
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].gameObject.activeInHierarchy)
                {
                    buttons[i].onClick.Invoke();
                }
            }
        }
    }
}
