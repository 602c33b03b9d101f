/*
 * Shows queued notice strings one at a time. Each string is visible for DISPLAY_DELAY seconds,
 * then the hide animation plays, and after the clip's length the next string is shown. The two
 * pending invokes serve as the busy flag: AddData shows a string at once only when neither is
 * scheduled, and otherwise leaves it in queueData. Clear empties the queue and cancels both
 * invokes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NoticeList : MonoBehaviour
{
    private const string HIDE_ANI_NAME = "HideNoticeList";
    
    [SerializeField] private Animation aniObj;
    [SerializeField] private UILabel  labelData;
    [SerializeField] private GameObject objData;
    
    private Queue<string> queueData = new Queue<string>();

   	private void Awake()
   	{
   		objData.SetActive(false);
   	}
   
    public void Clear()
    {
        queueData.Clear();
        CancelInvoke("IvkDisplayDelay");
        CancelInvoke("IvkAniDelay");
    }
    
   	public void AddData(string data)
   	{
        queueData.Enqueue(data);
        if( IsInvoking("IvkDisplayDelay") == false &&
            IsInvoking("IvkAniDelay") == false )
        {
            ExecuteData();
        }
   	}
   	
   	private void ExecuteData()
   	{   
        objData.transform.localPosition = Vector3.zero;
        // Never runs on an empty queue: AddData has just enqueued, and IvkAniDelay checks Count
        // first.
        labelData.text = queueData.Dequeue();
        objData.SetActive(true);

        Invoke("IvkDisplayDelay", DISPLAY_DELAY);
   	}
    
    [SerializeField]
    private float DISPLAY_DELAY = 1f;
    
    private void IvkDisplayDelay()
    {
        ActiveAnimation.Play(aniObj, HIDE_ANI_NAME, AnimationOrTween.Direction.Forward);
        // Waits for the full clip length before hiding the object and moving to the next string.
        Invoke("IvkAniDelay", aniObj[HIDE_ANI_NAME].length);
    }
    
    private void IvkAniDelay()
    {
        objData.SetActive(false);
        if( queueData.Count > 0 )
            ExecuteData();
    }
}
