using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace MyGooglePlay
{
	/// <summary>
	/// The store on the Menu object: one non-consumable product that removes the ads.
	/// </summary>
	[Serializable]
	public class Purchaser : MonoBehaviour, IStoreListener
	{
		[NonSerialized]
		public static string removeAds = "remove_ads";
		private IStoreController controller;

		public virtual void Start()
		{
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			builder.AddProduct(removeAds, ProductType.NonConsumable);
			UnityPurchasing.Initialize(this, builder);
		}

		public virtual void BuyRemoveAds()
		{
			if (controller != null)
				controller.InitiatePurchase(removeAds);
		}

		public virtual void OnInitialized(IStoreController storeController, IExtensionProvider extensions)
		{
			controller = storeController;
		}

		public virtual void OnInitializeFailed(InitializationFailureReason error)
		{
		}

		// A paid remove-ads purchase sets NoAds, which hides the button and stops the interstitials.
		public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			if (e.purchasedProduct.definition.id == removeAds)
			{
				PlayerPrefs.SetInt("NoAds", 1);
				PlayerPrefs.Save();
			}
			return PurchaseProcessingResult.Complete;
		}

		public virtual void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
		}
	}
}
