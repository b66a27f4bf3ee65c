// Stands in for Zalladex's in-app billing: no store here, so every purchase answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalladexIAP
{
	public class IapController
	{
		public static readonly IapController instance = new IapController();
		static readonly HashSet<string> paid = new HashSet<string>();
		Action<string, string> onTransaction;

		public static void MarkPaid(string sku) { paid.Add(sku); }

		public void Init(Action<string, string> onInit, Action<string, string> onTransactionCompleted)
		{
			onTransaction = onTransactionCompleted;
			if (onInit != null) onInit(null, "billing ready");
		}

		public string getPriceString(string sku) { return ""; }

		public void buy(string sku)
		{
			Debug.Log("Billing: buy " + sku);
			string error = paid.Remove(sku) ? null : "Purchase not paid: " + sku;
			if (error != null) Debug.Log(error);
			if (onTransaction != null) onTransaction(error, sku);
		}
	}
}
