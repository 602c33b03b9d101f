/*
 * Stage marker on the map. Activate loads StageData by id, sets the number label and stores the
 * completion level in gainedStar, where -1 means not activated and 0 or more is a star count;
 * UpdateShape then picks the sprite and stars. Play runs the activation animation, PlayResultAni
 * animates newly gained stars, and both return a duration in seconds so callers can wait. Clear
 * resets to -1, cancels a pending star chain and rewinds the clips so the icon can be reused.
 */
using UnityEngine;
using System.Collections;

public class StageIcon : MonoBehaviour 
{
	/// <summary>
	/// Locked stages use these for gainedStar below 0, equal to 0 and above 0.
	/// </summary>
	private const string LOCK_IMAGE_NAME = "map_stage_lock";
	private const string ACTIVATED_LOCK_IMAGE_NAME = "map_stage_lock_active";
	private const string COMPLETED_LOCK_IMAGE_NAME = "map_stage_unlock";

	[SerializeField]
	private GameObject objRoot;

	[SerializeField]
	private Animation aniIcon;

	[SerializeField]
	private UISprite sprBG;

	[SerializeField]
	private Animation[] aniObjs;

	[SerializeField]
	private UILabel labelStage;

	[SerializeField]
	float GAIN_STAR_ANI_DELAY = 0.7f;

	[SerializeField]
	NGUICustomSprAnimation[] explosion;

	public GameObject EventScratch;
 
	/// <summary>
	/// The setter toggles EventScratch's active state instead of replacing it.
	/// </summary>
	public GameObject objEventScratch
	{
		get{
			return EventScratch;
		}
		set{
			EventScratch.SetActive (value);
		}
	}
	/// <summary>
	/// Offset added to Position for the main player's avatar.
	/// </summary>
	public Vector3 mainPos;
	public Vector3[] friendDefaultPos;
	public Vector3[] friendSpreadPos;

	public Vector3 Treasurepos;

	private Transform trans;

	private StageData stageData;
	private int stageIndex;
	/// <summary>
	/// -1 means not activated; IsActivated tests &gt;= 0.
	/// </summary>
	private int gainedStar;
	/// <summary>
	/// Last star count the IvkPlayStarAni chain plays toward.
	/// </summary>
	private int targetStar;

	private InputAni mInputAni;

	///////////////////////////////////////////////////////////////////////////////////////////////

	public Vector3 Position { get { return trans.localPosition; } }

	public int StageID { get { return stageData.id; } }
	public int StageIndex { get { return stageIndex; } }
	public bool IsActivated { get { return gainedStar >= 0; } }
	public bool IsLockStage { get { return stageData.is_locked; } }

	///////////////////////////////////////////////////////////////////////////////////////////////

	
	void Awake()
	{
		trans = transform;
		mInputAni = GetComponent<InputAni>();
    }


	public void Activate(Vector3 pos, int stage_id, int complete_level)
	{
		trans.localPosition = pos;

		stageData = InfoManager.Instance.GetStageData(stage_id);
		gainedStar = complete_level;

        if (stageData.is_locked == false)
		{
			// Locked stages show no number and hide objRoot.
			stageIndex = InfoManager.Instance.GetStageVisibleIndex(stage_id);
			labelStage.text = stageIndex.ToString();

			objRoot.SetActive(true);
		}
		else
		{
			stageIndex = 0;
			labelStage.text = string.Empty;

			objRoot.SetActive(false);
		}

		UpdateShape();
	}

