/*
 * Declares an empty component with no fields, methods or behaviour.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class BoolLineTest : MonoBehaviour
{
	
}
