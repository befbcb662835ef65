using UnityEngine;
using Banners;

/// <summary>
/// Descripcion: Este componente da la interaccion del boton de obtener
/// y la mostrar una instruccion la primera vez
/// </summary>

namespace Tutorial
{
    /// <summary>
    /// One-shot trigger: the player's first touch shows the interaction banner, then the trigger
    /// object is destroyed.
    /// </summary>
    public class FirstInstruction : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                BannerContainer._Instance.SetInfo("One Banner", 0, "¿Ves ese objeto amarillo en el suelo?\nAcércate y pulsa el botón <sprite=1> para interactuar.",
                TypePose.instruction1, BannerType.Little, autoStart: true);
                Destroy(gameObject);
            }
        }
    }
}
