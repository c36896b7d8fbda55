// Stand-in for the VoxelBusters Cross Platform Native Plugins settings: the billing products set up
// in the editor. None are set up here. (A plain class: nothing needs the ScriptableObject asset.)
namespace VoxelBusters.NativePlugins
{
	public class NPSettings
	{
		static readonly BillingSettings billing = new BillingSettings();

		public static BillingSettings Billing
		{
			get { return billing; }
		}
	}

	public class BillingSettings
	{
		public BillingProduct[] Products
		{
			get { return new BillingProduct[0]; }
		}
	}
}
