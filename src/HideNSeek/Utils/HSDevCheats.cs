/*
 * MonoBehaviour with no members, so attaching it changes nothing.
 */
namespace HideNSeek.Utils
{




    using HideNSeek.Managers;
    using HideNSeek.Net;

    using UnityEngine;

    public class HSDevCheats : MonoBehaviour
    {





    }
}
