using UnityEngine;

/// <summary>
/// Descripcion: Este es el archivo asociado a los cósmeticos relacionados con el pelo
/// </summary>

namespace Personalization
{
    /// <summary>
    /// Hair cosmetic backed by a Mesh; name and Pitem come from it.
    /// </summary>
    [System.Serializable]
    public class FlatHair : FlatItem
    {
        public Mesh item;

        //importantes en cui
        public override string name { get => item.name; }

        //se usa en equip
        public override Object Pitem { get => item; }
    }
}
