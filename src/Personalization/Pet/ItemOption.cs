/*
 * Drives one clickable item tile in a UI list. It shows a sprite and marks selection by tinting
 * the selected frame and disabling the Button. It shows a locked state by swapping to the
 * unsaturedImage copy and showing the block overlay. Clicks are forwarded to whatever Action the
 * owner assigns through _OnClick.
 */
using Attributes;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Personalization.Pet {
    public class ItemOption : MonoBehaviour {

        private Action onClick;
        public Action _OnClick { get { return onClick; } set { onClick = value; } }
        [Foldout("Components")]
        [SerializeField] Image selected;
        [Foldout("Components")]
        [SerializeField] Image image;
        [Foldout("Components")]
        [SerializeField] Image unsaturedImage;
        [Foldout("Components")]
        [SerializeField] GameObject block;
        /// <summary>
        /// True only while the frame color exactly equals the color OnSelect(true) sets. After
        /// Block(true) the grey tint makes it false.
        /// </summary>
        public bool Selected {
            get {
                Color purple = Color.black;
                ColorUtility.TryParseHtmlString("#BF6CAB", out purple);
                return selected.color == purple;
            }
        }
        public Sprite _Image { 
            get { return image.sprite; } 
            // Both images receive the same sprite, so switching between them in Block keeps the
            // same picture.
            set {
                image.sprite = value;
                image.preserveAspect = true;
                unsaturedImage.sprite = value;
                unsaturedImage.preserveAspect = true;
            } 
        }
        /// <summary>
        /// Reads the active flag of the unsaturedImage object, which Block toggles, instead of a
        /// stored field.
        /// </summary>
        public bool Blocked { get { return unsaturedImage.gameObject.activeSelf; }  }


        /// <summary>
        /// A selected tile's Button is made non-interactable so it cannot be clicked again, and
        /// deselecting restores it. Block state is left unchanged.
        /// </summary>
        public void OnSelect(bool value) {
            if (value) {
                Color purple = Color.black;
                ColorUtility.TryParseHtmlString("#BF6CAB", out purple);
                selected.color = purple;
                GetComponent<Button>().interactable = false;
            } else {
                selected.color = Color.white;
                GetComponent<Button>().interactable = true;
            }
        }

        public void Block(bool value) {
            if (value) {
                selected.color = new Color(0.5f, 0.5f, 0.5f, 1);
                image.gameObject.SetActive(false);
                unsaturedImage.gameObject.SetActive(true);
                GetComponent<Button>().interactable = false;
            } else {
                selected.color = Color.white;
                image.gameObject.SetActive(true);
                unsaturedImage.gameObject.SetActive(false);
                GetComponent<Button>().interactable = true;
            }
            block.SetActive(value);
        }

        /// <summary>
        /// Does nothing when no handler is assigned, because of the null-conditional call.
        /// </summary>
        public void OnClick() {
            onClick?.Invoke();
        }
    }
}
