/*
 * Stamina display that shows the main player's stamina count and a countdown, driven by Invoke
 * timers on this component. UpdateData is the entry point and picks one of two paths. The
 * free-pass path shows the remaining pass time, ticking once a second through
 * IvkUpdateFreePassTime. The normal path shows the count and, below the maximum, a refresh
 * countdown ticking through IvkUpdateTime. When the refresh time passes, AddStamina grants one
 * point, sets the next refresh time and calls UpdateData again. CheckBuffEvent shows the
 * refresh-time buff label and schedules itself for the buff's next change.
 */
using UnityEngine;
using System;


public class PanelStamina : MonoBehaviour
{
	/// <summary>
	/// Caps the bonus shown above the maximum, so the label never exceeds " +999".
	/// </summary>
	const int MAX_BONUS_STAMINA = 999;
    [SerializeField]
    private UILabel labelHeart;
    [SerializeField]
    private UILabel labelTime;
	[SerializeField]
	private GameObject objEventStamina;
	[SerializeField]
	private UILabel labelEventStamina;
    [SerializeField]
    private GameObject objInfinityHeart;

    private bool mAwaken = false;		//최초 1회 실행을 보장하기 위한 코드.

    void Awake()
    {
        Awaken();
    }

    /// <summary>
    /// Guarded by mAwaken, so UpdateData can call it before Awake has run and the event object is
    /// still hidden only once.
    /// </summary>
    void Awaken()
    {
        if (mAwaken)
        {
            return;
        }
        mAwaken = true;
		objEventStamina.SetActive(false);
    }

    void IvkUpdateTime()
    {
        Defines.MainPlayerInfo data = AccountManager.Instance.MainPlayer;
        // Remaining time to the next refresh; zero or negative means a point is due.
        TimeSpan span = data.endTimeRefreshStamina.Subtract(DateTime.Now);
        if (span.TotalSeconds <= 0)
        {
            AddStamina();
        }
        else
        {
            if (AccountManager.Instance.IsHaveFreePass == false)
                labelTime.text = string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
        }

    }

    void IvkUpdateFreePassTime()
    {
        Defines.MainPlayerInfo data = AccountManager.Instance.MainPlayer;
        // The stored remaining seconds drop by one on each call, so the stored value is this
        // timer's own countdown.
        int remainTime = data.free_pass_remain_time.Value;
        // At zero the timer stops without rescheduling or refreshing the display.
        if (remainTime != 0)
        {
            remainTime -= 1;
            data.free_pass_remain_time.Value = remainTime;
        }
        else
            return;

        // For example, 61 becomes 60 and shows 01:00; when the count reaches 0, UpdateData
        // switches back to the normal display.
        if (remainTime > 0)
        {
            int minute = data.free_pass_remain_time.Value / 60;
            int second = data.free_pass_remain_time.Value % 60;
            labelTime.text = string.Format("{0:00}:{1:00}", minute, second);

            if (objInfinityHeart.activeSelf == false)
                objInfinityHeart.SetActive(true);

            Invoke("IvkUpdateFreePassTime", 1f);
        }
        else
            UpdateData();
    }

    void AddStamina()
    {
        Defines.MainPlayerInfo data = AccountManager.Instance.MainPlayer;
        data.stamina.Value += 1;
        // IvkUpdateTime only runs below the maximum, so this clamp only keeps the new point from
        // passing max_stamina.
        data.stamina.Value = Mathf.Min(data.stamina.Value, data.max_stamina.Value);

        // A new refresh time is set only while still below the maximum; the base interval comes
        // from config and the buff may change it.
        if (data.stamina.Value < data.max_stamina.Value)
        {
            int refreshTime = InfoManager.Instance.GetConfigIntValue("STAMINA_REFRESH_TIME");
            refreshTime = EventGameManager.Instance.ApplyBuff( PuzzleCommon.eEventType_Add.eEventType_Add_StaminaRefreshRemainTime , refreshTime );
            data.UpdateRefreshTime( refreshTime );
        }
        UpdateData();
    }

    public void UpdateData()
    {
        Awaken();
        // Cancels the refresh timer first so the InvokeRepeating below never stacks a second copy.
        CancelInvoke("IvkUpdateTime");

        Defines.MainPlayerInfo data = AccountManager.Instance.MainPlayer;

        //스테미나 출력
        if (AccountManager.Instance.IsHaveFreePass == false)
        {
            //FreePass가 없을 경우만 동작 합니다. 반드시 관련 method가 closed 되었는지 확인 해 주세요!
            CancelInvoke("IvkUpdateFreePassTime");
            objInfinityHeart.SetActive(false);
            // Shows at most max_stamina; any bonus above the maximum appears in the time label as
            // +N.
            labelHeart.text = string.Format("{0}", Mathf.Min(data.max_stamina.Value, data.stamina.Value));
        }
        else
        {
            int minute = data.free_pass_remain_time.Value / 60;
            int second = data.free_pass_remain_time.Value % 60;
            labelTime.text = string.Format("{0:00}:{1:00}", minute, second);

            if (objInfinityHeart.activeSelf == false)
                objInfinityHeart.SetActive(true);

            // Starts the free-pass tick only if none is pending, since the tick reschedules itself
            // every second.
            if (IsInvoking("IvkUpdateFreePassTime") == false)
                Invoke("IvkUpdateFreePassTime", 1f);
        }

        //타임 출력
        if (data.max_stamina.Value <= data.stamina.Value)
        {
            if( AccountManager.Instance.IsHaveFreePass == false )
            {
                if (data.stamina.Value == data.max_stamina.Value)
                {
                    labelTime.text = " MAX";
                }
                else
                {
                    labelTime.text = string.Format(" +{0}", Mathf.Min(data.stamina.Value - data.max_stamina.Value, MAX_BONUS_STAMINA));
                }
            }
        }
        else
        {
            // Ticks at once and then every second until UpdateData or AddStamina's UpdateData call
            // cancels it.
            InvokeRepeating("IvkUpdateTime", 0f, 1f);
        }

        CheckBuffEvent();
    }

    private void CheckBuffEvent()
    {
        if( AccountManager.Instance.IsHaveFreePass == false)
        {
            int iValue = EventGameManager.Instance.GetBuffValue(PuzzleCommon.eEventType_Add.eEventType_Add_StaminaRefreshRemainTime);
            if (iValue == 0)
            {
                objEventStamina.SetActive(false);
            }
            else
            {
                // The label pattern receives 30 minus the buff value.
                labelEventStamina.text = string.Format(Localization.Localize("Event_Stamina_Text"), 30 - iValue);
                objEventStamina.SetActive(true);
            }
        }
        else
            objEventStamina.SetActive(false);

        //다음 동작을 예약합니다.
        CancelInvoke("IvkUpdateBuffTimer");

        // Time until the buff changes; CheckBuffEvent runs again then, and nothing is scheduled
        // when the value is zero or less.
        double dWaitTime = EventGameManager.Instance.GetChangeTime( PuzzleCommon.eEventType_Add.eEventType_Add_StaminaRefreshRemainTime );
        if (dWaitTime > 0)
        {
            Invoke("IvkUpdateBuffTimer", (float)dWaitTime);
        }
    }
    private void IvkUpdateBuffTimer()
    {
        CheckBuffEvent();
    }
}
