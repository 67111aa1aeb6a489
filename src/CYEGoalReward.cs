//////////////////////////////////////////////
//
// CYEGoalReward
//
// What a mission goal pays when it is achieved the first time: Name is "Respect" or "Beer".
//
//////////////////////////////////////////////
[System.Serializable]
public class CYEGoalReward
{
	public string Name = string.Empty;
	public float Quantity = 0;
}
