/*
 * Trigger volume that forwards overlaps with objects carrying the configured tag to the shared
 * CharacterMaterialSwapper. Both 3D and 2D physics callbacks are handled identically. While a
 * tagged collider stays inside, every RawImage under it is sent an enter request with this
 * trigger's occlusion type. When it leaves, they get an exit request. Unity calls the stay
 * callbacks on every physics step of the overlap, so enter is requested repeatedly, and
 * SetShader's shader check makes those repeats inert.
 */
using UnityEngine.UI;
using UnityEngine;

namespace MaterialSwapper
{
    public class MaterialSwapTrigger : MonoBehaviour
    {
        [Attributes.Title("Information")]
        [SerializeField]
        private string compareTag;
        [SerializeField] 
        private EOcclusionType occlusionType;

        /// <summary>
        /// SetOnEnter and SetOnExit differ only in the direction flag passed to SetShader.
        /// </summary>
        private void SetOnEnter(RawImage[] rendCollection)
        {
            for (int i = 0; i < rendCollection.Length; i++)
            {
                RawImage r = rendCollection[i];
                CharacterMaterialSwapper.Instance.SetShader(r, true, occlusionType);
            }
        }

        private void SetOnExit(RawImage[] rendCollection)
        {
            for (int i = 0; i < rendCollection.Length; i++)
            {
                RawImage r = rendCollection[i];
                CharacterMaterialSwapper.Instance.SetShader(r, false, occlusionType);
            }
        }

        private void OnTriggerStay(Collider other)
        {
            GameObject other_gameObject = other.gameObject;
            if(other_gameObject.CompareTag(compareTag))
            {
                // GetComponentsInChildren collects RawImages on the tagged object itself and its
                // active descendants, each switched independently.
                SetOnEnter(other.gameObject.GetComponentsInChildren<RawImage>());
            }
        }

        private void OnTriggerStay2D(Collider2D collision)
        {
            GameObject collision_gameObject = collision.gameObject;
            if(collision_gameObject.CompareTag(compareTag))
            {
                SetOnEnter(collision_gameObject.GetComponentsInChildren<RawImage>());
            }
        }

        private void OnTriggerExit(Collider other)
        {
            GameObject other_gameObject = other.gameObject;
            if(other_gameObject.CompareTag(compareTag))
            {
                // Exit handling mirrors stay, so an image switched here returns to normal only
                // when its own shader matches this trigger's type.
                SetOnExit(other.gameObject.GetComponentsInChildren<RawImage>());
            }
        } 

        private void OnTriggerExit2D(Collider2D collision)
        {
            GameObject collision_gameObject = collision.gameObject;
            if(collision_gameObject.CompareTag(compareTag))
            {
                SetOnExit(collision_gameObject.GetComponentsInChildren<RawImage>());
            }
        }
    }
}
