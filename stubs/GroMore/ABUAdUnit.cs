// Stand-in for the GroMore ad SDK (ByteDance.Union): the ad unit request and its builder, which only hold the values set.
namespace ByteDance.Union
{
    public sealed class ABUAdUnit
    {
        internal string codeId = "";
        internal int imageWidth;
        internal int imageHeight;
        internal float expressViewWidth;
        internal float expressViewHeight;
        internal bool expressIfCan;
        internal bool useExpress2IfCanForGDT;
        internal ABUSplashButtonType splashButtonType;
        internal ABUDownloadType downloadType;
        internal ABUTTVideoOption videoOption;
        internal string rewardName = "";
        internal int rewardAmount;
        internal string userId = "";
        internal string mediaExtra = "";

        private ABUAdUnit()
        {
        }

        public static ABUTTVideoOption getFullVideoOrFeedTTVideoOption(bool express, bool muted)
        {
            return new ABUTTVideoOption(express, muted);
        }

        public static ABUTTVideoOption getRewardVideoTTVideoOption(bool muted)
        {
            return new ABUTTVideoOption(true, muted);
        }

        public sealed class Builder
        {
            private ABUAdUnit unit = new ABUAdUnit();

            public Builder SetCodeId(string codeId)
            {
                unit.codeId = codeId;
                return this;
            }

            public Builder SetImageAcceptedSize(int width, int height)
            {
                unit.imageWidth = width;
                unit.imageHeight = height;
                return this;
            }

            public Builder SetExpressViewAcceptedSize(float width, float height)
            {
                unit.expressViewWidth = width;
                unit.expressViewHeight = height;
                return this;
            }

            public Builder SetExpressIfCan(bool express)
            {
                unit.expressIfCan = express;
                return this;
            }

            public Builder SetUseExpress2IfCanForGDT(bool express)
            {
                unit.useExpress2IfCanForGDT = express;
                return this;
            }

            public Builder setSplashButtonType(ABUSplashButtonType type)
            {
                unit.splashButtonType = type;
                return this;
            }

            public Builder setDownloadType(ABUDownloadType type)
            {
                unit.downloadType = type;
                return this;
            }

            public Builder SetTTVideoOption(ABUTTVideoOption option)
            {
                unit.videoOption = option;
                return this;
            }

            public Builder SetRewardName(string rewardName)
            {
                unit.rewardName = rewardName;
                return this;
            }

            public Builder SetRewardAmount(int rewardAmount)
            {
                unit.rewardAmount = rewardAmount;
                return this;
            }

            public Builder SetUserID(string userId)
            {
                unit.userId = userId;
                return this;
            }

            public Builder SetMediaExtra(string mediaExtra)
            {
                unit.mediaExtra = mediaExtra;
                return this;
            }

            public ABUAdUnit Build()
            {
                return unit;
            }
        }
    }

    public sealed class ABUTTVideoOption
    {
        internal bool express;
        internal bool muted;

        internal ABUTTVideoOption(bool express, bool muted)
        {
            this.express = express;
            this.muted = muted;
        }
    }
}
