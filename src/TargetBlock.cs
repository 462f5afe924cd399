using UnityEngine;
using System.Collections;

public class TargetBlock : MonoBehaviour {
	void Start()
	{
		StartCoroutine(Animate());
	}

	IEnumerator Animate()
	{
		while(true)
		{
			LeanTween.scaleX(gameObject, transform.localScale.x * .8f, 1f).setEase(LeanTweenType.easeInExpo);
	 		LeanTween.scaleZ(gameObject, transform.localScale.z * .8f, 1f).setEase(LeanTweenType.easeInExpo);
	 
	 		// Scale is read before the shrink runs, so the delayed grow returns to it: 1, then
	 		// 0.8, then 1.
	 		LeanTween.scaleX(gameObject, transform.localScale.x, 1f).setEase(LeanTweenType.easeOutExpo).setDelay(1f);
	 		LeanTween.scaleZ(gameObject, transform.localScale.z, 1f).setEase(LeanTweenType.easeOutExpo).setDelay(1f);

	 		// The next cycle starts while this grow is still running.
	 		yield return new WaitForSeconds(1.7f);
		}
	}
}
