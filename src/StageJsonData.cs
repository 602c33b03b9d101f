/*
 * Extends the level settings with stage fields (clear type, level number, board width and height,
 * shutter score) and a nested LevelJsonData read from extraLevelVo. It records its own keys in
 * m_vfactor bits 22 to 27, above the base's 0 to 21, so one mask covers both. Each override calls
 * the base method, in the order noted at each call.
 */
using System.Collections.Generic;
using Defines;

public class StageJsonData : LevelJsonData
{
    public enum ClearType
    {
        /// <summary>
        /// Step shares Turn's value 0, so the two compare equal.
        /// </summary>
        Turn, Time, Step = Turn
    }

    protected const string leveldata_gameClearType = "gameClearType";
    protected const string leveldata_level = "level";
    protected const string leveldata_horizontalNum = "horizontalNum";
    protected const string leveldata_verticalNum = "verticalNum";
	protected const string leveldata_shutterScore = "shutterScore";
	protected const string leveldata_extraLevelVo = "extraLevelVo";

    public string gameClearType;
    public LevelJsonData extraLevelVo = new LevelJsonData();
    public int level = 0;
    public int horizontalNum = 7;
    public int verticalNum = 7;
	public int shutterScore = 0;

    // 인게임 데이터-
    public ClearType clear_type;
    // ---//

    public override void ReadData(Dictionary<string, object> _dic)
    {
        // Must run first: the base clears m_vfactor, which would erase any bits set before it.
        base.ReadData(_dic);

        // The value must be a Dictionary<string, object>; the nested object keeps its own mask.
        if(_dic.ContainsKey(leveldata_extraLevelVo) == true) { extraLevelVo.ReadData(_dic[leveldata_extraLevelVo] as Dictionary<string, object>); m_vfactor |= (1 << 27); }

        if(_dic.ContainsKey(leveldata_gameClearType) == true) { gameClearType = (string)_dic[leveldata_gameClearType]; m_vfactor |= (1 << 22); }
        if(_dic.ContainsKey(leveldata_level) == true) { level = (int)_dic[leveldata_level]; m_vfactor |= (1 << 23); }
        if(_dic.ContainsKey(leveldata_horizontalNum) == true) { horizontalNum = (int)_dic[leveldata_horizontalNum]; m_vfactor |= (1 << 24); }
        if(_dic.ContainsKey(leveldata_verticalNum) == true) { verticalNum = (int)_dic[leveldata_verticalNum]; m_vfactor |= (1 << 25); }
		if(_dic.ContainsKey(leveldata_shutterScore) == true) { shutterScore = (int)_dic[leveldata_shutterScore]; m_vfactor |= (1 << 26); }
    }

    public override void WriteJsonData(ref Dictionary<string, object> _dic)
    {
		// The nested settings go into a fresh dictionary stored under extraLevelVo.
		if((m_vfactor & ( 1 << 27)) > 0) { Dictionary<string, object> node = new Dictionary<string, object>(); extraLevelVo.WriteJsonData(ref node); _dic.Add(leveldata_extraLevelVo, node); }

        if((m_vfactor & ( 1 << 22)) > 0) { _dic.Add(leveldata_gameClearType, gameClearType); }
        if((m_vfactor & ( 1 << 23)) > 0) { _dic.Add(leveldata_level, level); }
        if((m_vfactor & ( 1 << 24)) > 0) { _dic.Add(leveldata_horizontalNum, horizontalNum); }
        if((m_vfactor & ( 1 << 25)) > 0) { _dic.Add(leveldata_verticalNum, verticalNum); }
		if((m_vfactor & ( 1 << 26)) > 0) { _dic.Add(leveldata_shutterScore, shutterScore); }

        base.WriteJsonData(ref _dic);
    }

    public override void UpdateData()
    {
        base.UpdateData();

        if(string.IsNullOrEmpty(gameClearType) == false)
        {
            // Only the exact text "time" selects Time; any other text, such as "Time" or "turn",
            // selects Turn. With no text, clear_type keeps its value.
            clear_type = (gameClearType == "time") ? ClearType.Time : ClearType.Turn;
            gameClearType = null;
        }

        // Also parses the nested settings' text fields.
        if(extraLevelVo != null)
        {
            extraLevelVo.UpdateData();
        }
    }
}
