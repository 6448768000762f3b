using System;

namespace EndGamesAPIModels
{
	/// <summary>
	/// A score of a leaderboard, with the Facebook id and handle of the player who made it.
	/// </summary>
	public class LeaderboardItem
	{
		public string data;
		public DateTime date;
		public string fbID;
		public string handle;
		public float score;
	}
}
