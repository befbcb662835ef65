using UnityEngine;

/// <summary>
/// Descripcion: Componente asociado a cada item de la tienda de personalizacion o ropa
/// </summary>

namespace Shop
{
    /// <summary>
    /// Identifies a shop item by character type, inventory type and index within that type.
    /// </summary>
    public class PersonalizationItem : MonoBehaviour
    {
        public Character.Type sex; //sexo
        public Personalization.Inventory.Type type; //tipo de item
        public int index; //indice dentro de dicho tipo de item
    }
}
