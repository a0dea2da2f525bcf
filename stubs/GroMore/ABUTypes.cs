// Stand-in for the GroMore ad SDK (ByteDance.Union): the enums and the reward info that the scripts read.
namespace ByteDance.Union
{
    public enum ABUSplashButtonType
    {
        ABUSplashButtonTypeFullScreen,
    }

    public enum ABUDownloadType
    {
    }

    public enum ABUAdnType
    {
        ABUAdnPangle,
    }

    public sealed class ABUAdapterRewardAdInfo
    {
        public string rewardName = "";
        public int rewardAmount;
        public string tradeId = "";
        public bool verify;
        public bool verifyByGroMoreS2S;
        public string adnName = "";
        public int reason;
        public int errorCode;
        public string errorMsg = "";
        public int rewardType;
        public float rewardPropose;
    }
}
