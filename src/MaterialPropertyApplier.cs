using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class MaterialPropertyApplier
{
    private Dictionary<string, object> cache = new Dictionary<string, object>();

    /// <summary>
    /// Keeps the value under the property's name until ApplyProperty sets it on a material.
    /// </summary>
    public bool SaveProperty<T>(string name, T value)
    {
        cache[name] = value;
        return true;
    }

    /// <summary>
    /// Sets the saved float of the named property on target; false when none was saved.
    /// </summary>
    public bool ApplyProperty(ref Material target, string name)
    {
        if (!cache.TryGetValue(name, out object value) || !(value is float f)) return false;
        target.SetFloat(name, f);
        return true;
    }
}
