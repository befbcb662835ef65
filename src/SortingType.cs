/*
 * Serializable enum with two sort roles, Occludee=0 and Occluder=1.
 */
using System;

[Serializable]
public enum SortingType {
    Occludee,
    Occluder
}
