/*
 * Seat data set in the inspector: position, name label, turn highlight, uno marker and hand.
 * ActiveUno shows the seat's marker and runs an animation on the manager's shared uno image: it
 * spins for one second, holds for 1.5 seconds, fades over half a second, resets, and then invokes
 * the callback.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using System;

namespace Uno
{
    [Serializable]
    public class Player
    {
        public enum Position
        {
            bottom, right, top, left
        }

        public Position position;
        [SerializeField] TMP_Text nickName; public TMP_Text _nickName { get => nickName; }
        [SerializeField] Image turnImg; public Image _turnImg { get => turnImg; }
        [SerializeField] GameObject uno; public GameObject _uno { get => uno; }
        [SerializeField] Hand hand; public Hand _hand { get => hand; }

        public bool IsInUno()
        {
            return uno.activeSelf;
        }

        // Active the Uno Img
        public void ActiveUno(Action outputMethod)
        {
            // UnoImg Active
            uno.SetActive(true);

            // Player is not a MonoBehaviour, so the coroutine runs on the seat's Hand component.
            // Deactivating that Hand would stop the animation and the callback.
            hand.StartCoroutine(ActiveUnoCoroutine(outputMethod));
        }

        IEnumerator ActiveUnoCoroutine(Action outputMethod)
        {
            Manager.instance._unoImg.gameObject.SetActive(true);
            float initialRotation = Manager.instance._unoImg.eulerAngles.y;
            float finalRotation = -360;

            float time = Time.time;

            while (Time.time <= time + 1f)
            {
                // The curve maps elapsed time from 0 to 1 onto the rotation, moving from the
                // starting Y angle toward -360.
                Manager.instance._unoImg.eulerAngles = new Vector3(0, initialRotation + (finalRotation - initialRotation) * Manager.instance._unoCurve.Evaluate((Time.time - time) / 1f), 0);

                yield return null;
            }

            yield return new WaitForSeconds(1.5f);

            Image unoImgColor = Manager.instance._unoImg.gameObject.GetComponent<Image>();
            Color initialColor = Color.white;
            Color finalColor = Color.clear;

            time = Time.time;

            while (Time.time <= time + 0.5f)
            {
                // A linear fade from white to clear: at 0.25 s the colour is halfway between them,
                // with alpha 0.5.
                unoImgColor.color = initialColor + (finalColor - initialColor) * (Time.time - time) / 0.5f;

                yield return null;
            }

            // The image is restored to its starting rotation and colour, so the next uno call
            // starts from the same state.
            Manager.instance._unoImg.gameObject.SetActive(false);
            Manager.instance._unoImg.eulerAngles = new Vector3(0, initialRotation, 0);
            unoImgColor.color = initialColor;

            outputMethod.Invoke();
        }


        // Deactive the Uno Img
        public void DeactiveUno()
        {
            uno.SetActive(false);
        }
    }
}
