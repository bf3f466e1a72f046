// Stand-in for NGUI's UIRoot: the root of an NGUI hierarchy, only held as a reference by the game.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
