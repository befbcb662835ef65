/*
 * Travel button for one transport type. Awake caches the cinematics manager, the player and the
 * city UIManager, and reads the place name and coin label from named children. GoToPlace scans the
 * configured transport points and, for each one whose type matches, asks Money to charge its
 * price. The callback passed to SpendOnTravel updates the money display, hides the popup, counts a
 * travel goal, plays the transport cinematic for the current character type and moves the player
 * to that point's position.
 */
using FMODUnity;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Video;

namespace City
{
    public class TransportBtn : MonoBehaviour
    {
        #region Serialized Fields
        [SerializeField]
        private TransportType trnsType;
        [SerializeField]
        private List<TransportPopUpHandler> pointsOfTransport;
        /// <summary>
        /// Not serialized; it is found by name in Awake and exposed through TextCoins.
        /// </summary>
        private TextMeshProUGUI textCoins;
        [SerializeField]
        private Transform popUpContainer;

        #endregion

        #region Properties
        public TextMeshProUGUI TextCoins
        {
            get
            {
                return textCoins;
            }

            set
            {
                textCoins = value;
            }
        }
        
        public TransportType TrnsType
        {
            get
            {
                return trnsType;
            }

            set
            {
                trnsType = value;
            }
        }

        public string NamePlace
        {
            get
            {
                return namePlace;
            }

            set
            {
                namePlace = value;
            }
        }
        #endregion
        #region Non Serialized Fields
        ManagerCinematics managerCinematics;
        GameObject player;
        UIManager uiManager;
        string namePlace;
        Character character;
        #endregion
        #region Core methods to the object

        void Awake()
        {
            managerCinematics = FindObjectOfType<ManagerCinematics>();
            player = GameObject.FindGameObjectWithTag("Player");
            uiManager = GameObject.FindGameObjectWithTag("Canvas City").GetComponent<UIManager>();
            // Only the text is copied, so later changes to the label do not reach namePlace.
            namePlace = transform.Q<TextMeshProUGUI>("Place txt").text;
            textCoins = transform.Q<TextMeshProUGUI>("Coins txt");

        }
        #endregion

        #region Subscription methods

        /// <summary>
        /// Transport player to a place
        /// </summary>
        public void GoToPlace()
        {
            // Each point whose type matches gets its own SpendOnTravel call, and points of other
            // types are ignored.
            for (int i = 0; i < pointsOfTransport.Count; i++)
            {
                if (TrnsType == pointsOfTransport[i].PtransportType)
                {
                    // Copies i because a C# for loop shares one variable. A callback that captured
                    // i directly and ran after the loop would read the final value, not this
                    // point's index.
                    int index = i;
                    Money.Pinstance.SpendOnTravel(pointsOfTransport[i].Pprice, () =>
                    {
                        uiManager.UpdateMoney();
                        uiManager.HidePopUp();
                        GoalsController.ModifieGoalsValues("_TravelTimes", 1);

                        // The character is looked up when the callback runs, so its type at that
                        // moment picks the video.
                        character = GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
                        switch (character.Ptype)
                        {
                            case Character.Type.boy:
                                managerCinematics.SetVideoAndPlay(Resources.Load<VideoClip>("Videos/2-TransportBoy"), Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture"), false, false, false, false, 1f, "event:/MUSICAS/MusicaCinematicaTransporte", null);
                                break;
                            case Character.Type.girl:
                                managerCinematics.SetVideoAndPlay(Resources.Load<VideoClip>("Videos/2-TransportGirl"), Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture"), false, false, false, false, 1f, "event:/MUSICAS/MusicaCinematicaTransporte", null);
                                break;
                            case Character.Type.robot:
                            // The robot and any type not listed share the robot video.
                            default:
                                managerCinematics.SetVideoAndPlay(Resources.Load<VideoClip>("Videos/2-TransportRobot"), Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture"), false, false, false, false, 1f, "event:/MUSICAS/MusicaCinematicaTransporte", null);
                                break;
                        }
                        // The player is moved after the cinematic has been started, to the
                        // position of the point that was charged.
                        player.transform.position = pointsOfTransport[index].PplaceLocalization; 

                    }, 
                    popUpContainer);
                }
            }

        }
        #endregion
    }
}
