/*
 * Fixed values shared across the game: unknown string and date values, organ and patient counts,
 * organ indices with display names, health levels, and a 4 by 4 table of integer IDs.
 */
using System;

public static class GameConstants
{
	public const string s_UnknownString = "Unknown";

	public static readonly DateTime s_UnknownDate = DateTime.MinValue;

	public const int s_NumOrgans = 4;
	public const int s_NumPatients = 4;

	public enum EOrganIndex
	{
		Mouth = 0,
		Stomach,
		SmallIntestine,
		Colon,
		Count
	}
	/// <summary>
	/// Names follow EOrganIndex order, so (int)index selects the name; Count has none.
	/// </summary>
	public static readonly string[] s_OrganNames = new[] {
		"Mouth",
		"Stomach",
		"Small Intestine",
		"Colon",
	};

	public enum EOrganHealth
	{
		Low = 0,
		Medium,
		Good,
		Unknown,
	}

	public static readonly int[,] s_PatientOrganHealthOptionIDs = new[,]
	{
		{
			133,
			137,
			141,
			145,
		},
		{
			134,
			138,
			142,
			146,
		},
		{
			135,
			139,
			143,
			147,
		},
		{
			136,
			140,
			144,
			148,
		}
	};
}
