/*
 * Prices travel between transport points by their distance from the player. When the popup opens,
 * the points are ranked by distance; the nearest is free and each point further away costs more.
 * The matching buttons in the popup show those prices. The nearest point's button is hidden and
 * its name becomes the popup title.
 */
using Attributes;
using System.Linq;
using TMPro;
using UnityEngine;

namespace City
{
    /// <summary>
    /// Daqui o jogador pode viajar para o seu ponto desejado, sem que haja a necessidade de andar até ele.
    /// </summary>
    public class TransportPopUpHandler : PopupHandler
    {
        [SerializeField]
        private int InitialValue = 50;
        [SerializeField]
        private float percentToIncreace = 35f;
        [Title("Place of transport"), SerializeField]
        private TransportType transportType;

        #region Propertys
        public bool PposibleTravel { get; set; }
        public int Pprice { get; set; }
        public float PdistanceToPlayer { get; set; }
        public Vector3 PplaceLocalization { get; set; }
        public TransportType PtransportType { get => transportType; set => transportType = value; }
        #endregion
        [SerializeField]
        private GameObject player;
        [SerializeField]
        private TransportPopUpHandler[] myTransportPoints;
        [SerializeField]
        private TransportBtn[] myTransportBtns;
        private LighthouseManager gameManager;

        private TextMeshProUGUI titlePlace;

        private void Awake()
        {
            // The place location is the position of the second child, so the object needs at least
            // two children.
            PplaceLocalization = transform.GetChild(1).transform.position;
            gameManager = GameObject.FindGameObjectWithTag("GameController").GetComponent<LighthouseManager>();
        }

        public override void InitCallback(GameObject instance)
        {
            // Expects the popup instance to hold the title text at its first child's second child.
            // It must be found before VerifyPrice runs, because VerifyPrice writes the title.
            titlePlace = instance.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>();
            VerifyPrice(gameObject.transform);
        }

        private void VerifyPrice(Transform actualTransform)
        {
            //Percorrendo Transportes Visiveis
            for (int i = 0; i < myTransportBtns.Length; i++)
            {
                myTransportBtns[i].gameObject.SetActive(true);
            }
            //Percorrendo Todos os Transportes para atualizar a distancia
            for (int k = 0; k < myTransportPoints.Length; k++)
            {
                // Distances are refreshed for every point. The array is then replaced by a copy
                // sorted nearest first, so the loop index below is each point's rank by distance.
                myTransportPoints[k].PdistanceToPlayer = Vector3.Distance(myTransportPoints[k].transform.position, player.transform.position);
            }
            //Ordena do menor para o maior os transportes de acordo com a sua distancia
            myTransportPoints = myTransportPoints.OrderBy(tp => tp.PdistanceToPlayer).ToArray();
            //Percorrendo Transportes
            for (int i = 0; i < myTransportPoints.Length; i++)
            {
                // Rank 0 costs 0 and rank 1 costs InitialValue. Each later rank adds
                // percentToIncreace percent of the previous price, rounded. With the defaults 50
                // and 35, the prices are 0, 50, 68 (67.5 rounded) and 92 (91.8 rounded).
                myTransportPoints[i].Pprice = 0;
                //Faz a conversão de distancia para preço
                int index = i == 0 ? 0 : (i == 1 ? InitialValue : (int)(Mathf.Round(myTransportPoints[i - 1].Pprice * percentToIncreace / 100 + myTransportPoints[i - 1].Pprice)));
                myTransportPoints[i].Pprice = index;
                //Percorrendo Transportes Visiveis
                for (int j = 0; j < myTransportBtns.Length; j++)
                {
                    // A button matches a point by transport type. If several points share a type,
                    // the last one in ranking order sets the button's text.
                    if (myTransportPoints[i].PtransportType == myTransportBtns[j].TrnsType)
                    {
                        if (myTransportPoints[i].Pprice == 0)
                        {
                            myTransportBtns[j].gameObject.SetActive(false);
                            titlePlace.text = myTransportBtns[j].NamePlace;
                        }
                        myTransportBtns[j].TextCoins.text = "<sprite=0>   " + myTransportPoints[i].Pprice.ToString();
                    }
                }
            }
        }
    }
}
