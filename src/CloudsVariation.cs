/*
 * Makes a cloud sprite fade and drift on its own. Start records the sprite's starting colour and
 * local position, then runs two endless coroutines: one steps alpha toward random targets every
 * 0.2 s, and the other steps position toward random points near the start every 0.05 s.
 */
using UnityEngine;
using System.Collections;

public class CloudsVariation : MonoBehaviour
{

	private SpriteRenderer _sprite;
	public bool varyAlpha = true;
	public float changeAlphaSpeed;
	private Color _baseColor;
	private float _targetAlpha;
    public bool varyPos = true;
    public float changePositionSpeed;
    private Vector2 _initialPos;
    private Vector2 _targetPos;

	void Start()
	{
		_sprite = GetComponent<SpriteRenderer>();
		_baseColor = _sprite.color;
		_targetAlpha = _baseColor.a;
		StartCoroutine(VaryAlpha());
        _targetPos = _initialPos = transform.localPosition;
		StartCoroutine(VaryPos());
    }

	IEnumerator VaryAlpha()
	{
		while (true)
		{
			if (varyAlpha)
			{
				// A new alpha target is drawn only once the current alpha is within 0.01 of it.
				// MoveTowards moves at most changeAlphaSpeed per tick, so at 0.05 a fade from 0.9
				// to 0.1 takes 16 ticks, about 3.2 s.
				if (Mathf.Abs(_targetAlpha - _sprite.color.a) < 0.01)
				{
					_targetAlpha = Random.Range(0.0f, 0.9f);
				}
				_sprite.color = new Color(_baseColor.r, _baseColor.g, _baseColor.b, Mathf.MoveTowards(_sprite.color.a, _targetAlpha, changeAlphaSpeed));
			}
			yield return new WaitForSeconds(0.2f);
		}
	}

    IEnumerator VaryPos()
    {
        while (true)
        {
			if (varyPos)
			{
				if (Vector2.Distance(transform.localPosition, _targetPos) < 0.1)
				{
					// Targets are drawn around the start position rather than the current one, so
					// the cloud wanders but stays within 2 units of where it began.
					_targetPos = _initialPos + Random.insideUnitCircle * 2;
				}
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(_targetPos.x, _targetPos.y, transform.localPosition.z), changePositionSpeed);
			}
            yield return new WaitForSeconds(0.05f);
        }
    }
}
