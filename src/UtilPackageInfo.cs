/*
 * Holds a single public name field with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UtilPackageInfo
{
    public string name;
}
