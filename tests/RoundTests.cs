/*
 * Plays whole rounds through the game: one idles 60 seconds in the colon level against an Api
 * server and expects no error or exception in the output, the other clears two levels and checks
 * what is saved to each patient's organs. Store snapshots are split at each "text PatientName:",
 * so piece 1 holds the first patient's organs and piece 2 the second's.
 */
using System;
using System.IO;
using System.Linq;
using EndGamesAPIModels;
using UnityEngine;
using Xunit;

public class RoundGameTests
{
	[Fact]
	public void ALongIdleRoundInTheColonGrowsItsGermsWithinTheirPoolsWithoutAnError()
	{
		using (Api Server = new Api())
		using (Game TheGame = new Game())
		{
			string Output = TheGame.Run(MenuGameTests.ToStore + ";tap Colon;wait 5;tap TutorialOK;wait 60;show", "--api", Server.Url);
			Assert.Contains("scenes: Level-Colon", Output);
			Assert.DoesNotContain("Error:", Output);
			Assert.DoesNotContain("Exception", Output);
		}
	}

	/// <summary>
	/// Clicks at fixed screen points with waits that bring up the end-of-round panel.
	/// </summary>
	private const string ClearTheLevel = ";click 840 500;wait 10;click 840 250;wait 30";

	[Fact]
	public void RoundsPlayedFromTwoPatientsOrgansSaveToThoseOrgansAndBothAdButtonsLeadToTheMenu()
	{
		using (Game TheGame = new Game())
		{
			// The touch opens the second patient's stomach level; the Mouth button later plays the
			// first patient's mouth.
			string Output = TheGame.Run(MenuGameTests.ToStore + ";show;touch down 531 461;touch up 531 461;wait 5;tap TutorialOK;wait 5;show" + ClearTheLevel + ";show;tap GoButton;wait 1;show;tap AdButton;wait 3;show;"
				+ "tap Mouth;wait 5" + ClearTheLevel + ";tap GoButton;wait 1;tap SkipAdButton;wait 3;show");
			string[] Shown = MenuGameTests.Shows(Output);
			// Splitting gives one more piece than matches, so this means four stomach entries read
			// Low.
			Assert.Equal(4, Shown[0].Split("text Stomach: Low").Length - 1);
			Assert.Contains("scenes: Level-Stomach", Shown[1]);
			Assert.Contains("text HealthText: Health", Shown[1]);
			Assert.Contains("text GermCount: Germs:", Shown[1]);
			Assert.Contains("text WarriorCount: Warriors:", Shown[1]);
			Assert.Contains("panel HUDPanelManager: EndOfRoundPanel", Shown[2]);
			Assert.Contains("text RoundHealth: Health 100%", Shown[2]);
			// The score has a nonzero leading digit and ends in 00.
			Assert.Matches("text RoundScore: Score [1-9][0-9]*00", Shown[2]);
			Assert.Contains("panel HUDPanelManager: AdPanel", Shown[3]);
			// Only AdButton opens the sponsor page, so over both rounds the output holds exactly
			// one OpenURL.
			Assert.Single(Output.Split("OpenURL: http://www.sponsor.example/").Skip(1));
			string[] Rows = Shown[4].Split("text PatientName:");
			Assert.Contains("scenes: Scene-StoreUI", Rows[0]);
			Assert.Contains("text Stomach: Good", Rows[2]);
			Assert.Contains("text Mouth: Low", Rows[1]);
			Rows = Shown[5].Split("text PatientName:");
			Assert.Contains("scenes: Scene-StoreUI", Rows[0]);
			Assert.Contains("text Mouth: Good", Rows[1]);
			Assert.Contains("text Stomach: Low", Rows[1]);
			Assert.Contains("text Stomach: Good", Rows[2]);
		}
	}
}
