/*
 * Plain data pairing a lighthouse index with whether it is completed, set through the constructor
 * or the public fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class LighthouseData
{
    public int index;
    public bool isCompleted;

    public LighthouseData(int index, bool isCompleted)
    {
        this.index = index;
        this.isCompleted = isCompleted;
    }
}
