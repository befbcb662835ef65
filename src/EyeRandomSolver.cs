using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Blinks at random intervals and sometimes switches to a random expression that is not excluded.
/// </summary>
[RequireComponent(typeof(EyeSetter))]
public class EyeRandomSolver : EyeExpressionSolver
{
    #region Constants
    private const float MIN_BLINK_INTERVAL = .5f;
    private const float MAX_BLINK_INTERVAL = 2.5f;
    private const float BLINK_TIME = .15f;

    private const float EXPRESSION_PROBABILITY = .65f;

    #endregion
    #region Configuration Atributes
    [SerializeField] private EyeRandomSolverConfiguration configuration;
    [SerializeField] private AnimationCurve probabilityCurve;
    [SerializeField] private string blinkName;
    [SerializeField] private string[] excludedExpressions;

    List<string> availableExpressions = new List<string>();
    #endregion
    #region Atributtes
    private float blinkTimer;
    private float timeToBlink;

    private bool isBlinking;

    /// <summary>
    /// To be able to use a deterministic way to 
    /// generate random numbers
    /// </summary>
    System.Random random;
    EyeSetter eyeSetter;

    #endregion

    #region Unity Methods
    private void Awake()
    {
        eyeSetter = GetComponent<EyeSetter>();

        if (configuration == null)
        {
            Debug.LogError("There is no Configuration to simulate expressions, shutting down...");
            Destroy(this);
        }

        configuration.InitializeLUT();

        // Seeded from the clock, so the sequence differs between runs.
        random = new System.Random((int)System.DateTime.Now.Ticks);

        //start available expressions list
        availableExpressions.Clear();

        if (excludedExpressions != null && excludedExpressions.Length > 0)
        {
            // An excluded name that is missing from the configuration has no effect.
            foreach (string name in configuration.expressions.Select(x => x.name))
            {
                if (!excludedExpressions.Contains(name))
                {
                    availableExpressions.Add(name);
                }
            }
        }
        else
        {
            availableExpressions = configuration.expressions.Select(x => x.name).ToList();
        }

    }

    // Update is called once per frame
    void Update()
    {
        // Count blinking time
        blinkTimer += Time.deltaTime;

        // If times up, try to blink or express otherwise
        if (blinkTimer > timeToBlink && !isBlinking)
        {
            StartCoroutine(Blink());
            SetNewBlinkTime();
            blinkTimer = 0;
        }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Throws if no expressions are available after exclusions.
    /// </summary>
    private (int X, int Y) GetExpression()
    {
        return (configuration.expressionsLUT[availableExpressions[random.Next(availableExpressions.Count)]]);
    }

    #endregion

    #region Coroutines

    /// <summary>
    /// Shows the blink expression for a moment and returns to the previous one.
    /// Afterwards, depending on the probability curve, it switches to a random available expression.
    /// </summary>
    private IEnumerator Blink()
    {
        isBlinking = true;

        //Get current eye index
        var position = eyeSetter._CurrentIndex;

        //Set blink expression
        var blinkAnimation = configuration.expressionsLUT[blinkName];
        eyeSetter.SetExpresionByIndex(blinkAnimation);

        yield return new WaitForSeconds(BLINK_TIME);

        //Returns to last position
        eyeSetter.SetExpresionByIndex(position);

        //Manages the new eye expression.
        if (probabilityCurve.Evaluate(UnityEngine.Random.Range(0f,1f)) <= EXPRESSION_PROBABILITY)
        {
            var animation = GetExpression();
            eyeSetter.SetExpresionByIndex(animation);
        }

        isBlinking = false;
    }

    #endregion

    private void SetNewBlinkTime()
    {
        timeToBlink = UnityEngine.Random.Range(MIN_BLINK_INTERVAL, MAX_BLINK_INTERVAL);
    }

    private void OnDisable()
    {
        isBlinking = false;
        eyeSetter.ResetEyes();
    }
}
