/*
 * Marks the lighthouse as reached when an object tagged Player enters its trigger, and shows a
 * "Not Enough Light" banner when the fill bar's light is below 1.
 */
using UnityEngine;

namespace City
{
    public class LighthouseOff : MonoBehaviour
    {
        [SerializeField]
        bool isActive;
        UIManager manager;

        [SerializeField]
        bool faroUncompleted = true;

        public bool IsActive
        {
            get
            {
                return isActive;
            }

            set
            {
                isActive = value;
            }
        }

        public bool FaroUncompleted
        {
            get
            {
                return faroUncompleted;
            }

            set
            {
                faroUncompleted = value;
            }
        }

        /// <summary>
        /// Sets isActive on entry but never clears it here. The UIManager is looked up once, on
        /// first entry, and then cached.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Player")
            {
                isActive = true;

                if(manager == null)
                {
                    manager = FindObjectOfType<UIManager>();
                }

                if(manager._FillBarModule._CurrentLightAmount < 1f)
                {
                    Banners.BannerContainer._Instance.StartSequence("Not Enough Light");
                }
            }
        }
    }
}
