// Stand-in for the GroMore ad SDK (ByteDance.Union): the ad unit request and its builder; only the unit id and the reward asked for are kept.
namespace ByteDance.Union
{
    public sealed class ABUAdUnit
    {
        internal string codeId = "";
        internal string rewardName = "";
        internal int rewardAmount;

        private ABUAdUnit()
        {
        }

        public static ABUTTVideoOption getFullVideoOrFeedTTVideoOption(bool express, bool muted)
        {
            return new ABUTTVideoOption();
        }

        public static ABUTTVideoOption getRewardVideoTTVideoOption(bool muted)
        {
            return new ABUTTVideoOption();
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
                return this;
            }

            public Builder SetExpressViewAcceptedSize(float width, float height)
            {
                return this;
            }

            public Builder SetExpressIfCan(bool express)
            {
                return this;
            }

            public Builder SetUseExpress2IfCanForGDT(bool express)
            {
                return this;
            }

            public Builder setSplashButtonType(ABUSplashButtonType type)
            {
                return this;
            }

            public Builder setDownloadType(ABUDownloadType type)
            {
                return this;
            }

            public Builder SetTTVideoOption(ABUTTVideoOption option)
            {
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
                return this;
            }

            public Builder SetMediaExtra(string mediaExtra)
            {
                return this;
            }

            public ABUAdUnit Build()
            {
                return unit;
            }
        }
    }

    /// <summary>The video options of a unit: nothing here plays a video, so none is kept.</summary>
    public sealed class ABUTTVideoOption
    {
        internal ABUTTVideoOption()
        {
        }
    }
}
