/// <summary>
/// What the player, the allies and the blasts see of an enemy.
/// </summary>
public interface IEnemyCharacter
{
	bool CanFly { get; }
	int Coins { get; }
	double Damage { get; }
	void EnableForHit ();
	void ShowEffect (bool show);
	void TakeDamage (double damage, Weapon weapon);
}
