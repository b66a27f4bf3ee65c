// The backend client's callbacks and the records PlayerProfile fills and sends.
using UnityEngine;

namespace ElbeTix {
	/// <summary>
	/// Every callback takes an error string first; FarmController treats a non-null error as a
	/// failed call.
	/// </summary>
	public delegate void ZallaDexProfileCallback(string error, string message);
	public delegate void ZallaDexLootCallback(string error, string message, Reward reward);
	public delegate void ZallaDexFbInviteCallback(string error, string[] recipients);
	public delegate void ZallaDexPictureCallback(string error, Texture2D picture);

	/// <summary>
	/// A player's identity and check-in figures.
	/// </summary>
	public struct PlayerInfo {
		public string pid, nick, googleID, fbID;
		public int checkinRow, checkinTotal, checkinReward, nextCheckin, friendCount;
		public bool canCheckin;
	}

	public struct Ranking {
		public int rank, score;
		public string nick;
		public bool isMe;
	}

	public struct Reward {
		public int rewardType, rewardEnum, amount;
		/// <summary>
		/// A reward given with only a type has rewardEnum and amount of 0.
		/// </summary>
		public Reward(int rewardType, int rewardEnum = 0, int amount = 0) {
			this.rewardType = rewardType;
			this.rewardEnum = rewardEnum;
			this.amount = amount;
		}
	}

	public struct Mail {
		public int mid, senderID;
		public string sender, subject, message, date;
		public bool isRead, isCollected;
		public Reward reward;
	}

	public struct QnA {
		public string message;
		public bool isQuery;
	}

	public struct ExtraLevel {
		public string levelID, levelData;
		public float remainingSeconds;
		public int taken;
	}

	public struct Pet {
		public int id, rank, gender, status, level, xp;
		public string type, name;
	}

	/// <summary>
	/// MailAction names the three operations a mail can undergo: reading, deleting and collecting
	/// its attachment.
	/// </summary>
	public enum MailAction {Read, Delete, CollectAttachment};
	public enum PetAction {list, updateType, updateStatus};
	public enum StatsAction {spend, set, earn};

	public struct PetQuery {
		public PetAction action;
		public int petID, status;
		public string type;
		/// <summary>
		/// This constructor leaves type null; it is used for list and status queries.
		/// </summary>
		public PetQuery(PetAction action, int petID = 0, int status = 0) {
			this.action = action;
			this.petID = petID;
			this.status = status;
			type = null;
		}
		/// <summary>
		/// Chains to the first constructor, which leaves status at 0, then sets the type for
		/// updateType queries.
		/// </summary>
		public PetQuery(PetAction action, int petID, string type) : this(action, petID) {
			this.type = type;
		}
	}

	public struct StatsQuery {
		public StatsAction action;
		public string field;
		public int value;
		/// <summary>
		/// One change to a named stat field: spend, set or earn the given value.
		/// </summary>
		public StatsQuery(StatsAction action, string field, int value) {
			this.action = action;
			this.field = field;
			this.value = value;
		}
	}
}
