using UnityEngine;

/// <summary>
/// The stage's top bar: the item buttons, the item notice, the pause button and the input block.
/// </summary>
public class InGameTop : MonoBehaviour
{
    public GameObject objInputBlock;
    public InGameItemNoti itemNoti;

    [SerializeField]
    private InGameItem[] items;
    [SerializeField]
    private GameObject btnConfig;

    private void Awake()
    {
        UIEventListener.Get(btnConfig).onClick = delegate(GameObject go) { onClickConfig(); };
    }

    public void Init()
    {
        UpdateData();
    }

    // Nothing of the top bar outlives a stage; the callers reset the notice and the input block.
    public void Clear()
    {
    }

    public void UpdateData()
    {
        for (int i = 0; i < items.Length; ++i)
            items[i].UpdateData();
    }

    public void onClickConfig()
    {
        StageManager.Instance.SetShowConfig();
    }
}
