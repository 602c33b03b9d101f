/*
 * Switches player input on and off as one unit. Activate toggles the drag object, the listed input
 * objects and both NGUI cameras' event masks, and shows the loading object only while input is
 * off. Update counts down the shared click-blocking timer.
 */
using UnityEngine;

public class InputManager : MonoBehaviour {
// user input objects
    [SerializeField]
    GameObject[] objInputs;
	
	[SerializeField]
	GameObject objDrag;
	
	[SerializeField]	
	UICamera uicamUI;

	[SerializeField]
    UICamera gameCamUI;
	
	// 게임캠,uicamUI의 EventMask를 0으로 대입해주면 NGUI의 Input은 수행하지 않는다.
	int mGuiLayer;
	int mDefaultLayer;
	
	[SerializeField]
	GameObject objLoading;
	
	// singleton
	static InputManager mInstance;
	
	public static InputManager Instance
	{
		get { return mInstance; }
	}
	
	void Awake()
	{
		mInstance = this;
		// Bit mask of the "GUI" layer. mDefaultLayer's value 1 is the bit for layer 0, the only
		// layer the game camera listens to.
		mGuiLayer = 1 << LayerMask.NameToLayer("GUI");
		mDefaultLayer = 1;
	}
	
	/* 
	 * 다른 Script에서 쉽게 입력을 무시할 수 있도록 하는 함수. 함수 규칙을 준수해야한다.
	 */
	public void Activate(bool set_active)
	{
		SetActive(set_active);
		objLoading.SetActive(!set_active);
	}
	
	private void SetActive(bool active)
	{
		objDrag.SetActive(active);
		
		gameCamUI.eventReceiverMask = (LayerMask)(active ? mDefaultLayer : 0);
		uicamUI.eventReceiverMask = (LayerMask)(active ? mGuiLayer : 0);
		
        foreach (GameObject obj in objInputs)
        {
            obj.SetActive(active);
        }
	}

    private void Update()
    {
        // Decreases the shared timer by each frame's time and clamps it at 0 rather than leaving
        // it negative.
        if (UIEventListener._OnClickEnabledTime > 0)
        {
            UIEventListener._OnClickEnabledTime -= Time.deltaTime;
            if (UIEventListener._OnClickEnabledTime <= 0)
            {
                UIEventListener._OnClickEnabledTime = 0;
            }
        }
    }
}
