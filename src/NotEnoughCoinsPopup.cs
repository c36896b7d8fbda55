/*
 * Opens whenever ShopInfoPanel raises NotEnoughCoins and passes the event's source tag on to Show.
 * Okay only hides the popup; Buy first switches ShopUI to its purchase tab when one is assigned,
 * then hides. The listeners and the static subscription added in InitializeEvents are removed in
 * RemoveEvents.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotEnoughCoinsPopup : PopupBase {

    [SerializeField]
    private Button okay, buy;

    [SerializeField]
    private ShopUI shopUI;

    protected override void InitializeEvents()
    {
        base.InitializeEvents();

        okay.onClick.AddListener(OnOkayHandler);
        buy.onClick.AddListener(OnBuyHandler);

        ShopInfoPanel.NotEnoughCoins += OnNotEnoughCoinsHandler;
    }

    private void OnNotEnoughCoinsHandler(string from)
    {
        Show(from);
    }

    private void OnOkayHandler()
    {
        Hide();
    }

    private void OnBuyHandler()
    {
        if (shopUI != null)
        {
            shopUI.ShowPurchaseTab();
        }

        Hide();

    }

    protected override void RemoveEvents()
    {
        base.RemoveEvents();

        okay.onClick.RemoveListener(OnOkayHandler);
        buy.onClick.RemoveListener(OnBuyHandler);
        ShopInfoPanel.NotEnoughCoins -= OnNotEnoughCoinsHandler;

    }
}
