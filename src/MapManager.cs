using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class that listens to the events associated with the tab the player selects
/// in the minimap, in order to show or hide the interest points associated with it.
/// </summary>
public class MapManager : MonoBehaviour
{
    // Properties of the menu that opens and closes with the deploy button
    #region Menu information
    [Attributes.Foldout("Menu information")]
    [SerializeField] private RectTransform dropDownMenu;
    [Attributes.Foldout("Menu information")]
    [SerializeField] private float timeDeploy = .25f;
    [Attributes.Foldout("Menu information")]
    [SerializeField] private float maxValueToDeploy = 521;
    // Images of the maps
    [Attributes.Foldout("Images Mapas")]
    [SerializeField] GameObject littleMap;
    #endregion


    #region Menu information/Buttons
    // Interest point buttons
    [Attributes.Foldout("Menu information/Buttons")]
    [SerializeField] Button devourerBtn;
    [Attributes.Foldout("Menu information/Buttons")]
    [SerializeField] Button questionBtn;
    [Attributes.Foldout("Menu information/Buttons")]
    [SerializeField] Button miniGameBtn;
    [Attributes.Foldout("Menu information/Buttons")]
    [SerializeField] Button transportBtn;
    #endregion


    #region Menu information/Buttons/ColorsBtns
    // Button color selection
    [Attributes.Foldout("Menu information/Buttons/ColorsBtns")]
    [SerializeField] Color selected;
    [Attributes.Foldout("Menu information/Buttons/ColorsBtns")]
    [SerializeField] Color unselected;
    #endregion


    #region Menu information/Buttons/TypeButtons
    // Variables of the interest point type
    [Attributes.Foldout("Menu information/Buttons/TypeButtons")]
    [SerializeField] ETypePointOfInterest typeDevourer;
    [Attributes.Foldout("Menu information/Buttons/TypeButtons")]
    [SerializeField] ETypePointOfInterest typeQuestion;
    [Attributes.Foldout("Menu information/Buttons/TypeButtons")]
    [SerializeField] ETypePointOfInterest typeMinigame;
    [Attributes.Foldout("Menu information/Buttons/TypeButtons")]
    [SerializeField] ETypePointOfInterest typeTransport;
    #endregion

    // Previously instantiated simulated interest point images
    [SerializeField] private Transform parentImgs;


    // Reference to the object of the City
    private City.UIManager uiManagerCity;
    // Deploy dropdown boolean
    private bool isDeployed;
    // Toggle the minimap deployment
    private RectTransform toggleMenuBtn;
    // Refference to MapTranform
    private MapTransform mapTransform;

    // Variables names interest points
    private string miniGame = "minigame";
    private string question = "question";
    private string devourer = "devourer";
    private string transport = "transport";
    private string savePoint = "savePoint";
    private string devourerQuestion = "devourerQuestion";

    // List with the interest points
    private List<GameObject> pointOfInterest = new List<GameObject>();
    // List with the simulated interest points
    private List<SpriteRenderer> imgPointOfInterest = new List<SpriteRenderer>();

    /// <summary>
    /// Action that alerts when the player needs to focus the location again.
    /// </summary>
    public event Action OnFocusPlayer;

    private void Awake()
    {

        // The canvas tagged "Canvas City" must exist when this wakes, or the lookup throws before
        // any listener is set.
        uiManagerCity = GameObject.FindGameObjectWithTag("Canvas City").GetComponent<City.UIManager>();
        isDeployed = false;
        toggleMenuBtn = TransformUtils.Q<RectTransform>(transform, "Toggle Menu Btn");
        mapTransform = FindObjectOfType<MapTransform>();
        // Listeners are added once here; calling SetButtons again would stack duplicate handlers
        // on each tab.
        SetButtons();
    }

    private void Start()
    {
        // The map open and close events are subscribed with lambdas, so they cannot be removed
        // later and stay attached for the life of this object.
        uiManagerCity._MapUIModule.OnTurnOnMap += () =>
        {
            FillPointsOfInterest();
            OpenMap();
        };

        uiManagerCity._MapUIModule.OnTurnOffMap += () =>
        {
            CleanMap();
        };

        // Removing before adding keeps a single subscription even if Start runs against a
        // mapTransform that already holds these handlers.
        mapTransform.OnPlayerFocuss -= ActiveLittleImage;
        mapTransform.OnPlayerUnfocuss -= UnactiveLittleImage;
        mapTransform.OnPlayerFocuss += ActiveLittleImage;
        mapTransform.OnPlayerUnfocuss += UnactiveLittleImage;
    }

