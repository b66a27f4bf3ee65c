/*
 * Draws the leaderboard screen for a score key and a board type, both remembered in fields. The
 * tab buttons call the single-argument showBoard overloads, which change one value and redraw with
 * the other; OnEnable redraws with both. Each redraw sets the title and the player's score and
 * rank, then builds all rows as one colored text block and resets or positions the scroll panel.
 */
using UnityEngine;
using ElbeTix;
using System.Text;

public class LeaderBoardController : MonoBehaviour {
	public UILabel boardName;
	public UILabel myRank;
	public UILabel myScore;
	public UILabel boardBody;
	public UIPanel scrollView;

	private string scoreKey = "playerLvl";
	private leaderboardType boardType = leaderboardType.me;

	void OnEnable() {
		showBoard(scoreKey, boardType);
	}

	public void showBoard(string key) {
		scoreKey = key;
		showBoard(scoreKey, boardType);
	}

	public void showBoard(leaderboardType type) {
		boardType = type;
		showBoard(scoreKey, boardType);
	}

	public void showBoard(string key, leaderboardType type) {
		boardName.text =  TextLocalization.Language.text(key) + TextLocalization.Language.text("ldrboard");

		int score = PlayerProfile.readMyScore(key);
		// A score of 0 shows as "- -"; playerLvl scores are levels, so 12 shows as "Lv12".
		if (score == 0) {
			myScore.text = "- -";
		} else if (key == "playerLvl") {
			myScore.text = "Lv" + score;
		} else {
			myScore.text = score.ToString();
		}

		int rank = PlayerProfile.readMyRank(key);
		myRank.text = (rank == 0)? "- -" : "No." + rank;

		Ranking[] rankings;
		StringBuilder bodyStr;

		int i = 0;
		int maxNameLen = 9;
		int maxScoreLen = 5;
		StringBuilder sb;

		switch (type) {
		case leaderboardType.me:
		case leaderboardType.friend:
			rankings = (type == leaderboardType.me)? PlayerProfile.readLeaderboard(key) : PlayerProfile.readLeaderboardFriends(key);
			if (rankings == null || rankings.Length == 0) {
				boardBody.text = " ";
				boardBody.height = 40;
				// Adding the clip offset back to the position and zeroing it undoes any scrolling,
				// so an empty board shows from the top.
				scrollView.cachedTransform.localPosition += new Vector3(scrollView.clipOffset.x, scrollView.clipOffset.y, 0);
				scrollView.clipOffset = Vector2.zero;
				return;
			}

			int indexOfMe = 0;
			// The body opens in black; the player's own row is wrapped in a red tag closed by [-].
			bodyStr = new StringBuilder("[000000]");
			for (i = 0; i < rankings.Length; i++) {
				sb = new StringBuilder("No.");
				sb.Append(rankings[i].rank).Append('　').Append(rankings[i].nick).Append('　');
				if (rankings[i].isMe) {
					indexOfMe = i;
					bodyStr.Append("[FF0000]").Append(sb.ToString().PadRight(maxNameLen, '　'));
					bodyStr.Append((rankings[i].score).ToString().PadLeft(maxScoreLen, '　')).Append("[-]").Append('\n');
				} else {
					bodyStr.Append(sb.ToString().PadRight(maxNameLen, '　'));
					bodyStr.Append((rankings[i].score).ToString().PadLeft(maxScoreLen, '　')).Append('\n');
				}
			}
			// Drops the last newline; rankings is non-empty here.
			bodyStr.Remove(bodyStr.Length - 1, 1);

			boardBody.height = 40 * rankings.Length;
			boardBody.text = bodyStr.ToString();
			boardBody.height = boardBody.fontSize * rankings.Length;

			scrollView.cachedTransform.localPosition += new Vector3(scrollView.clipOffset.x, scrollView.clipOffset.y, 0);
			scrollView.clipOffset = Vector2.zero;
			// Past row index 11 the panel scrolls to put the player's row about two rows from the
			// top: fontSize 30 and indexOfMe 14 move it by 30 × 0.9 × 12 = 324. indexOfMe stays 0
			// when no row is flagged isMe.
			if (indexOfMe > 11) {
				scrollView.cachedTransform.localPosition += new Vector3(0, boardBody.fontSize * 0.9f * (indexOfMe - 2), 0);
				scrollView.clipOffset = new Vector2(0, -boardBody.fontSize * 0.9f * (indexOfMe - 2));
			}
			break;

		case leaderboardType.top:
			rankings = PlayerProfile.readLeaderboardTop(key);
			if (rankings == null || rankings.Length == 0) {
				boardBody.text = " ";
				boardBody.height = 40;
				scrollView.cachedTransform.localPosition += new Vector3(scrollView.clipOffset.x, scrollView.clipOffset.y, 0);
				scrollView.clipOffset = Vector2.zero;
				return;
			}
			
			bodyStr = new StringBuilder("[000000]");
			for (i = 0; i < rankings.Length; i++) {
				sb = new StringBuilder("No.");
				sb.Append(rankings[i].rank).Append('　').Append(rankings[i].nick).Append('　');
				bodyStr.Append(sb.ToString().PadRight(maxNameLen, '　'));
				bodyStr.Append((rankings[i].score).ToString().PadLeft(maxScoreLen, '　')).Append('\n');
			}
			bodyStr.Remove(bodyStr.Length - 1, 1);
			
			boardBody.height = 40 * rankings.Length;
			boardBody.text = bodyStr.ToString();
			boardBody.height = boardBody.fontSize * rankings.Length;

			scrollView.cachedTransform.localPosition += new Vector3(scrollView.clipOffset.x, scrollView.clipOffset.y, 0);
			scrollView.clipOffset = Vector2.zero;
			break;

		default:
			boardBody.text = " ";
			boardBody.height = 40;
			scrollView.cachedTransform.localPosition += new Vector3(scrollView.clipOffset.x, scrollView.clipOffset.y, 0);
			scrollView.clipOffset = Vector2.zero;
			break;
		}
	}
}
