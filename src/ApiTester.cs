/*
 * Waits for the "EndAPI:PreloadComplete" message, then exercises the option API for id 87 through
 * ref broadcasts: read, write, read again, then an existence check, logging each result. The
 * listener is removed on disable, so nothing runs while the object is off.
 */
using UnityEngine;
using EndGamesAPIModels;

public class ApiTester : MonoBehaviour {
	void OnEnable()
	{
		Messenger.AddListener(gameObject, "EndAPI:PreloadComplete", OnUserOptionsLoaded);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener(gameObject, "EndAPI:PreloadComplete", OnUserOptionsLoaded);
	}
	
	void OnUserOptionsLoaded ()
	{
		Debug.Log("Testing api");
		
		/***************** GET OPTIONS *****************/
		int id = 87;
				// Results come back through the ref arguments; option stays null when no listener
				// fills it, and the check below then skips logging.
				Option option = null;
		Messenger<int,Option>
			.BroadcastToAllListeners("EndAPI:GetOption", ref id, ref option);
		
		if(option != null)
		{
			Debug.Log("Got Options: " + option.UserValues);
		}
		
		/***************** SET OPTIONS *****************/
				float value = UserOption.s_ProgressPurchased;
		int parentOptionID = 0;
		Messenger<int, int, float>
			.BroadcastToAllListeners("EndAPI:SetOption", ref id, ref parentOptionID, ref value);
	
		
		
		/***************** GET OPTIONS *****************/
		Messenger<int,Option>
			.BroadcastToAllListeners("EndAPI:GetOption", ref id, ref option);
		
		// option still holds the first read's result here unless a listener overwrote it.
		if(option != null)
		{
			Debug.Log("Got Options: " + option.UserValues);
		}
		
		/***************** HAS OPTIONS *****************/
				bool hasOption = false;
		Messenger<int, bool>
			.BroadcastToAllListeners("EndAPI:HasOption", ref id, ref hasOption);
		
		Debug.Log("Has Option: " + hasOption);
	}
}
