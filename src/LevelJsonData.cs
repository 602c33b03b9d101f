/*
 * Holds one level's settings taken from a decoded JSON dictionary whose values are boxed ints,
 * strings and lists of objects. ReadData copies each key that is present into its field and sets
 * one bit of m_vfactor per key, using bits 0 to 21. WriteJsonData adds back only the keys whose
 * bits are set, so a read followed by a write emits the same key set. UpdateData is called after
 * ReadData: it parses the text fields into the numeric fields below the marker comment and then
 * sets the source strings to null. Parsed cod entries pass through a static list that all
 * instances share.
 */
using System.Collections.Generic;
using UnityEngine;
using Defines;

public class LevelJsonData
{
    /// <summary>
    /// Positions in the comma list hpd; MAX equals the count, 9, and sizes hpd_rates.
    /// </summary>
    public enum HPDType
    {
        Coins,
        Bills,
        BillsWad,
        Personal,
        Dynamite,
        TurnPlus,
        TurnMinus,
        Rock,
        Rock2,
        MAX,
    }

    /// <summary>
    /// One parsed cod entry, filled by UpdateData from a three-number group.
    /// </summary>
    public struct SpecificTarget
    {
        public PieceType piece_type;
        public ColorType color_type;
        public int count;
    }

    /// <summary>
    /// Dictionary keys read and written by this class; the string values, not the constant names,
    /// must match the JSON.
    /// </summary>
    protected const string leveldata_totalSecond = "totalSecond";
    protected const string leveldata_turnNum = "turnNum";
    protected const string leveldata_targetScore = "targetScore";
    protected const string leveldata_colorNum = "colorNum";
    protected const string leveldata_difficulty = "difficulty";
	protected const string leveldata_pieceData = "pieceData";
    protected const string leveldata_mapData = "mapData";
    protected const string leveldata_rollData = "rollData";
    protected const string leveldata_enemyData = "enemyData";

    /// <summary>
    /// The rock constants carry the lock key strings and feed the lock fields.
    /// </summary>
    protected const string leveldata_rock1Probability = "lock1Probability";
    protected const string leveldata_rock2Probability = "lock2Probability";
    protected const string leveldata_dynamiteProbability = "dynamiteProbability";
    protected const string leveldata_dynamiteProbability2 = "dynamiteProbability2";
    protected const string leveldata_energy1P = "energy1P";
    protected const string leveldata_energy1Range = "energy1Range";
    protected const string leveldata_energy2P = "energy2P";
    protected const string leveldata_energy2Range = "energy2Range";
    protected const string leveldata_cod = "cod";
    protected const string leveldata_hpr = "hpr";
    protected const string leveldata_hpd = "hpd";
    protected const string leveldata_cpr = "cpr";
    protected const string leveldata_cpd = "cpd";

    /// <summary>
    /// Defaults apply only when a key is absent. ReadData never resets a field, so a reused
    /// instance keeps values from an earlier read.
    /// </summary>
    public int totalSecond = 60;
    public int turnNum = 10;
    public int targetScore = 5000;
    public int colorNum = 3;
    public int difficulty = 0;
    public int[] pieceData;
    public int[] mapData;
    public int[] rollData;
    public int[] enemyData;

    public int lock1Probability = 0;		// 자물쇠 1 생성 비율 ( Up To 1000 )
	public int lock2Probability = 0;		// 자물쇠 2 생성 비율 ( Up To 1000 )
	public int dynamiteProbability = 0;		// 다이너마이트 생성 비율 ( Up To 1000 )
	public int dynamiteProbability2 = 0;	// 2세대 다이너 마이트 ( Up To 1000 )

	public int energy1P = 0;				// 에너지 1 생성 비율 ( Up To 1000 )
	public int energy2P = 0;				// 에너지 2 생성 비율 ( Up To 1000 )
	/// <summary>
	/// These defaults are parsed by UpdateData even when no key was read: "1,2" gives start 1 and
	/// end 2, and "-2,-1" gives -2 and -1.
	/// </summary>
	public string energy1Range = "1,2";			// 첫번째 에너지 생성 범위
	public string energy2Range = "-2,-1";			// 두번째 에너지 생성 범위
    public string cod = null;							// 상황에 따른 특정 타겟 장애물
	public int hpr = 0;						// 히든 피스 생성 비율 ( Up To 1000 )
	public string hpd = null;							// 히든 피스 생성 비율 리스트 ( 코인,지폐,돈다발,행운피스,폭탄,턴증가,턴감소,자물쇠,자물쇠2 순 )
	public int cpr = 0;						// 특정 상황일때 적용되는 피스 우선권 생성 비율 ( Up To 1000 )
	public string cpd = null;							// 특성 상황일때 적용되는 피스 우선권 리스트 ( 코인,지폐,돈다발,행운피스 순 비율 )

