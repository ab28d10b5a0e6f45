// Stands in for the game server's career: the configuration it shares with the game (the bags' prices, the tiers' xp, the
// career's stages and the video prize, as the configuration host serves them), the career's status and the end of a player's single-player career stage.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServerStandIn
{
    public sealed partial class UserAccount
    {
        /// <summary>The account's career progress: the best stars won on each stage by its id.</summary>
        public Dictionary<int, int> CareerStars = new Dictionary<int, int>();
    }

    public partial class ServerSettings
    {
        /// <summary>The career's stages by id, as the configuration's career stages list them: the fee and the coins
        /// of a stage won with a star or more.</summary>
        public Dictionary<int, CareerStage> CareerStages = new Dictionary<int, CareerStage>
        {
            { 1, new CareerStage { Fee = 50, Prize = 100 } },
            { 2, new CareerStage { Fee = 50, Prize = 100 } },
            { 3, new CareerStage { Fee = 100, Prize = 200 } },
            { 4, new CareerStage { Fee = 100, Prize = 250 } },
        };

        public sealed class CareerStage
        {
            public int Fee;
            public int Prize;
        }

        /// <summary>The configuration host's content folder beside the program's folders, if any.</summary>
        public static string HostContent()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string folder = Path.Combine(dir.FullName, "stubs", "ConfigHost", "content");
                if (File.Exists(Path.Combine(folder, "latest.txt")))
                {
                    return folder;
                }
            }
            return null;
        }

        /// <summary>Takes the bags' prices, the tiers' xp, the career's stages, the free coins video's prize and daily maximum and the prize wheels from the configuration a host's content folder
        /// serves (the version its latest.txt names).</summary>
        public void ReadConfiguration(string content)
        {
            if (content == null)
            {
                return;
            }
            string version = File.ReadAllText(Path.Combine(content, "latest.txt")).Trim();
            string path = Path.Combine(content, version, "config", "GameConfiguration.json");
            Dictionary<string, object> config = (Dictionary<string, object>)((Dictionary<string, object>)DALTETEC.JSON.Json.Deserialize(File.ReadAllText(path)))["gameConfig"];
            foreach (Dictionary<string, object> purchase in (List<object>)config["purchasesList"])
            {
                string id = (string)Value(purchase, "id");
                BagOffer bag;
                if (id.StartsWith("bag_", StringComparison.Ordinal) && Bags.TryGetValue(id.Substring(4), out bag))
                {
                    bag.Price = Convert.ToInt32(Value(purchase, "price"));
                    bag.Currency = (string)Value(purchase, "currency");
                }
            }
            foreach (Dictionary<string, object> tier in (List<object>)config["playerMatchesList"])
            {
                TierRule rule;
                if (TierRules.TryGetValue(Convert.ToInt32(Value(tier, "id")), out rule))
                {
                    rule.XpWin = Convert.ToInt32(Value(tier, "xpRewardWin"));
                    rule.XpLose = Convert.ToInt32(Value(tier, "xpRewardLose"));
                }
            }
            foreach (Dictionary<string, object> stage in (List<object>)config["careerStagesList"])
            {
                CareerStages[Convert.ToInt32(Value(stage, "id"))] = new CareerStage
                {
                    Fee = Convert.ToInt32(Value(stage, "customFee")),
                    Prize = (string)Value(stage, "prizeType") == "coins" ? Convert.ToInt32(Value(stage, "prizeAmount")) : 0,
                };
            }
            ReadSpinWheels(config);
            object videoAds;
            if (config.TryGetValue("videoAds", out videoAds))
            {
                foreach (Dictionary<string, object> video in (List<object>)videoAds)
                {
                    if ((string)Value(video, "type") == "FreeCoins")
                    {
                        VideoAdsPrize = Convert.ToInt32(Value(video, "prize"));
                        VideoAdsDailyMax = Convert.ToInt32(Value(video, "daylyMax"));
                    }
                }
            }
            Console.WriteLine("GameServer: configuration " + version + " from " + content);
        }

        private static object Value(Dictionary<string, object> entry, string key)
        {
            return ((Dictionary<string, object>)entry[key])["_value"];
        }
    }

    public static class Career
    {
        /// <summary>The account's career status, as the login and a stage's end send it: the stars of each stage played.</summary>
        public static soccer.career_status_data Status(UserAccount account)
        {
            soccer.career_status_data status = new soccer.career_status_data();
            foreach (KeyValuePair<int, int> stage in account.CareerStars)
            {
                status.stages.Add(new soccer.career_stage { id = stage.Key, stars = stage.Value });
            }
            return status;
        }

        /// <summary>A single-player stage's end (its stars as player_wins): the stage's fee taken, its prize paid when a
        /// star was won, the best stars kept; answered with the reward, the wallet's new total and the career's status. A stage not in the
        /// configuration, or whose fee the wallet can't hold, changes nothing.</summary>
        public static void StageEnded(ServerSettings settings, ClientSession session, soccer.career_sp_end data)
        {
            UserAccount account = session.User;
            ServerSettings.CareerStage stage;
            if (data == null || !settings.CareerStages.TryGetValue(data.career_stage, out stage))
            {
                return;
            }
            if (account.Coins < stage.Fee)
            {
                Console.WriteLine("GameServer: " + account.DisplayName + " cannot pay career stage " + data.career_stage + " (" + stage.Fee + " coins)");
                return;
            }
            int stars = Math.Max(0, data.player_wins);
            int delta = (stars > 0 ? stage.Prize : 0) - stage.Fee;
            account.Coins += delta;
            int best;
            account.CareerStars.TryGetValue(data.career_stage, out best);
            account.CareerStars[data.career_stage] = Math.Max(best, stars);

            soccer.career_reward reward = new soccer.career_reward();
            reward.product_updates.Add(new soccer.user_info_update { type = soccer.user_info_update.type_enum.CURRENCY_TYPE_SOFT, id = "8000", product_id = 8000, delta_amount = delta, final_amount = (int)account.Coins });
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.career_reward;
            response.career_reward_data = reward;
            session.Send(response);
            Shop.Wallet(session, false, delta);
            session.Send(new soccer.req { type = soccer.req.type_enum.career_status_update, career_status_update_data = Status(account) });
            Console.WriteLine("GameServer: " + account.DisplayName + " ended career stage " + data.career_stage + " with " + stars + " stars, coins " + account.Coins);
        }
    }
}
