/*
 * Keeps named banner sequences in one ScriptableObject asset, loaded lazily from Resources, and
 * lets other code edit and run them by name. Each method first finds the BannerManager with that
 * name, then either changes one BannerInformation entry picked by a wrapped index or starts,
 * advances or trims the whole sequence. BannerManager reads an entry only when it reaches it, so
 * edits must land before the sequence gets there.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Banners
{
    [CreateAssetMenu(fileName = "Banner Container", menuName = "Scriptable Objects/Banner Container")]
    public class BannerContainer : ScriptableObject
    {
        [SerializeField] List<BannerManager> sequences;

        static BannerContainer instance;

        /// <summary>
        /// Static instance that needs to be referenced when trying to manage Banner Manager.
        /// </summary>
        public static BannerContainer _Instance
        {
            get
            {
                if (instance == null)
                {
                    // Resources.Load returns null when no asset of this name is in a Resources
                    // folder, so the load is retried on every access until it succeeds.
                    instance = Resources.Load<BannerContainer>("Banner Container");
                }

                return instance;
            }
        }

        public List<BannerManager> Sequences => sequences;

        public BannerManager GetBanner(string name)
        {
            // Returns the first exact name match or null. Every method below dereferences the
            // result, so an unknown name throws NullReferenceException.
            return sequences.FirstOrDefault(b => b.name == name);
        }

        public void StartSequence(string name)
        {
            GetBanner(name).StartSequence();
        }

        /// <summary>
        /// A one-argument call binds to the overload above, because it omits no optional parameter.
        /// </summary>
        public void StartSequence(string name, bool autoclose = false)
        {
            GetBanner(name).StartSequence(autoclose);
        }

        public void SetInfo(string name, int index, BannerInformation info, bool autoStart = false)
        {
            // Replaces the whole entry, which drops any callbacks attached to the old one.
            // autoStart restarts the sequence at its first entry.
            GetBanner(name).banners[RepeatIndex(name, index)] = info;

            if (autoStart) StartSequence(name);
        }

        public void SetInfo(string name, int index, string msg, TypePose poseType, BannerType bannerType = BannerType.Little, Action callback = null, Action onCloseMethod = null, Action onOpenMethod = null, bool autoStart = false)
        {
            // The constructor takes onOpenMethod before onCloseMethod, the reverse of this
            // method's order.
            BannerInformation info = new BannerInformation(msg, poseType, bannerType, callback, onOpenMethod, onCloseMethod);
            SetInfo(name, index, info, autoStart);
        }

        public void SetCallback(string name, int index, Action callback, bool desactivateBlocker = false)
        {
            // Removing each handler before adding it stops repeat calls from stacking duplicates.
            // A non-null callback makes BannerManager pause the sequence when the banner closes.
            GetBanner(name).banners[RepeatIndex(name, index)].callback -= Banner._Instance.DesactiveBlocker;
            GetBanner(name).banners[RepeatIndex(name, index)].callback += Banner._Instance.DesactiveBlocker;
            GetBanner(name).banners[RepeatIndex(name, index)].callback -= callback;
            GetBanner(name).banners[RepeatIndex(name, index)].callback += callback;

        }

        public void SetOutputMethod(string name, int index, Action onOpenMethod = null, Action onCloseMethod = null)
        {
            // A null argument leaves that delegate unchanged. BannerManager resets both fields to
            // null after the banner closes.
            GetBanner(name).banners[RepeatIndex(name, index)].onOpenMethod -= onOpenMethod;
            GetBanner(name).banners[RepeatIndex(name, index)].onOpenMethod += onOpenMethod;
            GetBanner(name).banners[RepeatIndex(name, index)].onCloseMethod -= onCloseMethod;
            GetBanner(name).banners[RepeatIndex(name, index)].onCloseMethod += onCloseMethod;
        }

        public void SetMsg(string name, int index, string msg)
        {
            GetBanner(name).banners[RepeatIndex(name, index)].msg = msg;
        }

        public void SetBannerType(string name, int index, BannerType bannerType)
        {
            GetBanner(name).banners[RepeatIndex(name, index)].bannerType = bannerType;
        }

        public void SetActiveUnactiveMovement(string name, bool autoActiveUnactiveMovement)
        {
            GetBanner(name).autoActiveUnactiveMovement = autoActiveUnactiveMovement;
        }

        public void SetUnfocus(string name, int index, bool unfocus)
        {
            GetBanner(name).banners[RepeatIndex(name, index)].unfocusUI = unfocus;
        }



        public void ClearFrom(string name,int index)
        {
            // Unlike the setters, this index is not wrapped, so it must be between 0 and Count.
            // With 5 entries, index 2 removes entries 2 to 4.
            BannerManager a = GetBanner(name);
            int cont = a.banners.Count;
            a.banners.RemoveRange(index, cont - index);
        }

        public void NextBanner(string name)
        {
            // The banner shown by this call gets autoclose false, whatever StartSequence was
            // given.
            GetBanner(name).NextBanner();
        }

        public void CloseBanner()
        {
            Banner._Instance.CloseBanner(true);
        }

        //We make the list biger throw methods when before is empty
        private void MakeBiger(string name, int index)
        {
            BannerManager a = GetBanner(name);
            int cont = a.banners.Count;
            if(index >= cont)
            {
                for(int i = 0; i < cont - index; i++)
                {
                    a.banners.Add(new BannerInformation("", TypePose.sad));
                }
            }
        }

        //We calculate the index given an sequence to return the closest possible index in range so that we dont get over limits.
        private int RepeatIndex(string name, int index)
        {
            // With 3 entries, index 7 gives 7 % 3 = 1. An empty list makes % divide by zero and
            // throw.
            return index % GetBanner(name).banners.Count;
        }

        public void CleanAllCallbacks(string name,int index)
        {
            // Also drops the blocker handler from SetCallback, so on close BannerManager moves
            // straight to the next entry.
            GetBanner(name).banners[RepeatIndex(name, index)].callback = null;
        }
    }

    [Serializable]
    public class BannerInformation
    {
        [SerializeField, TextArea(1, 5)] public string msg;
        [SerializeField] public TypePose poseType;
        [SerializeField] public Action callback;
        [SerializeField] public BannerType bannerType;
        public Action onCloseMethod;
        public Action onOpenMethod;

        [SerializeField]
        public bool unfocusUI = true;

        public BannerInformation(string msg, TypePose poseType, BannerType bannerType = BannerType.Little, Action callback = null,Action onOpenMethod = null ,Action onCloseMethod = null, bool unfocus = true)
        {
            this.msg = msg;
            this.poseType = poseType;
            this.callback = callback;
            this.bannerType = bannerType;
            this.onCloseMethod = onCloseMethod;
            this.onOpenMethod = onOpenMethod;
            this.unfocusUI = unfocus;
        }
    }
}
