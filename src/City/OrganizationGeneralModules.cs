/*
 * Abstract base that only keeps a private reference to the UIManager passed in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace City
{
    public abstract class OrganizationGeneralModules
    {
        UIManager uiManager;
        public OrganizationGeneralModules(UIManager _uiManager)
        {
            uiManager = _uiManager;
            
        }

    }
}
