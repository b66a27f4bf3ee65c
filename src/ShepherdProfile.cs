/*
 * Fills a profile panel. OnEnable writes the player's revenue and sale totals each time the panel
 * opens, while Start runs once: it picks the breed sold most often, writes its name, star rank and
 * count, and shows it through SheepSprite. shareFB and shareG post the same totals as one
 * comma-separated line, and reqFB rewards accepted invites with coins.
 */
using System.Text;
using UnityEngine;

public class ShepherdProfile : MonoBehaviour 
{
	public UILabel playerStats;
	public UILabel farmStats;
	public SheepSprite sheepSprite;
	private string sheepBreed;
	public MeshRenderer profilePic;
	
	void OnEnable()
	{
		Texture2D pic = ElbeTix.PlayerProfile.ProfilePic;
		if (pic != null)
		{
			// Without a picture the material keeps whatever texture it already has.
			profilePic.sharedMaterial.mainTexture = pic;
		}

		StringBuilder sb = new StringBuilder();

		sb.Append(TextLocalization.Language.text("revenueTtl"));
		// Each value goes on its own line, indented three spaces, with thousands separators from
		// the N0 format of the current culture, e.g. 12345 shows as 12,345 in English.
		sb.Append("\n   "); sb.Append(SaveData.instance.revenueTotal.ToString("N0"));

		sb.Append("\n");
		sb.Append(TextLocalization.Language.text("sheepSold"));
		sb.Append("\n   "); sb.Append(SaveData.instance.sheepSoldTotal.ToString("N0"));

		sb.Append("\n");
		sb.Append(TextLocalization.Language.text("revenueDaily"));
		sb.Append("\n   "); sb.Append(SaveData.instance.dailyRevenue.ToString("N0"));

		sb.Append("\n");
		sb.Append(TextLocalization.Language.text("revenueDailyHi"));
		sb.Append("\n   "); sb.Append(SaveData.instance.dailyRevenueHi.ToString("N0"));


		playerStats.text = sb.ToString();
	}
	
	// Use this for initialization
	void Start ()
	{
		// Starting value used when sheepSold is empty.
		sheepBreed = "AA01001";
		int count = 0;
		for (int i = 0; i < SaveData.instance.sheepSold.Count; i++)
		{
			// Using >= lets a later breed win ties and lets a zero count beat the default, e.g.
			// counts 2, 5, 5 pick the third breed.
			if (SaveData.instance.sheepSold[i].AsInt >= count)
			{
				count = SaveData.instance.sheepSold[i].AsInt;
				sheepBreed = SaveData.instance.sheepSold.getKeyAt(i);
			}
		}
		StringBuilder sb = new StringBuilder();
		sb.Append(TextLocalization.Language.text("sheepBreed"));
		sb.Append(TextLocalization.Language.text(sheepBreed));

		sb.Append("\n\n"); sb.Append(TextLocalization.Language.text("sheepRank"));
		sb.Append((string)ShephardConfig.SheepCfg[sheepBreed]["star"]);

		sb.Append("\n\n");
		sb.Append(TextLocalization.Language.text("sheepSold"));
		sb.Append(SaveData.instance.sheepSold[sheepBreed].AsInt.ToString("N0"));
		
		farmStats.text = sb.ToString();
		
		// The sheep is spawned 0.3 s later through Invoke, which finds delaySpawnSheep by name, so
		// renaming that method stops the spawn.
		Invoke("delaySpawnSheep", 0.3f);
	}
	
	private void delaySpawnSheep()
	{
		// hideDestroy false keeps the sheep when the panel is disabled, so it is still there the
		// next time the panel opens.
		sheepSprite.Show(sheepBreed, false);
	}
	
	public void shareFB()
	{
		StringBuilder sb = new StringBuilder();
		
		sb.Append(TextLocalization.Language.text("revenueTtl"));
		// Unlike the panel text, labels and values are joined with no separator, and entries are
		// joined with commas.
		sb.Append(SaveData.instance.revenueTotal.ToString("N0"));
		
		sb.Append(",");
		sb.Append(TextLocalization.Language.text("sheepSold"));
		sb.Append(SaveData.instance.sheepSoldTotal.ToString("N0"));
		
		sb.Append(",");
		sb.Append(TextLocalization.Language.text("revenueDaily"));
		sb.Append(SaveData.instance.dailyRevenue.ToString("N0"));
		
		sb.Append(",");
		sb.Append(TextLocalization.Language.text("revenueDailyHi"));
		sb.Append(SaveData.instance.dailyRevenueHi.ToString("N0"));
		
		ElbeTix.PlayerProfile.shareToFB(
			"https://play.google.com/store/apps/details?id=com.zalladex.hitsujikaimonogatari",
			TextLocalization.Language.text("shareTitle"),
		    TextLocalization.Language.text("shareCaption"),
			sb.ToString(),
		    "http://www.farmgame.example/shepherd.jpg");
	}
	
	public void shareG()
	{
		StringBuilder sb = new StringBuilder();
		
		sb.Append(TextLocalization.Language.text("revenueTtl"));
		sb.Append(SaveData.instance.revenueTotal.ToString("N0"));
		
		sb.Append(",");
		sb.Append(TextLocalization.Language.text("sheepSold"));
		sb.Append(SaveData.instance.sheepSoldTotal.ToString("N0"));
		
		sb.Append(",");
		sb.Append(TextLocalization.Language.text("revenueDaily"));
		sb.Append(SaveData.instance.dailyRevenue.ToString("N0"));
		
		sb.Append(",");
		sb.Append(TextLocalization.Language.text("revenueDailyHi"));
		sb.Append(SaveData.instance.dailyRevenueHi.ToString("N0"));
		
		ElbeTix.PlayerProfile.shareToGoogle(
			TextLocalization.Language.text("shareTitle"),sb.ToString(),
		    "http://www.farmgame.example/shepherd.jpg");
	}

	public void reqFB()
	{
		ElbeTix.PlayerProfile.inviteFB(TextLocalization.Language.text("inviteTitle"), reqCompleted);
	}

	private void reqCompleted(string err, string[] friends)
	{
		if (err == null && friends != null)
		{
			// Rewards 100 coins per invited friend, e.g. three friends give 300, both locally and
			// in the server stat.
			SaveData.earnCurrency(InGameCurrency.coin, 100*friends.Length);
			ElbeTix.PlayerProfile.statsQuery(new ElbeTix.StatsQuery(ElbeTix.StatsAction.earn, "coin", 100*friends.Length), onCoinUpdate);
		}
	}

	private void onCoinUpdate(string error, string message)
	{
	}
}
