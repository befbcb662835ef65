/*
 * Holds the inspector references for one goal card and exposes them through read-only properties.
 * GoalsManagerUI writes the description, coin, target and progress texts, the slider range and
 * value, and swaps the award sprite. It also toggles the on/off button pair and the finish image,
 * which GoalsController animates after a claim along with the medal particles.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LabelGoal : MonoBehaviour
{
    /////////////////////////////////////////////////////////////////////
    ///TextLabels
    [Attributes.Foldout("Text label")]
    [SerializeField]TextMeshProUGUI textDescription;
    public TextMeshProUGUI _TextDescription { get { return textDescription; } }

    [Attributes.Foldout("Text label")]
    [SerializeField]TextMeshProUGUI textActualValue;
    /// <summary>
    /// The progress text is exposed as _TextProgres and shows the stage's current value.
    /// </summary>
    public TextMeshProUGUI _TextProgres { get { return textActualValue; } }

    [Attributes.Foldout("Text label")]
    [SerializeField]TextMeshProUGUI textCoins;
    public TextMeshProUGUI _TextCoins { get { return textCoins; } }

    [Attributes.Foldout("Text label")]
    [SerializeField]TextMeshProUGUI textGoalValue;
    public TextMeshProUGUI _TextGoalValue { get { return textGoalValue; } }

    //----------------------------------------------------------------
    //Componentes GameObject
    [Attributes.Foldout("Composition objects")]
    [SerializeField]Slider sliderFillGoal;
    public Slider _SliderFillGoal { get { return sliderFillGoal; } }

    [Attributes.Foldout("Composition objects")]
    [SerializeField]RectTransform buttonOff;
    /// <summary>
    /// buttonOff and buttonOn form a pair: only buttonOn carries the claim Button, and the code
    /// shows one while hiding the other.
    /// </summary>
    public RectTransform _ButtonOff { get { return buttonOff; } }

    [Attributes.Foldout("Composition objects")]
    [SerializeField]RectTransform buttonOn;
    public RectTransform _ButtonOn { get { return buttonOn; } }

    [Attributes.Foldout("Composition objects")]
    [SerializeField]RectTransform imgFinishGoal;
    /// <summary>
    /// The active state of this image is read back by SetUpLabel to decide whether the trophy
    /// sprite stays.
    /// </summary>
    public RectTransform _ImgFinishGoal { get { return imgFinishGoal; } }

    //----------------------------------------------------------------
    //Award Medals
    [Attributes.Foldout("Award Medals")]
    [SerializeField] Image awardIcon;
    [Attributes.Foldout("Award Medals")]
    [SerializeField] ParticleSystem particlesMedals;
    public Image _AwardIcon { get { return awardIcon; } }
    [Attributes.Foldout("Award Medals")]
    [SerializeField] Sprite[] awardIconsSprites;

    /// <summary>
    /// Sprites are indexed by stage, with index 3 used for the finished trophy, so the array needs
    /// at least four entries.
    /// </summary>
    public Sprite[] AwardIconsSprites { get { return awardIconsSprites; } }

    public ParticleSystem _ParticlesMedals { get { return particlesMedals; } }
}
