/*
 * Holds serializable transform targets and Transform query helpers. TransformState.Apply snaps or
 * tweens a target to a stored position, rotation and scale, and each part may inherit from a
 * parent instead. Inheriting reparents the target and sets that part to zero, or for scale to a
 * size fitting the parent. The TransformUtils extensions find descendant components by object name
 * or tag. GetSnappedScale computes the scale that makes one rect match another's world size.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class BoolVectorPair
{
    private string name;
    public bool inherit;
    public Vector3 value;

    public BoolVectorPair(string name, bool inherit, Vector3 value)
    {
        this.name = name;
        this.inherit = inherit;
        this.value = value;
    }
}

[Serializable]
public class TransformState
{
    [SerializeField] private BoolVectorPair position = new BoolVectorPair("Position",false,Vector3.zero);
    [SerializeField] private BoolVectorPair rotation = new BoolVectorPair ("Rotation",false,Vector3.zero);
    [SerializeField] private BoolVectorPair scale = new BoolVectorPair("Scale",false,Vector3.one);
    /// <summary>
    /// local picks local-space targets over world ones. An animationTime of zero or less applies at
    /// once; larger values tween over that many seconds.
    /// </summary>
    [SerializeField] private bool local;
    [SerializeField] private float animationTime;
    
    
    public void Apply(Transform target, Transform parent)
    {
        // Any inherited part reparents the target, keeping its world pose; with none inherited,
        // the current parent stays.
        if(position.inherit || rotation.inherit || scale.inherit)
            target.SetParent(parent);

        Vector3 s = scale.value;

        // For two RectTransforms, inherited scale fits the target to the parent's world size;
        // otherwise it falls back to one.
        if (scale.inherit)
        {
            if(target is RectTransform rt && parent is RectTransform prt)
                s = rt.GetSnappedScale(prt);
            else
                s = Vector3.one;
        }
        
        if (local)
        {
            if (animationTime <= 0)
            {
                // In local mode, inherited position and rotation mean zero offset from the parent.
                target.localPosition = position.inherit ? Vector3.zero : position.value;
                target.localEulerAngles = rotation.inherit? Vector3.zero : rotation.value;
                target.localScale = s;
            }
            else
            {
                // setIgnoreTimeScale(true) lets these LeanTween tweens run even while the time
                // scale is zero.
                target.LeanMoveLocal(position.inherit? Vector3.zero : position.value, animationTime).setIgnoreTimeScale(true);
                target.LeanRotate(rotation.inherit? Vector3.zero : rotation.value, animationTime)
                    .setIgnoreTimeScale(true);
                target.LeanScale(s, animationTime)
                    .setIgnoreTimeScale(true);
            }

        }
        else
        {
            if (animationTime <= 0)
            {
                // In world mode, an inherited part goes to the world origin or zero rotation, not
                // to the parent's pose.
                target.position = position.inherit? Vector3.zero : position.value;
                target.eulerAngles = rotation.inherit ? Vector3.zero : rotation.value;
                target.localScale = s;
            }
            else
            {
                target.LeanMove(position.inherit? Vector3.zero : position.value, animationTime)
                    .setIgnoreTimeScale(true);
                target.LeanRotate(rotation.inherit? Vector3.zero : rotation.value, animationTime)
                    .setIgnoreTimeScale(true);
                target.LeanScale(s, animationTime)
                    .setIgnoreTimeScale(true);
            }
        }
    }
}

public static class TransformUtils
{
    public static T Q<T>(this Transform t, string name) where T : Component
    {
        // Searches the object itself and all descendants, inactive ones included, and returns the
        // first match in hierarchy order, or null.
        return t.GetComponentsInChildren<T>(true).FirstOrDefault(comp => comp.gameObject.name == name);
    }
    public static T QTag<T>(this Transform t,string tag) where T : Component
    {
        return t.GetComponentsInChildren<T>(true).FirstOrDefault(comp => comp.gameObject.tag == tag);
    }
    
    public static T Q<T>(this CircleTransform ct, string name) where T : Component
    {
        // The same name and tag lookups, rooted at a CircleTransform's object.
        return ct.GetComponentsInChildren<T>(true).FirstOrDefault(comp => comp.gameObject.name == name);
    }
    public static T QTag<T>(this CircleTransform ct,string tag) where T : Component
    {
        return ct.GetComponentsInChildren<T>(true).FirstOrDefault(comp => comp.gameObject.tag == tag);
    }

    /// <summary>
    /// Used to calculate the scale ratio between transforms
    /// </summary>
    /// <param name="rt">Transform to modify</param>
    /// <param name="reference">Anchor Transform</param>
    /// <returns>Snapped Scale of the Transform</returns>
    public static Vector3 GetSnappedScale(this RectTransform rt, RectTransform reference)
    {
        var refWorldCorners = new Vector3[4];
        var thisWorldCorners = new Vector3[4];

        reference.GetWorldCorners(refWorldCorners);
        rt.GetWorldCorners(thisWorldCorners);

        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0 to 3
        // give the width and 0 to 1 the height, in world units.
        var referenceSize =
            new Vector2(Vector3.Distance(refWorldCorners[0], refWorldCorners[3]),
                Vector3.Distance(refWorldCorners[0], refWorldCorners[1]));

        var thisSize =
            new Vector2(Vector3.Distance(thisWorldCorners[0], thisWorldCorners[3]),
                Vector3.Distance(thisWorldCorners[0], thisWorldCorners[1]));

        // Each axis of the local scale is multiplied by reference size over own size: a 100-wide
        // rect at scale 1 against a 200-wide reference gets x scale 2. z keeps its value.
        return Vector3.Scale(rt.transform.localScale,new Vector3(referenceSize.x / thisSize.x,
            referenceSize.y / thisSize.y, 1));
    }

   
}
