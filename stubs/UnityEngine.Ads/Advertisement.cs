// Stand-in for the Unity Ads service (legacy API): no ad is ever ready.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool IsReady()
		{
			return false;
		}
	}
}