	private void UpdateShape()
	{
		if (stageData.is_locked == false)
		{
            IconData icon_data;
			// Star i is shown when gainedStar > i, e.g. 2 shows the first two. Unactivated stages
			// use icon 0 and take no input.
			if (gainedStar >= 0)
			{
                mInputAni.enabled = true;
				icon_data = InfoManager.Instance.GetIconData(stageData.icon_id);

				for (int i = 0, maxCount = aniObjs.Length; i < maxCount; ++i)
				{
					aniObjs[i].gameObject.SetActive(gainedStar > i);
				}
			}
			else
			{
                mInputAni.enabled = false;
				icon_data = InfoManager.Instance.GetIconData(0);
			}

			if (sprBG != null)
			{
				sprBG.spriteName = icon_data.resource_name;
			}
		}
		else
		{
			// Only the locked 0 state accepts input.
			if (gainedStar > 0)
			{
                mInputAni.enabled = false;
				sprBG.spriteName = COMPLETED_LOCK_IMAGE_NAME;
			}
			else if (gainedStar == 0)
			{
                mInputAni.enabled = true;
				sprBG.spriteName = ACTIVATED_LOCK_IMAGE_NAME;
			}
			else
			{
                mInputAni.enabled = false;
				sprBG.spriteName = LOCK_IMAGE_NAME;
			}

		}

		sprBG.MakePixelPerfect();
	}

	/// <summary>
	/// Only a not-activated stage animates; it becomes 0 and the clip length is returned, otherwise
	/// 0.
	/// </summary>
	public float Play()
	{
		if (gainedStar >= 0)
		{
			return 0;
		}

		gainedStar = 0;
		UpdateShape();

		ActiveAnimation.Play(aniIcon, "stageActivate", AnimationOrTween.Direction.Forward);
		AudioResources.Instance.Play(Defines.SEType.StageIconPopup);
		StartCoroutine (ExplosionEff());
		return aniIcon["stageActivate"].length;
	}
	IEnumerator ExplosionEff()
	{
		for (int i = 0, _max = explosion.Length; i < _max; ++i)
		{
			explosion[i].gameObject.SetActive(true);
			Transform _trans = explosion [i].transform;
			Vector3 _pos = _trans.localPosition;
			// Each burst is offset up to 40 units on each axis and started up to 0.3 s after the
			// previous one.
			_pos.x = Random.Range (-40.0f, 40.0f);
			_pos.y = Random.Range (-40.0f, 40.0f);
			_trans.localPosition = _pos;
			explosion[i].Play();
			yield return new WaitForSeconds(Random.Range(0.0f, 0.3f));
		}
	}

	public float PlayResultAni(int gained_star)
	{
		if (stageData.is_locked == false)
		{
			// No replay when the stage already has at least as many stars.
			if (gainedStar >= gained_star)
			{
				return 0;
			}

			// Set to -1 so the first IvkPlayStarAni steps to index 0.
			gainedStar = -1;
			targetStar = gained_star;

			IvkPlayStarAni();

			// E.g. a 0.5 s star clip and 3 stars give 0.5 * 3 + 0.7 = 2.2 s.
			return aniObjs[0]["icon_star"].length * gained_star + GAIN_STAR_ANI_DELAY;
		}
		else
		{
			// A locked stage only changes while its count is 0 or below.
			if (gainedStar > 0)
			{
				return 0;
			}

			gainedStar = gained_star;
			UpdateShape();

			ActiveAnimation.Play(aniIcon, "stageActivate", AnimationOrTween.Direction.Forward);
			return aniIcon["stageActivate"].length;
		}
	}

	/// <summary>
	/// Each call shows one more star and calls itself again one clip later while gainedStar &lt;
	/// targetStar - 1, so targetStar 3 plays stars 0, 1 and 2.
	/// </summary>
	private void IvkPlayStarAni()
	{
		gainedStar++;
		if (gainedStar < aniObjs.Length)
		{
			aniObjs[gainedStar].gameObject.SetActive(true);
			ActiveAnimation.Play(aniObjs[gainedStar], "icon_star", AnimationOrTween.Direction.Forward);
		}

		if (gainedStar < targetStar - 1)
		{
			Invoke("IvkPlayStarAni", aniObjs[0]["icon_star"].length);
		}
	}

	public void Clear()
	{
		// Stops a pending chain so a reused icon does not show stars.
		CancelInvoke("IvkPlayStarAni");
		labelStage.text = string.Empty;

		stageData = null;
		stageIndex = 0;

		targetStar = gainedStar = -1;

		aniIcon.Rewind();

		for (int i = 0, maxCount = aniObjs.Length; i < maxCount; ++i)
		{
			aniObjs[i].Rewind();
			aniObjs[i].gameObject.SetActive(false);
		}
	}
}
