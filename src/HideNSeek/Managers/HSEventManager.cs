/*
 * Routes game events through Photon when online and, offline, hands them straight to handlers
 * registered on OnEventReceived, so the same calls work without a connection. RaiseEvent checks
 * the online flag on every call to pick the path.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Linq;
using UnityEngine;

namespace HideNSeek.Managers {
public abstract class HSEventManager : MonoBehaviour {
        
    //replacement for PhotonNetwork.RaiseEvent system that emulates it offline
    public static event Action<byte, object> OnEventReceived
    {
        add
        {

            if (onEventReceived == null)
            {
                onEventReceived = value;
            }
            else if (!onEventReceived.GetInvocationList().Contains(value))
            {
                onEventReceived += value;
            }

        }

        remove
        {
            if (onEventReceived != null && onEventReceived.GetInvocationList().Contains(value))
            {
                onEventReceived -= value;
            }

        }
    }




    private static Action<byte, object> onEventReceived;

    public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
    {
        if (HSGameStateObserver._IsOnline)
        {
            return PhotonNetwork.RaiseEvent(eventCode, eventContent, raiseEventOptions, sendOptions);
        }
        else
        {

            // Offline, handlers run synchronously inside this call, and the method still returns
            // false.
            if(onEventReceived != null) { onEventReceived(eventCode, eventContent); }

        }

        return false;
    }
}
}
