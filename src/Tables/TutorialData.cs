/// <summary>
/// Holds one tutorial step, keyed by stage_id and step_id, with its data kept as raw strings.
/// </summary>
public class TutorialData
{
	public int stage_id;
	public int step_id;
	public string piece_data;
	public string fixed_color_data;
	public string tile_flow;
	public string text_data;
	public string char_img_name;
}