    private void OnDisable()
    {
        mapTransform.OnPlayerFocuss -= ActiveLittleImage;
        mapTransform.OnPlayerUnfocuss -= UnactiveLittleImage;
    }

    /// <summary>
    /// Make the deploy transition and save the player action isDeployed.
    /// </summary>
    public void ToggleMenu()
    {
        if (!isDeployed)
        {
            // The tween starts from the current height, so a toggle pressed mid-animation reverses
            // smoothly from where the menu is.
            LeanTween.value(dropDownMenu.gameObject, dropDownMenu.sizeDelta.y, maxValueToDeploy, timeDeploy).setOnUpdate((value) =>
            {
                dropDownMenu.sizeDelta = new Vector2(dropDownMenu.sizeDelta.x, value);
            });
            // The flag flips at once rather than on completion, so each press always targets the
            // opposite end.
            isDeployed = true;
        }
        else
        {
            LeanTween.value(dropDownMenu.gameObject, dropDownMenu.sizeDelta.y, 0, timeDeploy).setOnUpdate((value) =>
            {
                dropDownMenu.sizeDelta = new Vector2(dropDownMenu.sizeDelta.x, value);
            });
            isDeployed = false;
        }
    }

    /// <summary>
    /// Method that searches for all the interest points existing in the scene,
    /// and calls to the transformation method passing in the transforms of the current
    /// point and the simulated image instantiated so that you can transform the position
    /// of the simulated one to the same relative position as its referencing real point.
    /// </summary>
    private void FillPointsOfInterest()
    {
        // Each active point adds one object and one sprite, so pointOfInterest and
        // imgPointOfInterest grow in step and share indices.
        TypePointOfInterest[] points = FindObjectsOfType<TypePointOfInterest>();

        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].gameObject.activeSelf)
            {
                pointOfInterest.Add(points[i].gameObject);
                CheckTypePointOfInterest(points[i].gameObject.GetComponent<TypePointOfInterest>());
                // Indexing by i assumes every earlier point was active and matched a type; a
                // skipped point shifts the lists so the pair at i no longer lines up.
                mapTransform.TransformCoordinatesPointInterest(pointOfInterest[i].transform, imgPointOfInterest[i].transform);
            }
            else
            {
                print("El objeto : " + points[i] + " , se encuentra desactivado");
            }
        }
    }

    /// <summary>
    /// Method that run when the player open the complete map applying same transitions.
    /// </summary>
    private void OpenMap()
    {
        // Opening always resets every tab to the selected look with a full outline, matching the
        // sprites being shown again below.
        devourerBtn.GetComponent<Image>().color = selected;
        questionBtn.GetComponent<Image>().color = selected;
        miniGameBtn.GetComponent<Image>().color = selected;
        transportBtn.GetComponent<Image>().color = selected;

        TransformUtils.Q<Transform>(devourerBtn.transform, "Outline").transform.localScale = Vector3.one;
        TransformUtils.Q<Transform>(questionBtn.transform, "Outline").transform.localScale = Vector3.one;
        TransformUtils.Q<Transform>(miniGameBtn.transform, "Outline").transform.localScale = Vector3.one;
        TransformUtils.Q<Transform>(transportBtn.transform, "Outline").transform.localScale = Vector3.one;

        TypePointOfInterest[] points = FindObjectsOfType<TypePointOfInterest>();
        for (int i = 0; i < points.Length; i++)
        {

            if (points[i].gameObject.activeSelf)
            {
                // Points are appended a second time here, so after opening the list holds each
                // active point twice; only the first half lines up with the sprites.
                pointOfInterest.Add(points[i].gameObject);
                imgPointOfInterest[i].gameObject.SetActive(true);
                mapTransform.TransformCoordinatesPointInterest(pointOfInterest[i].transform, imgPointOfInterest[i].transform);
            }
            else
            {
                imgPointOfInterest[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Method that run when the player closes the full map, cleaning all the lists
    /// of interest points and the images of simulated ones.
    /// </summary>
    private void CleanMap()
    {
        print("Entro a clean");
        // Both lists are cleared together so the next open rebuilds them in matching order.
        pointOfInterest.Clear();
        imgPointOfInterest.Clear();

        // Elimino las imagenes simuladas de los puntos de interes
        foreach (Transform child in parentImgs)
        {
            Destroy(child.transform.gameObject);
        }

    }

    /// <summary>
    /// Set up the sprites based on the type of point of interest of
    /// the one that is returned.
    /// </summary>
    /// <param name="typeInterest"></param>
    private void CheckTypePointOfInterest(TypePointOfInterest typeInterest)
    {
        switch (typeInterest._ETypePointOfInterest)
        {
            //Minijuegos
            case ETypePointOfInterest.MiniGame:
                // The name passed here is the key ToggleImagesMap matches on, so each tab toggles
                // only sprites created with its name.
                imgPointOfInterest.Add(CreateSprite("Interest Points MiniMap/mp_ic_minijuegos", Color.white, miniGame, new Vector3(1.5f, 1.5f, 1.5f)));
                break;
            //Preguntas
            case ETypePointOfInterest.Question:
                imgPointOfInterest.Add(CreateSprite("Interest Points MiniMap/mp_ic_preguntas", Color.white, question, new Vector3(1.5f, 1.5f, 1.5f)));
                break;
            //Devoradores
            case ETypePointOfInterest.Devourer:
                imgPointOfInterest.Add(CreateSprite("Interest Points MiniMap/mp_ic_devoradores", Color.white, devourer, new Vector3(1f, 1, 1f)));
                break;
            //Transporte
            case ETypePointOfInterest.BusStation:
                imgPointOfInterest.Add(CreateSprite("Interest Points MiniMap/mp_ic_transporte", Color.white, transport, new Vector3(1.5f, 1.5f, 1.5f)));
                break;
            //Confundidos
            case ETypePointOfInterest.DevourerQuestion:
                // Confused points reuse the devourer name, so the devourer tab also toggles them.
                imgPointOfInterest.Add(CreateSprite("Interest Points MiniMap/mp_ic_devoradores", Color.yellow, devourer, new Vector3(1.5f, 1.5f, 1.5f)));
                break;
            //Guardado
            case ETypePointOfInterest.savePoint:
                // Save points get a name no tab uses, so they stay visible whatever filter is
                // chosen.
                imgPointOfInterest.Add(CreateSprite("Interest Points MiniMap/TUT_SAVE-ICON", new Color(1f, 1f, 1f, 0.5f), savePoint, new Vector3(1f, 1f, 1f)));
                break;

        }
    }

    /// <summary>
    /// Method that instantiates the simulated sprites, stablishing one of the atributes
    /// of its components, shuch as: position, scale, color, sprite.
    /// </summary>
    /// <param name="routeImageSprite">Sprite address of the one you want to instantiate.</param>
    /// <param name="colorImg">Image color.</param>
    /// <param name="nameImage">New image name</param>
    /// <param name="sizeImage">Desired scale for the image</param>
    /// <returns></returns>
    private SpriteRenderer CreateSprite(string routeImageSprite, Color colorImg, string nameImage, Vector3 sizeImage)
    {
        var gameobject = new GameObject();
        // The "Map" layer lets a camera that renders only that layer draw these sprites.
        gameobject.layer = LayerMask.NameToLayer("Map");
        gameobject.transform.localScale = sizeImage;
        // Subtracting -135 adds 135 degrees on z, e.g. from 0 the sprite ends at 135.
        gameobject.transform.localEulerAngles = gameobject.transform.localEulerAngles - new Vector3(0, 0, -135);

        SpriteRenderer spriteRenderer = gameobject.AddComponent<SpriteRenderer>();
        Sprite spriteResource = Resources.Load<Sprite>(routeImageSprite);
        spriteRenderer.sprite = spriteResource;
        gameobject.name = nameImage;
        spriteRenderer.color = colorImg;
        spriteRenderer.sortingOrder = 1;


        gameobject.transform.SetParent(parentImgs);
        // Sprites start hidden; OpenMap shows the ones whose point is active.
        gameobject.SetActive(false);
        return spriteRenderer;
    }


    /// <summary>
    /// Method that modifies the image of the tab buttons and
    /// calls to the function in charge of activating or deactivating
    /// the simulated interest points.
    /// </summary>
    /// <param name="typeInterest"></param>
    private void ChangeTypeOfInterest(ETypePointOfInterest typeInterest)
    {
        switch (typeInterest)
        {
            case ETypePointOfInterest.MiniGame:
                // The flag is never read by ToggleButtons, which decides from the current alpha
                // instead.
                bool isActiveSelected = false; ;
                ToggleButtons(miniGameBtn, isActiveSelected);
                ToggleImagesMap(miniGame);
                break;
            case ETypePointOfInterest.Question:
                bool isActiveSelected2 = false;
                ToggleButtons(questionBtn, isActiveSelected2);
                ToggleImagesMap(question);
                break;
            case ETypePointOfInterest.Devourer:
                bool isActiveSelected3 = false;
                ToggleButtons(devourerBtn, isActiveSelected3);
                ToggleImagesMap(devourer);
                break;
            case ETypePointOfInterest.BusStation:
                bool isActiveSelected4 = false;
                ToggleButtons(transportBtn, isActiveSelected4);
                ToggleImagesMap(transport);
                break;

        }
    }

    /// <summary>
    /// Method that changes the color of the borders of a button
    /// </summary>
    /// <param name="currentButton"></param>
    /// <param name="isActiveSelected"></param>
    private void ToggleButtons(Button currentButton, bool isActiveSelected)
    {
        RectTransform outlineCurrent = TransformUtils.Q<RectTransform>(currentButton.transform, "Outline");
        Image imgCurrent = currentButton.GetComponent<Image>();


        // Alpha is rounded to a 0-255 integer so exact comparisons work, e.g. 0.3 becomes 77 while
        // 0.298 becomes 76.
        int testColourAlpha = (int)Mathf.Round(imgCurrent.color.a * 255);


        // Only alphas of exactly 76 or 115 switch state; the inspector colors must round to these,
        // or clicks change nothing.
        if (testColourAlpha == 76)
        {
            imgCurrent.color = selected;
            outlineCurrent.localScale = Vector3.one;
        }
        else if (testColourAlpha == 115)
        {
            imgCurrent.color = unselected;
            outlineCurrent.localScale = Vector3.zero;
        }

    }


    /// <summary>
    /// Method that controls the clicks that the player makes
    /// in the tab buttons, either to activate or deactivate the
    /// interest points.
    /// </summary>
    /// <param name="nameImgTurnOff"></param>
    private void ToggleImagesMap(string nameImgTurnOff)
    {
        // Each sprite with the matching name is flipped on its own, so mixed visible states stay
        // mixed after a click.
        for (int i = 0; i < imgPointOfInterest.Count; i++)
        {
            if (imgPointOfInterest[i].name == nameImgTurnOff)
            {
                if (!imgPointOfInterest[i].gameObject.activeSelf)
                {
                    imgPointOfInterest[i].gameObject.SetActive(true);
                }
                else
                {
                    imgPointOfInterest[i].gameObject.SetActive(false);
                }

            }
        }
    }


    /// <summary>
    /// Method to add listeners to buttons
    /// </summary>
    private void SetButtons()
    {
        devourerBtn.onClick.AddListener(() =>
        {
            ChangeTypeOfInterest(typeDevourer);
        });
        questionBtn.onClick.AddListener(() =>
        {
            ChangeTypeOfInterest(typeQuestion);
        });
        miniGameBtn.onClick.AddListener(() =>
        {
            ChangeTypeOfInterest(typeMinigame);
        });
        transportBtn.onClick.AddListener(() =>
        {
            ChangeTypeOfInterest(typeTransport);
        });
    }

    /// <summary>
    /// Alert that helps to make the transformation between the real map and the simulated one.
    /// </summary>
    public void FocusPlayer()
    {
        OnFocusPlayer?.Invoke();
    }

    private void ActiveLittleImage() { littleMap.SetActive(true); }

    private void UnactiveLittleImage() { littleMap.SetActive(false); }

}
