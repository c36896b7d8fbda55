/*
 * One shop entry for a paid product. Initialize stores the purchase id, writes cost and quantity,
 * plays the potion or icons animation state and attaches BuyItem to the button. A click raises the
 * static PurchaseBegin with that id and logs it, and OnDestroy detaches the listener.
 */
using UnityEngine;
using UnityEngine.UI;

public delegate void PurchaseSlotEvent(string productName = null);
public class PurchaseSlot : MonoBehaviour {

    [SerializeField]
    private Animator iconAnim;

    [SerializeField]
    private Button button;

    [SerializeField]
    private Text costText, quantityText;

    private string productId;

    public static event PurchaseSlotEvent PurchaseBegin;

    public void Initialize(bool isPotion = false, double cost = 0.99, int quantity = 1000, string purchaseId = "")
    {


        productId = purchaseId;
        if (costText != null)
        {
            // cost.ToString follows the current culture, so 0.99 can appear as 0,99.
            costText.text = cost.ToString();
        }

        if(quantityText != null)
        {
            quantityText.text = quantity.ToString();
        }
        if (iconAnim != null)
        {
            string iconName = isPotion ? "potion" : "icons";
            iconAnim.Play(iconName);
        }
        button.onClick.AddListener(BuyItem);
    }

    private void BuyItem()
    {
        if(PurchaseBegin != null)
        {
            PurchaseBegin(productId);
        }
        ConsoleApp.Log("PurchaseSlotEvent:: purchasing product with id: " + productId);
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener(BuyItem);
    }
}
