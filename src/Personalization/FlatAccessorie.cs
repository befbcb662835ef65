using UnityEngine;

/// <summary>
/// Descripcion: Este es el archivo asociado a los cósmeticos del personaje
/// </summary>

namespace Personalization
{
    /// <summary>
    /// Cosmetic entry whose name and Pitem both come from the referenced GameObject.
    /// </summary>
    [System.Serializable]
    public class FlatAccessorie : FlatItem
    {
        public GameObject item;

        //importantes en cui
        public override string name { get => item.name; }

        //se usa en equip
        public override Object Pitem { get => item; }
    }
}
