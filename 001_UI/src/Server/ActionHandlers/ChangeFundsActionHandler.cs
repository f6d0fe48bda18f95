/*
 * Applies a money delta and drives the funds-related challenges and achievements. ChangeFunds is
 * static so that other server code can move money the same way the action does.
 */
using System.Collections;
using Server.Challenges;
using Shared.Actions;
using Shared.Model;
using Replicator.Interface.Controller;
using UnityEngine;

namespace Server.ActionHandlers
{
    public class ChangeFundsActionHandler : IActionHandler<TVController, TVModel, ChangeFundsAction, TVClient>
    {
        public IEnumerator HandleAction(TVModel model, ChangeFundsAction action, TVClient client, TVController controller)
        {
            ChangeFunds(model, controller, action.FundsDelta);
            return null;
        }

        public static void ChangeFunds(TVModel model, TVController controller, int delta)
        {
            // A zero delta does nothing: no challenge event, no achievement check.
            if (delta != 0)
            {
                int balance = model.GeneralModel.Money;
                model.GeneralModel.Money += delta;

                // Gains and costs go to different challenge events, each with a positive amount,
                // so spending 30 reports FundsSpent with 30.
                ChallengesUpdater.TriggerEvent(model, delta > 0 ? ChallengeEventType.FundsAdded : ChallengeEventType.FundsSpent, Mathf.Abs(delta));

                if (model.GeneralModel.Money >= 1000000)
                {
                    UserStat.SetAchievement(UserStat.Achievement.AchievementLivingItLarge);
                }

                // Counts crossings between negative and non-negative balance. From -50, a delta of
                // +100 gives 50 and counts once; zero counts as non-negative. The counter is
                // static, and the fourth crossing grants the achievement.
                if ((balance < 0) != (model.GeneralModel.Money < 0))
                {
                    if (++UserStat.BalanceSignChangeTimes == 4)
                    {
                        UserStat.SetAchievement(UserStat.Achievement.AchievementEconomy);
                    }
                }
            }
        }
    }
}
