// Stand-in for the engine's ads service (not the service itself): no ad is ever ready.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool isShowing
		{
			get { return false; }
		}

		public static bool IsReady()
		{
			return false;
		}

		public static void Show()
		{
			Debug.Log("Advertisement.Show: no ad is ready.");
		}
	}
}
