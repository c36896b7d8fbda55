// Stand-in for the VoxelBusters Cross Platform Native Plugins binding: NPBinding.Billing is the store
// stand-in, made on first use on its own GameObject and made again after that object is destroyed.
using UnityEngine;
using VoxelBusters.NativePlugins;

public class NPBinding : MonoBehaviour
{
	static Billing billing;

	public static Billing Billing
	{
		get
		{
			if (billing == null)
			{
				billing = new GameObject("NPBinding").AddComponent<Billing>();
			}
			return billing;
		}
	}
}
