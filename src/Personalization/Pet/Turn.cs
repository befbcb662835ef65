using UnityEngine;
using Attributes;
using UnityEngine.EventSystems;

namespace Personalization.Pet
{
    /// <summary>
    /// Contiene la lógica para girar con base
    /// en la posición del mouse un objetivo
    /// utilizando la interfaz <see cref="IDragHandler"/>.
    /// </summary>
    public class Turn : MonoBehaviour, IDragHandler
    {
        [Foldout("Information")]
        [SerializeField] private Transform pet;
        [Foldout("Information")]
        [SerializeField] private float speed;

        [Foldout("Components")]
        [SerializeField] private PersonalizationManager manager;

        /// <summary>
        /// Se llama cuando el mouse está en movimiento.
        /// </summary>
        /// <param name="eventData"> Datos del toque. </param>
        public void OnDrag(PointerEventData eventData)
        {
            // Only mostly horizontal drags rotate the pet, and none while the manager reports an
            // action in progress; dragging right turns it negatively around Y.
            if (!manager._Acting && Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y))
                pet.localEulerAngles -= new Vector3(0f, speed * eventData.delta.x, 0f);
        }
    }
}
