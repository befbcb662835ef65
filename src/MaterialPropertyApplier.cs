using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class MaterialPropertyApplier
{
    private Dictionary<string, object> cache = new Dictionary<string, object>();

    public bool SaveProperty<T>(string name, T value)
    {
        return false;
    }

    public bool ApplyProperty(ref Material target, string name)
    {
        return false;
    }
}
