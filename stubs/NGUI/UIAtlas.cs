// Stands in for NGUI's UIAtlas: only used as a field type.
using UnityEngine;

public class UIAtlas : MonoBehaviour {
}
