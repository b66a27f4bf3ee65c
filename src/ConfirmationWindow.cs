/*
 * Shows one shared yes/no dialog through static calls. Create fills the labels and stores a
 * callback, and Confirm hides the window and passes the answer to that callback.
 */
using UnityEngine;

public class ConfirmationWindow : MonoBehaviour 
{
	public UILabel description;
	public UILabel halfDes;
	public UILabel priceLabel;
	
	public UISprite gem;
	public UISprite coin;
	
	public GameObject window;
	
	private static ConfirmationWindow instance;
	
	private GenericCallback cb;

	void Awake ()
	{
		// Static calls need an instance to have run Awake, and the most recent one wins.
		instance = this;
	}
	
	public static void Create (string text, GenericCallback callback)
	{
		instance.description.text = text;
		instance.halfDes.text = string.Empty;
		instance.priceLabel.text = string.Empty;
		instance.gem.enabled = false;
		instance.coin.enabled = false;
		instance.window.SetActive(true);
		instance.cb = callback;
	}
	
	public static void Create (string text, ItemCost cost, GenericCallback callback)
	{
		instance.description.text = string.Empty;
		instance.halfDes.text = text;
		instance.priceLabel.text = cost.amount.ToString();
		instance.gem.enabled = cost.currency == InGameCurrency.gem;
		instance.coin.enabled = cost.currency == InGameCurrency.coin;
		instance.window.SetActive(true);
		instance.cb = callback;
	}
	
	public static void Confirm (bool confirm)
	{
		instance.window.SetActive(false);
		
		// cb is kept after use, so it stays set until the next Create.
		if(instance.cb != null)
			instance.cb(confirm);
	}
}
