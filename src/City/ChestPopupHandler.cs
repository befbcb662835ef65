/*
 * Popup handler for a chest. When the popup initialises it centres the instance and stores this
 * object statically; once the chest menu opens, it records this object's indexer id in the save
 * data and hides the chest.
 */
using UnityEngine;
using static PopupHandler;

namespace City
{
    [RequireComponent(typeof(GameObjectIndexer))]
    public class ChestPopupHandler : PopupHandler
    {
        public static GameObject chest;
        public override void InitCallback(GameObject instance)
        {
            chest = base.gameObject;
            instance.GetComponent<RectTransform>().localPosition = Vector3.zero;
            instance.GetComponentInChildren<ChestMenu>().onOpen += UpdateInData;
        }
        void UpdateInData()
        {
            GameData.Current._Chests.Add(GetComponent<GameObjectIndexer>().id, false);
            gameObject.SetActive(false);
        }
    }
}
