using UnityEngine;

/// <summary>
/// Descripcion: Este script contiene el tipo de mascota de la tienda asociado
/// </summary>

namespace Shop
{
    public class PetItem : MonoBehaviour
    {
        /// <summary>
        /// Compared as "cat", "dog", "bird" or "octopus".
        /// </summary>
        public string pet;
    }
}
