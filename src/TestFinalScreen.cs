/*
 * Component class with no fields or behavior of its own.
 */
using UnityEngine;

public class TestFinalScreen : MonoBehaviour
{
}
