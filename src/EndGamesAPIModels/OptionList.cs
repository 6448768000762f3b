/*
 * The API's answer carrying the list of options.
 */
using System.Collections.Generic;

namespace EndGamesAPIModels
{
	public class OptionList : EndApiResponse
	{
		public List<Option> Options;
	}
}
