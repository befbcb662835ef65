/*
 * Exposes a byte identifier set in the Inspector, 0xFF by default, as read-only.
 */
using UnityEngine;

public class CommandBufferID : MonoBehaviour
{
    [SerializeField]
    private byte id = 0xFF;

    public byte _ID => id;
}
