/*
 * Implements a mystery piece that turns into a randomly chosen piece. The first hit picks the
 * target type from the level's rates, cycles the sprite through shared shapes every 0.08 seconds
 * with a looping sound, and schedules the change after the set delay or 2 seconds. A second hit,
 * or a tile-removal action, makes the change at once. The change destroys the piece and sets
 * mMakeObject, and Clear then creates the target object using the recorded force type and sync.
 */
using System.Collections.Generic;
using UnityEngine;

public class PieceQuestion : Piece
{
    private const float CHANGE_TIME = 2F;
    private const float SHAPE_ANI_DELAY = 0.08F;

    private int mDamageSync;
    private bool mMakeObject;
    private AudioSource mLoopAudio;
    private int mPrevShapeIndex = -1;
    private float mDelayTime;
    private Defines.PieceType mTargetPiece = Defines.PieceType.None;
    private Defines.PieceType mDamageForceType = Defines.PieceType.None;

    /// <summary>
    /// Shared by every instance and filled once, by the first Awake: two enemy shapes, then six
    /// images for each of piece data entries 0 to 3, for 26 names in all.
    /// </summary>
    private static List<string> listShape = new List<string>();
    protected override void Awake()
    {
        base.Awake();

        if (listShape.Count == 0)
        {
            var enemy_data_1 = InfoManager.Instance.GetEnemyData(1105);
            listShape.Add(enemy_data_1.default_shape_img);

            var enemy_data_11 = InfoManager.Instance.GetEnemyData(1115);
            listShape.Add(enemy_data_11.default_shape_img);

            for (int i = 0; i < 4; i++)
            {
                var data = InfoManager.Instance.GetPieceData(i);
                listShape.Add(data.default_img);
                listShape.Add(data.bill_img_diagonal);
                listShape.Add(data.bill_wad_img_diagonal);
                listShape.Add(data.great_img_default);
                listShape.Add(data.bomb_img);
                listShape.Add(data.energy_img);
            }
        }
    }

    public override bool IsTouchable()
    {
        return mTargetPiece == Defines.PieceType.None;
    }

    public override bool IsShufflable()
    {
        return false;
    }

    public override void Activate(int type, Defines.ObjectInfo coin_info, Tile tile, float diff_height)
    {
        base.Activate(type, coin_info, tile, diff_height);
        ActivateShowEffAni();
        AudioResources.Instance.Play(Defines.SEType.Piece_Bill_Create);
    }

    public void SetChangeDelay(float time)
    {
        // A positive time replaces the 2-second default for the countdown; Clear resets it to 0.
        mDelayTime = time;
    }

    protected override bool SetDamage(Defines.PieceType force_type, int sync)
    {
        if (mActivatedSync >= sync)
            return false;

        SetActivatedSync(sync);
        if (mCurrTile != null)
            mCurrTile.SetDamage();

        // First hit: choose the result and start the countdown; the loop sound starts only if it
        // is not already playing.
        if (mTargetPiece == Defines.PieceType.None)
        {
            mTargetPiece = GetRandomResult();

            InvokeRepeating("IvkUpdateShape", 0F, SHAPE_ANI_DELAY);
            Invoke("IvkActChange", mDelayTime > 0 ? mDelayTime : CHANGE_TIME);

            if (mLoopAudio == null)
                mLoopAudio = AudioResources.Instance.PlayLoop(Defines.SEType.QuestionIng);
        }
        else
        {
            // A later hit during the countdown keeps its force type and sync for the spawned
            // object and makes the change at once.
            mWillDestory = true;
            mDamageForceType = force_type;
            mDamageSync = sync;

            IvkActChange();
        }

        return true;
    }


    private void IvkUpdateShape()
    {
        // Draws again until the index differs from the previous one, so each frame shows a
        // different shape from the last.
        while (true)
        {
            int rand_index = UnityEngine.Random.Range(0, listShape.Count);
            if (rand_index != mPrevShapeIndex)
            {
                mPrevShapeIndex = rand_index;
                break;
            }
        }

        sprShape.spriteName = listShape[mPrevShapeIndex];
        sprShape.MakePixelPerfect();
    }

