/*
 * Serializable entries whose properties load resources through Resources.Load on each access,
 * returning null for a null or empty path.
 */
using UnityEngine;

namespace Personalization
{
[System.Serializable]
public class FlatLayout
{
    public Color color;
    public string texture;
    public Texture _texture { get { if (this.texture == null || this.texture == "") { return null; } return Resources.Load<Texture>(this.texture); }}
}
    
[System.Serializable]
public class FlatItem
{
    public bool obtained;
    public string sprite;
    public string material;

    public virtual string name { get { return ""; } }
    public Sprite _sprite { get { if (this.sprite == null || this.sprite == "") { return null; } return Resources.Load<Sprite>(this.sprite); }}
    /// <summary>
    /// Null in this base class; GetRandomItem excludes slot 0 of any list whose first entry returns
    /// null here.
    /// </summary>
    public virtual Object Pitem { get { return null; } }
    public Material _material { get { if (this.material == null || this.material == "") { return null; } return Resources.Load<Material>(this.material); }}
}
}
