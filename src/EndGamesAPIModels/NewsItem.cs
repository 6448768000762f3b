/*
 * One news entry from the API; its text fields default to empty strings.
 */
namespace EndGamesAPIModels
{
	public class NewsItem
	{
		public int NewsID;
		public string Subject = string.Empty;
		public string Body = string.Empty;
		public string Extra = string.Empty;
	}
}
