/*
 * Schedules Android local notifications through a Java plugin while the app is paused, and cancels
 * them when it resumes. On pause, OnApplicationPause calls AddPush, which works out the seconds
 * until an event and a localized message. PlayPush then passes the delay, title, message and id to
 * the plugin. The m_isMakePush flag records that a notification was made, so that on resume
 * ClearPush runs once and the flag is reset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocalPushManager : MonoBehaviour
{
    /// <summary>
    /// Set by AddPush once a message has been built; read and cleared on resume.
    /// </summary>
    private bool m_isMakePush = false;

	void OnApplicationPause(bool isPause)
	{
		if(isPause)
		{
            AddPush(Type.HeartMax);
		}
		else
		{
			if(m_isMakePush)
			{
                ClearPush();
                m_isMakePush = false;
			}
		}
    }

    public static void ClearPush()
    {
        // Gets the current activity and the plugin singleton, then asks the plugin to cancel
        // notifications for that activity.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass pushObjectj = new AndroidJavaClass("com.galnevex.plugin.LocalPush");
        AndroidJavaObject pushObject = pushObjectj.CallStatic<AndroidJavaObject>("GetInstance");
        pushObject.Call("CancelNotification", currentActivity);
    }

    private void AddPush(Type type)
    {
        // 알림을 보내지 않네요
        if (!OptionManager.Instance.isAlarm)
            return;

        float remainSec = 0.0f;
        string message = null;
        int pushIndex = 0;
        switch (type)
        {
            case Type.HeartMax:
                {
                    Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;
                    // Stamina is already full, so no notification is made and the flag stays
                    // unchanged.
                    if (player.stamina.Value >= player.max_stamina.Value)
                        return;

                    // Time until the next single stamina point; a past end time leaves remainSec
                    // at zero.
                    TimeSpan span = player.endTimeRefreshStamina - DateTime.Now;
                    if (span.TotalSeconds > 0.0)
                        remainSec = (float)span.TotalSeconds;

                    // Adds the full refresh periods for the remaining points. Example: stamina 2,
                    // max 5, 100 s to the next point and a refresh time of 300 give 100 +
                    // (5-1-2)*300 = 700 seconds.
                    if (player.stamina.Value < player.max_stamina.Value - 1)
                    {
                        int refreshTime = InfoManager.Instance.GetConfigIntValue("STAMINA_REFRESH_TIME");
                        // The configured refresh time is passed through the event buff before it
                        // is used.
                        refreshTime = EventGameManager.Instance.ApplyBuff(PuzzleCommon.eEventType_Add.eEventType_Add_StaminaRefreshRemainTime, refreshTime);
                        remainSec += (player.max_stamina.Value - 1 - player.stamina.Value) * refreshTime;
                    }

                    message = Localization.Localize("LocalPush_Heart_Msg");
                    pushIndex = (int)Type.HeartMax;
                }
                break;

            case Type.UnlockKeyFreeOpen:
                {
                    Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;
                    if (player.RemainUnlockSec <= 0)
                        return;

                    // Subtracts the seconds elapsed since RemainUnlockSecStartup from the stored
                    // remaining unlock seconds.
                    int remainSec2 = player.RemainUnlockSec - (int)(DateTime.Now.Subtract(player.RemainUnlockSecStartup).TotalSeconds);
                    TimeSpan span = TimeSpan.FromSeconds(remainSec2);
                    if (span.TotalSeconds > 0.0)
                        remainSec += (float)span.TotalSeconds;

                    message = Localization.Localize("Stage_Open_Push_Content");
                    pushIndex = (int)Type.UnlockKeyFreeOpen;
                }
                break;

            case Type.NPCSentHeart:
                {
                    Dictionary<int, NPCFriendData> dicNPCData = InfoManager.Instance.getNPCFiendData();

                    pushIndex = (int)Type.NPCSentHeart;
                    foreach (KeyValuePair<int,NPCFriendData> pair in dicNPCData)
                    {
                        // Only entries with SendType 4 are scheduled.
                        if (pair.Value.SendType != 4) 
                            continue;

                        DateTime dt = DateTime.Parse(pair.Value.sendStaminaTime).ToUniversalTime();
                        DateTime current = DateTime.Now.ToUniversalTime();

                        if (InfoManager.Instance.checkPossibleDateTimeMonthlyRepeat(current, dt) == false)
                            continue;

                        TimeSpan span = dt.Subtract(current);
                        remainSec = (float)span.TotalSeconds;
                        // 864000 seconds is ten days; later send times are skipped. Each scheduled
                        // NPC gets its own id, starting at 2.
                        if(remainSec < 864000.0f)	// 10일만
						{
							string messageText = "NPC_Push_Desc" + pair.Value.npc_id;
                            PlayPush(remainSec, Localization.instance.Get(messageText), pushIndex);
							++pushIndex;
						}
                    }
                }
                break;
        }

        if (string.IsNullOrEmpty(message))
            return;

        m_isMakePush = true;

        // NPC notifications were already posted inside the loop.
        if (type != Type.NPCSentHeart)
            PlayPush(remainSec, message, pushIndex);
    }

    private void PlayPush(float remainTime, string message, int id)
    {
        string title = Localization.instance.Get("LocalPush_GameTitle");

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass pushObjectj = new AndroidJavaClass("com.galnevex.plugin.LocalPush");
        AndroidJavaObject pushObject = pushObjectj.CallStatic<AndroidJavaObject>("GetInstance");
        // The delay is truncated to whole seconds by the int cast.
        pushObject.Call("LocalNotification", currentActivity, (int)(remainTime), title, message, id);
    }

    /// <summary>
    /// The enum values also serve as notification ids: HeartMax is 0, UnlockKeyFreeOpen is 1, and
    /// NPCSentHeart starts at 2.
    /// </summary>
    public enum Type
    {
        HeartMax,
        UnlockKeyFreeOpen,
        NPCSentHeart,
    }
}
