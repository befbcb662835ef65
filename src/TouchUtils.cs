/*
 * Tells whether the primary mouse button or touch acted on a usable region this frame.
 * currentCanvas must be assigned elsewhere, and the two down checks return false while it is null.
 * Overlay canvases test the pointer against a rect. Other canvases cast a physics ray from the
 * camera that skips the UI layer.
 */
using UnityEngine;

public static class TouchUtils
{
   public static Canvas currentCanvas;
   
   /// <summary>
   /// On a press, an overlay canvas tests the pointer against usableArea. Otherwise, and on any
   /// release whatever the render mode, the result is whether a ray through the pointer hits a
   /// collider, with usableArea only null-checked.
   /// </summary>
   public static bool GetUsableTouchatDown(this RectTransform usableArea, Camera cam)
   {
      if ( usableArea == null)
         return false;
      if(currentCanvas == null)
         return false;
      if (Input.GetMouseButtonDown(0)) 
      { 
         if (currentCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
         {
            if (RectTransformUtility.RectangleContainsScreenPoint(usableArea, Input.mousePosition))
            {
               return true;
            }
         }
         else
         {
            if (QueryInCannvas(Input.mousePosition, cam,Color.red))
               return true;
         }
      }
      else
      {
         if(Input.GetMouseButtonUp(0))
            if(QueryInCannvas(Input.mousePosition,cam,Color.blue))
               return true;
      }
      return false;
   }

   public static bool GetUsableTouchAtDown()
   {
      if(currentCanvas == null)
         return false;
      Camera cam = Camera.main;
      if (cam == null) return false;
      // Finds the first RectTransform named TouchableArea under the canvas, inactive objects
      // included.
      var usableArea = currentCanvas.transform.Q<RectTransform>("TouchableArea");
      if (usableArea == null) return false;
      return GetUsableTouchatDown(usableArea,cam);
   }

   /// <summary>
   /// True on every frame the button is held with the pointer inside usableArea; the camera-less
   /// overload treats the rect as a screen-space overlay.
   /// </summary>
   public static bool GetUsableTouch(RectTransform usableArea)
   {
      if (usableArea == null)
      {
         return false;
      }
      if (Input.GetMouseButton(0)) 
      { 
        if (RectTransformUtility.RectangleContainsScreenPoint(usableArea, Input.mousePosition))
         {
            return true;
         }
      }
      return false;
   }

   private static bool QueryInCannvas(Vector2 position, Camera cam, Color color)
   {
      if(cam == null)
         return false;
      Ray r = cam.ScreenPointToRay(position);
      // GetMask returns a bit mask, so ~obstacle keeps every layer except UI
      // in the ray's layer set.
      LayerMask obstacle = LayerMask.GetMask("UI");
      // The debug ray shows in the Scene view for five seconds: red for presses, blue for
      // releases.
      Debug.DrawRay(r.origin,r.direction * (cam.farClipPlane + 5),color,5);
      RaycastHit hit = new RaycastHit();
      // The ray reaches 5 units past the camera's far clip plane.
      if (Physics.Raycast(r, out hit, cam.farClipPlane + 5, ~obstacle))
      {
         return true;
      }

      return false;
   }
}
