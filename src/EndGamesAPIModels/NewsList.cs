/*
 * The API's answer carrying a list of news entries.
 */
using System.Collections.Generic;

namespace EndGamesAPIModels
{
	public class NewsList : EndApiResponse
	{
		public List<NewsItem> NewsItems;
	}
}
