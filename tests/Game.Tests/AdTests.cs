/*
 * Checks the reward ad through GroMoreManager and the ad test panel that StartupScene builds. One
 * reward ad must report the reward it was asked for and then close, in that order. The panel must
 * show a reward and must refuse a load with an empty unit id.
 */
using System.Collections.Generic;
using ByteDance.Union;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AdTests : GameTest
    {
        [Fact]
        public void RewardAdRewardsWhatWasAskedThenCloses()
        {
            var events = new List<string>();
            GroMoreManager.Instance.RewardLoadAndPlay("{gold}", 7, "")
                .OnReward(ret =>
                {
                    // The reward callback casts ret.Data to the adapter's reward info. The name
                    // and amount passed to RewardLoadAndPlay come back here, so ("{gold}", 7)
                    // gives "{gold} x7".
                    var info = (ABUAdapterRewardAdInfo)ret.Data;
                    events.Add(info.rewardName + " x" + info.rewardAmount);
                })
                .OnClose(ret => events.Add("close"));
            Engine.Wait(0.2f);
            Assert.Equal(new[] { "{gold} x7", "close" }, events);
        }

        [Fact]
        public void TestPanelRewardRowShowsTheRewardAndRefusesAnEmptyUnitId()
        {
            StartupScene.BuildAdTest();
            Engine.Step();
            Click("reward/btnLoadAndPlay");
            Engine.Wait(0.2f);
            Assert.Equal("已领取奖励RewardId=rewardLoadAndPlay, Count=100", TextOf("reward/textTip"));

            // The configured unit id is read before the input is cleared, so it can be typed back
            // at the end.
            string unitId = GroMoreConfig.Instance.GetUnitId(GroMoreType.Reward, 0);
            Engine.Type("reward/inputUnitId", "");
            Click("reward/btnLoad");
            Engine.Wait(0.2f);
            // The tip is unchanged: the empty-id load gives no new reward, only the logged
            // complaint.
            Assert.Equal("已领取奖励RewardId=rewardLoadAndPlay, Count=100", TextOf("reward/textTip"));
            Assert.Contains(Debug.Logs, l => l.Contains("UnitId is empty"));
            Engine.Type("reward/inputUnitId", unitId);
        }
    }
}
