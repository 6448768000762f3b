using System.Collections.Generic;
using JsonFx.Json;

namespace EndGamesAPIModels
{
	/// <summary>
	/// The player's values of an option: progress, whether it is unlocked, how many are owned, and
	/// whether it changed since it was last saved.
	/// </summary>
	public class UserOption
	{
		public const float s_ProgressCompleted = 1.0f;
		public const float s_ProgressPurchased = -1.0f;
		public const float s_ProgressUsed = -2.0f;

		public int OptionID;
		public int ParentOptionID;
		public float Progress;
		public bool Unlocked;
		public int Count;
		public bool Dirty;
		public Dictionary<int, UserOption> Children;

		[JsonIgnore]
		public UserOption Parent;

		public UserOption()
		{
		}

		public UserOption(int OptionID)
		{
			this.OptionID = OptionID;
		}

		public override string ToString()
		{
			return string.Format("Option {0}: Progress {1}, Unlocked {2}, Count {3}", OptionID, Progress, Unlocked, Count);
		}
	}
}
