/*
 * Keeps one pool of reusable effects per EffectType and hands them out to callers such as the
 * events. Each Add method fetches an effect through GetEmptyEffect, which dequeues a pooled one or
 * instantiates its prefab under objEffectParent, activates it and records it in listActivated; the
 * Add method then flattens the position to z 0 and plays it. FreeEffect clears, hides and requeues
 * an effect, and Clear frees every active one. The pools exist only after Start has run InitPools,
 * so effects can be requested only after that.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectManager : MonoBehaviour 
{
	/// <summary>
	/// Upper bound for the count passed to the counted AddParticle overload.
	/// </summary>
	private const int MAX_PARTICLE_COUNT = 20;
	/// <summary>
	/// Size of the pool array, which is indexed by (int)EffectType, so every effect type used must
	/// have a value below 22.
	/// </summary>
	private const int EFFECT_TYPE_COUNT = 22;
	private static EffectManager instance;
	public static EffectManager Instance
	{
		get { return instance; }
	}
	
	[SerializeField] private Transform transEnergyTarget;
	private Vector3 mEnergyDestPos;
	
	[SerializeField] private GameObject prefabRadialEffect;
	[SerializeField] private GameObject prefabBombSmokeEffect;
	[SerializeField] private GameObject prefabExplosionEffect;
	[SerializeField] private GameObject prefabEnergyEffect;
	
	[SerializeField] private GameObject[] prefabParticleCoin;
	[SerializeField] private GameObject[] prefabParticleBills;
	
	[SerializeField] private GameObject prefabParticleRock;
	[SerializeField] private GameObject prefabParticleRock2;
	
	[SerializeField] private GameObject prefabParticleGlass1;
	[SerializeField] private GameObject prefabParticleGlass2;
	[SerializeField] private GameObject prefabParticleGlass3;
	
	[SerializeField] private GameObject prefabParticleShutterSmoke;

	[SerializeField] private GameObject prefabPersonEffect;
	[SerializeField] private GameObject prefabPieceFxEffect;

	[SerializeField] private GameObject prefabPersonBackEffect;
	
	[SerializeField] private GameObject prefabBrickEffect;
	
	[SerializeField] private GameObject objEffectParent;
	
	/// <summary>
	/// One queue of idle, inactive effects per type; the array's slots are filled in InitPools.
	/// </summary>
	private Queue<BaseEffect>[] queueEffect;
	/// <summary>
	/// Effects handed out and not yet freed; Clear walks this list.
	/// </summary>
	private List<BaseEffect> listActivated;
	
	// 만들어진 함수 ------------------------------------------------------------
	public EffectManager()
	{
		queueEffect = new Queue<BaseEffect>[EFFECT_TYPE_COUNT];
		listActivated = new System.Collections.Generic.List<BaseEffect>();
		mEnergyDestPos = Vector3.zero;
	}
	
	private void Awake()
	{
		instance = this;
		
		// The energy target is converted once into objEffectParent's local space, where pooled
		// effects live as its children, and is passed to every EnergyEffect; a later move of
		// transEnergyTarget is not picked up.
		mEnergyDestPos = objEffectParent.transform.InverseTransformPoint(transEnergyTarget.position);
	}
	
	private void Start()
	{
		InitPools();
	}
	// ------------------------------------------------------------ 만들어진 함수
	// 공개 함수 ----------------------------------------------------------------
	/// <summary>
	/// 이펙트를 추가한다.
	/// </summary>
	public void AddEffect(Defines.EffectType type, Vector3 pos)
	{
		BaseEffect data = GetEmptyEffect(type);
		if(data == null)
			return;

		// Effects are placed on z 0 whatever depth the caller passed.
		pos.z = 0;
		data.Play(pos);
	}
	
	public void AddPieceFxEffect(Piece piece_data)
	{
		PieceFxEffect data = GetEmptyEffect(Defines.EffectType.PieceFx) as PieceFxEffect;
		if(data == null)	return;
		
		Vector3 pos = piece_data.CurrTile.Position;
		pos.z = 0;
		data.Play(pos, piece_data);
	}
	
	public float AddEnergyEffect(Vector3 pos, PieceEnergy data)
	{
		EnergyEffect effect = GetEmptyEffect(Defines.EffectType.Energy) as EnergyEffect;
		if(effect == null)	return 0f;
		
		pos.z = 0;
		// Returns the travel time EnergyEffect computes, or 0 when no effect could be taken, so
		// callers can wait on it.
		return effect.Play(pos, mEnergyDestPos, data);
	}
	
	/// <summary>
	/// 파티클 이펙트를 추가한다.
	/// </summary>
	public void AddParticle(Defines.EffectType type, Vector3 pos, int index)
	{
		EffectParticle data = GetEmptyEffect(type) as EffectParticle;
		if(data == null)
			return;

		pos.z = 0;
		// A non-negative index plays only that particle system; a negative one plays them all.
		if(index >= 0)
			data.PlayAt(pos, index);
		else
			data.Play(pos);
	}
		
	public void AddParticle(Defines.EffectType type, int count, Vector3 pos)
	{
		EffectParticle data = GetEmptyEffect(type) as EffectParticle;
		if(data == null)
			return;
		
		pos.z = 0;
		// The count is capped at 20, so 35 becomes 20; 0 plays without an explicit burst, and a
		// negative count passes through unchanged and emits nothing extra.
		count = Mathf.Min (MAX_PARTICLE_COUNT, count);
		if(count == 0)
			data.Play(pos);
		else
			data.Play(pos, count);
	}
	
	/// <summary>
	/// 전체 이펙트를 종료한다
	/// </summary>
	public void Clear()
	{
		// FreeEffect removes the entry it frees, so the list shrinks on each pass until it is
		// empty.
		while(listActivated.Count > 0)
		{
			FreeEffect(listActivated[0]);
		}
	}

	// ---------------------------------------------------------------- 공개 함수
	// 내부 함수 ----------------------------------------------------------------
	/// <summary>
	/// 이펙트 풀을 초기화한다
	/// </summary>
	private void InitPools()
	{
		for (int i = 0, icnt = EFFECT_TYPE_COUNT; i < icnt; ++i)
		{
			queueEffect[i] = new Queue<BaseEffect>();
		}
		
		// Only RadialStar and BombSmoke are filled ahead of time; the other types start empty and
		// grow on demand in GetEffect.
		Queue<BaseEffect> queue = queueEffect[(int)Defines.EffectType.RadialStar];
		// The RadialStar pool size comes from InfoManager's upgrade data entry 3 for the current
		// EasyMode setting.
		int maxCount = InfoManager.Instance.GetUpgradeData (3).GetNeedPiece(AccountManager.Instance.EasyMode);
		for (int i = 0; i < maxCount; ++i)
		{
			GameObject obj = NGUITools.AddChild(objEffectParent, prefabRadialEffect);
			BaseEffect data = obj.GetComponent<BaseEffect>();
			data.Init(Defines.EffectType.RadialStar);
			obj.SetActive (false);
			queue.Enqueue(data);
		}
		
		queue = queueEffect[(int)Defines.EffectType.BombSmoke];
		for (int i = 0; i < 7; ++i)
		{
			GameObject obj = NGUITools.AddChild(objEffectParent, prefabBombSmokeEffect);
			BaseEffect data = obj.GetComponent<BaseEffect>();
			data.Init(Defines.EffectType.BombSmoke);
			obj.SetActive(false);
			queue.Enqueue(data);
		}
	}
	
	/// <summary>
	/// 이펙트를 가져온다
	/// </summary>
	private BaseEffect GetEffect(Defines.EffectType type, GameObject prefab_obj)
	{
		BaseEffect effect;

		Queue<BaseEffect> queue = queueEffect[(int)type];
		// An empty queue means no idle effect is available, so a new instance is made; the pools
		// have no upper size.
		if(queue.Count == 0)
		{
			GameObject obj = NGUITools.AddChild(objEffectParent, prefab_obj);
			obj.layer = (prefab_obj.layer);

			effect = obj.GetComponent<BaseEffect>();
			effect.Init(type);
		}
		else
		{
			effect = queue.Dequeue();
		}
		
		return effect;
	}
	
	/// <summary>
	/// 풀링해둔 객체를 가져온다
	/// </summary>
	public BaseEffect GetEmptyEffect(Defines.EffectType type)
	{
		BaseEffect data = null;
		switch (type)
		{
		case Defines.EffectType.RadialStar:
			data = GetEffect(type, prefabRadialEffect);
			data.gameObject.SetActive(true);
			break;

		case Defines.EffectType.BombSmoke:
			data = GetEffect(type, prefabBombSmokeEffect);
			data.gameObject.SetActive(true);
			break;
		
		case Defines.EffectType.BombExplosion:
			data = GetEffect(type, prefabExplosionEffect);
			data.gameObject.SetActive(true);
			break;
			
		case Defines.EffectType.Energy:
			data = GetEffect(type, prefabEnergyEffect);
			data.gameObject.SetActive(true);
			break;
			
		case Defines.EffectType.ParticleCoin_Y:
		case Defines.EffectType.ParticleCoin_G:
		case Defines.EffectType.ParticleCoin_B:
		case Defines.EffectType.ParticleCoin_R:
			// The offset from ParticleCoin_Y selects the prefab, so prefabParticleCoin must be
			// ordered like the ParticleCoin enum values.
			data = GetEffect(type, prefabParticleCoin[(int)type-(int)Defines.EffectType.ParticleCoin_Y]);
			data.gameObject.SetActive(true);
			break;
			
		case Defines.EffectType.ParticleBill_Y:
		case Defines.EffectType.ParticleBill_G:
		case Defines.EffectType.ParticleBill_B:
		case Defines.EffectType.ParticleBill_R:
			data = GetEffect(type, prefabParticleBills[(int)type-(int)Defines.EffectType.ParticleBill_Y]);
			data.gameObject.SetActive(true);
			break;
			
		// The rock and glass types are handed out without being activated here.
		case Defines.EffectType.ParticleRock1:
			data = GetEffect(type, prefabParticleRock);
			break;
			
		case Defines.EffectType.ParticleRock2:
			data = GetEffect(type, prefabParticleRock2);
			break;
			
		case Defines.EffectType.ParticleGlass1:
			data = GetEffect(type, prefabParticleGlass1);
			break;
			
		case Defines.EffectType.ParticleGlass2:
			data = GetEffect(type, prefabParticleGlass2);
			break;
			
		case Defines.EffectType.ParticleGlass3:
			data = GetEffect(type, prefabParticleGlass3);
			break;
			
		case Defines.EffectType.ShutterSmoke:
			data = GetEffect(type, prefabParticleShutterSmoke);
			data.gameObject.SetActive(true);
			break;
			
		case Defines.EffectType.Person:
			data = GetEffect(type, prefabPersonEffect);
			data.gameObject.SetActive(true);
			break;
		
		case Defines.EffectType.PieceFx:
			data = GetEffect(type, prefabPieceFxEffect);
			data.gameObject.SetActive(true);
			break;
			
		case Defines.EffectType.PersonBack:
			data = GetEffect(type, prefabPersonBackEffect);
			data.gameObject.SetActive(true);
			break;

		case Defines.EffectType.Brick:
			data = GetEffect(type, prefabBrickEffect);
			data.gameObject.SetActive(true);
			break;
		}

		// Recording the effect here lets Clear free it later.
		listActivated.Add(data);
		return data;
	}

	/// <summary>
	/// 루틴이 끝난 객체를 풀에 반납한다
	/// </summary>
	public void FreeEffect(BaseEffect data)
	{
		if(data == null)	return;

		// The effect is reset and hidden before it goes back to the queue for its own Type, so the
		// next user gets a cleared, inactive object.
		data.Clear();
		data.gameObject.SetActive(false);
		listActivated.Remove(data);
		queueEffect[(int)data.Type].Enqueue(data);
	}
	// ---------------------------------------------------------------- 내부 함수
}
