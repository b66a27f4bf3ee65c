/*
 * Sells gem packs through the in-app purchase controller. Awake stores the component in the static
 * instance and shows the store's price for its sku, and confirmBuy starts the purchase. The static
 * OnTransactionCompleted, given an error and a product id, credits gems and shows a floating
 * notice. The gems credited depend only on the message string, not on which tab started the
 * purchase.
 */
using UnityEngine;

public class BuyGemTab : MonoBehaviour {
	public static BuyGemTab instance;
	public UILabel priceLabel;
	public string sku;
	void Awake() {
		instance = this;
		// A price string of one character or less leaves the label's existing text in place.
		string localPrice = ZalladexIAP.IapController.instance.getPriceString(sku);
		if (localPrice.Length > 1) {
			priceLabel.text = localPrice;
		}
	}
	/// <summary>
	/// Does nothing when error is non-null. A product id that matches no branch credits nothing and
	/// shows no notice.
	/// </summary>
	public static void OnTransactionCompleted(string error, string message) {
		if (error==null)
		{
			bool done = false;
			
			if (message=="shepherd.gem.10"){
				done = true;
				SaveData.earnCurrency(InGameCurrency.gem,10);
			}
			else if (message=="shepherd.gem.60")
			{
				done = true;
				SaveData.earnCurrency(InGameCurrency.gem,60);
			}
			else if (message=="shepherd.gem.120")
			{
				done = true;
				SaveData.earnCurrency(InGameCurrency.gem,120);
			}
			else if (message=="shepherd.gem.300")
			{
				// Some packs credit more than their id suggests: .300 gives 330, .600 gives 720
				// and .850 gives 1275.
				done = true;
				SaveData.earnCurrency(InGameCurrency.gem,330);
			}
			else if (message=="shepherd.gem.600")
			{
				done = true;
				SaveData.earnCurrency(InGameCurrency.gem,720);
			}
			else if (message=="shepherd.gem.850")
			{
				done = true;
				SaveData.earnCurrency(InGameCurrency.gem,1275);
			}
			
			if (done){
				// The first package tweens colour from transparent white to opaque red, scale from
				// 0.3 to 1 and offset from 50 to 0 over 3.8. The second fades from red to
				// transparent over 3.
				TextEffect.PlayOnQueueAndForget("Gem Purchased", 120, new Vector3(0.5f*Screen.width, 0.8f*Screen.height), 
					new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0), new Color(1, 0.2f, 0.2f, 1), 3.8f),
					                              new TextScaleTween(0.3f, 1f, 3.8f),
					                              new TextPositionTween(new Vector3(0f,50f), Vector3.zero, 3.8f)
					                              ), 0.7f, new TextEffectPackage(new TextColorTween(new Color(1,0.2f,0.2f,1), new Color(1,0.5f,0.5f,0), 3f))
				);
			}
		}
	}
	public void confirmBuy() {
		// The notice needs a reachable network, but the buy request below is sent either way.
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			TextEffect.PlayOnQueueAndForget("Preparing to Purchase", 120, new Vector3(0.5f*Screen.width, 0.8f*Screen.height), 
				new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0), new Color(1, 0.2f, 0.2f, 1), 3.8f),
				                              new TextScaleTween(0.3f, 1f, 3.8f),
				                              new TextPositionTween(new Vector3(0f,50f), Vector3.zero, 3.8f)
				                              ), 0.7f, new TextEffectPackage(new TextColorTween(new Color(1,0.2f,0.2f,1), new Color(1,0.5f,0.5f,0), 3f))
			);
		}
		ZalladexIAP.IapController.instance.buy(sku);
	}
}
