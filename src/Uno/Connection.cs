/*
 * Connects to Photon and joins the lobby, turning an indicator image green once inside. Start
 * makes sure a LogConfiguration exists, creating one with a random name when none does, uses that
 * name as the Photon nickname and connects. The master-server callback then joins the lobby if not
 * already in one, and the lobby callback colors the image.
 */
using Photon.Pun;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Uno
{
    public class Connection : MonoBehaviourPunCallbacks
    {
        [Attributes.Foldout("Information")] [SerializeField] Image isConnected;

        private void Start()
        {
            if (LogConfiguration.instance == null)
            {
                // Without a prior configuration the generated object gets a new Personalization
                // with a random name from this list, so the nickname line below has a name to
                // read.
                LogConfiguration.instance = new GameObject("Log Configuration [Generated]", new Type[] { typeof(LogConfiguration) }).GetComponent<LogConfiguration>();
                LogConfiguration.instance.Ppersonalization = new Personalization.Personalization();
                string[] names = { "Caos", "Nix", "Gea", "Urano", "Oceano", "Eter", "Temis", "Cronos", "Rea", "Febe", "Ceo", "Tetis", "Hiperion", "Helios", "Selene", "Eos", "Aurora", "Zeus", "Hera", "Poseidon", "Hades", "Hefesto", "Hestia", "Demeter", "Afrodita", "Crono", "Hermes", "Leto", "Atena", "Ares", "Atlas", "Apolo", "Dionisio", "Asclepio", "Hebe", "Pan", "Epimeteo", "Pandora", "Hercules", "Prometeo", "Pirra", "Odiseo", "Persefone", "Deucalion", "Heracles", "Perseo", "Teseo", "Aquiles", "Ulises", "Orfeo", "Ajax", "Agamenon", "Arcantos", "Eneas", "Kratos" };
                LogConfiguration.instance.Ppersonalization.name = names[UnityEngine.Random.Range(0, names.Length)];
            }
            PhotonNetwork.NickName = LogConfiguration.instance.Ppersonalization.name;
            PhotonNetwork.ConnectUsingSettings();
        }

        public override void OnConnectedToMaster()
        {
            if (!PhotonNetwork.InLobby)
            {
                PhotonNetwork.JoinLobby();
            }
        }

        public override void OnJoinedLobby()
        {
            isConnected.color = Color.green;
        }
    }
}
