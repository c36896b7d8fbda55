// Host: starts the scene and runs the player's commands from standard input until it ends.
using System;
using UnityStandIn;

public static class Program
{
	public static void Main ()
	{
		Engine.Reset ();
		Scene.Build ();
		Engine.Step ();
		string line;
		while ((line = Console.In.ReadLine ()) != null) {
			Commands.Execute (line, Console.Out);
		}
	}
}
