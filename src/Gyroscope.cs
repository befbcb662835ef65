/*
 * Turns on the device gyroscope when the component wakes, if the hardware supports one, and then
 * logs its enabled flag and attitude every frame.
 */
using UnityEngine;

public class Gyroscope : MonoBehaviour
{
    UnityEngine.Gyroscope g;
    bool gyroEnabled;

    // Use this for initialization
    void Awake()
    {
        gyroEnabled = false;
        EnableGyro();
    }

    void EnableGyro()
    {
        if (!gyroEnabled)
        {
            if (SystemInfo.supportsGyroscope)
            {
                gyroEnabled = true;
                g = Input.gyro;
                g.enabled = true;
            }

            // Without gyroscope support g stays null, so the flag ends false and Update returns
            // early.
            gyroEnabled = g != null && g.enabled;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (g == null) return;
        Debug.Log(string.Format("Gyro enabled = {0} | Gyro val = {1}", g.enabled, g.attitude));
    }
}
