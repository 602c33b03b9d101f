/// <summary>
/// Holds the plain fields of one reward: its store, situation and payment types, item id and count.
/// </summary>
public class RewardData
{
	public int store_type;
	public int situation_type;
	public int payment_type;
	public int item_id;
	public int item_count;
}
