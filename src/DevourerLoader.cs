/*
 * Feeds the saved devourer flags to MemoryParser, and returns null if reading them throws, such as
 * while Current is still null.
 */
using System.Collections.Generic;
using UnityEngine;

public class DevourerLoader : MemoryParser
{
    protected override Dictionary<string, bool> activationIformation
    {
        get
        {
            try { return GameData.Current._AliveDevourers; }
            catch { return null; }
        }
    }
}
