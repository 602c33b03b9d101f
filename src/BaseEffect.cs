/*
 * Base for effects: Init records the type, Play places the object, and OnEffectEnd hands it back
 * to EffectManager.
 */
using UnityEngine;

public class BaseEffect : MonoBehaviour
{
    protected Transform trans;
    protected Defines.EffectType mEffType;
    public Defines.EffectType Type
    {
        get { return mEffType; }
    }

    protected virtual void Awake()
    {
        // Overrides must call base.Awake, or Play finds trans null.
        trans = transform;
    }

    public void Init(Defines.EffectType type)
    {
        mEffType = type;
    }

    public virtual void Play(Vector3 pos)
    {
        trans.localPosition = pos;
    }

    public virtual void Clear()
    {
    }

    protected void OnEffectEnd()
    {
        EffectManager.Instance.FreeEffect(this);
    }
}