    private void IvkActChange()
    {
        // Cancels both invokes, so a change made early by a hit does not run again when the timer
        // fires.
        CancelInvoke("IvkUpdateShape");
        CancelInvoke("IvkActChange");
        DestroyObject();
        mMakeObject = true;
    }

    private void ClearLoopSound()
    {
        if (mLoopAudio == null)
            return;
        AudioResources.Instance.StopLoop(mLoopAudio);
        mLoopAudio = null;
    }

    public override void Clear()
    {
        // Reads the spawn tile before base.Clear runs, and prefers the tile the piece was moving
        // to over its current tile.
        Tile spawn = mMoveTargetTile;
        if (spawn == null)
            spawn = mCurrTile;

        base.Clear();
        ClearLoopSound();

        // Only a piece that went through the change spawns its result; a piece cleared any other
        // way spawns nothing.
        if (mMakeObject)
        {
            mMakeObject = false;
            objectManager.MakeObject(mTargetPiece, spawn, mDamageForceType, mDamageSync);
            AudioResources.Instance.Play(Defines.SEType.QuestionEnd);
        }

        mPrevShapeIndex = -1;
        mTargetPiece = Defines.PieceType.None;
        mDamageSync = 0;
        mDamageForceType = Defines.PieceType.None;
        mDelayTime = 0F;
        CancelInvoke("IvkUpdateShape");
        CancelInvoke("IvkActChange");
    }

    protected override void UpdateShape()
    {
        PieceData data = InfoManager.Instance.GetPieceData( IsAllColorMode ? (int)Defines.ColorType.MAX : (int)mInfos.type );
        sprShape.spriteName = data.question_img;
        sprShape.MakePixelPerfect();
    }

    public override float PlayEventAction(ActionType event_type)
    {
        // A tile removal forces the change with no force type and sync 0 and reports 0.5 seconds.
        // While a change is pending, other actions are ignored and take no time.
        if (event_type == ActionType.RemoveTile)
        {
            mWillDestory = true;
            mDamageForceType = Defines.PieceType.None;
            mDamageSync = 0;
            IvkActChange();
            return 0.5F;
        }
        else if (mTargetPiece == Defines.PieceType.None)
            return base.PlayEventAction(event_type);
        else
            return 0F;
    }

    private Defines.PieceType GetRandomResult()
    {
        // Walks cumulative rates against a roll from 0 to 99. With rates 30, 0, 70, a roll of 45
        // fails at index 0 (sum 30), skips index 1 and matches index 2 (sum 100). A roll not below
        // the total leaves type at 0, and an index with no case below gives None.
        int rand = UnityEngine.Random.Range(0, 100);
        int type = 0;
        int sum_rate = 0;

        int[] rates = StageGoalManager.Instance.ActivatedLevelData.hpd_rates;        
        for (int i = 0, cnt = rates.Length; i < cnt; i++)
        {
            if (rates[i] == 0)
                continue;

            sum_rate += rates[i];
            if (rand < sum_rate)
            {
                type = i;
                break;
            }
        }

        Defines.PieceType result_type = Defines.PieceType.None;
        switch ((LevelJsonData.HPDType)type)
        {
            case LevelJsonData.HPDType.Coins   : result_type = Defines.PieceType.NORMAL_MODE; break;
            case LevelJsonData.HPDType.Bills   : result_type = Defines.PieceType.EVOLVING_MODE; break;
            case LevelJsonData.HPDType.BillsWad: result_type = Defines.PieceType.EVOLVING_MODE2; break;
            case LevelJsonData.HPDType.Personal: result_type = Defines.PieceType.EVOLVING_PERSON_MODE; break;
            case LevelJsonData.HPDType.Dynamite: result_type = Defines.PieceType.DYNAMITE_MODE; break;
            case LevelJsonData.HPDType.TurnPlus: result_type = Defines.PieceType.ENERGY_MODE; break;
            case LevelJsonData.HPDType.TurnMinus: result_type = Defines.PieceType.ENERGY_MODE_MINUS; break;
            case LevelJsonData.HPDType.Rock    : result_type = Defines.PieceType.ROCK_MODE; break;
            case LevelJsonData.HPDType.Rock2   : result_type = Defines.PieceType.ROCK_MODE2; break;
        }

        return result_type;
    }
}
