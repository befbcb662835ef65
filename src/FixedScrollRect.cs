/*
 * A ScrollRect that forces both scrollbar handles to one fixed size, set after the base class
 * updates them, every LateUpdate and on each canvas rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ScrollRect that keeps the handles of its scrollbars at a fixed size.
/// </summary>
public class FixedScrollRect : ScrollRect
{
    [SerializeField] private float size = 0.2f;

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (horizontalScrollbar)
        {
            horizontalScrollbar.size = size;
        }
        if (verticalScrollbar)
        {
            verticalScrollbar.size = size;
        }
    }

    public override void Rebuild(CanvasUpdate executing)
    {
        // The size is written after base.Rebuild so it overwrites whatever size the base class
        // set.
        base.Rebuild(executing);
        if (horizontalScrollbar)
        {
            horizontalScrollbar.size = size;
        }
        if (verticalScrollbar)
        {
            verticalScrollbar.size = size;
        }
    }
}