    // 수치 변경 폴더 -//
    public int m_vfactor = 0;
    /// <summary>
    /// Filled only by UpdateData; they stay 0 or null until it runs, or when the matching text is
    /// absent.
    /// </summary>
    public int energy1_start_range;
    public int energy1_end_range;
    public int energy2_start_range;
    public int energy2_end_range;
    /// <summary>
    /// Always nine entries after hpd is parsed; positions the text leaves out stay 0.
    /// </summary>
    public int[] hpd_rates;
    public int[] custom_piece_description;
    public SpecificTarget[] codData;
    //--//

    static List<SpecificTarget> _temp_target = new List<SpecificTarget>();

    /// <summary>
    /// Casts each value directly, so numbers must arrive boxed as int and text as string, or the
    /// cast throws InvalidCastException. m_vfactor is cleared first, so only the keys of this call
    /// are remembered.
    /// </summary>
    public virtual void ReadData(Dictionary<string, object> _dic)
    {
        m_vfactor = 0;
        if(_dic.ContainsKey(leveldata_totalSecond) == true) { totalSecond = (int)_dic[leveldata_totalSecond]; m_vfactor |= (1 << 0); }
        if(_dic.ContainsKey(leveldata_turnNum) == true) { turnNum = (int)_dic[leveldata_turnNum]; m_vfactor |= (1 << 1); }
        if(_dic.ContainsKey(leveldata_targetScore) == true) { targetScore = (int)_dic[leveldata_targetScore]; m_vfactor |= (1 << 2); }
        if(_dic.ContainsKey(leveldata_colorNum) == true) { colorNum = (int)_dic[leveldata_colorNum]; m_vfactor |= (1 << 3); }
        if(_dic.ContainsKey(leveldata_difficulty) == true) { difficulty = (int)_dic[leveldata_difficulty]; m_vfactor |= (1 << 4); }
		// List keys must hold a List<object> of boxed ints. For any other type the as-cast gives
		// null, and the Count call then throws NullReferenceException. The copy replaces the whole
		// array.
		if(_dic.ContainsKey(leveldata_pieceData) == true)
		{
            List<int> tempList = new List<int>();
            var listData = _dic[leveldata_pieceData] as List<object>;

            for(int i=0;i<listData.Count;i++)
			{
				tempList.Add((int)listData[i]);
			}

			pieceData = tempList.ToArray();

            m_vfactor |= (1 << 5);
		}
		if(_dic.ContainsKey(leveldata_mapData) == true)
		{ 
			List<int> tempList = new List<int>();
			var listData = _dic[leveldata_mapData] as List<object>;

			for(int i=0;i<listData.Count;i++)
			{
				tempList.Add((int)listData[i]);
			}

			mapData = tempList.ToArray();

            m_vfactor |= (1 << 6);
        }
        if(_dic.ContainsKey(leveldata_rollData) == true)
        {
            List<int> tempList = new List<int>();
            var listData = _dic[leveldata_rollData] as List<object>;

            for(int i=0;i<listData.Count;i++)
            {
                tempList.Add((int)listData[i]);
            }

            rollData = tempList.ToArray();

            m_vfactor |= (1 << 7);
        }
        if(_dic.ContainsKey(leveldata_enemyData) == true)
        {
            List<int> tempList = new List<int>();
            var listData = _dic[leveldata_enemyData] as List<object>;

            for(int i=0;i<listData.Count;i++)
            {
                tempList.Add((int)listData[i]);
            }

            enemyData = tempList.ToArray();

            m_vfactor |= (1 << 8);
        }
        if(_dic.ContainsKey(leveldata_rock1Probability) == true) { lock1Probability = (int)_dic[leveldata_rock1Probability]; m_vfactor |= (1 << 9); }
        if(_dic.ContainsKey(leveldata_rock2Probability) == true) { lock2Probability = (int)_dic[leveldata_rock2Probability]; m_vfactor |= (1 << 10); }
        if(_dic.ContainsKey(leveldata_dynamiteProbability) == true) { dynamiteProbability = (int)_dic[leveldata_dynamiteProbability]; m_vfactor |= (1 << 11); }
        if(_dic.ContainsKey(leveldata_dynamiteProbability2) == true) { dynamiteProbability2 = (int)_dic[leveldata_dynamiteProbability2]; m_vfactor |= (1 << 12); }
        if(_dic.ContainsKey(leveldata_energy1P) == true) { energy1P = (int)_dic[leveldata_energy1P]; m_vfactor |= (1 << 13); }
        if(_dic.ContainsKey(leveldata_energy1Range) == true) { energy1Range = (string)_dic[leveldata_energy1Range]; m_vfactor |= (1 << 14); }
		if(_dic.ContainsKey(leveldata_energy2P) == true) { energy2P = (int)_dic[leveldata_energy2P]; m_vfactor |= (1 << 15); }
		if(_dic.ContainsKey(leveldata_energy2Range) == true) { energy2Range = (string)_dic[leveldata_energy2Range]; m_vfactor |= (1 << 16); }
        if(_dic.ContainsKey(leveldata_cod) == true) { cod = (string)_dic[leveldata_cod]; m_vfactor |= (1 << 17); }
        if(_dic.ContainsKey(leveldata_hpr) == true) { hpr = (int)_dic[leveldata_hpr]; m_vfactor |= (1 << 18); }
        if(_dic.ContainsKey(leveldata_hpd) == true) { hpd = (string)_dic[leveldata_hpd]; m_vfactor |= (1 << 19); }
        if(_dic.ContainsKey(leveldata_cpr) == true) { cpr = (int)_dic[leveldata_cpr]; m_vfactor |= (1 << 20); }
        if(_dic.ContainsKey(leveldata_cpd) == true) { cpd = (string)_dic[leveldata_cpd]; m_vfactor |= (1 << 21); }
    }

