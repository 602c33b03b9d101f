/// <summary>
/// Holds the public fields of one cash product entry: its store type, product id, shop index and
/// counts.
/// </summary>
public class CashData
{
	public int store_type;
	public string product_id;
	public int cost_dollor;
	public int shop_index;
	public int count;
	public int bonus_count;
	public int event1_count;
	public int event2_count;
}
