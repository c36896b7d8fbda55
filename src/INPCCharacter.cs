/// <summary>
/// What the elixir cards see of an ally.
/// </summary>
public interface INPCCharacter
{
	int Cost { get; }
}
