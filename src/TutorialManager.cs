/*
 * Lazily created singleton that runs a stage's tutorial steps over the board grid. Initialize
 * supplies the field, object manager and popup and must come before LoadData, which loads step 0,
 * stores the grid size and turns marked pieces yellow. PlayStep marks tiles valid or invalid,
 * builds the indicator path and shows the popup. IsValidInput checks a chain against that path,
 * ProceedNext advances a step, SetInputEnd revalidates tiles, and Clear drops the tutorial. Each
 * grid string is a comma list indexed row by row as i + width * j.
 */
using UnityEngine;
using System.Collections.Generic;
using PanelPopupTutorial = OutGameUI.PanelPopupTutorial;

public class TutorialManager {
    //========================================================================
    // Define

	//========================================================================
	// Static Variables
    private static TutorialManager m_instance = null;

	//========================================================================
	// Variables    
    private FieldManager mFieldManager;
    private ObjectManager mObjManager;
    private PanelPopupTutorial mPopup;
    private TutorialData mActivatedData;
    /// <summary>
    /// Current step index; only ProceedNext advances it and only Clear resets it to 0.
    /// </summary>
    private int mStep = 0;

    private int mWidth = 0;
    private int mHeight = 0;
    /// <summary>
    /// Vertical offset added to tile positions for indicator points and for the comparison in
    /// IsValidInput.
    /// </summary>
    private float mDiffY;

    private List<Vector3> listIndicatorPositions = new List<Vector3>();

	//========================================================================
	// Unity Callback Functions
	public TutorialManager()
    {
    }

    public static TutorialManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new TutorialManager();
            }
            return m_instance;
        }
    }

    public TutorialData ActivatedTutorial
    {
        get { return mActivatedData; }
    }

    public void Initialize(FieldManager field_manager, ObjectManager obj_manager, PanelPopupTutorial popup_tutorial)
    {
        mFieldManager = field_manager;
        mObjManager = obj_manager;
        mPopup = popup_tutorial;
    }

    public void LoadData(int stage_id, int width, int height, float diff_y)
    {
        TutorialData tutorial_data = InfoManager.Instance.GetTutorialData(stage_id, 0);
        // With no step 0 for the stage, nothing changes, including any tutorial already loaded.
        if (tutorial_data == null)
            return;

        mActivatedData = tutorial_data;
        mWidth = width;
        mHeight = height;
        mDiffY = diff_y;

        int index;
        Tile[,] tiles = mFieldManager.GetTileInfos();
        string[] str_arr = tutorial_data.piece_data.Split(',');
        // An empty first entry means there is nothing to recolor; otherwise the list needs width *
        // height entries, and any entry other than "0" turns every Piece on that tile yellow.
        if (str_arr[0] == string.Empty)
            return;

        for (int j = 0, jcnt = mHeight; j < jcnt; ++j)
        {
            for(int i = 0, icnt = mWidth; i < icnt; ++i)
            {
                index = i + mWidth * j;
                if (str_arr[index] == "0")
                    continue;

                List<BaseObject> list = mObjManager.GetObjects(tiles[i, j]);
                for (int k = 0, kcnt = list.Count; k < kcnt; ++k)
                {
                    if ((list[k] as Piece) == null)
                        continue;
                    ((Piece)list[k]).ChangeColor(Defines.ColorType.Yellow);
                }
            }
        }
        
    }

    public bool PlayStep()
    {
        if (mActivatedData == null)
            return false;

        int index;
        Tile[,] tiles = mFieldManager.GetTileInfos();
        // With no fixed color data every active tile becomes valid; otherwise tiles whose entry is
        // "0" become invalid and the rest valid. Inactive tiles are not touched.
        bool is_empty = string.IsNullOrEmpty(mActivatedData.fixed_color_data);
        string[] str_arr = is_empty ? new string[0] : mActivatedData.fixed_color_data.Split(',');

        for (int j = 0, jcnt = mHeight; j < jcnt; ++j)
        {
            for(int i = 0, icnt = mWidth; i < icnt; ++i)
            {
                index = i + mWidth * j;
                if (tiles[i, j].IsActivated == false)
                    continue;

                if (is_empty == false &&
                    str_arr[index] == "0")
                {
                    tiles[i, j].SetValid(false);
                }
                else
                {
                    tiles[i, j].SetValid(true);
                }
            }
        }

        listIndicatorPositions.Clear();
        if (string.IsNullOrEmpty(mActivatedData.tile_flow) == false)
        {
            str_arr = mActivatedData.tile_flow.Split(',');
            for (int i = 0, cnt = str_arr.Length; i < cnt; ++i)
            {
                // Each entry is a flat tile index mapped to column index % width and row index /
                // width; e.g. width 7 and index 16 give tile (2, 2).
                index = System.Convert.ToInt32(str_arr[i]);
                Vector3 pos = (tiles[index % mWidth, index / mWidth].Position);
                pos.y += mDiffY;
                pos.z = 0f;
                listIndicatorPositions.Add(pos);
            }
        }

        mPopup.Show(listIndicatorPositions, mActivatedData);

        // True only when the step has an indicator path.
        return listIndicatorPositions.Count > 0 ? true : false;
    }

    public bool ProceedNext()
    {
        // Looks up the next step of the same stage; only when it exists does the step advance and
        // the popup get Fade(false).
        TutorialData next_data = InfoManager.Instance.GetTutorialData(mActivatedData.stage_id, mStep + 1);
        if (next_data == null)
            return false;

        ++mStep;
        mActivatedData = next_data;
        mPopup.Fade(false);
        return true;
    }

    public void SetInputEnd()
    {
        if (mActivatedData == null)
            return;

        Tile[,] tiles = mFieldManager.GetTileInfos();
        for (int j = 0, jcnt = mHeight; j < jcnt; ++j)
        {
            for(int i = 0, icnt = mWidth; i < icnt; ++i)
            {
                if (tiles[i, j].IsActivated == false)
                    continue;
                tiles[i, j].SetValid(true);
            }
        }
        mPopup.ClearIndicator();
    }

    /// <summary>
    /// With no tutorial loaded every chain is valid. Otherwise the chain must have exactly as many
    /// pieces as indicator points, and its first piece, offset by mDiffY with z dropped, must lie
    /// within 1 unit of the first point. The other pieces are not compared.
    /// </summary>
    public bool IsValidInput(List<Piece> listInput)
    {
        if (mActivatedData == null)
            return true;

        if (listIndicatorPositions.Count == 0 || listIndicatorPositions.Count != listInput.Count)
            return false;

        Vector3 pos = listInput[0].CurrTile.Position;
        pos.y += mDiffY;
        pos.z = 0f;
        Vector3 compare_pos = listIndicatorPositions[0];

        if ((pos - compare_pos).magnitude < 1f)
            return true;
        return false;
    }

    public void Close()
    {
        mPopup.Close();
    }

    /// <summary>
    /// Resets only the step state; tile validity, indicator positions and the popup stay as they
    /// are.
    /// </summary>
    public void Clear()
    {
        mActivatedData = null;
        mStep = 0;
    }
}
