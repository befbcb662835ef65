using System;
using System.Collections.Generic;
using UnityEngine;

namespace Banners
{
    /// <summary>
    /// name is the key GetBanner looks up in the container.
    /// </summary>
    [Serializable]
    public class BannerManager : ICharacterSuscribe
    {
        [Header("ID")]
        public string name;
        [Header("Stages")]
        public List<BannerInformation> banners;
        [Header("Active/Unactive")]
        public bool autoActiveUnactiveMovement = true;

        BannerInformation info;
        /// <summary>
        /// Position of the next banner to show; info holds the one on screen.
        /// </summary>
        int index;
        bool autoclose;


        public Action OnActiveMovement { get; set; }
        public Action OnUnactiveMovement { get; set; }

        public void StartSequence(bool autoclose = false)
        {
            index = 0;
            this.autoclose = autoclose;
            NextBanner(autoclose);
        }

        //Checks if there's some banners left to show. If it is not, it fires an action for general use. If there is, then it will show it and then call for the next banner with the initial autoclose parameter.
        public void NextBanner(bool autoclose = false)
        {
            // Detached first so the close handler is never attached twice and stays detached once
            // the sequence ends.
            Banner._Instance.OnCloseBanner -= OnCloseBanner;
            if (index >= banners.Count)
            {
                if (autoActiveUnactiveMovement) OnActiveMovement?.Invoke();
                return;
            }

            // After the post-increment, index equal to Count marks this as the last banner for
            // ShowMessage.
            info = banners[index++];

            if (autoActiveUnactiveMovement) OnUnactiveMovement?.Invoke();
            Banner._Instance.OnCloseBanner += OnCloseBanner;
            Banner._Instance.ShowMessage(info.msg, info.poseType, info.bannerType, index == banners.Count, autoclose, info.unfocusUI);
            Banner._Instance.OnOpenBanner += info.onOpenMethod;
        }

        //When its closed, we first call any methods the information has defined, unsuscribing the rest. Then, if it has a callback, we call it. If not, we just cntinue the loop.
        private void OnCloseBanner()
        {
            // Open and close hooks fire for one showing only and must be set again before a
            // replay.
            info.onCloseMethod?.Invoke();
            info.onOpenMethod = null;
            info.onCloseMethod = null;
            // A callback halts the sequence until something calls NextBanner; without one, the
            // next banner shows with the sequence's autoclose.
            if(info?.callback != null)
            {
                info?.callback.Invoke();
            }
            else
            {
                NextBanner(autoclose);
            }
        }
    }

}
