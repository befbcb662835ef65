/*
 * Drives an EyeSetter from the local position of an effector transform, so the eyes track an
 * animated point. Awake finds the effector with transform.root.Q and the configured effector
 * string, and caches the setter's width and height. Each LateUpdate, GetExpressionByAnimation
 * turns one configured local axis into the horizontal offset and another into the vertical one.
 * Each is scaled to the cached size, shifted by the config offsets, clamped, and passed to
 * SetExpresionByIndex. Disabling the component resets the eyes to (0, 0).
 */
using UnityEngine;
using UnityEngine.Animations;

[RequireComponent(typeof(EyeSetter))]
public class EyeAnimationSolver : EyeExpressionSolver
{
    #region Configuration Atributes

    [SerializeField] private EyeAnimationSolverConfiguration config;

    #endregion

    #region Atributtes

    EyeSetter eyeSetter;
    Transform effector;

    #endregion

    #region Properties

    private int _Width { get; set; }
    private int _Height { get; set; }

    #endregion

    #region Unity Methods

    private void Awake()
    {
        // check for needed components
        if (config == null) { Debug.LogError("Configuration is not present, shutting down..."); Destroy(this); }

        eyeSetter = GetComponent<EyeSetter>();

        // Get effector point for animation
        effector = transform.root.Q<Transform>(config.effector);

        // abort if point reference are null
        if (effector == null) { Debug.LogError("Expression Animation Solver could not find effector transform inside hierarchy, shutting down..."); Destroy(this); }


        // start atributtes
        _Width = eyeSetter.width;
        // Width and height are copied only once, here in Awake, so later changes to the
        // EyeSetter's size never reach this solver.
        _Height = eyeSetter.height;
    }

    private void LateUpdate()
    {
        // LateUpdate runs after the frame's animation update, so the effector position read here
        // is the one animated in this frame.
        eyeSetter.SetExpresionByIndex(GetExpressionByAnimation());
    }

    #endregion

    #region Public Methods

    public (int x, int y) GetExpressionByAnimation()
    {
        //Get local x position between
        float positionX = 0;
        float positionY = 0;

        // Considering actual motion range
        switch (config.effectorAxisX)
        {
            case Axis.X:
                // Takes the distance from motionRangeMin as a fraction of the range; because of
                // Abs, a point below the minimum counts the same as one above it. Example: min
                // -0.5, range 1, local x 0.25 gives 0.75, or 0.25 when inverted. Lerp, which
                // clamps t to 0..1, then scales it to the width, so a width of 4 gives 1.
                positionX = (Mathf.Abs(effector.localPosition.x - config.motionRangeMin)) / config.motionRange;
                positionX = (config.invertX) ? (1 - positionX) : positionX;
                positionX = Mathf.Lerp(0, _Width, positionX);
                break;
            case Axis.Y:
                positionX = (Mathf.Abs(effector.localPosition.y - config.motionRangeMin)) / config.motionRange;
                positionX = (config.invertX) ? (1 - positionX) : positionX;
                positionX = Mathf.Lerp(0, _Width, positionX);
                break;
            case Axis.Z:
                positionX = (Mathf.Abs(effector.localPosition.z - config.motionRangeMin)) / config.motionRange;
                positionX = (config.invertX) ? (1 - positionX) : positionX;
                positionX = Mathf.Lerp(0, _Width, positionX);
                break;
        }

        //Set result for uvX with offset;
        int uvX = Mathf.Clamp(Mathf.RoundToInt(positionX) + config.offsetX, 0, _Width);

        // The Y mapping uses the signed difference, so a position below motionRangeMin gives a
        // negative fraction that Lerp clamps to 0, or to 1 after inversion.
        switch (config.effectorAxisY)
        {
            case Axis.X:
                positionY = (effector.localPosition.x - config.motionRangeMin) / config.motionRange;
                positionY = (config.invertY) ? (1 - positionY) : positionY;
                positionY = Mathf.Lerp(0, _Height, positionY);
                break;
            case Axis.Y:
                positionY = (effector.localPosition.y - config.motionRangeMin) / config.motionRange;
                positionY = (config.invertY) ? (1 - positionY) : positionY;
                positionY = Mathf.Lerp(0, _Height, positionY);
                break;
            case Axis.Z:
                positionY = (effector.localPosition.z - config.motionRangeMin) / config.motionRange;
                positionY = (config.invertY) ? (1 - positionY) : positionY;
                positionY = Mathf.Lerp(0, _Height, positionY);
                break;
        }
        //Set result for uvY with offset;
        int uvY = Mathf.Clamp(Mathf.RoundToInt(positionY) + config.offsetY, 0, _Height);

        // Both values were rounded, shifted by the config offsets and clamped. For example, a
        // rounded 1 plus offsetX 1 gives 2, which stays within [0, width]. SetExpresionByIndex
        // then clamps to the same ranges again.
        return (uvX, uvY);
    }
    #endregion

    private void OnDisable()
    {
        // ResetEyes writes offset (0, 0) to the renderer but leaves the setter's _CurrentIndex
        // unchanged.
        eyeSetter.ResetEyes();
    }
}
