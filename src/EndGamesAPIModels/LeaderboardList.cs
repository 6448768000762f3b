/*
 * The API's answer carrying leaderboard scores alongside the success and error fields.
 */
using System.Collections.Generic;

namespace EndGamesAPIModels
{
	public class LeaderboardList : EndApiResponse
	{
		public List<LeaderboardItem> LeaderboardItems;
	}
}
