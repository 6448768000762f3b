using System.Collections.Generic;

namespace EndGamesAPIModels
{
	/// <summary>
	/// The account, and its user options when they were asked for.
	/// </summary>
	public class UserInfoResponse : EndApiResponse
	{
		public UserRecord UserInfo;
		public List<UserOption> UserOptions;
	}
}
