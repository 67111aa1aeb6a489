using UnityEngine;
using I2.Loc;

/// <summary>
/// One campaign; its object's name is the campaign's ID and the name of its story map scene.
/// </summary>
public class CYECampaignDescription : MonoBehaviour
{
	/// <summary>
	/// Localization term of the campaign's name.
	/// </summary>
	public string CampaignName = string.Empty;

	/// <summary>
	/// The respect the whole campaign can give.
	/// </summary>
	public int TotalRespectCount = 0;

	public string GetCampaignName()
	{
		return ScriptLocalization.Get(CampaignName);
	}
}
