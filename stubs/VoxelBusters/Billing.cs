// Stand-in for the VoxelBusters Cross Platform Native Plugins store (billing): it answers at once and
// unpaid. Only a test that sets Billing.TestAnswersPaid gets paid answers.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public class Billing : MonoBehaviour
	{
		public delegate void BuyProductCompletion(BillingTransaction _transaction);
		public delegate void RequestForBillingProductsCompletion(BillingProduct[] _products, string _error);

		public static event BuyProductCompletion DidFinishProductPurchaseEvent;
		public static event RequestForBillingProductsCompletion DidFinishRequestForBillingProductsEvent;

		/// <summary>For tests only: while true, BuyProduct answers PURCHASED. Nothing in the game or host sets it.</summary>
		public static bool TestAnswersPaid { get; set; }

		public virtual void RequestForBillingProducts(BillingProduct[] _billingProducts)
		{
			if (DidFinishRequestForBillingProductsEvent != null)
				DidFinishRequestForBillingProductsEvent(_billingProducts, null);
		}

		public BillingProduct GetStoreProduct(string _productID)
		{
			return new BillingProduct(_productID);
		}

		public virtual void BuyProduct(BillingProduct _product)
		{
			// Verified but failed, so the game reports the purchase as failed.
			BillingTransaction transaction = new BillingTransaction(
				TestAnswersPaid ? eBillingTransactionState.PURCHASED : eBillingTransactionState.FAILED,
				eBillingTransactionVerificationState.SUCCESS);
			if (DidFinishProductPurchaseEvent != null)
				DidFinishProductPurchaseEvent(transaction);
		}
	}

	public class BillingProduct
	{
		internal BillingProduct(string productId)
		{
			Description = "Stand-in store product " + productId + " (no real store here)";
		}

		public string Description { get; private set; }
	}

	public class BillingTransaction
	{
		public BillingTransaction(eBillingTransactionState transactionState, eBillingTransactionVerificationState verificationState)
		{
			TransactionState = transactionState;
			VerificationState = verificationState;
		}

		public eBillingTransactionState TransactionState { get; private set; }
		public eBillingTransactionVerificationState VerificationState { get; private set; }
	}

	public enum eBillingTransactionState
	{
		PURCHASED = 0,
		FAILED = 1
	}

	public enum eBillingTransactionVerificationState
	{
		SUCCESS = 1
	}
}
