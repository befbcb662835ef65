using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class responsible to adjust the collider to a rect transform that is
/// in 3D space with the sme size.
/// </summary>
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(BoxCollider))]
public class AdjustColliderToRectTransform : MonoBehaviour
{
    [SerializeField] float interval;

    RectTransform rt;
    BoxCollider box;

    Vector3[] corners = new Vector3[4];

    WaitForSeconds wait;

    private void Awake()
    {
      rt = GetComponent<RectTransform>();
      box = GetComponent<BoxCollider>();

      if(rt != null)
      {
        // The wait object is built once and reused for every pass of the loop.
        wait = new WaitForSeconds(interval);
        StartCoroutine(ApplySequence());
      }
    }

    #region Coroutines
    IEnumerator ApplySequence()
    {
      // The loop runs until this object is disabled or destroyed.
      while(true)
      {
        Apply();
        yield return wait;
      }
      
    }
    #endregion

    /// <summary>
    /// Method responsible for performing the necessary functions for the collider
    /// resize to picture the rectTransform
    /// </summary>
    void Apply()
    {
        rt.GetWorldCorners(corners);

        float x = 0, y = 0, z = 0;
        for(int i = 0; i < corners.Length; i++)
        {
          var pos = corners[i];
          x += pos.x;
          y += pos.y;
          z += pos.z;
        }

        // The average of the four corners is the rectangle's center in world space.
        x /= 4;
        y /= 4;
        z /= 4;

        box.center = rt.InverseTransformPoint(new Vector3(x, y, z));
        // Width runs corner 1 to 2 and height 0 to 1; both are divided by the root x scale to
        // return to local units, with a fixed depth of 0.5.
        box.size = new Vector3(Vector3.Distance(corners[2], corners[1]) / rt.root.localScale.x, Vector3.Distance(corners[0], corners[1]) / rt.root.localScale.x, 0.5f);
        
    }
}
