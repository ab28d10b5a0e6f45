using UnityEngine;
using Mit_Goliath_Native;
using System.Collections.Generic;

public class SoccerGoliath : GoliathManager
{
	private const bool LOGS_ARE_ENABLED = false;
	
	public static SoccerGoliath Instance
	{
		get
		{
			return (SoccerGoliath) instance;
		}
	}

	void Awake() 
	{
		base.Awake();
		instance = this;
		DontDestroyOnLoad(gameObject);

		GoliathStart();
	}

	void OnDestroy()
	{
		instance = null;
	}

	protected override Environment GetEnvironment ()
	{
		if (PluginsUtils.IsDevelopmentBuild())
		{
			return Environment.DEV;
		}
		else
		{
			return Environment.PROD;
		}
	}

	public void OnSessionStateReceived()
	{
		string userId = PlayerData.Instance.dataPlayerReady ? PlayerData.Instance.userData.id : string.Empty;
		string sessionId = PlayerData.Instance.dataPlayerReady ? PlayerData.Instance.userData.session_id.ToString() : string.Empty;
		SetUserId(userId);
		SetSessionId(sessionId);
		SendClientInit(userId, sessionId);

	}

	void SendClientInit(string userId, string sessionId)
	{
		ClientInitData clientInitData = new ClientInitData();
		clientInitData.deviceIsJailbroken = PluginsUtils.IsJailbroken;
		clientInitData.pushNotificationsAreEnabled = PluginsUtils.AreNotificationsEnabled();
		clientInitData.pushNotificationsToken = PluginsUtils.GetRemoteNotificationToken();
		if ( SoccerFacebook.Instance != null && SoccerFacebook.Instance.IsLoggedIn )
		{
			clientInitData.facebookUserId = SoccerFacebook.Instance.UserId;
			clientInitData.facebookTokenForBusiness = SoccerFacebook.Instance.TokenForBusiness;
			clientInitData.dateOfBirth = SoccerFacebook.Instance.Birthday;
			clientInitData.gender = string.Empty;
			clientInitData.email = SoccerFacebook.Instance.Email;
		}
		PostClientInitEvent( clientInitData, userId, sessionId );
	}

	void SendClientInitExtra(Dictionary<string, int> ageRange)
	{
		if (ageRange == null) return;

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("age_range", new List<Dictionary<string, int>>{ageRange});

		PostEvent("client_init_extra", parameters);
	}

	void LogEvent(string name, Dictionary<string, object> parameters)
	{
		string log = "Event " + name + System.Environment.NewLine;
		foreach (KeyValuePair<string, object> entry in parameters)
		{
			log += entry.Key + " -> " + entry.Value + System.Environment.NewLine;
		}
	}
	
	/** Prints the log if the compiler directive MC_DEBUG is set. */
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("MC_DEBUG")]
	static void Log(string logStr)
	{
		#if MC_DEBUG
		if (LOGS_ARE_ENABLED)
		{
			Debug.Log(logStr);
		}
		#endif
	}
}
