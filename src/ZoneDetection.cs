/*
 * Trigger that, when a Player-tagged collider enters, asks the NpcManager on the object named
 * PersonajesNpc to fill the zone numbered in this object's name, as a 0-based index.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class ZoneDetection : MonoBehaviour
{
    GameObject NpcManager;
    int numeroZona;
    string[] numbers;

    // Start is called before the first frame update
    void Start()
    {
        NpcManager = GameObject.Find("PersonajesNpc");
        // The last run of digits wins: "Zona3" gives 3, which becomes index 2.
        numbers = Regex.Split(this.gameObject.name, @"\D+");
        foreach (string number in numbers)
        {
            if (!string.IsNullOrEmpty(number))
            {
                numeroZona = int.Parse(number);

            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            NpcManager.GetComponent<NpcManager>().cambioArea(numeroZona - 1);
        }
    }
}
