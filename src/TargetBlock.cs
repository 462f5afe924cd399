using UnityEngine;
using System.Collections;

public class TargetBlock : MonoBehaviour {
	void Start()
	{
		StartCoroutine(Animate());
	}

	IEnumerator Animate()
	{
		Vector3 scale = transform.localScale;
		while(true)
		{
			LeanTween.scaleX(gameObject, scale.x * .8f, 1f).setEase(LeanTweenType.easeInExpo);
	 		LeanTween.scaleZ(gameObject, scale.z * .8f, 1f).setEase(LeanTweenType.easeInExpo);
	 
	 		// Scale is read once before the first shrink, so each delayed grow returns to it: 1, then
	 		// 0.8, then 1.
	 		LeanTween.scaleX(gameObject, scale.x, 1f).setEase(LeanTweenType.easeOutExpo).setDelay(1f);
	 		LeanTween.scaleZ(gameObject, scale.z, 1f).setEase(LeanTweenType.easeOutExpo).setDelay(1f);

	 		// The next cycle starts once this grow is done.
	 		yield return new WaitForSeconds(2f);
		}
	}
}
