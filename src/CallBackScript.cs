using UnityEngine;
using DG.Tweening;

/// <summary>
/// One floating text of the MessagePool: shows "+message", floats up and hides itself again.
/// </summary>
public class CallBackScript : MonoBehaviour
{
	[SerializeField]
	TextMesh text;

	public void Tween (string message)
	{
		text.text = "+" + message;
		gameObject.SetActive (true);
		transform.DOMoveY (transform.position.y + 1f, 1f).OnComplete (() => gameObject.SetActive (false));
	}
}
