/*
 * Base for buttons whose click action comes from a subclass's Execute, hooked to the sibling
 * Button in Awake.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public abstract class ButtonOverride : MonoBehaviour
{
    private Button btn;

    protected abstract void Execute();

    void Awake()
    {
        btn = GetComponent<Button>();
        btn.onClick.AddListener(Execute);
    }
}
