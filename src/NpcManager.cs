/*
 * Moves one of two alternating NPC groups onto the spawn points of the zone the player has just
 * entered. Awake collects both groups (this object's children and Npc2's children) and the zones
 * (zonasPadre's children) in hierarchy order. cambioArea then places the group whose turn it is,
 * so the group left in the previous zone stays there while the other group fills the new one.
 * Re-entering the zone last filled changes nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class NpcManager : MonoBehaviour
{
    /// <summary>
    /// Chooses the group placed next: 0 uses npcs and 1 uses npcs2. It flips only after a
    /// placement.
    /// </summary>
    int intercalado;
    [SerializeField] GameObject zonasPadre;
    [SerializeField] GameObject Npc2;
    /// <summary>
    /// Index of the zone filled last; it starts at -1 so the first call always places a group.
    /// </summary>
    int zonaActualRetentiva;
    List<GameObject> npcs = new List<GameObject>();
    List<GameObject> npcs2 = new List<GameObject>();
    List<GameObject> zonas = new List<GameObject>();

    private void Awake()
    {
        intercalado = 0;
        zonaActualRetentiva = -1;
        foreach (Transform child in transform)
        {
            npcs.Add(child.gameObject);
        }

        foreach (Transform child in Npc2.transform)
        {
            npcs2.Add(child.gameObject);
        }

        foreach (Transform child in zonasPadre.transform)
        {
            zonas.Add(child.gameObject);
        }
    }

    public void cambioArea(int zonaActual)
    {

        // Example: calls with 2, 0, 0 place npcs at zone 2, then npcs2 at zone 0. The third call
        // does nothing, so npcs goes next.
        if (intercalado == 0)
        {
            if (zonaActual != zonaActualRetentiva)
            {
                // Spawn point i of the zone receives NPC i of the group, so each group needs at
                // least as many children as the zone has points. A point tagged Sit or Walk plays
                // that animation, and any other tag plays Idle.
                for (int i = 0; i < zonas[zonaActual].transform.childCount; i++)
                {
                    npcs[i].transform.position = zonas[zonaActual].transform.GetChild(i).transform.position;
                    npcs[i].transform.rotation = zonas[zonaActual].transform.GetChild(i).transform.rotation;
                    if (zonas[zonaActual].transform.GetChild(i).tag == "Sit")
                    {
                        npcs[i].GetComponent<Animation>().Play("Sit");

                    }
                    else if (zonas[zonaActual].transform.GetChild(i).tag == "Walk")
                    {
                        npcs[i].GetComponent<Animation>().Play("Walk");
                    }
                    else
                    {
                        npcs[i].GetComponent<Animation>().Play("Idle");
                    }
                }
                zonaActualRetentiva = zonaActual;
                intercalado = 1;
            }
        }
        else if (intercalado == 1)
        {
            if (zonaActual != zonaActualRetentiva)
            {
                for (int i = 0; i < zonas[zonaActual].transform.childCount; i++)
                {
                    npcs2[i].transform.position = zonas[zonaActual].transform.GetChild(i).transform.position;
                    npcs2[i].transform.rotation = zonas[zonaActual].transform.GetChild(i).transform.rotation;

                    if (zonas[zonaActual].transform.GetChild(i).tag == "Walk")
                    {
                        npcs2[i].GetComponent<Animation>().Play("Walk");
                    }
                    else if (zonas[zonaActual].transform.GetChild(i).tag == "Sit")
                    {
                        npcs2[i].GetComponent<Animation>().Play("Sit");
                    }
                    else
                    {
                        npcs2[i].GetComponent<Animation>().Play("Idle");
                    }
                }
                zonaActualRetentiva = zonaActual;
                intercalado = 0;
            }
        }
    }
}
