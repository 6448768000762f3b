namespace EndGamesAPIModels
{
	/// <summary>
	/// The player's account.
	/// </summary>
	public class UserRecord
	{
		public long EndAccountID;
	}
}
