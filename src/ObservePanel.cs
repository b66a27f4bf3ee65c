using UnityEngine;

/// <summary>
/// The panel about one sheep; subject is the sheep last tapped or bought.
/// </summary>
public class ObservePanel : MonoBehaviour {
	public static Sheep subject;
}
