/*
 * An airborne threat that shuttles between the first and last block of one row, 5 units above
 * them. Initialize places it at a random end and starts Fly and a shadow-pulsing coroutine. Fly
 * raycasts downward every frame and hands over to KillPlayer when the ray hits the player. It
 * hands over to Disappear once the player is more than one row past the target row. Both endings
 * schedule the object's destruction 5 seconds later.
 */
using UnityEngine;
using System.Collections;

public class DeadlyBird : DeadlyThreat
{
	private Vector3[] _waypoints;
	private int _nextWpIndex;
	public float Speed;
	private int _targetRowIndex;
	private Projector _projector;
	private bool _disappeared;

	private IEnumerator Fly()
	{
		while (true)
		{
			if (_waypoints != null && _waypoints.Length > 0 && !_disappeared)
			{
				// With target row 10, the bird leaves once the player stands on row 12 or higher.
				if (_player != null && _player.CurrentBlock != null && _player.CurrentBlock.RowIndex > _targetRowIndex + 1)
				{
					StartCoroutine(Disappear());
					yield break;
				}

				transform.position = Vector3.MoveTowards(transform.position, _waypoints[_nextWpIndex], Speed * Time.deltaTime);

				// Reaching within 0.1 of a waypoint flips the index between 0 and 1 and turns the
				// bird toward the other end.
				if (Vector3.Distance(transform.position, _waypoints[_nextWpIndex]) < 0.1)
				{
					_nextWpIndex = (_nextWpIndex + 1) % _waypoints.Length;
					transform.LookAt(_waypoints[_nextWpIndex]);
				}

				Debug.DrawRay(transform.position, Vector3.down * 10, Color.yellow);
				RaycastHit hit;
				// The ray reaches 20 units down from a flight height of 5 above the blocks, so it
				// covers the row beneath.
				if (Physics.Raycast(transform.position, Vector3.down, out hit, 20)
				    && hit.collider.gameObject == _player.gameObject)
				{
					StartCoroutine(KillPlayer());
					yield break;
				}
			}
			yield return null;
		}
	}

	public IEnumerator KillPlayer()
	{
		GetComponentInChildren<Animator>().SetTrigger("Grab");
		GetComponent<AudioSource>().Play();
		Destroy(gameObject, 5);

		Vector3 targetPos = _player.transform.position;
		// The dive runs at ten times patrol speed toward where the player stood when spotted; it
		// does not track later movement.
		float speedMultiplier = 10;

		while (true)
		{
			transform.position = Vector3.MoveTowards(transform.position, targetPos, Speed * speedMultiplier * Time.deltaTime);

			if (Vector3.Distance(transform.position, targetPos) < 0.2f)
			{
				_player.Die();
				speedMultiplier = 5;
				GetComponentInChildren<Animator>().ResetTrigger("Grab");
				GetComponentInChildren<Animator>().SetTrigger("Fly");

				// After the grab, the bird heads left and back at five times patrol speed until
				// the Destroy scheduled above removes it.
				while (true)
				{
					targetPos = transform.position + (Vector3.left + Vector3.back) * 10;
					transform.LookAt(targetPos);
					transform.position = Vector3.MoveTowards(transform.position, targetPos, Speed * speedMultiplier * Time.deltaTime);
					yield return null;
				}
			}
			yield return null;
		}
	}

	public IEnumerator Disappear()
	{
		_disappeared = true;
		Destroy(gameObject, 5);

		while (true)
		{
			// The target is recomputed 10 units behind each frame, so the bird keeps flying along
			// −z until destroyed.
			Vector3 targetPos = transform.position + Vector3.back * 10;
			transform.LookAt(targetPos);
			transform.position = Vector3.MoveTowards(transform.position, targetPos, Speed * Time.deltaTime);
			yield return null;
		}
	}

	public override bool Initialize(LevelBlock block)
	{
		_targetRowIndex = block.RowIndex;
		_waypoints = new Vector3[2];
		LevelBlock waypoint1 = _generator.GetFirstBlockAtRow(_targetRowIndex);
		LevelBlock waypoint2 = _generator.GetLastBlockAtRow(_targetRowIndex);
		// A row whose end blocks are fewer than 3 columns apart is rejected: the bird destroys
		// itself and Initialize returns false.
		if (Mathf.Abs(waypoint1.ColIndex - waypoint2.ColIndex) < 3)
		{
			Destroy(gameObject);
			return false;
		}
		_waypoints[0] = waypoint1.transform.position + new Vector3(0, 5, 0);
		_waypoints[1] = waypoint2.transform.position + new Vector3(0, 5, 0);
		// The bird starts on waypoint 0 or 1 at random and heads for the other one.
		_nextWpIndex = Random.Range(0, 2);
		transform.position = _waypoints[_nextWpIndex];
		_nextWpIndex = (_nextWpIndex + 1) % _waypoints.Length;
		StartCoroutine(Fly());
		StartCoroutine(AnimateShadow());
		return true;
	}

	private IEnumerator AnimateShadow()
	{
		_projector = GetComponentInChildren<Projector>();
		var shrinks = true;
		while (true)
		{
			if (shrinks)
				_projector.aspectRatio -= 0.1f;
			else
				_projector.aspectRatio += 0.1f;
			// The shadow's aspect ratio swings between about 1 and 2 in steps of 0.1, one step
			// every 0.07 s.
			if (_projector.aspectRatio > 2) shrinks = true;
			if (_projector.aspectRatio < 1) shrinks = false;
			yield return new WaitForSeconds(0.07f);
		}
	}
}
