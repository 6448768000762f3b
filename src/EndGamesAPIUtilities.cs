/*
 * Static helpers built on the messenger and on sprite components. Option and news queries are
 * broadcast to all listeners with their values passed by ref: whatever a listener writes back is
 * the answer, and the starting value stays when nobody answers. Option changes send
 * "EndAPI:SetOption" and then announce the change. s_CurrentNewsID is the only state held here,
 * and it is shared by the three news readers.
 */
using UnityEngine;
using System.Collections.Generic;

public static class EndGamesAPIUtilities
{
	/// <summary>
	/// Passed by ref to the news listeners, so they can move it between reads.
	/// </summary>
	private static int s_CurrentNewsID = 0;
	
	public enum InvalidButtonBehavior
	{
		Hide,
		Disable
	}
	
	public static void SetControlAlpha( GameObject Control, int Alpha )
	{
		if( null != Control )
		{
			// The alpha is clamped into the RGBA range before it is turned into a color scalar, so
			// out-of-range input is pinned to the nearest end.
			Alpha = Mathf.Clamp( Alpha, Constants.s_MinRGBA, Constants.s_MaxRGBA );
			
			SpriteRoot[] spriteRoots = Control.GetComponentsInChildren<SpriteRoot>();
			foreach( SpriteRoot spriteRoot in spriteRoots )
			{
				Color newColor = spriteRoot.Color;
				newColor.a = Utilities.ColorRGBAToScalar( Alpha );
				spriteRoot.SetColor( newColor );
			}

			SpriteText[] spriteTexts = Control.GetComponentsInChildren<SpriteText>();
			foreach( SpriteText spriteText in spriteTexts )
			{
				Color newColor = spriteText.Color;
				newColor.a = Utilities.ColorRGBAToScalar( Alpha );
				spriteText.SetColor( newColor );
			}
		}
	}
	
	public static void HideControl( GameObject Control, bool DoHide )
	{
		if( null != Control )
		{
			AutoSpriteControlBase[] autoSpriteControlBases = Control.GetComponentsInChildren<AutoSpriteControlBase>();
			foreach( AutoSpriteControlBase autoSpriteControlBase in autoSpriteControlBases )
			{
				autoSpriteControlBase.Hide( DoHide );
			}	

			SpriteBase[] spriteBases = Control.GetComponentsInChildren<SpriteBase>();
			foreach( SpriteBase spriteBase in spriteBases )
			{
				spriteBase.Hide( DoHide );
			}
			
			SpriteText[] spriteTexts = Control.GetComponentsInChildren<SpriteText>();
			foreach( SpriteText spriteText in spriteTexts )
			{
				spriteText.Hide( DoHide );
			}
			
			// After hiding or showing, every sprite and text is set to the minimum alpha when
			// hidden and the maximum when shown.
			SetControlAlpha( Control, DoHide ? Constants.s_MinRGBA : Constants.s_MaxRGBA );
		}
	}
	
	public static void SaveOptions()
	{
		Messenger.BroadcastToAllListeners( "EndAPI:SaveUserOptions" );
	}
	
	/// <summary>
	/// An OptionID of -1 returns false without broadcasting. The result is true when some listener
	/// filled Option, and ownership is asked only in that case.
	/// </summary>
	public static bool GetOption( int OptionID, out EndGamesAPIModels.Option Option, out bool HasOption )
	{
		Option = null;
		HasOption = false;
		if( -1 != OptionID )
		{
			Messenger<int, EndGamesAPIModels.Option>.BroadcastToAllListeners( "EndAPI:GetOption", ref OptionID, ref Option );
			if( null != Option )
			{
				Messenger<int, bool>.BroadcastToAllListeners( "EndAPI:HasOption", ref OptionID, ref HasOption );
				return true;
			}
		}
		return false;
	}
	
	public static bool GetOption( int OptionID, out EndGamesAPIModels.Option Option )
	{
		bool HasOption = false;
		return GetOption( OptionID, out Option, out HasOption );
	}

	/// <summary>
	/// True only when the option was found and the player has it.
	/// </summary>
	public static bool GetHasOption( int OptionID, out EndGamesAPIModels.Option Option )
	{
		bool HasOption = false;
		if( GetOption( OptionID, out Option, out HasOption ) &&
			null != Option &&
			HasOption )
		{
			return true;
		}
		return false;
	}

	public static bool GetHasOption( int OptionID )
	{
		EndGamesAPIModels.Option Option = null;
		return GetHasOption( OptionID, out Option );
	}
	
	public static bool GetCanUseOption( int OptionID, string ConditionCheckMessage, out EndGamesAPIModels.Option Option )
	{
		if( !GetHasOption( OptionID, out Option ) )
		{
			return false;
		}
		
		// An empty message means there is no condition. Otherwise use is refused only when a
		// listener answered and set the result to false; with no listener the option counts as
		// usable.
		if( ConditionCheckMessage != string.Empty )
		{
			bool conditionCheckResult = false;
			if( Messenger<bool>.BroadcastToAllListeners( ConditionCheckMessage, ref conditionCheckResult ) && !conditionCheckResult )
			{
				return false;
			}
		}
		
		return true;
	}

