/*
 * Maps a failed request's error text to a banner, but only when the configuration says data is
 * saved on the web; otherwise it does nothing.
 */
using UnityEngine;

public abstract class ErrorReceiver
{
    public static void ViewError(string error)
    {
        if (Configuration._Instance._IsWebSaved)
        {
            // Matching uses the exact status-line text, and any other string falls to the default
            // Time Out banner.
            switch (error)
            {
                case "HTTP/1.1 401 Unauthorized":
                    // Outside the log-in scene the banner is first wired to log the user out; on
                    // the log-in scene it is only shown.
                    if (!Loading._IsLogInScene)
                    {
                        Banners.BannerContainer._Instance.SetOutputMethod("Session Expired", 0, null,
                            City.ExitController.CallLogOut);
                    }

                    Banners.BannerContainer._Instance.StartSequence("Session Expired");
                    break;
                case "HTTP/1.1 500 Internal Server Error":
                    Banners.BannerContainer._Instance.StartSequence("Cannot Resolve Host");
                    break;
                default:
                    if (!Loading._IsLogInScene)
                    {
                        Banners.BannerContainer._Instance.SetOutputMethod("Time Out", 1, null,
                            City.ExitController.CallLogOut);
                    }

                    Banners.BannerContainer._Instance.StartSequence("Time Out");
                    break;
            }
        }
    }
}
