/*
 * Shows one mail from PlayerProfile.Mail. setup marks it read on the server, builds the body and
 * attachment text and sets the collect button state. Deleting goes through a confirmation, a
 * server delete, a blank panel and a list rebuild by MailController. Collecting sends a request,
 * and a successful reply applies the requested reward; the button is updated only if that mail is
 * still open. The collecting flag blocks repeat taps in the meantime.
 */
using UnityEngine;
using System.Text;
using ElbeTix;
public class MailPanel : MonoBehaviour
{
	public MailController mailController;
	public UILabel mailbodyLabel;
	public GameObject attachment;
	public UILabel attachmentLabel;
	public UIButton collectButton;
	public UILabel collectLabel;
	public GameObject delButton;
	public GameObject mailBoxPanel;
	private int mailID;
	private ClientReward reward;
	private bool collecting;
	void Start()
	{
		turnBlank();
	}
	/// <summary>
	/// Blank state: no attachment, no delete button, and a single space as the body text.
	/// </summary>
	void turnBlank()
	{
		attachment.SetActive(false);
		mailbodyLabel.text = " ";
		delButton.SetActive(false);
	}
	public void setup(int index)
	{
		// Later requests use the server id mid rather than the list index.
		mailID = PlayerProfile.Mail[index].mid;
		if (!PlayerProfile.Mail[index].isRead) {
			PlayerProfile.updateMail(mailID, MailAction.Read, new ZallaDexProfileCallback(OnMailUpdated));
		}
		// Opening a mail resets collecting, so a collect still pending for another mail no longer
		// blocks this one.
		collecting = false;
		StringBuilder sb = new StringBuilder();
		sb.Append(TextLocalization.Language.text("sender")).Append(": ").Append(PlayerProfile.Mail[index].sender).Append('\n');
		sb.Append(TextLocalization.Language.text("subject")).Append(": ").Append(PlayerProfile.Mail[index].subject).Append('\n');
		// Only the first 10 characters of the date are shown. The date string must have at least
		// that many characters, or Substring throws.
		sb.Append(TextLocalization.Language.text("date")).Append(": ").Append(PlayerProfile.Mail[index].date.Substring(0, 10)).Append('\n').Append('\n');
		sb.Append(PlayerProfile.Mail[index].message);
		mailbodyLabel.text = sb.ToString();
		// A negative reward type means the mail has no attachment.
		if (PlayerProfile.Mail[index].reward.rewardType < 0) {
			attachment.SetActive(false);
		} else {
			reward.type = (RewardType)PlayerProfile.Mail[index].reward.rewardType;
			reward.rewardEnum = PlayerProfile.Mail[index].reward.rewardEnum;
			reward.amount = PlayerProfile.Mail[index].reward.amount;
			sb = new StringBuilder();
			sb.Append(TextLocalization.Language.text("attach")).Append(":\n");
			// An item shows the localized item label, a colon, the item name and x with the
			// amount, e.g. x3. A currency shows its name, a space and the amount. Other types show
			// only the heading.
			if (reward.type == RewardType.item) {
				sb.Append(TextLocalization.Language.text("item")).Append(':').Append(TextLocalization.Language.text(((ItemType)reward.rewardEnum).ToString()));
				sb.Append('x').Append(reward.amount);
			} else if (reward.type == RewardType.currency) {
				sb.Append(TextLocalization.Language.text(((InGameCurrency)reward.rewardEnum).ToString())).Append(' ').Append(reward.amount);
			}
			attachmentLabel.text = sb.ToString();
			if (!PlayerProfile.Mail[index].isCollected) {
				collectButton.SetState(UIButtonColor.State.Normal, true);
				collectButton.collider.enabled = true;
				collectLabel.text = TextLocalization.Language.text("collect");
			} else {
				collectButton.SetState(UIButtonColor.State.Disabled, true);
				collectLabel.text = TextLocalization.Language.text("collected");
				collectButton.collider.enabled = false;
			}
			attachment.SetActive(true);
		}
		delButton.SetActive(true);
	}

	public void deleteMail() {
		ConfirmationWindow.Create(TextLocalization.Language.text("confirmDel"), new GenericCallback(OnConfirmDelete));
	}

	void OnConfirmDelete(bool result) {
		if (result) {
			PlayerProfile.updateMail(mailID, MailAction.Delete, new ZallaDexProfileCallback(OnMailUpdated));
			turnBlank();
			// The list is rebuilt at once, without waiting for the delete reply.
			mailController.OnEnable();
		}
	}

	/// <summary>
	/// Replies to read and delete updates are ignored.
	/// </summary>
	void OnMailUpdated(string error, string message) {}

	public void collectReward() {
		if (collecting) {
			return;
		}
		collecting = true;
		// The reply pays the mail that was asked for, even if another mail is open by then.
		ClientReward requested = reward;
		int requestedID = mailID;
		PlayerProfile.updateMail(mailID, MailAction.CollectAttachment, (error, message) => OnRewardCollected(error, requested, requestedID));
	}

	void OnRewardCollected(string error, ClientReward collected, int collectedID) {
		if (error == null) {
			collected.collect();
			// The reward is applied even if another mail is now open, but the button is updated
			// only for the mail that was collected.
			if (collectedID != mailID) {
				return;
			}
			collectButton.SetState(UIButtonColor.State.Disabled, true);
			collectLabel.text = TextLocalization.Language.text("collected");
			collectButton.collider.enabled = false;
		} else if (collectedID == mailID) {
			collecting = false;
		}
	}
}
