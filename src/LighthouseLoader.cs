/*
 * Supplies no activation data, so MemoryParser's load takes its failure path.
 */
using System.Collections.Generic;
using UnityEngine;

public class LighthouseLoader : MemoryParser
{
    protected override Dictionary<string, bool> activationIformation
    {
        get 
        { return null; }
    }
}
