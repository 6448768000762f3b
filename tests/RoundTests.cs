using System;
using System.IO;
using System.Linq;
using EndGamesAPIModels;
using UnityEngine;
using Xunit;

public class RoundGameTests
{
	[Fact]
	public void ARoundPlayedToItsEndChangesThePatientsOrganInTheStore()
	{
		using (Game TheGame = new Game())
		{
			string Output = TheGame.Run(MenuGameTests.ToStore + ";show;touch down 531 461;touch up 531 461;tap PlayStomach;wait 5;tap TutorialOK;wait 5;show;click 840 500;wait 10;click 840 250;wait 30;show;tap GoButton;wait 1;show;tap AdButton;wait 1;show;tap MenuButton;wait 3;show");
			string[] Shown = MenuGameTests.Shows(Output);
			Assert.Equal(4, Shown[0].Split("text Stomach: Low").Length - 1);
			Assert.Contains("text HealthText: Health", Shown[1]);
			Assert.Contains("text GermCount: Germs:", Shown[1]);
			Assert.Contains("text WarriorCount: Warriors:", Shown[1]);
			Assert.Contains("panel HUDPanelManager: EndOfRoundPanel", Shown[2]);
			Assert.Contains("text RoundHealth: Health 100%", Shown[2]);
			Assert.Matches("text RoundScore: Score [1-9][0-9]*00", Shown[2]);
			Assert.Contains("panel HUDPanelManager: AdPanel", Shown[3]);
			Assert.Contains("OpenURL: http://www.sponsor.example/", Output);
			Assert.Contains("panel HUDPanelManager: GameplayPanel", Shown[4]);
			Assert.Contains("scenes: Scene-StoreUI", Shown[5]);
			string[] Rows = Shown[5].Split("text PatientName:");
			Assert.Contains("text Stomach: Good", Rows[2]);
			Assert.Contains("text Stomach: Low", Rows[1]);
		}
	}
}
