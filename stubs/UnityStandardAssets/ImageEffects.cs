// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects.Blur):
// a plain component that is only switched on and off; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Blur : MonoBehaviour { }
}