    /// <summary>
    /// Uses Add, so the passed dictionary must not already hold any of these keys, or
    /// ArgumentException is thrown. Arrays go out as new List&lt;int&gt; copies. After UpdateData
    /// the parsed text fields are null, so their keys would be written with null values.
    /// </summary>
    public virtual void WriteJsonData(ref Dictionary<string, object> _dic)
    {
        if((m_vfactor & ( 1 << 0)) > 0) { _dic.Add(leveldata_totalSecond, totalSecond); }
        if((m_vfactor & ( 1 << 1)) > 0) { _dic.Add(leveldata_turnNum, turnNum); }
        if((m_vfactor & ( 1 << 2)) > 0) { _dic.Add(leveldata_targetScore, targetScore); }
        if((m_vfactor & ( 1 << 3)) > 0) { _dic.Add(leveldata_colorNum, colorNum); }
        if((m_vfactor & ( 1 << 4)) > 0) { _dic.Add(leveldata_difficulty, difficulty); }
        if((m_vfactor & ( 1 << 5)) > 0) { _dic.Add(leveldata_pieceData, new List<int>(pieceData)); }
        if((m_vfactor & ( 1 << 6)) > 0) { _dic.Add(leveldata_mapData, new List<int>(mapData)); }
        if((m_vfactor & ( 1 << 7)) > 0) { _dic.Add(leveldata_rollData, new List<int>(rollData)); }
        if((m_vfactor & ( 1 << 8)) > 0) { _dic.Add(leveldata_enemyData, new List<int>(enemyData)); }
        if((m_vfactor & ( 1 << 9)) > 0) { _dic.Add(leveldata_rock1Probability, lock1Probability); }
        if((m_vfactor & ( 1 << 10)) > 0) { _dic.Add(leveldata_rock2Probability, lock2Probability); }
        if((m_vfactor & ( 1 << 11)) > 0) { _dic.Add(leveldata_dynamiteProbability, dynamiteProbability); }
        if((m_vfactor & ( 1 << 12)) > 0) { _dic.Add(leveldata_dynamiteProbability2, dynamiteProbability2); }
        if((m_vfactor & ( 1 << 13)) > 0) { _dic.Add(leveldata_energy1P, energy1P); }
        if((m_vfactor & ( 1 << 14)) > 0) { _dic.Add(leveldata_energy1Range, energy1Range); }
		if((m_vfactor & ( 1 << 15)) > 0) { _dic.Add(leveldata_energy2P, energy2P); }
		if((m_vfactor & ( 1 << 16)) > 0) { _dic.Add(leveldata_energy2Range, energy2Range); }
        if((m_vfactor & ( 1 << 17)) > 0) { _dic.Add(leveldata_cod, cod); }
        if((m_vfactor & ( 1 << 18)) > 0) { _dic.Add(leveldata_hpr, hpr); }
        if((m_vfactor & ( 1 << 19)) > 0) { _dic.Add(leveldata_hpd, hpd); }
        if((m_vfactor & ( 1 << 20)) > 0) { _dic.Add(leveldata_cpr, cpr); }
        if((m_vfactor & ( 1 << 21)) > 0) { _dic.Add(leveldata_cpd, cpd); }
    }

