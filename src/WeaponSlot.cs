using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A secondary weapon slot: hands its drag to WeaponsUI.
/// </summary>
public class WeaponSlot : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	[SerializeField]
	WeaponsUI weaponsUI;

	public void OnBeginDrag (PointerEventData eventData)
	{
		weaponsUI.BeginDrag (transform);
	}

	public void OnDrag (PointerEventData eventData)
	{
		weaponsUI.Drag (eventData.position);
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		weaponsUI.EndDrag (eventData.position);
	}
}
