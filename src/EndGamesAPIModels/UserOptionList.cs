/*
 * The API's answer carrying the player's option values.
 */
using System.Collections.Generic;

namespace EndGamesAPIModels
{
	public class UserOptionList : EndApiResponse
	{
		public List<UserOption> UserOptions;
	}
}
