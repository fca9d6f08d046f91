using UnityEngine;

/// <summary>
/// The friend's ink ball gun; the friend switches it off when it drops its stickman.
/// </summary>
public class InkBallShooter : MonoBehaviour {
}
