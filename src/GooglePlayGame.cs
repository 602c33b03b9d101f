/*
 * Wraps Google Play Games sign-in, achievements and leaderboards behind one eagerly created
 * instance. Construction fills a table of achievements keyed by Defines.AchieveType and seven
 * leaderboard slots, seeding each achievement's progress counter in PlayerPrefs under its ID. Init
 * must run before anything that casts Social.Active to PlayGamesPlatform, then Authenticate. The
 * Unlock, Increment, Show and Post methods do nothing unless the local user is authenticated.
 * SetAchievementPoint keeps counting in PlayerPrefs while signed out, and UpdataGpgAllData later
 * replays completed achievements and the first two leaderboard scores.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using System.Collections.Generic;

public class GooglePlayGame
{
	public System.Action<bool> loginComplete;
	
	bool m_bAuthenticating = false;
	
	/// <summary>
	/// Per-achievement record holding the service ID, whether the target is reached, and the target
	/// count. Because it is a struct, a value read from the dictionary is a copy and must be stored
	/// back.
	/// </summary>
	private struct AchievementData
	{
		public string 	strAchievementId;
		public bool 	bIsComplete;
		public int 		completePoint;
	}
	
	/// <summary>
	/// Keyed by the int value of Defines.AchieveType and filled once by SetData.
	/// </summary>
	private Dictionary<int, AchievementData> m_DicAchievementId = new Dictionary<int, AchievementData>();
	
	/// <summary>
	/// Parallel arrays indexed 0 to 6: slot i's leaderboard ID, and the score last accepted for it
	/// by SetLeaderboardScore.
	/// </summary>
	private string[] m_strLeaderboardId = new string[7];
	private long[] m_nLeaderboardScore = new long[7];
	
	/// <summary>
	/// Scratch value reused by AddAchievementData; Dictionary.Add stores a copy, so reusing it does
	/// not alter earlier entries.
	/// </summary>
	private AchievementData pTempAchievementData = new AchievementData();
	
	private GooglePlayGame()
	{
		SetData();
	}
	
	/// <summary>
	/// Created during type initialisation, so the constructor's PlayerPrefs seeding runs before the
	/// first use of Instance.
	/// </summary>
	private static GooglePlayGame sInstance = new GooglePlayGame();
	
	public static GooglePlayGame Instance
	{
		get {return sInstance;}
	}
	
	public bool Authenticating
	{
		get { return m_bAuthenticating;}
		set { m_bAuthenticating = value;}
	}
	
	public bool Authenticated
	{
		get {return Social.Active.localUser.authenticated;}
	}
	
	/// <summary>
	/// Makes Play Games the Social.Active platform. SignOut and IncrementAchievement cast
	/// Social.Active to PlayGamesPlatform and throw InvalidCastException if this has not run.
	/// </summary>
	public void Init()
	{
		PlayGamesPlatform.Activate ();
		((PlayGamesPlatform) Social.Active).SetDefaultLeaderboardForUI(null);
	}
	
	public void UnlockAchievement(string strAchievementId)
	{
		if(Authenticated)
		{
			Social.ReportProgress(strAchievementId, 100.0d, (bool success) => //업적 달성 표시
			{
			});					
		}
	}
	
	public void IncrementAchievement(string strAchievementId, int steps)
	{
		if(Authenticated)
		{
			PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;
			platform.IncrementAchievement(strAchievementId, steps, (bool success) =>
			{
			});

		}
	}
	
	public void ShowLeaderboardUI()
	{
		if(Authenticated)
		{
			Social.ShowLeaderboardUI();
		}
	}
	
	public void ShowAchievementsUI()
	{
		if(Authenticated)
		{
			Social.ShowAchievementsUI();
		}		
	}
	
	public void PostToLeaderboard(long nScore, string strLeaderboardId, bool isCurrency = false)
	{
		if(Authenticated)
		{
			// 기본 점수에 노출 점수를 곱하는 작업 시작
			if(isCurrency)
			{
				// Example: a currency score of 25 is reported as 25000000.
				nScore *= 1000000;
			}
			// 기본 점수에 노출 점수를 곱하는 작업 끝
			
			Social.ReportScore(nScore, strLeaderboardId, (bool success) =>
			{
			});		
		}
	}
	
	public void SignOut()
	{
		((PlayGamesPlatform) Social.Active).SignOut();
	}
	
	public void Authenticate()
	{
		// Skips when already signed in or when a sign-in is pending, so overlapping calls start
		// only one request.
		if(Authenticated || m_bAuthenticating)
		{
			return;
		}
		m_bAuthenticating = true;
		
		if(loginComplete == null)
		{
		    // With no handler, the callback only clears the pending flag, whether or not sign-in
		    // succeeded.
		    Social.localUser.Authenticate((bool success) => 
			{
		      	m_bAuthenticating = false;
		    });
		}
		else
		{
			// The handler receives the result directly; on this path m_bAuthenticating stays true
			// until it is set through the Authenticating property.
			Social.localUser.Authenticate(loginComplete);
		}
	}
	
	/// <summary>
	/// Registers one achievement. An existing PlayerPrefs counter decides completion, so 50 saved
	/// against a target of 50 counts as complete. A missing counter is created at basePoint, so a
	/// higher tier starts where earlier tiers leave off; for example, RemoveBlueTile_8000 begins at
	/// 1100, the sum of the 100 and 1000 targets before it. Adding the same type twice throws from
	/// Dictionary.Add.
	/// </summary>
	void AddAchievementData(Defines.AchieveType index, string idnr, int targetPoint, int basePoint = 0)
	{
		bool bIsComplete = false;
		
		if(PlayerPrefs.HasKey(idnr))
		{
			if(PlayerPrefs.GetInt(idnr, 0) >= targetPoint)
			{
				bIsComplete = true;
			}
		}
		else
		{
			PlayerPrefs.SetInt(idnr, basePoint);
		}
		
		pTempAchievementData.strAchievementId = idnr;
		pTempAchievementData.bIsComplete = bIsComplete;
		pTempAchievementData.completePoint = targetPoint;
		
		m_DicAchievementId.Add((int)index, pTempAchievementData);
	}
	
	/// <summary>
	/// Runs once from the constructor. Achievement IDs double as PlayerPrefs keys for progress
	/// counters, and leaderboard IDs as keys for stored best scores.
	/// </summary>
	void SetData()
	{
		AddAchievementData(Defines.AchieveType.MakeBill1P_50		,"CgkI4YCKj40WEAIQAA"	,50,0);
		AddAchievementData(Defines.AchieveType.MakeBill1P_200		,"CgkI4YCKj40WEAIQAQ"	,200,50);
		AddAchievementData(Defines.AchieveType.MakeBill2P_100		,"CgkI4YCKj40WEAIQAg"	,100,0);
		AddAchievementData(Defines.AchieveType.MakeBill2P_300		,"CgkI4YCKj40WEAIQAw"	,300,100);
		AddAchievementData(Defines.AchieveType.MakeBill2P_1000		,"CgkI4YCKj40WEAIQBA"	,1000,400);
		AddAchievementData(Defines.AchieveType.MakeHero_50		,"CgkI4YCKj40WEAIQBQ"	,50,0);
		AddAchievementData(Defines.AchieveType.MakeHero_100		,"CgkI4YCKj40WEAIQBg"	,100,50);
		AddAchievementData(Defines.AchieveType.MakeHero_500		,"CgkI4YCKj40WEAIQBw"	,500,150);
		AddAchievementData(Defines.AchieveType.PerfectClear_NorthAmerica	,"CgkI4YCKj40WEAIQCA"	,77);
		AddAchievementData(Defines.AchieveType.PerfectClear_CenterAmerica	,"CgkI4YCKj40WEAIQCQ"	,45);
		AddAchievementData(Defines.AchieveType.PerfectClear_Japan		,"CgkI4YCKj40WEAIQCg"	,26);
		AddAchievementData(Defines.AchieveType.PerfectClear_SouthAmerica	,"CgkI4YCKj40WEAIQCw"	,56);
		AddAchievementData(Defines.AchieveType.PerfectClear_Spain		,"CgkI4YCKj40WEAIQDA"	,40);
		AddAchievementData(Defines.AchieveType.PerfectClear_France		,"CgkI4YCKj40WEAIQDQ"	,40);
		AddAchievementData(Defines.AchieveType.PerfectClear_England		,"CgkI4YCKj40WEAIQDg"	,40);
		AddAchievementData(Defines.AchieveType.ShowVideoAD_2		,"CgkI4YCKj40WEAIQEw"	,2,0);
		AddAchievementData(Defines.AchieveType.ShowVideoAD_3		,"CgkI4YCKj40WEAIQFA"	,3,2);
		AddAchievementData(Defines.AchieveType.ShowVideoAD_5		,"CgkI4YCKj40WEAIQFQ"	,5,3);
		AddAchievementData(Defines.AchieveType.RemoveRockBrick_1000	,"CgkI4YCKj40WEAIQFg"	,1000);
		AddAchievementData(Defines.AchieveType.RemoveKey_500		,"CgkI4YCKj40WEAIQFw"	,500);
		AddAchievementData(Defines.AchieveType.RankingUP_100		,"CgkI4YCKj40WEAIQGA"	,100);
		AddAchievementData(Defines.AchieveType.RemoveShutter_100	,"CgkI4YCKj40WEAIQGQ"	,100);
		AddAchievementData(Defines.AchieveType.RemoveBlueTile_100	,"CgkI4YCKj40WEAIQGg"	,100,0);
		AddAchievementData(Defines.AchieveType.RemoveBlueTile_1000	,"CgkI4YCKj40WEAIQGw"	,1000,100);
		AddAchievementData(Defines.AchieveType.RemoveBlueTile_8000	,"CgkI4YCKj40WEAIQHA"	,8000,1100);
		AddAchievementData(Defines.AchieveType.RemoveBlueTile_10000	,"CgkI4YCKj40WEAIQHQ"	,10000,9100);
		AddAchievementData(Defines.AchieveType.RemoveFallRockBlock_100	,"CgkI4YCKj40WEAIQHg"	,100,0);
		AddAchievementData(Defines.AchieveType.RemoveFallRockBlock_300	,"CgkI4YCKj40WEAIQHw"	,300,100);
		AddAchievementData(Defines.AchieveType.RemoveFallRockBlock_1000	,"CgkI4YCKj40WEAIQIA"	,1000,400);
		AddAchievementData(Defines.AchieveType.RemoveEnergyBlock_10	,"CgkI4YCKj40WEAIQIQ"	,10,0);
		AddAchievementData(Defines.AchieveType.RemoveEnergyBlock_50	,"CgkI4YCKj40WEAIQIg"	,50,10);
		AddAchievementData(Defines.AchieveType.RemoveEnergyBlock_200	,"CgkI4YCKj40WEAIQIw"	,200,60);
		AddAchievementData(Defines.AchieveType.RemoveBomb_1000		,"CgkI4YCKj40WEAIQJA"	,1000);
		AddAchievementData(Defines.AchieveType.OpenLockStage_2		,"CgkI4YCKj40WEAIQJQ"	,2,0);
		AddAchievementData(Defines.AchieveType.OpenLockStage_5		,"CgkI4YCKj40WEAIQJg"	,5,2);
		AddAchievementData(Defines.AchieveType.OpenLockStage_10		,"CgkI4YCKj40WEAIQJw"	,10,7);
		AddAchievementData(Defines.AchieveType.RemoveGlassBlock_500	,"CgkI4YCKj40WEAIQKA"	,500);
		AddAchievementData(Defines.AchieveType.Onetime_10Piece		,"CgkI4YCKj40WEAIQKQ"	,10);
		AddAchievementData(Defines.AchieveType.Onetime_20Piece		,"CgkI4YCKj40WEAIQKg"	,20);
		AddAchievementData(Defines.AchieveType.Onetime_30Piece		,"CgkI4YCKj40WEAIQKw"	,30);
		AddAchievementData(Defines.AchieveType.Onetime_40Piece		,"CgkI4YCKj40WEAIQLA"	,40);
		AddAchievementData(Defines.AchieveType.RemoveRockBlock_1000	,"CgkI4YCKj40WEAIQLQ"	,1000);
		AddAchievementData(Defines.AchieveType.CollectDollar_1000	,"CgkI4YCKj40WEAIQLg"	,1000);
		AddAchievementData(Defines.AchieveType.CollectPound_1000	,"CgkI4YCKj40WEAIQLw"	,1000);
		AddAchievementData(Defines.AchieveType.CollectYen_1000		,"CgkI4YCKj40WEAIQMA"	,1000);
		AddAchievementData(Defines.AchieveType.CollectWon_1000		,"CgkI4YCKj40WEAIQMQ"	,1000);
		AddAchievementData(Defines.AchieveType.SendHeart_10		,"CgkI4YCKj40WEAIQMg"	,10);
		AddAchievementData(Defines.AchieveType.SendHeart_100		,"CgkI4YCKj40WEAIQMw"	,100,10);
		AddAchievementData(Defines.AchieveType.SendHeart_500		,"CgkI4YCKj40WEAIQNA"	,500,110);

		m_strLeaderboardId[0] = "CgkI4YCKj40WEAIQNQ";
		m_nLeaderboardScore[0] = 0;
		m_strLeaderboardId[1] = "CgkI4YCKj40WEAIQNg";
		m_nLeaderboardScore[1] = 0;
		m_strLeaderboardId[2] = "CgkI4YCKj40WEAIQNw";
		m_nLeaderboardScore[2] = 0;
		m_strLeaderboardId[3] = "CgkI4YCKj40WEAIQOA";
		m_nLeaderboardScore[3] = 0;
		m_strLeaderboardId[4] = "CgkI4YCKj40WEAIQOQ";
		m_nLeaderboardScore[4] = 0;
		m_strLeaderboardId[5] = "CgkI4YCKj40WEAIQOg";
		m_nLeaderboardScore[5] = 0;
		m_strLeaderboardId[6] = "CgkI4YCKj40WEAIQOw";
		m_nLeaderboardScore[6] = 0;
	}
	
	/// <summary>
	/// Accepts only a score above the stored best for slot nIndex, which must be 0 to 6. The best
	/// is kept as a string because PlayerPrefs has no long setter. It is written and posted only
	/// when authenticated; otherwise the score lives only in m_nLeaderboardScore.
	/// </summary>
	public void SetLeaderboardScore(int nIndex, long nScore, bool isCurrency)
	{
		if(PlayerPrefs.HasKey(m_strLeaderboardId[nIndex]))
		{
			long nPrev = long.Parse(PlayerPrefs.GetString(m_strLeaderboardId[nIndex], "0"));
			if(nScore <= nPrev)
			{
				return ;
			}
		}
		
		m_nLeaderboardScore[nIndex] = nScore;
		if (Authenticated)
		{
			PlayerPrefs.SetString(m_strLeaderboardId[nIndex], m_nLeaderboardScore[nIndex].ToString());
			PostToLeaderboard(nScore, m_strLeaderboardId[nIndex], isCurrency);
		}
	}
	
	/// <summary>
	/// Types that were never registered report false.
	/// </summary>
	public bool isAchievementComplete(Defines.AchieveType type)
	{
		int nIndex = (int)type;
		if(m_DicAchievementId.ContainsKey(nIndex))
		{
			return m_DicAchievementId[nIndex].bIsComplete;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Forces completion: the copy is marked, written back, its stored counter set to the target,
	/// and 100 percent reported. Types that are already complete or unknown are ignored.
	/// </summary>
	public void SetAchievementComplete(Defines.AchieveType type)
	{
		int nIndex = (int)type;
		if(m_DicAchievementId.ContainsKey(nIndex))
		{
			AchievementData data = m_DicAchievementId[nIndex];
			if(!data.bIsComplete)
			{
				data.bIsComplete = true;
				
				m_DicAchievementId[nIndex] = data;
				PlayerPrefs.SetInt(data.strAchievementId, data.completePoint);
				Social.ReportProgress(data.strAchievementId, 100.0d, (bool success) =>
				{
				});			
			}
		}
	}
	
	/// <summary>
	/// Adds addpoint to the stored counter. On reaching the target, the counter is clamped to it
	/// and any excess goes once to nextStep, whose own nextStep is None, so carry stops after one
	/// tier. Example: MakeBill1P_50 at 45 plus 10 gives 55, which is stored as 50 with 5 left over;
	/// MakeBill1P_200, seeded at 50, rises to 55 and reports 27.5 percent.
	/// </summary>
	public void SetAchievementPoint(Defines.AchieveType type, int addpoint, Defines.AchieveType nextStep = Defines.AchieveType.None)
	{
		int nIndex = (int)type;
		
		if(m_DicAchievementId.ContainsKey(nIndex))
		{
			AchievementData data = m_DicAchievementId[nIndex];
			
			if(!data.bIsComplete)
			{
				
				int nCurPoint = PlayerPrefs.GetInt(data.strAchievementId, 0);
				nCurPoint += addpoint;
				
				if(data.completePoint <= nCurPoint)
				{
					int nLeftPoint = nCurPoint - data.completePoint;
					nCurPoint = data.completePoint;
					data.bIsComplete = true;
					
					m_DicAchievementId[nIndex] = data;
					
					if(nextStep != Defines.AchieveType.None)
					{
						if(0 < nLeftPoint)
						{
							SetAchievementPoint(nextStep, nLeftPoint, Defines.AchieveType.None);
						}
					}
				}
				
				PlayerPrefs.SetInt(data.strAchievementId, nCurPoint);
				
				// Fraction of the target, capped at 1, then scaled to the 0 to 100 percent range
				// that ReportProgress takes.
				float fRate = Mathf.Clamp((float)nCurPoint/(float)data.completePoint, 0.0f, 1.0f);
				Social.ReportProgress(data.strAchievementId, fRate * 100.0d, (bool success) =>
				{
				});
			}
		}
	}
	
	/// <summary>
	/// After sign-in, replays every locally completed achievement and posts the in-memory scores of
	/// leaderboard slots 0 and 1, without the currency multiplier.
	/// </summary>
	public void UpdataGpgAllData()
	{
		if(!Authenticated)
		{
			return;
		}
		
		foreach(KeyValuePair<int, AchievementData> da in m_DicAchievementId)
        {
        	if(da.Value.bIsComplete)
        	{
        		UnlockAchievement(da.Value.strAchievementId);
        	}
        }
		
		for(int i = 0; i < 2; i++)
        {
        	PostToLeaderboard(m_nLeaderboardScore[i], m_strLeaderboardId[i]);
        }
	}
	
	void LoadAchievementInformation(IAchievement[] arrAchievement)
	{
		foreach(IAchievement pAchi in arrAchievement)
		{
		}
	}
}
