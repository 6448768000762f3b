using System.Collections.Generic;
using JsonFx.Json;

namespace EndGamesAPIModels
{
	/// <summary>
	/// Something the player can have: a store item, an achievement or a record of progress, with its
	/// prices and the player's values of it.
	/// </summary>
	public class Option
	{
		public int OptionID;
		public int ParentOptionID;
		public string Type = string.Empty;
		public string Name = string.Empty;
		public string Description = string.Empty;
		public float AchievementAmount = 1.0f;
		public double IapCost;
		public double IgcCost;
		public double IgcReward;
		public bool IsRepeatable;
		public bool AutoSet;

		[JsonIgnore]
		public Option Parent;
		[JsonIgnore]
		public Dictionary<int, Option> Children;
		[JsonIgnore]
		public UserOption UserValues;

		public bool IsPurchasableViaIap()
		{
			return IapCost > 0;
		}

		public bool IsPurchasableViaIgc()
		{
			return IgcCost > 0;
		}

		/// <summary>
		/// Whether every option above this one is had: set automatically or unlocked by the player.
		/// </summary>
		public bool IsParentUnlocked()
		{
			if (null == Parent)
			{
				return true;
			}
			return (Parent.AutoSet || (null != Parent.UserValues && Parent.UserValues.Unlocked)) && Parent.IsParentUnlocked();
		}
	}
}
