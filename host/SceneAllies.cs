// Host: the allies' part of the scene.
//
//   NPCManager              NPCManager; its list of ally prefabs
//   Canvas/Hud/NPCHud       NPCHudUI; Beaver, Chicken, Pig (NPCCard + Button; children grayScale (Image), Text)
//   CardFound               CardFoundHandler (Armature): the card-found animation
// Prefabs: Beaver (Beaver), Chicken (Chicken), Pig (NPCCharacter): Armature, BoxCollider2D, tag npc.
using System.Collections.Generic;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
	static partial void BuildAllies ()
	{
		List<NPCCharacter> allies = new List<NPCCharacter> {
			Ally<Beaver> ("Beaver"),
			Ally<Chicken> ("Chicken"),
			Ally<NPCCharacter> ("Pig"),
		};
		Set (Make ("NPCManager", null, false).AddComponent<NPCManager> (), "npcPrefabs", allies);

		GameObject hudObject = Make ("NPCHud", Hud);
		NPCHudUI npcHud = hudObject.AddComponent<NPCHudUI> ();
		List<NPCCard> cards = new List<NPCCard> ();
		foreach (NPCCharacter ally in allies) {
			Button button = MakeButton (ally.name, hudObject);
			button.transform.position = new Vector3 (-7f + 1.5f * cards.Count, -4f, 0f);
			NPCCard card = button.gameObject.AddComponent<NPCCard> ();
			Set (card, "fillImage", Make ("grayScale", button.gameObject).AddComponent<Image> ());
			Set (card, "textValue", Label ("Text", button.gameObject, ""));
			card.npcHud = npcHud;
			button.onClick.AddListener (card.DispatchEvent);
			cards.Add (card);
		}
		Set (npcHud, "cards", cards);

		UnityArmatureComponent cardFound = Make ("CardFound", null, false).AddComponent<UnityArmatureComponent> ();
		cardFound.gameObject.AddComponent<CardFoundHandler> ();
	}

	static NPCCharacter Ally<T> (string name) where T : NPCCharacter
	{
		GameObject prefab = Prefab (name);
		prefab.tag = "npc";
		prefab.AddComponent<UnityArmatureComponent> ();
		BoxCollider2D body = prefab.AddComponent<BoxCollider2D> ();
		body.size = new Vector2 (1, 2);
		body.offset = new Vector2 (0, 1);
		T ally = prefab.AddComponent<T> ();
		Set (ally, "appear", "Appear");
		Set (ally, "walk", "Walk");
		Set (ally, "attack", "Attack");
		Set (ally, "death", "Death");
		Set (ally, "attackSound", new AudioClip (name + "_Attack", 0.3f));
		return ally;
	}
}
