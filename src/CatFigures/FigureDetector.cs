/*
 * Recognises a stroke drawn with the pointer as one of a few simple shapes, tints the drawn line
 * to match and reports the result. OnPointerDown starts a stroke and a sampling coroutine. Update
 * extends the LineRenderer whenever the world pointer position changes and records a corner in
 * `points` when the direction turns sharply. ShowFigureCoroutine adds the current tip every 0.1 s
 * and reruns Detect. OnPointerUp ends the stroke, runs Detect once more, raises FigureDetected and
 * starts a 0.6 s fade that clears the line. Detect prunes `points` in place, then classifies the
 * stroke by how many points remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CatFigures
{
    public class FigureDetector : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// True between a pointer down and the matching up; it gates Update's line extension, the
        /// sampler's loop and any second pointer-down start.
        /// </summary>
        bool drag = false;
        Vector3 point;
        [Attributes.Title("Information", order=0)]
        [SerializeField] List<Vector2> points;
        [Space(order = 1)]
        [Attributes.Name("─", 0, order = 2)]
        [SerializeField] Color horizontalColor;
        [Attributes.Name("|", 0, order = 3)]
        [SerializeField] Color verticalColor;
        [Attributes.Name("Λ", 0, order = 4)]
        [SerializeField] Color upColor;
        [Attributes.Name("<", 0, order = 5)]
        [SerializeField] Color leftColor;
        [Attributes.Name("V", 0, order = 6)]
        [SerializeField] Color downColor;
        [Attributes.Name(">", 0, order = 7)]
        [SerializeField] Color rightColor;
        [Attributes.Name("ϟ", 0, order = 8)]
        [SerializeField] Color lightningColor;
        [Space(order = 9)]

        [SerializeField] bool gizmos = true;
        [SerializeField] float z;

        /// <summary>
        /// Unit direction of the newest segment, pointing back from its end to its start, kept
        /// between Update calls so the next segment can be compared with it.
        /// </summary>
        private Vector2 Δ;
        public enum Quadrants {
            none = 0, first = 1, second = 2, third = 3, fourth = 4
        }
        /// <summary>
        /// Holds the last fade started by OnPointerUp and is never reset to null, so from the
        /// second stroke on OnPointerDown always stops it and clears the line.
        /// </summary>
        Coroutine fadeCoroutine;
        private Figures figure;
        /// <summary>
        /// Raised once per stroke, on pointer up, with the result of the final Detect, which may be
        /// Figures.none.
        /// </summary>
        public event System.Action<Figures> FigureDetected;
        [Attributes.Title("Components", order = 10)]
        [Attributes.Subtitle("Line", 0, order = 11)]
        [Attributes.Indent(1, order = 12)]
        [SerializeField] private LineRenderer lineRenderer;

        public void OnPointerDown(PointerEventData eventData)
        {
            // The !drag check keeps a second pointer-down from restarting a stroke already in
            // progress.
            if (PauseGameManager.Instance.softPaused) return;
            if (!drag)
            {
                drag = true;
                if (fadeCoroutine != null)
                {
                    StopCoroutine(fadeCoroutine);
                    points.Clear();
                    lineRenderer.positionCount = 0;
                }
                lineRenderer.startColor = Color.white;
                lineRenderer.endColor = Color.white;

                // Both new positions get the same start point, so the first pointer movement in
                // Update creates the third position and with it the first real segment for the
                // initial Δ.
                lineRenderer.positionCount += 2;
                // A depth of 10 puts the point on a plane 10 units in front of Camera.main; Update
                // and OnPointerUp use the same depth, so all points share that plane.
                point = Input.mousePosition; point.z = 10;
                point = Camera.main.ScreenToWorldPoint(point);

                lineRenderer.SetPosition(0, point);
                lineRenderer.SetPosition(1, point);

                points.Clear();
                points.Add(lineRenderer.GetPosition(1));

                StartCoroutine(ShowFigureCoroutine());
            }
        }

        public void Update()
        {
            if (drag)
            {
                point = Input.mousePosition; point.z = 10;
                point = Camera.main.ScreenToWorldPoint(point);
                // Unchanged positions are skipped so no zero-length segment is added, since its
                // normalized direction would be zero.
                if (point != lineRenderer.GetPosition(lineRenderer.positionCount - 1))
                {
                    // 1. Add a new segment at the end of the array. The new segment will follow the mouse position
                    lineRenderer.positionCount++;
                    lineRenderer.SetPosition(lineRenderer.positionCount - 1, point);
                    // 2. Before adding a new point (segment) verify if the slope between last 3 segments is bigger than acceptable (00 and 135)
                    #region Calculate Initial Δ
                    if (lineRenderer.positionCount == 3) Δ = new Vector2(lineRenderer.GetPosition(1).x - lineRenderer.GetPosition(2).x, lineRenderer.GetPosition(1).y - lineRenderer.GetPosition(2).y).normalized;
                    #endregion
                    else
                    {
                        #region Calculate Dynamic Δ
                        Vector2 Δn = new Vector2(lineRenderer.GetPosition(lineRenderer.positionCount - 1).x - lineRenderer.GetPosition(lineRenderer.positionCount - 2).x, lineRenderer.GetPosition(lineRenderer.positionCount - 1).y - lineRenderer.GetPosition(lineRenderer.positionCount - 2).y).normalized;
                        // Measures the angle between the reversed previous segment and the new
                        // one. A straight stroke gives 180°, so 135° or less means a turn of at
                        // least 45°, and the joint is kept as a corner. Example: moving right then
                        // up gives Δ = (-1,0) and Δn = (0,1), a dot product of 0 and an angle of
                        // 90°, so the joint is added.
                        if (Mathf.Acos(Δ.x * Δn.x + Δ.y * Δn.y) * 180 / Mathf.PI <= 135)
                            points.Add(lineRenderer.GetPosition(lineRenderer.positionCount - 2));
                        Δ = new Vector2(lineRenderer.GetPosition(lineRenderer.positionCount - 2).x - lineRenderer.GetPosition(lineRenderer.positionCount - 1).x, lineRenderer.GetPosition(lineRenderer.positionCount - 2).y - lineRenderer.GetPosition(lineRenderer.positionCount - 1).y).normalized;
                        #endregion
                    }
                }
            }
        }

        IEnumerator ShowFigureCoroutine()
        {
            while (drag)
            {
                // Samples the tip every 0.1 s and reclassifies, so the line colour follows the
                // shape during drawing; FigureDetected is raised only in OnPointerUp.
                yield return new WaitForSeconds(0.1f);
                points.Add(lineRenderer.GetPosition(lineRenderer.positionCount - 1));
                Detect();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            drag = false;
            point = Input.mousePosition; point.z = 10;
            points.Add(Camera.main.ScreenToWorldPoint(point));
            Detect();
            FigureDetected?.Invoke(figure);
            fadeCoroutine = StartCoroutine(FadeCoroutine());
        }

        void Detect()
        {
            // First pass: when an interior point has both neighbours within 0.25, two points
            // around it are removed and the scan restarts at index 1. Example: a distant P0
            // followed by P1, P2 and P3 all within 0.25 of each other becomes [P0, P2] at i = 2.
            for (int i = 1; i < points.Count - 1; i++)
            {
                #region Point too close forward or backward
                if(Vector2.Distance(points[i - 1], points[i]) <= 0.25f && Vector2.Distance(points[i], points[i + 1]) <= 0.25f)
                {
                    if (i == 1) // Remove initial
                    {
                        points.RemoveAt(i);
                        points.RemoveAt(i);
                    }
                    else if (i < points.Count - 1) // Intermediate point, we remove the before and the point wiper
                    {
                        points.RemoveAt(i - 1);
                        points.RemoveAt(i);
                    }
                    else // Remove final
                    {
                        points.RemoveAt(i - 1);
                        points.RemoveAt(i - 1);
                    }
                    i = 0;
                }
                #endregion
            }
            #region Alligned Points
            List<int> indexToRemoveByAlligned = new List<int>();
            // Second pass: marks each interior point where the turn from the incoming to the
            // outgoing direction is at most 60° (dot ≥ 0.5), judged on the unchanged list.
            // Example: for (0,0), (1,0), (2,0.1) the dot is ≈0.995, so (1,0) is marked; a 90°
            // corner gives 0 and stays.
            for (int i = 1; i < points.Count - 1; i++)
            {
                Vector2 v = (points[i] - points[i - 1]).normalized;
                Vector2 u = (points[i + 1] - points[i]).normalized;
                if (Vector2.Dot(v, u) >= 0.5f)
                {
                    indexToRemoveByAlligned.Add(i);
                }
            }
            // Marks are in ascending order, so after each removal the later marks shift down by
            // one and still point at the same points.
            for (int i = 0; i < indexToRemoveByAlligned.Count; i++)
            {
                int removeIndex = indexToRemoveByAlligned[i];
                points.RemoveAt(removeIndex);

                for (int j = i; j < indexToRemoveByAlligned.Count; j++)
                {
                    if (indexToRemoveByAlligned[j] > removeIndex)
                    {
                        indexToRemoveByAlligned[j]--;
                    }
                }
            }
            #endregion

            // Third pass: removes any interior point within 0.15 of either neighbour and restarts;
            // this pass never touches the first or last point.
            for (int i = 1; i < points.Count - 1; i++)
            {
                #region Point too close forward or backward
                if (Vector2.Distance(points[i - 1], points[i]) <= 0.15f || Vector2.Distance(points[i], points[i + 1]) <= 0.15f)
                {
                    points.RemoveAt(i);
                    i = 0;
                }
                #endregion
            }

            // Defaults, so any case below that does not match leaves Figures.none and a white
            // line.
            figure = Figures.none;
            lineRenderer.startColor = Color.white;
            lineRenderer.endColor = Color.white;
            #region Horizontal or Vertical = 2 Points
            if (points.Count == 2)
            {
                // Strokes shorter than 1 world unit stay none. Otherwise the longer axis decides
                // the direction, and a tie counts as horizontal. Example: (0,0) to (3,1) has |dx|
                // 3 ≥ |dy| 1, so it is horizontal.
                if (Vector2.Distance(points[0], points[1]) >= 1) // Determina distancia
                {
                    if (Mathf.Abs(points[1].x - points[0].x) >= Mathf.Abs(points[1].y - points[0].y)) // Derecha o izquierda y arriba o abajo
                    {
                        if (lineRenderer.startColor != horizontalColor)
                            lineRenderer.startColor = horizontalColor;
                        lineRenderer.endColor = horizontalColor;
                        figure = Figures.horizontal;
                    }
                    else
                    {
                        if (lineRenderer.startColor != verticalColor)
                            lineRenderer.startColor = verticalColor;
                        lineRenderer.endColor = verticalColor;
                        figure = Figures.vertical;
                    }
                    return;
                }
            }
            #endregion
            #region Triangles = 3 Points
            else if (points.Count == 3)
            {
                // Tests the middle point as an apex. Higher than both ends is up and lower is
                // down; then leftmost is left and rightmost is right. The y tests run first, so a
                // shape that fits both is classed by y; three points that match none stay none.
                if (points[0].y < points[1].y && points[1].y > points[2].y)
                {
                    if (lineRenderer.startColor != upColor)
                        lineRenderer.startColor = upColor;
                    lineRenderer.endColor = upColor;
                    figure = Figures.up;
                }
                else if (points[0].y > points[1].y && points[1].y < points[2].y)
                {
                    if (lineRenderer.startColor != downColor)
                        lineRenderer.startColor = downColor;
                    lineRenderer.endColor = downColor;
                    figure = Figures.down;
                }
                else if (points[0].x > points[1].x && points[1].x < points[2].x)
                {
                    if (lineRenderer.startColor != leftColor)
                        lineRenderer.startColor = leftColor;
                    lineRenderer.endColor = leftColor;
                    figure = Figures.left;
                }
                else if (points[0].x < points[1].x && points[1].x > points[2].x)
                {
                    if (lineRenderer.startColor != rightColor)
                        lineRenderer.startColor = rightColor;
                    lineRenderer.endColor = rightColor;
                    figure = Figures.right;
                }
            }
            #endregion
            #region Lightning = 5 Points
            else if (points.Count == 5)
            {
                // Any five-point stroke whose ends are at least 1 unit apart counts as lightning;
                // the middle points are not checked.
                if (Vector2.Distance(points[0], points[points.Count - 1]) >= 1)
                {
                    if (lineRenderer.startColor != lightningColor)
                        lineRenderer.startColor = lightningColor;
                    lineRenderer.endColor = lightningColor;
                    figure = Figures.lightning;
                }
            }
            #endregion
            #region No Figure
            else
            {
                // Point counts other than 2, 3 and 5, including 0, 1 and 4, end here.
                if (lineRenderer.startColor != Color.white)
                    lineRenderer.startColor = Color.white;
                lineRenderer.endColor = Color.white;
                figure = Figures.none;
                return;
            }
            #endregion
            return;
        }

        IEnumerator FadeCoroutine()
        {
            // Fades from the current start colour to the same RGB at zero alpha over 0.6 s, using
            // one colour for both ends. Example: 0.3 s in, an opaque colour has alpha 0.5.
            Color initialColor = lineRenderer.startColor;
            Color finalColor = new Color(lineRenderer.startColor.r, lineRenderer.startColor.g, lineRenderer.startColor.b, 0);

            float x = Time.time;
            while (Time.time <= (x + 0.6f))
            {
                lineRenderer.startColor = initialColor + (finalColor - initialColor) * ((Time.time - x) / 0.6f);
                lineRenderer.endColor = lineRenderer.startColor;
                yield return null;
            }
            lineRenderer.startColor = finalColor;
            lineRenderer.endColor = lineRenderer.startColor;
            // Once the fade ends, the points and line positions are cleared so the next stroke
            // starts empty.
            points.Clear();
            lineRenderer.positionCount = 0;
        }
        private void OnDisable()
        {
            // Clears on disable so that a re-enabled detector shows no leftover line.
            points.Clear();
            lineRenderer.positionCount = 0;
        }
    }
}
