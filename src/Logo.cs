/*
 * Shows the logo objects one at a time, each logoTimer seconds after the previous one, by
 * re-invoking IvkLogoChange, then loads the Title scene; Start also calls FacebookManager's
 * CallFBInit.
 */
using UnityEngine;

public class Logo : MonoBehaviour
{
	[SerializeField]
	private GameObject[] logos = null;

	private int m_nAcitvatedIndex;
	public float logoTimer = 1.0f;

	void Start()
	{

		for( int i = 0, max = logos.Length; i < max; ++i )
			logos[i].SetActive(false);

		m_nAcitvatedIndex = 0;

		IvkLogoChange();
		FacebookManager.Instance.CallFBInit();
	}

	void IvkLogoChange()
	{
		if(m_nAcitvatedIndex >= logos.Length)
		{
			Application.LoadLevel("Title");
			return;
		}

		logos[m_nAcitvatedIndex].SetActive(true);
		m_nAcitvatedIndex++;

		Invoke("IvkLogoChange", logoTimer);
	}
}
