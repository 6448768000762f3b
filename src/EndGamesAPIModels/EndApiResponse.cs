namespace EndGamesAPIModels
{
	/// <summary>
	/// What every answer of the API carries: whether it succeeded, and the error when it did not.
	/// </summary>
	public class EndApiResponse
	{
		public bool success = true;
		public int error_code = 0;
		public string error_description = string.Empty;

		public EndApiResponse()
		{
		}

		public EndApiResponse(int ErrorCode, string ErrorDescription)
		{
			success = (0 == ErrorCode);
			error_code = ErrorCode;
			error_description = ErrorDescription;
		}

		public string ToJsonString()
		{
			return JsonFx.Json.JsonWriter.Serialize(this);
		}
	}
}
