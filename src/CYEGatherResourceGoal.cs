//////////////////////////////////////////////
//
// CYEGatherResourceGoal
//
// Extract RequiredTotalExtractedQuantity of ResourceType in total. TotalExtractedQuantity adds
// up every rise of MyPlayer's stock of the type, so spending does not undo it.
//
//////////////////////////////////////////////
public class CYEGatherResourceGoal : CYEMissionGoal
{
	public string ResourceType = "Food";
	public float RequiredTotalExtractedQuantity = 0;

	[UnityEngine.HideInInspector]
	public float TotalExtractedQuantity = 0;

	float LastQuantity = 0;

	public static int GetMyHashType()
	{
		return typeof(CYEGatherResourceGoal).Name.GetHashCode();
	}

	protected override void StartGoal()
	{
		LastQuantity = GetQuantity();
	}

	float GetQuantity()
	{
		if(!CYEMainResourcesController.Get())
			return 0;
		return CYEMainResourcesController.Get().GetResourceQuantity(MyPlayer, ResourceType);
	}

	protected override void UpdateGoal()
	{
		float quantity = GetQuantity();
		if(quantity > LastQuantity)
			TotalExtractedQuantity += quantity - LastQuantity;
		LastQuantity = quantity;

		if(RequiredTotalExtractedQuantity > 0 && TotalExtractedQuantity >= RequiredTotalExtractedQuantity && CanBeAchieved)
		{
			if(SetIsCompleted())
				CheckCanShowStuff();
		}
	}
}
