/*
 * Runs in-app purchases for a shop panel and credits coins or potions when the store reports
 * success. A slot's PurchaseBegin event stores the product id and starts the store purchase. The
 * billing plugin's finish event then reads that stored id to choose what to credit, so only one
 * purchase is tracked at a time. Initialize fills the slots from the InAppPurchase table once, and
 * Activate scales the panel in or out. Results go out through the static PurchaseFinished event.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using VoxelBusters.NativePlugins;
/// <summary>
/// Listeners receive the reward type ("Coins" or "Potions"), the amount credited and whether the
/// purchase succeeded. Failures send an empty type and 0.
/// </summary>
public delegate void BuyShopPanelEvent(string type, int qty, bool success);

public class BuyShopPanel : MonoBehaviour {

    [SerializeField]
    private RectTransform baseRect;

    [SerializeField]
    private RectTransform content;

    [SerializeField]
    private List<PurchaseSlot> slots;

    public static event BuyShopPanelEvent PurchaseFinished;

    private bool initialized;

    /// <summary>
    /// Set when a purchase begins and read when the transaction finishes, so a second purchase
    /// started before the first one finishes overwrites it.
    /// </summary>
    private string currentPurchaseProductId;

	void Start () {

        // Snaps the content to y 0 at once with a zero duration. Activate moves it to 10 once the
        // panel has scaled in.
        content.DOMoveY(0, 0);

		PurchaseSlot.PurchaseBegin += OnInAppPurchaseBeginHandler;
	}

	private void OnInAppPurchaseBeginHandler(string productId) {
		
		currentPurchaseProductId = productId;

		ConsoleApp.Log("purchasing product with id: " + currentPurchaseProductId);

		BillingProduct product = NPBinding.Billing.GetStoreProduct(productId);

		NPBinding.Billing.BuyProduct(product);

		ConsoleApp.Log("purchasing product with id: " + currentPurchaseProductId + ", description: " + product.Description);

	}

    public void Initialize()
    {

        // Guard so the slots are filled from the database only on the first call.
        if (initialized)
        {
            return;
        }

        initialized = true;

        if(slots != null || slots.Count > 0)
        {
            string tableName = "InAppPurchase";

            SqliteDatabase dataBase = new SqliteDatabase(GameData.DATABASE_NAME);

            string sqlQuery = "select * from " + tableName;

            DataTable dt = dataBase.ExecuteQuery(sqlQuery);

            List<DataRow> list = dt.Rows;

            int i = 0;
            // Rows map to slots by position, so row 0 fills slot 0. Rows beyond the slot count are
            // skipped, and slots beyond the row count keep whatever they held.
            foreach (DataRow row in list)
            {
                if(slots.Count > i)
                {
                    // Each column is read as text and then converted, so a row whose values don't
                    // parse throws here and stops filling the remaining slots.
                    bool isPotion = Convert.ToBoolean(row["isPosion"].ToString());
                    double cost = Convert.ToDouble(row["cost"].ToString());
                    int quantity = int.Parse(row["quantity"].ToString());

                    slots[i].Initialize(isPotion, cost, quantity, row["android"].ToString());
                }
                i++;
            }
        }
    }

    public bool Activate{

        get{ 
            return gameObject.activeSelf;
        }
        set{

            if(value)
            {
                if(baseRect != null)
                {
                    // Showing waits 0.1 s, scales to full size over 0.25 s and only then moves the
                    // content to y 10. Hiding scales to zero with no delay and leaves the content
                    // where it is.
                    baseRect.DOScale(1, 0.25f).SetEase(Ease.InOutExpo).SetDelay(0.1f).OnComplete(()=> {
                        content.DOMoveY(10, 0);
                    });
                }
            }
            else if(baseRect != null)
            {
                baseRect.DOScale(0, 0.25f).SetEase(Ease.InOutExpo);
            }
        }
    }

    private void OnEnable(){
        // Subscribed while enabled and removed in OnDisable, so a transaction that finishes while
        // the panel is inactive isn't handled here.
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
    }

    private void OnDidFinishTransaction(BillingTransaction _transaction)
    {

		if (_transaction != null )
		{

			// Credits only when the transaction is both verified and in the purchased state. Every
			// other outcome, including a null transaction, raises PurchaseFinished with failure.
			if(_transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS){

				if (_transaction.TransactionState == eBillingTransactionState.PURCHASED)
				{
					ConsoleApp.Log ("product purchased success: " + currentPurchaseProductId);

					// The credited amount comes from this switch, not from the quantity read into
					// the slots. An id with no case here credits nothing and raises no event.
					switch (currentPurchaseProductId) {

					case "com.mibenix.ragemo.small_coins_pack_1000":
						GameData.Instance.Coins += 2000;
						if(PurchaseFinished != null) {
							PurchaseFinished("Coins", 2000, true);
						}
						break;
					case "com.mibenix.ragemo.small.milk.pack":
						GameData.Instance.Potions += 10;
						if(PurchaseFinished != null) {
							PurchaseFinished("Potions", 10, true);
						}
						break;
					case "com.mibenix.ragemo.medium_coins_5000":
						GameData.Instance.Coins += 5000;
						if (PurchaseFinished != null) {
							PurchaseFinished("Coins", 5000, true);
						}
						break;
					case "com.mibenix.ragemo.large.medium.pack":
						GameData.Instance.Potions += 25;
						if (PurchaseFinished != null) {
							PurchaseFinished("Potions", 25, true);
						}
						break;
					case "com.mibenix.ragemo.large.coins.pack":
						GameData.Instance.Coins += 20000;
						if (PurchaseFinished != null) {
							PurchaseFinished("Coins", 20000, true);
						}
						break;
					case "com.mibenix.ragemo.large.milk.pack":
						GameData.Instance.Potions += 100;
						if (PurchaseFinished != null) {
							PurchaseFinished("Potions", 100, true);
						}
						break;
					}
				}
				
				else
				{
					ConsoleApp.Log ("product purchased Fail");

					if (PurchaseFinished != null) {
						PurchaseFinished (string.Empty, 0, false);
					}
				}
			}else if (PurchaseFinished != null) {
                PurchaseFinished (string.Empty, 0, false);
            }
		}
		else
		{
            if (PurchaseFinished != null) {
                PurchaseFinished (string.Empty, 0, false);
            }
		}

    }

    private void OnDisable(){
		Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;

    }
    private void OnDestroy(){
		// Removed on destroy to pair with the subscription made in Start, so the panel keeps
		// hearing slot purchases while it is disabled.
		PurchaseSlot.PurchaseBegin -= OnInAppPurchaseBeginHandler;
    }
}