	public static bool GetCanUseOption( int OptionID, string ConditionCheckMessage )
	{
		EndGamesAPIModels.Option Option = null;
		return GetCanUseOption( OptionID, ConditionCheckMessage, out Option );
	}
	
	public static void SetOptionProgress( int OptionID, float OptionProgress )
	{
		EndGamesAPIModels.Option Option = null;
		GetOption( OptionID, out Option );
		
		if( null != Option )
		{
			// Sent with a parent id of -1 and the caller's progress, then announced as
			// "OptionProgressSet".
			int ParentOptionID = -1;
			Messenger<int, int, float>.BroadcastToAllListeners( "EndAPI:SetOption", ref OptionID, ref ParentOptionID, ref OptionProgress );
			Messenger<int, float>.BroadcastToAllListeners( "OptionProgressSet", ref OptionID, ref OptionProgress );
		}
	}
	
	public static void IncrementOptionCount( int OptionID )
	{
		EndGamesAPIModels.Option Option = null;
		GetOption( OptionID, out Option );
		
		if( null != Option )
		{
			int ParentOptionID = -1;
			// Sends s_ProgressPurchased (-1) as the progress. The count is read from
			// Option.UserValues only after the broadcast, so it carries whatever the listener
			// stored.
			float OptionProgress = EndGamesAPIModels.UserOption.s_ProgressPurchased;
			
			Messenger<int, int, float>.BroadcastToAllListeners( "EndAPI:SetOption", ref OptionID, ref ParentOptionID, ref OptionProgress );
			
			int OptionCount = Option.UserValues.Count;
			Messenger<int, int>.BroadcastToAllListeners( "OptionCountIncremented", ref OptionID, ref OptionCount );
		}
	}
	
	public static void DecrementOptionCount( int OptionID )
	{
		EndGamesAPIModels.Option Option = null;
		GetOption( OptionID, out Option );
		
		if( null != Option )
		{
			int ParentOptionID = -1;
			// Same shape as IncrementOptionCount, but it sends s_ProgressUsed (-2).
			float OptionProgress = EndGamesAPIModels.UserOption.s_ProgressUsed;
			
			Messenger<int, int, float>.BroadcastToAllListeners( "EndAPI:SetOption", ref OptionID, ref ParentOptionID, ref OptionProgress );
			
			int OptionCount = Option.UserValues.Count;
			Messenger<int, int>.BroadcastToAllListeners( "OptionCountDecremented", ref OptionID, ref OptionCount );
		}
	}
	
	public static void GetNewsCount( out int NewsCount )
	{
		// Starts empty, so the count is 0 when nobody answers.
		List<EndGamesAPIModels.NewsItem> NewsItems = new List<EndGamesAPIModels.NewsItem>();
		Messenger<List<EndGamesAPIModels.NewsItem>>.BroadcastToAllListeners( "EndAPI:GetAllNews", ref NewsItems );
		NewsCount = NewsItems.Count;
	}

	public static void GetCurrentNews( out int NewsID, out string NewsSubject, out string NewsBody, out string NewsExtra )
	{
		EndGamesAPIModels.NewsItem newsItem = new EndGamesAPIModels.NewsItem();
		// With no listener, the outputs keep NewsItem's defaults: an id of 0 and empty strings.
		Messenger<int, EndGamesAPIModels.NewsItem>.BroadcastToAllListeners( "EndAPI:GetCurrentNews", ref s_CurrentNewsID, ref newsItem );
		NewsID = newsItem.NewsID;
		NewsSubject = newsItem.Subject;
		NewsBody = newsItem.Body;
		NewsExtra = newsItem.Extra;
	}
	
	public static void GetNextNews( out int NewsID, out string NewsSubject, out string NewsBody, out string NewsExtra )
	{
		EndGamesAPIModels.NewsItem newsItem = new EndGamesAPIModels.NewsItem();
		// GetNextNews and GetPreviousNews differ from GetCurrentNews only in the message they
		// send.
		Messenger<int, EndGamesAPIModels.NewsItem>.BroadcastToAllListeners( "EndAPI:GetNextNews", ref s_CurrentNewsID, ref newsItem );
		NewsID = newsItem.NewsID;
		NewsSubject = newsItem.Subject;
		NewsBody = newsItem.Body;
		NewsExtra = newsItem.Extra;
	}
	
	public static void GetPreviousNews( out int NewsID, out string NewsSubject, out string NewsBody, out string NewsExtra )
	{
		EndGamesAPIModels.NewsItem newsItem = new EndGamesAPIModels.NewsItem();
		Messenger<int, EndGamesAPIModels.NewsItem>.BroadcastToAllListeners( "EndAPI:GetPreviousNews", ref s_CurrentNewsID, ref newsItem );
		NewsID = newsItem.NewsID;
		NewsSubject = newsItem.Subject;
		NewsBody = newsItem.Body;
		NewsExtra = newsItem.Extra;
	}
}
