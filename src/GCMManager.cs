/*
 * Registers this device for push notifications, once per install. Setup finds or creates a single
 * instance that survives scene loads and runs Initialize. If no success flag is stored, Initialize
 * asks an Android plugin for a registration ID, and the plugin returns it through NotiRegID.
 * CheckRegisterable then sends the ID to the push server, but only when a key is present and the
 * device is not yet registered. The server's reply sets or clears a flag saved in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GalnevexMiniJSON;
using GalnevexCommon;

public class GCMManager : MonoBehaviour {
	private const string sender_id = "YOUR_GCM_SENDER_ID";
	/// <summary>
	/// This PlayerPrefs key holds 1 after the server accepts the device, so later launches skip
	/// registration until DeviceClear deletes it.
	/// </summary>
	private const string DEVICE_TOKEN_KEY = "IsRegistedDevice";
	
	private static GCMManager m_instance = null;	
	
	private string mAppID;
	private string mPushKey;
	
	private int GMTfromServer;

	
    public bool IsDeviceToken
    {
        get
        {
			// A missing key defaults to 0, so a fresh install or a cleared key reads as not
			// registered.
			if(PlayerPrefs.GetInt(DEVICE_TOKEN_KEY,0) == 1)return true;
            return false;
        }

        set
        {
            if (value == true)
            {
                PlayerPrefs.SetInt(DEVICE_TOKEN_KEY, 1);
            }
            else
            {
                PlayerPrefs.SetInt(DEVICE_TOKEN_KEY, 0);
            }
        }
    }
	
	public static void DeviceClear()
	{
		PlayerPrefs.DeleteKey(DEVICE_TOKEN_KEY);
	}

	/// <summary>
	/// Calling Setup again reuses the same instance and reruns Initialize and the check with the
	/// new GMT value.
	/// </summary>
	public static void Setup(int gmtFromServer)
	{
		if (m_instance == null) 
		{
			m_instance = FindObjectOfType(typeof(GCMManager)) as GCMManager;
			if (m_instance == null) 
			{
				GameObject gameObject = new GameObject("__GCMManager");
				m_instance = gameObject.AddComponent<GCMManager>();
				DontDestroyOnLoad(gameObject);
			}
		}
		m_instance.Initialize();
		
		m_instance.GMTfromServer = gmtFromServer;
		// This covers a push key that arrived before this call; with no key yet, NotiRegID starts
		// the send later.
		m_instance.CheckRegisterable();
	}
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	void Initialize()
	{
		if(string.IsNullOrEmpty(mAppID))
		{
			int appID = 11;
			mAppID = appID.ToString();
		}
		
		if(IsDeviceToken == false)
		{
			RequestRegID();
		}

        LocalPushManager.ClearPush();
	}
	
	void SetUID(string uid){
	}

	void CheckRegisterable()
	{
		if(IsDeviceToken == true)return;
		// The key is empty until the plugin callback arrives, or after a failed send.
		if(string.IsNullOrEmpty(mPushKey))return;

		ReqRegisterInfo();
	}

	void Registeration(string RegisterId)
	{
		mPushKey = RegisterId;
		CheckRegisterable();
	}

	
	//----------------------------------------------------------------------------
	//Register worker
	//----------------------------------------------------------------------------
	void RequestRegID()
	{
		AndroidJavaClass GcmPlugin = new AndroidJavaClass("com.galnevex.plugin.GcmPlugin");
		if(GcmPlugin == null)
		{
			return;
		}
		
		AndroidJavaClass classPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject objActivity = classPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		AndroidJavaObject object_information = GcmPlugin.CallStatic<AndroidJavaObject>("getInstance");
		object_information.Call("Initialize", objActivity);
		// The plugin answers through Unity messages sent to this GameObject's name and these
		// method names, so renaming them breaks the callback.
		object_information.Call("RegisterID", sender_id ,this.gameObject.name ,"NotiRegID" ,"NotiRegEnd");
	}
	
	void NotiRegID(string reg_id)
	{
		Registeration(reg_id);
	}
	
	void NotiRegEnd(string temp)
	{
	}

	
	
	void ReqRegisterInfo()
	{
		System.Collections.Generic.Dictionary<string, object> messageDict = new System.Collections.Generic.Dictionary<string, object>();
		string gameCode = "YOUR_GAME_CODE";
		string pushId = mPushKey;
		string languageCode = GalnevexServerLanguageCode.ConvertToLanguageCode((int)Application.systemLanguage);
		int GMT = GMTfromServer;
		
		messageDict.Add("gameCode", gameCode);
		// AccountManager's main player must already be set when the request is built.
		messageDict.Add("guid", AccountManager.Instance.MainPlayer.UserPID);
		messageDict.Add("pushId", pushId);
		messageDict.Add("languageCode", languageCode);
		messageDict.Add("GMT", GMT);
		
		string regMessage = Json.Serialize(messageDict);

		StartCoroutine(ReqRegisterPush(regMessage));
	}
	
	IEnumerator ReqRegisterPush(string msg)
	{
		string strSecretKey = "YOUR_SECRET_KEY";
		
		WWWForm form = new WWWForm();
		form.AddField("data", TS_APIEncryptor.Encrypt(msg));
		form.AddField("secretKey", strSecretKey);
		
		WWW www = new WWW("https://push.example:20000/pushReg.aspx", form);
		yield return www;
		
		if(www.error == null)
		{
			// The reply is decrypted with the same encryptor that encoded the request.
			string _strTemp = TS_APIEncryptor.Decrypt(www.text);
			Dictionary<string,object> dictJson = (Dictionary<string,object>)Json.Deserialize(_strTemp);
			
			// A result of 0 marks the device as registered. Any other result, like a network
			// error, clears the key, so another send waits for a new ID.
			int rst = System.Convert.ToInt32(dictJson["result"]);
			if(rst == 0)
			{
				IsDeviceToken = true;
			}
			else
			{
				IsDeviceToken = false;
				mPushKey = string.Empty;
			}
		}
		else
		{
			mPushKey = string.Empty;
			IsDeviceToken = false;
		}
	}
	
	
}