    /// <summary>
    /// Turns the text settings into numbers and nulls each text afterwards, so a second call skips
    /// what was already parsed; run it once after ReadData.
    /// </summary>
    public virtual void UpdateData()
    {
        // With cpr above 0 and no cpd, weight is split evenly over the first colorNum entries:
        // colorNum 3 gives "33,33,33,0", which is parsed below into {33,33,33,0}. A colorNum
        // outside 1 to 4 leaves cpd empty.
        if(cpr > 0 && string.IsNullOrEmpty(cpd) == true)
        {
            // cpd가 비어 있을 경우 auto 처리 / 색깔 수에 기반
            switch(colorNum)
            {
                case 1: cpd = "100,0,0,0"; break;
                case 2: cpd = "50,50,0,0"; break;
                case 3: cpd = "33,33,33,0"; break;
                case 4: cpd = "25,25,25,25"; break;
            }
        }

        if(string.IsNullOrEmpty(energy1Range) == false)
        {
            string[] energy_range = energy1Range.Split(','); 
            // Needs at least two comma parts. With fewer, start and end keep their earlier values,
            // yet the text is still cleared. Parts after the second are ignored.
            if(energy_range.Length > 1)
            {
                energy1_start_range = ConvertInt(energy_range[0]);
                energy1_end_range = ConvertInt(energy_range[1]);
            }
            energy1Range = null;
        }

		if(string.IsNullOrEmpty(energy2Range) == false)
		{
			string[] energy_range = energy2Range.Split(','); 
			if(energy_range.Length > 1)
			{
				energy2_start_range = ConvertInt(energy_range[0]);
				energy2_end_range = ConvertInt(energy_range[1]);
			}
			energy2Range = null;
		}

        if(string.IsNullOrEmpty(hpd) == false)
        {
            string[] hpd_rate = hpd.Split(',');
            // The array is sized by HPDType, not by the text: "0,5,0" gives {0,5,0,0,0,0,0,0,0},
            // and a text with more than nine parts throws IndexOutOfRangeException.
            hpd_rates = new int[(int)HPDType.MAX];
            for(int i=0, j=hpd_rate.Length; i<j; ++i)
            {
                hpd_rates[i] = ConvertInt(hpd_rate[i]);
            }
            hpd = null;
        }

		// cod is a bracketed list of three-number groups. For "[[1,2,3],[4,5,6]]" the outer call
		// yields "[1,2,3]" and "[4,5,6]", and each inner call yields {"1","2","3"}, giving piece
		// type 1, color 2 and count 3. A group with fewer than three numbers throws
		// IndexOutOfRangeException.
		if(string.IsNullOrEmpty(cod) == false)
		{
            string[] _cods = GetArrayString(cod);
            if(_cods.Length > 0)
            {
                for(int i=0, j=_cods.Length; i<j; ++i)
                {
                    string[] spec_target = GetArrayString(_cods[i]);
                    _temp_target.Add(new SpecificTarget() { piece_type = (PieceType)ConvertInt(spec_target[0]),
                                                            color_type = (ColorType)ConvertInt(spec_target[1]),
                                                            count = ConvertInt(spec_target[2])});
                }
                // The static buffer is shared by all instances, so it is copied out and emptied
                // here; this keeps one cod's entries out of the next.
                codData = _temp_target.ToArray();
                _temp_target.Clear();
            }

			cod = null;
		}

        // One int per comma part, in order; the array length follows the text, not a fixed count.
        if(string.IsNullOrEmpty(cpd) == false)
        {
            string[] _cpd = cpd.Split(',');
            custom_piece_description = new int[_cpd.Length];
            for(int i=0, j=_cpd.Length; i<j; ++i)
            {
                custom_piece_description[i] = ConvertInt(_cpd[i]);
            }

            cpd = null;
        }
    }

    /// <summary>
    /// Convert.ToInt32 returns 0 for null and throws FormatException for text that is not an
    /// integer, such as "" or "a".
    /// </summary>
    private static int ConvertInt(string data)
    {
        return System.Convert.ToInt32(data);
    }

    /// <summary>
    /// Strips the first and last character, then splits the rest. If what remains starts with '[',
    /// it splits on "]," and puts back the ']' that the split removed from every part but the last;
    /// otherwise it splits on commas.
    /// </summary>
    private static string[] GetArrayString(string data)
    {
        // Input must be at least two characters long, wrapped in one pair of brackets.
        data = data.Substring(1, data.Length - 1);
        data = data.Substring(0, data.Length - 1);

        if(data[0] == '[')
        {
            string[] search_string = {"],"};
            string[] temp_arr = data.Split(search_string, System.StringSplitOptions.None);
            for(int i=0, j=temp_arr.Length-1; i<j; ++i)
            {
                temp_arr[i] = temp_arr[i] + "]";
            }
            return temp_arr;
        }

        return data.Split(',');
    }
}
