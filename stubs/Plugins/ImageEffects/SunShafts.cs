// Stand-in for Unity Standard Assets' SunShafts image effect: nothing is rendered; the behaviour is only switched on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class SunShafts : MonoBehaviour
    {
    }
}
