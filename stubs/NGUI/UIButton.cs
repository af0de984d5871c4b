// Stands in for NGUI's UIButton: the Inspector click delegates the Player's tap executes.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour {
	public List<EventDelegate> onClick = new List<EventDelegate>();
}
