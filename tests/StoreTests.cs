/*
 * Tests the in-game store at two levels. StoreGameTests run a whole game from a script of taps,
 * waits and "show" commands, then use MenuGameTests.Shows to split the output into one snapshot
 * per "show". Each test checks item text, coin totals and logged events in those snapshots.
 * StoreTests build single store components inside an engine test. OfflineApi must run before any
 * StoreItem is made so the options are already preloaded, and the purchase, use and billing paths
 * are then driven by direct calls. The last test builds a FreshGame so a bundle ID can be set
 * before the billing interface starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreGameTests
{
	[Fact]
	public void TheStoreSellsForCoinsRefusesWhatCannotBeBoughtAndNeverTakesAnUnpaidPurchase()
	{
		// Only this game test starts an Api server and passes its Url to the game with --api.
		using (Api Server = new Api())
		using (Game TheGame = new Game())
		{
			// Four "show" commands give Shown[0] to Shown[3]: before buying, after the coin
			// purchase of item 200, after tapping item 201 and before dismissing its box, and
			// after the paid purchase of item 220.
			string Output = TheGame.Run(MenuGameTests.ToStore + ";show;tap Item200Buy;wait 1;tap MessageBox_ConfirmIgcBuyYes;wait 1;show;tap Item201Buy;wait 1;show;tap MessageBox_InsufficientIgcFundsYes;"
				+ "tap Item220Buy;wait 1;tap MessageBox_ConfirmIapBuyYes;wait 1;show", "--api", Server.Url);
			string[] Shown = MenuGameTests.Shows(Output);
			// Before purchase item 200 reads as not owned, with a 500-coin price and an enabled
			// buy button.
			Assert.Contains("text Item200Title: Speedy Warriors\ntext Item200Description: Your warriors swim faster.\ntext Item200IgcCost: 500\ntext Item200IapCost: $0.00\ntext Item200NotOwned: Not owned\nbutton Item200Buy: enabled", Shown[0]);
			Assert.Contains("text Item202Title: Titanium Armor", Shown[0]);
			Assert.Contains("button Item202Buy: disabled", Shown[0]);
			// After the 500-coin price is paid, 500 coins remain.
			Assert.Contains("text Coins: 500 coins", Shown[1]);
			Assert.Contains("text Item200Owned: Owned", Shown[1]);
			// Once the item is owned, its buy button no longer appears in the snapshot.
			Assert.DoesNotContain("Item200Buy", Shown[1]);
			Assert.Contains("Flurry: BuyItem IgcCost=500, OptionID=200, Option=Speedy Warriors", Output);
			Assert.Contains("text MessageBox_InsufficientIgcFundsText: Insufficient funds!", Shown[2]);
			// The paid purchase reaches the billing layer with the option ID as the end of the
			// SKU.
			Assert.Contains("IABAndroid: purchase com.studio.microwarriors.option220", Output);
			// The paid purchase fails here, so the failure box shows, the balance stays at 500 and
			// item 220 stays not owned.
			Assert.Contains("button MessageBox_IapBuyFailedYes: enabled", Shown[3]);
			Assert.Contains("text Coins: 500 coins", Shown[3]);
			Assert.Contains("text Item220NotOwned: Not owned", Shown[3]);
		}
	}

	[Fact]
	public void ABombBoughtInTheStoreIsUsedFromTheLevelsInterfaceAndFiresTheLevelsBomb()
	{
		using (Game TheGame = new Game())
		{
			// Buys item 210 twice, then shows the store. It enters a level through Mouth,
			// dismisses the tutorial and shows again. After one bomb is used it shows a third
			// time.
			string Output = TheGame.Run(MenuGameTests.ToStore + ";tap Item210Buy;wait 1;tap MessageBox_ConfirmIgcBuyYes;wait 1;tap Item210Buy;wait 1;tap MessageBox_ConfirmIgcBuyYes;wait 1;show;"
				+ "tap Mouth;wait 5;tap TutorialOK;wait 8;show;tap UseBomb;wait 0.1;show");
			string[] Shown = MenuGameTests.Shows(Output);
			Assert.Contains("text Item210Count: x2", Shown[0]);
			Assert.Contains("text BombCount: x2", Shown[1]);
			Assert.Contains("button UseBomb: enabled", Shown[1]);
			Assert.Contains("Flurry: UseItem Type=Consumable, OptionID=210, Option=Germ Bomb", Output);
			Assert.Contains("text BombCount: x1", Shown[2]);
			// Splitting on the name gives N+1 pieces for N germs, so Before > 2 means at least two
			// germs were present, and the bomb must remove some within 0.1 s.
			int Before = Shown[1].Split("world Germ(Clone)").Length;
			Assert.True(Before > 2);
			Assert.True(Shown[2].Split("world Germ(Clone)").Length < Before);
		}
	}

	[Fact]
	public void ReinforcementsBoughtInTheStoreCallTheLevelsReinforcementSpawnerOnceItCanSpawn()
	{
		using (Game TheGame = new Game())
		{
			// Buys item 211 twice and waits ten seconds in the level. It then shows the screen
			// before any use, after the first use and after a second use four seconds later.
			string Output = TheGame.Run(MenuGameTests.ToStore + ";tap Item211Buy;wait 1;tap MessageBox_ConfirmIgcBuyYes;wait 1;tap Item211Buy;wait 1;tap MessageBox_ConfirmIgcBuyYes;wait 1;"
				+ "tap Mouth;wait 5;tap TutorialOK;wait 10;show;tap UseReinforcements;wait 4;show;tap UseReinforcements;wait 4;show");
			string[] Shown = MenuGameTests.Shows(Output);
			// Counts warrior clones as the number of split pieces minus one.
			Func<string, int> Warriors = Lines => Lines.Split("world Warrior(Clone)").Length - 1;
			Assert.Contains("text ReinforcementsCount: x2", Shown[0]);
			// The first use adds six warriors, going from 12 to 18.
			Assert.Equal(12, Warriors(Shown[0]));
			Assert.Contains("text ReinforcementsCount: x1", Shown[1]);
			Assert.Equal(18, Warriors(Shown[1]));
			// Skip(1) drops the text before the first match, so Single proves the use event was
			// logged exactly once. The second tap therefore consumed nothing and spawned no one.
			Assert.Single(Output.Split("Flurry: UseItem Type=Consumable, OptionID=211, Option=Reinforcements").Skip(1));
			Assert.Contains("text ReinforcementsCount: x1", Shown[2]);
			Assert.Equal(18, Warriors(Shown[2]));
		}
	}
}

public class StoreTests : EngineTest
{
	/// <summary>
	/// Preloads the store options from the first-install cache file in the test Data folder. It
	/// then advances the engine half a second so the API object runs its start-up frames before a
	/// test builds any store item.
	/// </summary>
	private static void OfflineApi()
	{
		Make<EndGamesAPI>("EndGamesAPI", A =>
		{
			A.m_ApiUrl = "http://127.0.0.1:1/";
			A.m_OptionsLoading = EndGamesAPI.LoadStyle.PRELOAD;
			A.m_FirstInstallCache = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "FirstInstallOptions.json"));
			// With this prefix, item 220's billing SKU becomes "sku.220", the name the
			// paid-purchase test reports as succeeded.
			A.m_IapIdPrefix = "sku.";
		});
		Engine.Run(0.5f);
	}

	/// <summary>
	/// Builds a store item with its own new text and button components and empty owned and
	/// not-owned indicator lists. Setup runs last, so it can override any of these defaults.
	/// </summary>
	private static EndGamesAPIStoreItem StoreItem(int OptionID, Action<EndGamesAPIStoreItem> Setup = null)
	{
		return Make<EndGamesAPIStoreItem>("Item" + OptionID, S =>
		{
			S.m_OptionID = OptionID;
			S.m_TitleSpriteText = new GameObject("Title").AddComponent<SpriteText>();
			S.m_CountSpriteText = new GameObject("Count").AddComponent<SpriteText>();
			S.m_BuyButton = new GameObject("Buy").AddComponent<UIButton>();
			S.m_UseButton = new GameObject("Use").AddComponent<UIButton>();
			S.m_OwnedIndicators = new GameObject[0];
			S.m_NotOwnedIndicators = new GameObject[0];
			// An empty condition message means use is not gated unless Setup sets one.
			S.m_UseConditionCheckMessage = string.Empty;
			// These are the message names the use test listens for.
			S.m_UseMessage = "TestUsed";
			S.m_UseFailMessage = "TestUseFailed";
			if (null != Setup)
			{
				Setup(S);
			}
		});
	}

	[Fact]
	public void APaidPurchaseGrantsTheRewardAndTheItem()
	{
		OfflineApi();
		new GameObject("Billing").AddComponent<IAPInterface>();
		Assert.True(IAPInterface.canMakePayments());
		EndGamesAPIStoreItem Coins = StoreItem(220);
		Assert.Equal("Bag of Coins", Coins.m_TitleSpriteText.Text);
		// Invoke with a zero delay only schedules the call, and the next frame runs it.
		Coins.Invoke("OnIapBuyConfirmed", 0.0f);
		Engine.Frame();
		// Reports the scheduled purchase as successful, and the next frame lets the reward and
		// item count update.
		IABAndroidManager.purchaseSucceeded("sku.220");
		Engine.Frame();
		int Amount = 0;
		// Reads the coin balance by a ref broadcast to the player profile object; it should now
		// hold 1000.
		Messenger<int>.Broadcast(EndGamesAPIPlayerProfile.GetPlayerProfileGameObject(), "PlayerProfileGetIgcAmount", ref Amount);
		Assert.Equal(1000, Amount);
		Assert.Equal("x1", Coins.m_CountSpriteText.Text);
		Assert.Contains("Flurry: BuyItem IapCost=0.99, OptionID=220, Option=Bag of Coins", Printed);
		Assert.DoesNotContain("IAP FAILED", Printed);
	}

	[Fact]
	public void UsingAnItemCountsItDownAndAnnouncesItOrItsFailure()
	{
		OfflineApi();
		List<string> Heard = new List<string>();
		GameObject Listener = new GameObject("Listener");
		Messenger<int>.AddListener(Listener, "TestUsed", (ref int OptionID) => Heard.Add("used " + OptionID));
		Messenger.AddListener(Listener, "TestUseFailed", () => Heard.Add("failed"));
		bool Allowed = true;
		// The condition check copies Allowed into MayUse, so setting Allowed to false later makes
		// the next use fail.
		Messenger<bool>.AddListener(Listener, "TestMayUse", (ref bool MayUse) => MayUse = Allowed);
		BasicEffect Sparkle = Item("Sparkle", P => { P.AddComponent<BasicEffect>(); P.GetComponent<AudioSource>().clip = new AudioClip("Sparkle", 1.0f); }).GetComponent<BasicEffect>();
		EndGamesAPIStoreItem Bomb = StoreItem(210, S => { S.m_SendOptionIDWithUseMessage = true; S.m_UseConditionCheckMessage = "TestMayUse"; S.m_UseBasicEffect = Sparkle; });
		// With a count of zero the use button is hidden.
		Assert.True(Bomb.m_UseButton.IsHidden());
		EndGamesAPIUtilities.IncrementOptionCount(210);
		EndGamesAPIUtilities.IncrementOptionCount(210);
		// Two increments followed by an update broadcast for option 210 make the item show x2 and
		// reveal its use button.
		Messenger<int>.BroadcastToAllListeners("UpdateOptionStoreItem", ref Bomb.m_OptionID);
		Assert.False(Bomb.m_UseButton.IsHidden());
		Assert.Equal("x2", Bomb.m_CountSpriteText.Text);

		// A tap uses one bomb. The count drops to x1, one Sparkle effect is played, and the use is
		// logged and saved.
		Bomb.m_UseButton.Tap();
		Engine.Frame();
		Assert.Equal("x1", Bomb.m_CountSpriteText.Text);
		Assert.Equal(1, Count("Sparkle", true));
		Assert.Contains("Flurry: UseItem Type=Consumable, OptionID=210, Option=Germ Bomb", Printed);
		Assert.Contains("EndAPI: Saving User Options", Printed);
		Allowed = false;
		// With the condition now false, calling OnUseButton directly keeps the count at x1 and
		// sends only the fail message.
		Bomb.OnUseButton();
		Assert.Equal("x1", Bomb.m_CountSpriteText.Text);
		// The use message carries the option ID because m_SendOptionIDWithUseMessage is set.
		Assert.Equal(new[] { "used 210", "failed" }, Heard);

		// An option ID with no store data gives the title "Unavailable".
		EndGamesAPIStoreItem Missing = StoreItem(999);
		Assert.Equal("Unavailable", Missing.m_TitleSpriteText.Text);
	}

	[Fact]
	public void IAPInterfaceChecksBillingAndHandsOnItsCallbacks()
	{
		new GameObject("Billing").AddComponent<IAPInterface>();
		Assert.Contains("IABAndroid: init", Printed);
		Assert.True(IAPInterface.canMakePayments());
		IAPInterface.requestProductData("sku.1", null);
		Assert.Contains("Warning: Unsupported: requestProductData", Printed);

		List<string> Heard = new List<string>();
		Action<string> Succeeded = Sku => Heard.Add("paid " + Sku);
		Action<string> Failed = Error => Heard.Add("failed");
		// The first purchase succeeds at once, and its listeners are cleared before the frame
		// runs.
		IAPInterface.purchaseProduct("sku.1", Succeeded, Failed, Failed);
		IABAndroidManager.purchaseSucceeded("sku.1");
		IAPInterface.clearListeners(Succeeded, Failed, Failed, null);
		Engine.Frame();
		// The second purchase gets no success report. After one frame it ends in one of the two
		// failure callbacks, which both record "failed".
		IAPInterface.purchaseProduct("sku.2", Succeeded, Failed, Failed);
		Engine.Frame();
		IAPInterface.clearListeners(Succeeded, Failed, Failed, null);
		Assert.Equal(new[] { "paid sku.1", "failed" }, Heard);

		Func<int, int> Doubled = Value => Value * 2;
		// CastDelegate turns a delegate into another delegate type with the same signature, and
		// null stays null.
		Converter<int, int> Cast = IAPInterface.CastDelegate<Converter<int, int>>(Doubled);
		Assert.Equal(8, Cast(4));
		Assert.Null(IAPInterface.CastDelegate<Converter<int, int>>(null));

		MetricsInterface.init("key");
		MetricsInterface.logEvent("Opened");
		MetricsInterface.logEventWithParameters("Chose", new Dictionary<string, string> { { "Organ", "Colon" } });
		MetricsInterface.save();
		// Carriage returns are removed so the expected session log matches on any line-ending
		// style.
		Assert.Contains("Flurry: start session\nFlurry: Opened\nFlurry: Chose Organ=Colon\nFlurry: end session", Printed.Replace("\r", string.Empty));
	}

	[Fact]
	public void OnAnAmazonDeviceTheStoreAsksAmazonForItsItemsOnceTheOptionsHaveLoaded()
	{
		FreshGame Fresh = new FreshGame();
		// The bundle ID is set before the billing interface is created, and billing reports no
		// payments until the options have loaded.
		Fresh.Make("PlatformExtraInfo", Info => FreshGame.Set(Info, "m_BundleID", "com.studio.microwarriors.am"));
		Fresh.Make("IAPInterface", Billing => { });
		Assert.Equal(false, Fresh.Call("IAPInterface", "canMakePayments"));
		Fresh.Make("EndGamesAPI", Api =>
		{
			FreshGame.Set(Api, "m_ApiUrl", "http://127.0.0.1:1/");
			FreshGame.Set(Api, "m_OptionsLoading", "PRELOAD");
			FreshGame.Set(Api, "m_FirstInstallCache", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "FirstInstallOptions.json")));
		});
		Fresh.Call("UnityEngine.Engine", "Run", 0.5f);
		// After the options load, the item data request finishes with one available item, and
		// payments become possible.
		Assert.Contains("itemDataRequestFinishedEvent. unavailable skus: 0, avaiable items: 1", Printed);
		Assert.Equal(true, Fresh.Call("IAPInterface", "canMakePayments"));
		List<string> Heard = new List<string>();
		// No SKU prefix is set here, so the bare option ID "220" is sent to the billing layer.
		Fresh.Call("IAPInterface", "purchaseProduct", "220", (Action<string>)(Sku => Heard.Add("paid")), (Action<string>)(Error => Heard.Add("failed")), (Action<string>)(Error => Heard.Add("cancelled")));
		Fresh.Call("UnityEngine.Engine", "Frame");
		Assert.Contains("AmazonIAP: purchase 220", Printed);
		// After one frame the purchase ends only in the cancel callback.
		Assert.Equal(new[] { "cancelled" }, Heard);
	}
}
