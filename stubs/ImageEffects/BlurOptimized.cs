// Stand-in for Standard Assets' BlurOptimized image effect: nothing is rendered, so it only has its enabled flag.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BlurOptimized : MonoBehaviour { }
}
