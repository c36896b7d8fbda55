// Host: the player's input, one command a line: click, tap, drag, wait, show.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using DragonBones;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

public static class Commands
{
	const string Usage = "commands: click PATH | tap X Y | drag PATH X Y | wait SECONDS | show [PATH]";

	/// <summary>Runs one command, then one frame so that deferred work lands.</summary>
	public static void Execute (string line, TextWriter output)
	{
		line = line.Trim ();
		if (line.Length == 0) {
			return;
		}
		int space = line.IndexOf (' ');
		string verb = space < 0 ? line : line.Substring (0, space);
		string rest = space < 0 ? "" : line.Substring (space + 1).Trim ();
		string[] words = rest.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		float x = 0, y = 0;
		Action action = null;
		switch (verb) {
		case "click":
			if (rest.Length > 0)
				action = () => Click (rest, output);
			break;
		case "tap":
			if (words.Length == 2 && Number (words [0], out x) && Number (words [1], out y))
				action = () => Tap (new Vector3 (x, y, 0));
			break;
		case "drag":
			if (words.Length >= 3 && Number (words [words.Length - 2], out x) && Number (words [words.Length - 1], out y))
				action = () => Drag (string.Join (" ", words, 0, words.Length - 2), x, y, output);
			break;
		case "wait":
			if (words.Length == 1 && Number (words [0], out x))
				action = () => Engine.Run (x);
			break;
		case "show":
			action = () => Show (rest, output);
			break;
		}
		if (action == null) {
			output.WriteLine (Usage);
			return;
		}
		// A script's exception is printed and play goes on, as in Unity.
		try {
			action ();
		} catch (Exception e) {
			Engine.Exceptions.Add (e);
			output.WriteLine (e);
		}
		Engine.Step ();
	}

	static bool Number (string text, out float value)
	{
		return float.TryParse (text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}

	static void Tap (Vector3 point)
	{
		Engine.SetMouse (point, true, false);
		Engine.Step ();
		Engine.SetMouse (point, false, true);
		Engine.Step ();
	}

	static GameObject Target (string path, TextWriter output)
	{
		GameObject go = Scene.Find (path);
		if (go == null) {
			output.WriteLine ("no object at " + path);
		}
		return go;
	}

	static void Click (string path, TextWriter output)
	{
		GameObject go = Target (path, output);
		if (go == null) {
			return;
		}
		Selectable selectable = go.GetComponent<Selectable> ();
		if (selectable == null) {
			output.WriteLine (path + " is neither a button nor a toggle");
		} else if (!go.activeInHierarchy || !selectable.enabled || !selectable.interactable) {
			output.WriteLine ("refused: " + path + " is " + (!go.activeInHierarchy ? "not active" : !selectable.enabled ? "disabled" : "not interactable"));
		} else if (selectable is Toggle toggle) {
			toggle.isOn = !toggle.isOn;
		} else {
			((Button)selectable).onClick.Invoke ();
		}
	}

	/// <summary>Drags from the object's place and drops at X,Y, through its drag handlers.</summary>
	static void Drag (string path, float x, float y, TextWriter output)
	{
		GameObject go = Target (path, output);
		if (go == null) {
			return;
		}
		PointerEventData data = new PointerEventData ();
		data.position = go.transform.position;
		foreach (IBeginDragHandler handler in go.GetComponents<IBeginDragHandler> ()) {
			handler.OnBeginDrag (data);
		}
		data.position = new Vector2 (x, y);
		foreach (IDragHandler handler in go.GetComponents<IDragHandler> ()) {
			handler.OnDrag (data);
		}
		Engine.Step ();
		foreach (IEndDragHandler handler in go.GetComponents<IEndDragHandler> ()) {
			handler.OnEndDrag (data);
		}
	}

	/// <summary>Prints the active objects under path (or every scene root) with what they show, and where field objects are.</summary>
	static void Show (string path, TextWriter output)
	{
		if (path.Length > 0) {
			GameObject go = Target (path, output);
			if (go != null) {
				Print (go, 0, output);
			}
		} else {
			foreach (GameObject root in Engine.Roots) {
				Print (root, 0, output);
			}
		}
	}

	static void Print (GameObject go, int depth, TextWriter output)
	{
		if (!go.activeSelf) {
			return;
		}
		StringBuilder line = new StringBuilder (new string (' ', 2 * depth) + go.name);
		foreach (Component c in go.GetComponents<Component> ()) {
			if (c is Text text) {
				line.Append (" \"" + (text.text ?? "").Replace ("\n", "\\n") + "\"");
			} else if (c is TextMesh mesh) {
				line.Append (" \"" + (mesh.text ?? "").Replace ("\n", "\\n") + "\"");
			} else if (c is Button button) {
				line.Append (button.enabled && button.interactable ? " [button]" : " [button off]");
			} else if (c is Toggle toggle) {
				line.Append (toggle.isOn ? " [toggle on]" : " [toggle off]");
			} else if (c is Image image && image.fillAmount < 1) {
				line.Append (" fill=" + image.fillAmount.ToString ("0.##", CultureInfo.InvariantCulture));
			} else if (c is UnityArmatureComponent armature && armature.armature != null && armature.armature.animation.lastAnimationName != null) {
				// A finished animation holds its last frame.
				DragonBones.Animation animation = armature.armature.animation;
				line.Append (" anim=" + animation.lastAnimationName + (animation.isPlaying ? "" : " (done)"));
			} else if (c is Collider2D) {
				// Field objects that taps and shots can reach
				Vector3 p = go.transform.position;
				line.Append (string.Format (CultureInfo.InvariantCulture, " at {0:0.#} {1:0.#}", p.x, p.y));
			} else if (c is Animator animator && animator.stateName != null) {
				line.Append (" state=" + animator.stateName);
			} else if (c is AudioSource audio && audio.clip != null) {
				line.Append (" clip=" + audio.clip.name);
			}
		}
		output.WriteLine (line);
		foreach (Transform child in go.transform) {
			Print (child.gameObject, depth + 1, output);
		}
	}
}
