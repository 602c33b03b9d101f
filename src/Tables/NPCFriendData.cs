/// <summary>
/// Holds one NPC friend's fields; sendStaminaTime is kept as a string and is not parsed here.
/// </summary>
public class NPCFriendData
{
	public int npc_id;
	public string sendStaminaTime;
	public int lastStageNum;
	public int SendType;
}
