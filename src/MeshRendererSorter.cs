/*
 * When an object tagged Player enters the trigger, targetRenderer's order is set just below the
 * lowest or just above the highest order among the player's selected renderer kinds and canvases,
 * depending on sortingTargetType. When the player leaves, the order read in Awake is restored.
 * GetRenderers collects the kinds enabled in the targetRenderers flags, and the min and max
 * helpers fall back to 0 when none are found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Moves the target renderer behind or in front of the player while the player is inside the trigger.
/// </summary>
public class MeshRendererSorter : MonoBehaviour
{
    [SerializeField] private Renderer targetRenderer;
    [SerializeField] private SortingType sortingTargetType;
    [SerializeField] private TargetRenderer targetRenderers;
    private bool control;
    private int starting;
    private Renderer rend;
    private const string PLAYER_TAG = "Player";
    private static int? min;
    private static int? max;

    private void Awake()
    {
        // This line reads targetRenderer unconditionally, so it must be assigned even though the
        // trigger handlers check it for null.
        starting = targetRenderer.sortingOrder;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.gameObject.CompareTag(PLAYER_TAG))
            return;

        if (sortingTargetType == SortingType.Occludee)
        {
            if (targetRenderer != null)
                targetRenderer.sortingOrder = GetMinRendererSortingOrder(other.gameObject) - 2;
        }
        else if (sortingTargetType == SortingType.Occluder && targetRenderer != null)
        {
            // The order becomes two above the highest; for example, orders 5 and 8 give 10, which
            // draws in front.
            targetRenderer.sortingOrder = GetMaxSortingOrder(other.gameObject) + 2;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Only the player leaving restores the original order.
        if (!other.gameObject.CompareTag(PLAYER_TAG))
            return;

        if (targetRenderer != null)
            targetRenderer.sortingOrder = starting;
    }

    private int GetMinRendererSortingOrder(GameObject root)
    {
        int result = 0;
        var renderers = GetRenderers(root);

        // Min throws on an empty sequence, so this check keeps the result at 0 when no renderer or
        // canvas is collected.
        if (renderers.Item1.Count > 0 || renderers.Item2.Count > 0)
        {
            result = renderers.Item1.Select(rend => rend.sortingOrder)
                .Concat(renderers.Item2.Select(canv => canv.sortingOrder)).Min();
        }

        return result;
    }

    private int GetMaxSortingOrder(GameObject root)
    {
        int result = 0;
        var renderers = GetRenderers(root);

        if (renderers.Item1.Count > 0 || renderers.Item2.Count > 0)
        {
            result = renderers.Item1.Select(rend => rend.sortingOrder)
                .Concat(renderers.Item2.Select(canv => canv.sortingOrder)).Max();
        }

        return result;
    }

    private Tuple<List<Renderer>, List<Canvas>> GetRenderers(GameObject root)
    {
        var renderers = new List<Renderer>();
        var canvases = new List<Canvas>();

        // Each flag is tested on its own, so several kinds can be gathered at once. Only active
        // children are searched, because no includeInactive argument is passed.
        if (targetRenderers.HasFlag(TargetRenderer.Mesh))
            renderers.AddRange(root.GetComponentsInChildren<MeshRenderer>().Cast<Renderer>());

        if (targetRenderers.HasFlag(TargetRenderer.SkinnedMesh))
            renderers.AddRange(root.GetComponentsInChildren<SkinnedMeshRenderer>().Cast<Renderer>());

        if (targetRenderers.HasFlag(TargetRenderer.UIElement))
            canvases.AddRange(root.GetComponentsInChildren<Canvas>());

        if (targetRenderers.HasFlag(TargetRenderer.Sprite))
            renderers.AddRange(root.GetComponentsInChildren<SpriteRenderer>().Cast<Renderer>());

        // Item1 holds mesh, skinned mesh and sprite renderers together, while Item2 holds
        // canvases, whose sortingOrder is a separate property.
        return new Tuple<List<Renderer>, List<Canvas>>(renderers, canvases);
    }
}
