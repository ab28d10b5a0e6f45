/*
 * Builds a user_data for a bot opponent from its id, name, country, level and ball. The game
 * statistics are drawn from a random generator seeded by the bot's identity, scaled by its level,
 * and combined with the tier prize to give total winnings.
 */
using UnityEngine;

namespace soccer
{
    /// <summary>
    /// Makes up the profile shown for a bot opponent from what the client knows of it, with
    /// statistics that fit its level.
    /// </summary>
    public static class BotProfileCreator
    {
        public static bool enableOpponentProfile = false;

        public static user_data GenerateFakeUserData(BotRequiredInformations botInfo, GameManager.GameplayTypes gameplayType, ServerConnection.EndGameStatus endGameStatus, TierData tier)
        {
            user_data data = new user_data();
            if (botInfo == null)
            {
                // Null bot information gives an empty profile.
                return data;
            }
            int level = Mathf.Max(1, botInfo.botLevel);
            // Seeded from the bot's id, or from its name when it has none, so repeated calls for
            // one bot give the same numbers within a run.
            System.Random random = new System.Random((botInfo.botId ?? botInfo.botName ?? string.Empty).GetHashCode());
            data.user_id = botInfo.botId;
            data.display_name = botInfo.botName;
            data.country_code = botInfo.botCountryCode;
            data.level = level;
            // Example at level 3: 36 to 55 games, about half of them won plus 0 to 3 more, a best
            // streak of 1 to 5, and a current streak from 0 up to that best.
            data.games_played = level * 12 + random.Next(0, 20);
            data.games_won = data.games_played / 2 + random.Next(0, level + 1);
            data.goals_scored = data.games_played * 3 + random.Next(0, 30);
            data.best_win_streak = 1 + random.Next(0, level + 2);
            data.win_streak = random.Next(0, data.best_win_streak + 1);
            data.equipped_ball = botInfo.ballId.ToString();
            data.equipped_ball_level = 1;
            // Winnings are the tier prize, floored at 0, for each game won, or 100 per win without
            // a tier.
            data.total_winnings = (ulong)(data.games_won * (tier != null ? Mathf.Max(0, tier.prize) : 100));
            return data;
        }
    }
}
