/*
 * Delegate type taking a tick count, seconds between ticks, a unit label and an optional exit
 * callback that defaults to null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System;
using Random = UnityEngine.Random;

public delegate void TimerModuleAction(int ticksCount, float secondsBetweenTicks, string unitOfMeasurement, Action exitFunction = null);
