/*
 * Switches a group of objects at a target time. Before it, on_object is off and every other listed
 * object is on, and labelTimer counts down once per second. When the time passes, the states flip.
 * IsWaiting is true only while the countdown invoke is scheduled.
 */
using System;
using UnityEngine;

public class OnOffTimer : MonoBehaviour
{
    [SerializeField] private GameObject[] objects;
    [SerializeField] private UILabel      labelTimer;
    
    private DateTime   mEndTime;
    private GameObject mOnObject;
    
    public bool IsWaiting()
    {
        return IsInvoking("IvkUpdateTime");
    }
    
    public void SetData(DateTime target_time, GameObject on_object)
    {
        mEndTime = target_time;
        mOnObject = on_object;
        
        TimeSpan remain = mEndTime - DateTime.Now;
        // A time already in the past flips the state at once and starts no countdown.
        if( remain.TotalSeconds <= 0.0 )
        {
            UpdateState(mOnObject, true);
        }
        else
        {
            UpdateState(mOnObject, false);
            InvokeRepeating("IvkUpdateTime", 0f, 1f);
        }
    }
    
    public void Clear()
    {
        CancelInvoke("IvkUpdateTime");
        // Hides all objects regardless of state.
        for(int i = 0, max = objects.Length; i < max; ++i ) objects[i].SetActive(false);
    }
    
    private void IvkUpdateTime()
    {
        TimeSpan remainTime = mEndTime.Subtract(DateTime.Now);
        labelTimer.text = GlobalData.GetLeftTime(Localization.Localize("Popup_Msgbox_Time"), remainTime, true, false );
        if( remainTime.TotalSeconds <= 0.0 )
        {
            CancelInvoke("IvkUpdateTime");
            UpdateState(mOnObject, true);
        }
    }
    
    private void UpdateState(GameObject objActive, bool active)
    {
        for(int i = 0, max = objects.Length; i < max; ++i )
            objects[i].SetActive(objects[i] == objActive ? active : !active);
    }
}
