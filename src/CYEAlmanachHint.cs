using UnityEngine;

//////////////////////////////////////////////
//
// CYEAlmanachHint
//
// One hint of the almanach, by its NameID. Its content shows once the hint is discovered; the
// fresh marker while it has not been seen yet.
//
//////////////////////////////////////////////
public class CYEAlmanachHint : MonoBehaviour
{
	public string NameID = string.Empty;

	public GameObject Content;
	public GameObject FreshMarker;

	public void UpdateState()
	{
		CYEAlmanachHintState state = CYEMainAlmanachController.Get().GetHintState(NameID);
		if (Content)
		{
			Content.SetActive(state != null);
		}
		if (FreshMarker)
		{
			FreshMarker.SetActive(state != null && state.IsFresh);
		}
	}
}
