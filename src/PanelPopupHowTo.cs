/*
 * Pages through a four-page how-to popup with left and right arrows, showing one page object at a
 * time. When the page changes, a slide animation plays on each page. The page index m_nPageCout is
 * reset on enable and on exit, and SetArrowButton greys out and disables whichever arrow has no
 * page beyond it.
 */
using UnityEngine;

public class PanelPopupHowTo : UIPopupDropAniPanel
{
    public GameObject BtnExit;
    public GameObject BtnRight;
    public GameObject BtnLeft;

    [SerializeField]
    private AnimationClip[] HowToAniClip;

    [SerializeField]
    private GameObject[] objHowto;

    public Animation[] m_ani;

    /// <summary>
    /// Current page, from 0 to 3.
    /// </summary>
    int m_nPageCout =0;
    void Awake()
    {
        UIEventListener.Get(BtnExit).onClick = OnClick;
        UIEventListener.Get(BtnLeft).onClick = OnClick;
        UIEventListener.Get(BtnRight).onClick = OnClick;
    }

    void OnEnable()
    {
        m_nPageCout = 0;
        Init();
        for (int i = 0; i < m_ani.Length; i++)
        {
            if (m_ani[i] != null)
                m_ani[i].Stop();
        }

        SetArrowButton();
    }

    void Init()
    {
        // Missing Animation references are filled from each page's children, so m_ani must not be
        // longer than objHowto.
        for (int i = 0; i < m_ani.Length; i++)
        {
            if(m_ani[i] == null)
            m_ani[i] = objHowto[i].GetComponentInChildren<Animation>();
        }
        // The page count is fixed at four here, so objHowto needs at least four entries.
        objHowto[0].SetActive(true);
        objHowto[1].SetActive(false);
        objHowto[2].SetActive(false);
        objHowto[3].SetActive(false);
        
    }

    void EnableHowto()
    {
        for (int i = 0; i < objHowto.Length;i++ )
        {
            objHowto[i].SetActive(i == m_nPageCout);
        }
    }

    void Clear()
    {

        m_nPageCout = 0;
    }

    void OnClick(GameObject clicked)
    {
        if (clicked == BtnExit)
        {
            Clear();
            Out();
        }
        else if (clicked == BtnLeft || clicked == BtnRight)
        {
            int nCout = m_nPageCout;
            if (clicked == BtnLeft)
            {
                // The index is clamped to 0..3. nCout keeps the old value, so a click at either
                // end, such as left on page 0, changes nothing and plays no animation.
                if ((m_nPageCout -= 1) < 0)
                    m_nPageCout = 0;
            }
            else
            {
                if ((m_nPageCout += 1) > 3)
                    m_nPageCout = 3;
            }


            if(nCout != m_nPageCout)
            {
                EnableHowto();
                // Every page is moved back to its local origin and stopped before the new
                // animation starts.
                for(int i=0; i<objHowto.Length; i++)
                {
                    objHowto[i].transform.localPosition = Vector3.zero;
                    m_ani[i].Stop();
                }
                HowtoAni(clicked);
            }
            SetArrowButton();

        }
    }

    void SetArrowButton()
    {
        BoxCollider Left = BtnLeft.GetComponent<BoxCollider>();
        // Arrows are disabled and drawn at half alpha at either end. The right end is the last
        // index of m_ani, so with four animations, page 3 turns the right arrow off.
        Left.enabled   = m_nPageCout == 0 ? false : true;
        UISprite LeftSpr = BtnLeft.GetComponentInChildren<UISprite>();
        LeftSpr.alpha = m_nPageCout == 0 ? 0.5f : 1f;
        
        BoxCollider Right = BtnRight.GetComponent<BoxCollider>();
        Right.enabled = m_nPageCout >= m_ani.Length - 1 ? false : true;
        UISprite RightSpr = BtnRight.GetComponentInChildren<UISprite>();
        RightSpr.alpha = m_nPageCout >= m_ani.Length - 1 ? 0.5f : 1f;
    }

    void HowtoAni(GameObject go)
    {
        for(int i =0; i< objHowto.Length; i++)
        {
            // Right uses clip 4 and left uses clip 0 on every page, so HowToAniClip needs at least
            // five entries.
            m_ani[i].clip = go == BtnRight ? HowToAniClip[4] : HowToAniClip[0];
            m_ani[i].Play();
        }
    }
  

    void FixedUpdate()
    {
        // Escape acts like the exit button.
        if (isKeydownEscape() == true)
            OnClick(BtnExit);
    }
}
