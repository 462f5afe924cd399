/*
 * A distant marksman threat that aims a laser line at a point gliding between off-path corner
 * blocks near the target block, pausing one second at each corner. Patrol moves that aim point and
 * removes the hunter once the player is more than seven rows past the target row. AimAndShoot
 * raycasts along the facing direction every frame, draws the line to whatever it hits, and kills
 * the player when the player is hit. Initialize must run first to build the waypoints and set up
 * the line renderer.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class DeadlyHunter : DeadlyThreat
{
	private Vector3[] _waypoints;
	private Vector3 _currentTarget;
	private int _nextWpIndex;
	private Vector3 _positionOffset = Vector3.up * 0.25f;
	private LineRenderer _lineRenderer;
	public float Speed;
	private int _targetRowIndex;

	private IEnumerator AimAndShoot()
	{
		while (true)
		{
			Debug.DrawRay(transform.position, transform.forward * 100, Color.yellow);
			RaycastHit hit;
			// The ray has no length limit, so anything along the aim line blocks the shot.
			if (Physics.Raycast(transform.position, transform.forward, out hit))
			{
				if (hit.collider.gameObject == _player.gameObject)
				{
					GetComponent<AudioSource>().Play();
					_player.Die();
					// Stopping all coroutines also halts Patrol, so the aim freezes after the
					// kill.
					StopAllCoroutines();
					yield break;
				}
				else
				{
					_lineRenderer.SetPosition(1, hit.point);
				}
			}
			else
			{
				_lineRenderer.SetPosition(1, _currentTarget);
			}

			yield return null;
		}
	}

	private IEnumerator Patrol()
	{
		while (true)
		{
			if (_waypoints != null && _waypoints.Length > 0)
			{
				if (_player != null && _player.CurrentBlock != null && _player.CurrentBlock.RowIndex > _targetRowIndex + 7)
				{
					Destroy(gameObject);
					yield break;
				}

				_currentTarget = Vector3.MoveTowards(_currentTarget, _waypoints[_nextWpIndex], Speed * Time.deltaTime);

				if (Vector3.Distance(_currentTarget, _waypoints[_nextWpIndex]) < 0.1)
				{
					// The wait sits inside the loop, so the aim point holds still on each corner
					// for a second before the next waypoint is chosen.
					yield return new WaitForSeconds(1);
					_nextWpIndex = (_nextWpIndex + 1) % _waypoints.Length;
				}
				transform.LookAt(_currentTarget);
			}
			yield return null;
		}
	}

	override public bool Initialize(LevelBlock block)
	{
		_targetRowIndex = block.RowIndex;
		LevelBlock[] blocks = _generator.GetBlocksInRadius(block, 2);

		// All four corners start as the centre block, and each one then moves toward one diagonal
		// extreme of the radius-2 neighbourhood. For example, slot 0 takes any off-path block
		// whose row is at least as high and whose column is at most as high.
		var corners = new List<LevelBlock>() { block, block, block, block };
		foreach (LevelBlock b in blocks)
		{
			if (b.IsOnPath) continue;
			if (corners[0] == null || (corners[0].RowIndex <= b.RowIndex && corners[0].ColIndex >= b.ColIndex))
				corners[0] = b;
			if (corners[1] == null || (corners[1].RowIndex >= b.RowIndex && corners[1].ColIndex >= b.ColIndex))
				corners[1] = b;
			if (corners[2] == null || (corners[2].RowIndex <= b.RowIndex && corners[2].ColIndex <= b.ColIndex))
				corners[2] = b;
			if (corners[3] == null || (corners[3].RowIndex >= b.RowIndex && corners[3].ColIndex <= b.ColIndex))
				corners[3] = b;
		}
		// Duplicates collapse first, then one corner is dropped at random and the rest are
		// shuffled with random sort keys. Four distinct corners leave three waypoints; a single
		// distinct corner leaves none.
		corners = corners.Distinct().ToList();
		corners.RemoveAt(Random.Range(0, corners.Count));
		blocks = corners.OrderBy(i => Random.Range(0, 9999)).ToArray();

		// Fewer than two waypoints leaves nothing to sweep between; the hunter removes itself and
		// reports failure.
		if (blocks.Length < 2)
		{
			Destroy(gameObject);
			return false;
		}

		_waypoints = new Vector3[blocks.Length];
		for (int i = 0; i < blocks.Length; i++)
		{
			_waypoints[i] = blocks[i].transform.position + _positionOffset;
		}
		// The hunter sits at a fixed offset of (40, 40, −30) from the block, and the line's start
		// point is set there once.
		transform.position = block.transform.position + new Vector3(40, 40, -30);
		_currentTarget = _waypoints[0];
		transform.LookAt(_currentTarget);
		_lineRenderer = GetComponent<LineRenderer>();
		_lineRenderer.SetVertexCount(2);
		_lineRenderer.SetPosition(0, transform.position);
		_lineRenderer.SetPosition(1, _currentTarget);
		StartCoroutine(Patrol());
		StartCoroutine(AimAndShoot());
		return true;
	}
}
