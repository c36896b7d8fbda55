// Host: the weapons' part of the scene.
//
//   Canvas/Hud/Quiver/Shotgun, Handgun, M29, Mp5   QuiverManager + Text ("left/clip")
//   Canvas/Hud/Weapons      WeaponsUI; Primary1, Primary2 (Button: click to switch), Secondary1..3 (WeaponSlot:
//                           drag onto the field to throw); each with children Text ("name xCount") and Icon (SpriteRenderer)
//   MessagePool             MessagePool: the floating "+N" texts (Message(Clone): TextMesh)
//   TapObjectPool           TapObjectPool: the Multikill prefab
// Prefabs: Bullet (MainChar's BulletRef), GiveAwayWeapon (SpriteRenderer), Kamikaze Bee and Molotov (KamikazeBee),
//   Penguin (Penguin), Message (TextMesh, CallBackScript).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
	static partial void BuildWeapons ()
	{
		GameObject quiver = Hud.transform.Find ("Quiver").gameObject;
		foreach (string weapon in new[] { "Shotgun", "Handgun", "M29", "Mp5" }) {
			Text count = Label (weapon, quiver, "");
			Set (count.gameObject.AddComponent<QuiverManager> (), "countText", count);
		}

		GameObject bullet = Prefab ("Bullet");
		bullet.AddComponent<SpriteRenderer> ();
		Prefabs ["MainChar"].GetComponent<MainChar> ().BulletRef = bullet.AddComponent<Bullet> ();

		GameObject weaponsObject = Make ("Weapons", Hud);
		WeaponsUI weapons = weaponsObject.AddComponent<WeaponsUI> ();
		List<Transform> slots = new List<Transform> ();
		foreach (string slotName in new[] { "Primary1", "Primary2", "Secondary1", "Secondary2", "Secondary3" }) {
			GameObject slot = Make (slotName, weaponsObject);
			slot.tag = "slots";
			slot.AddComponent<Image> ();
			slot.transform.position = slots.Count < 2 ? new Vector3 (6f + 1.5f * slots.Count, -4f, 0f) : new Vector3 (1.5f * (slots.Count - 1), -4f, 0f);
			Label ("Text", slot, "");
			Make ("Icon", slot, false).AddComponent<SpriteRenderer> ();
			if (slots.Count < 2) {
				int primary = slots.Count;
				slot.AddComponent<Button> ().onClick.AddListener (() => weapons.SwitchWeapon (primary));
			} else {
				Set (slot.AddComponent<WeaponSlot> (), "weaponsUI", weapons);
			}
			slots.Add (slot.transform);
		}
		Set (weapons, "slots", slots);
		Set (weapons, "hudUI", Hud.GetComponent<HudUI> ());
		Set (weapons, "holderPrefab", Prefabs ["GiveAwayWeaponHolder"].GetComponent<GiveAwayWeaponHolder> ());
		GameObject giveAway = Prefab ("GiveAwayWeapon");
		giveAway.AddComponent<SpriteRenderer> ();
		Set (weapons, "giveAwayPrefab", giveAway.AddComponent<GiveAwayWeapon> ());
		Set (weapons, "kamikazeBeePrefab", Thrown<KamikazeBee> ("Kamikaze Bee"));
		Set (weapons, "molotovPrefab", Thrown<KamikazeBee> ("Molotov"));
		Set (weapons, "penguinPrefab", Thrown<Penguin> ("Penguin"));

		GameObject message = Prefab ("Message");
		message.AddComponent<MeshRenderer> ();
		Set (message.AddComponent<CallBackScript> (), "text", message.AddComponent<TextMesh> ());
		Set (Make ("MessagePool", null, false).AddComponent<MessagePool> (), "messagePrefab", message.GetComponent<CallBackScript> ());

		Make ("TapObjectPool", null, false).AddComponent<TapObjectPool> ().multikillObject = Prefabs ["Multikill"];
	}

	static T Thrown<T> (string name) where T : Component
	{
		GameObject prefab = Prefab (name);
		prefab.AddComponent<SpriteRenderer> ();
		return prefab.AddComponent<T> ();
	}
}
