using System;
using UnityEngine;

namespace MyGooglePlay
{
	[Serializable]
	public class Purchaser : MonoBehaviour
	{
		public virtual void BuyRemoveAds()
		{
		}
	}
}
