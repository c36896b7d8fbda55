using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The clip of one quivered weapon on the HUD; the object is named after the weapon.
/// </summary>
public class QuiverManager : MonoBehaviour
{
	[SerializeField]
	Text countText;

	Weapon weapon;

	public int MaxQuiver { get; private set; }
	public int QuiverCounter { get; private set; }

	/// <summary>Takes the clip size of the weapon named like this object and fills the clip.</summary>
	public void InitializeData ()
	{
		weapon = WeaponsManager.Instance.GetWeaponByName (name);
		MaxQuiver = weapon.TotalQuiver;
		QuiverFiller ();
	}

	public void OnWeaponThrow ()
	{
		if (QuiverCounter > 0) {
			QuiverCounter--;
		}
		UpdateQuivers ();
	}

	/// <summary>Fills the clip; a limited weapon gets no more than its Count.</summary>
	public void QuiverFiller ()
	{
		QuiverCounter = weapon.Unlimited ? MaxQuiver : System.Math.Min (MaxQuiver, weapon.Count);
		UpdateQuivers ();
	}

	public void UpdateQuivers ()
	{
		if (countText != null) {
			countText.text = QuiverCounter + "/" + MaxQuiver;
		}
	}
}
