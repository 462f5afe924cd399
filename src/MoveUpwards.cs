/*
 * Scrolls its object upward at a speed that grows by SpeedStep every 10 s up to MaxSpeed.
 * LateUpdate eases it toward the followed object's position minus the starting offset. A red
 * overlay's alpha follows a curve of the followed object's screen height.
 */
using UnityEngine;

public class MoveUpwards : MonoBehaviour
{

	public float Speed;
	public Transform ObjectToFollowOnX;
	private Vector3 _objectOffset;
	public float SpeedStep;
	public float MaxSpeed;
	private float _lastUpdateSpeedTime;

	[Header("Overlay")]
	public SpriteRenderer RedOverlay;
	public AnimationCurve OverlayOpacity;
	private Color _overlayColor;

	// Use this for initialization
	void Start()
	{
		_objectOffset = ObjectToFollowOnX.position - transform.position;
		_overlayColor = RedOverlay.color;
	}

	// Update is called once per frame
	void Update()
	{
		transform.Translate(Vector3.up * Time.deltaTime * Speed, Space.World);
		// The limit is checked before the step is added, so Speed 2.9 with step 0.2 and max 3 ends
		// at 3.1.
		if (_lastUpdateSpeedTime + 10 < Time.time)
		{
			_lastUpdateSpeedTime = Time.time;
			if (Speed < MaxSpeed)
				Speed += SpeedStep;
		}
	}

	void LateUpdate()
	{
		var objScreenPos = Camera.main.WorldToScreenPoint(ObjectToFollowOnX.transform.position).y;
		// Integer arithmetic: on a 1080-px screen the threshold is 432. Above it, y also eases up,
		// at a quarter of the x/z rate; below it, only x and z follow.
		if (objScreenPos > 2 * Screen.height / 5)
		{
			transform.position = new Vector3(
												Mathf.Lerp(transform.position.x, (ObjectToFollowOnX.position - _objectOffset).x, Time.deltaTime * 2.2f),
												Mathf.Lerp(transform.position.y, (ObjectToFollowOnX.position - _objectOffset).y, Time.deltaTime * 0.55f),
												Mathf.Lerp(transform.position.z, (ObjectToFollowOnX.position - _objectOffset).z, Time.deltaTime * 2.2f)
												);
		}
		else
		{
			transform.position = new Vector3(Mathf.Lerp(transform.position.x, (ObjectToFollowOnX.position - _objectOffset).x, Time.deltaTime * 2),
											 transform.position.y,
											 Mathf.Lerp(transform.position.z, (ObjectToFollowOnX.position - _objectOffset).z, Time.deltaTime * 2));
		}

		// The curve is sampled from 0 at the bottom of the screen to 1 at the top.
		_overlayColor.a = OverlayOpacity.Evaluate(objScreenPos / Screen.height);
		RedOverlay.color = new Color(_overlayColor.r, _overlayColor.g, _overlayColor.b, _overlayColor.a);
	}
}
