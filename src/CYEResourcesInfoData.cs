//////////////////////////////////////////////
//
// CYEResourcesInfoData
//
// How much of one resource type a side holds.
//
//////////////////////////////////////////////
[System.Serializable]
public class CYEResourcesInfoData
{
	public string Type = string.Empty;
	public float Quantity = 0;
}
