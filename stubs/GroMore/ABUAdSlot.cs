// Stand-in for the GroMore ad SDK (ByteDance.Union): the one loaded ad each ad kind holds; loads and shows run on the next frame.
using System;

namespace ByteDance.Union
{
    internal sealed class ABUAdSlot
    {
        internal const int NotLoadedCode = -1;
        internal const string NotLoadedMessage = "no ad is loaded";
        private const string AdnName = "pangle";

        private ABUAdUnit unit;
        private bool loaded;

        /// <summary>
        /// The unit becomes the one shown next; onLoaded runs on the next frame.
        /// </summary>
        internal void Load(ABUAdUnit adUnit, Action onLoaded)
        {
            unit = adUnit;
            loaded = false;
            UnityEngine.Engine.RunNextFrame(() =>
            {
                loaded = true;
                onLoaded();
            });
        }

        /// <summary>
        /// A show uses up the loaded ad. On the next frame onShow runs, or onFail when nothing was
        /// loaded.
        /// </summary>
        internal void Show(Action onShow, Action<int, string> onFail)
        {
            bool wasLoaded = loaded;
            loaded = false;
            UnityEngine.Engine.RunNextFrame(() =>
            {
                if (wasLoaded)
                {
                    onShow();
                }
                else
                {
                    onFail(NotLoadedCode, NotLoadedMessage);
                }
            });
        }

        internal string PreEcpm()
        {
            return unit == null ? "" : "0";
        }

        internal string RitId()
        {
            return unit == null ? "" : unit.codeId;
        }

        internal string RitAdnName()
        {
            return unit == null ? "" : AdnName;
        }

        /// <summary>
        /// A verified reward with the name and amount the unit asked for.
        /// </summary>
        internal ABUAdapterRewardAdInfo RewardInfo()
        {
            ABUAdapterRewardAdInfo info = new ABUAdapterRewardAdInfo();
            info.rewardName = unit.rewardName;
            info.rewardAmount = unit.rewardAmount;
            info.verify = true;
            info.adnName = AdnName;
            return info;
        }
    }

    /// <summary>
    /// The base of each ad kind: its one slot (one per kind, as T differs) and the getters the
    /// scripts read after a show.
    /// </summary>
    public abstract class ABUAd<T>
    {
        internal static readonly ABUAdSlot slot = new ABUAdSlot();

        public static string GetPreEcpm()
        {
            return slot.PreEcpm();
        }

        public static string GetAdNetworkRitId()
        {
            return slot.RitId();
        }

        public static string GetAdRitInfoAdnName()
        {
            return slot.RitAdnName();
        }
    }
}
