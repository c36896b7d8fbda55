/*
 * Reports the result of a purchase: each PurchaseFinished raised by BuyShopPanel opens the popup
 * through Show(null) and fills the title and description. Okay plays a tap sound and hides it, and
 * the subscriptions from InitializeEvents are undone in RemoveEvents.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseConfirmPopup : PopupBase {

    [SerializeField]
    private Button okay;

    [SerializeField]
    private Text title, description;

    protected override void InitializeEvents()
    {
        base.InitializeEvents();

        okay.onClick.AddListener(OnOkayHandler);
        BuyShopPanel.PurchaseFinished += OnPurchaseFinishedHandler;
    }

    /// <summary>
    /// The defaults give a Failed result; a success message embeds the quantity followed by the
    /// item name.
    /// </summary>
    private void OnPurchaseFinishedHandler(string itemName = null, int quantity = 0, bool success = false)
    {
        Show(null);

        if(title != null)
        {
            title.text = success ? "Success" : "Failed";
        }

        if(description != null)
        {
            string desc = success ? "Thank you for purahsing " + quantity + " " + itemName + "!" : "Something went wrong, please try again!";
            description.text = desc;
        }
    }

    private void OnOkayHandler()
    {
        SFXManager.Instance.PlaySoundTap();
        Hide();
    }

    protected override void RemoveEvents()
    {
        base.RemoveEvents();

        okay.onClick.RemoveListener(OnOkayHandler);
        BuyShopPanel.PurchaseFinished -= OnPurchaseFinishedHandler;
    }
}
