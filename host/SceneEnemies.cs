// Host: the enemies' part of the scene.
//
//   EnemyManager            EnemyManager: the enemy prefabs (one per Enemy.name) and the coin pouch prefab
// Prefabs: Minion, FlyMinion, Boss (MinionCharacter), LarvaRider (LarvaRiderCharacter): Armature, CircleCollider2D
//   tagged enemy, child Blast (the blast effect, hidden); LarvaBlast (Armature, ArmatureComponentRemoveScript);
//   CoinPouch (CircleCollider2D tagged CoinPouch, CoinPouchHandler).
using System.Collections.Generic;
using DragonBones;
using UnityEngine;

public static partial class Scene
{
	static partial void BuildEnemies ()
	{
		GameObject blast = Prefab ("LarvaBlast");
		blast.AddComponent<UnityArmatureComponent> ();
		ArmatureComponentRemoveScript blastScript = blast.AddComponent<ArmatureComponentRemoveScript> ();

		LarvaRiderCharacter rider = Enemy<LarvaRiderCharacter> ("LarvaRider", 0.9f);
		Set (rider, "walkState", "Ride_Walk");
		Set (rider, "BlastAnimation", blastScript);
		Set (rider, "blastState", "Blast");
		Set (rider, "makeSpeedDouble", true);

		GameObject pouch = Prefab ("CoinPouch");
		pouch.tag = "CoinPouch";
		pouch.AddComponent<CircleCollider2D> ().radius = 0.5f;
		Set (pouch.AddComponent<CoinPouchHandler> (), "coins", 25);

		EnemyManager manager = Make ("EnemyManager", null, false).AddComponent<EnemyManager> ();
		Set (manager, "enemies", new List<EnemyCharacter> {
			Enemy<MinionCharacter> ("Minion", 0.8f), rider, Enemy<MinionCharacter> ("FlyMinion", 0.7f), Enemy<MinionCharacter> ("Boss", 1.4f)
		});
		Set (manager, "coinPouch", pouch.GetComponent<CoinPouchHandler> ());
	}

	/// <summary>An enemy prefab: armature, a round body standing on its position, the hidden blast effect.</summary>
	static T Enemy<T> (string name, float radius) where T : EnemyCharacter
	{
		GameObject enemy = Prefab (name);
		enemy.tag = "enemy";
		enemy.AddComponent<UnityArmatureComponent> ();
		CircleCollider2D body = enemy.AddComponent<CircleCollider2D> ();
		body.radius = radius;
		body.offset = new Vector2 (0, radius);
		T script = enemy.AddComponent<T> ();
		Set (script, "walkState", "Walk");
		Set (script, "attackState", "Attack");
		Set (script, "deathState", "Death");
		GameObject effect = Make ("Blast", enemy, false);
		effect.AddComponent<UnityArmatureComponent> ();
		effect.SetActive (false);
		Set (script, "blastEffect", effect);
		return script;
	}
}
