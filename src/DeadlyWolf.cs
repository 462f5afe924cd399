/*
 * A ground threat that hops around four contiguous blocks supplied by the generator. While it
 * rests on a block, that block is Deadly. Update kills the player on close contact, and the patrol
 * destroys the wolf when any of its blocks has been destroyed.
 */
using UnityEngine;
using System;
using System.Collections;

public class DeadlyWolf : DeadlyThreat
{
	private LevelBlock[] _patrolBlocks;
	private int _nextBlock;
	private Vector3 _positionOffset = Vector3.up * 0.2f;
	private Animator _animator;

	private bool SetPatrolBlocks(LevelBlock block)
	{
		LevelBlock[] blocks = _generator.Get4ContiguousBlocksAround(block);
		// Without a ring of four blocks, Initialize destroys the wolf and returns false.
		if (blocks == null) return false;
		_patrolBlocks = blocks;
		return true;
	}

	public override bool Initialize(LevelBlock block)
	{
		if (SetPatrolBlocks(block))
		{
			_nextBlock = UnityEngine.Random.Range(0, _patrolBlocks.Length);
			transform.position = _patrolBlocks[_nextBlock].transform.position + _positionOffset;
			// The wolf appears on a random block of the ring and first walks to the block after
			// it.
			_nextBlock = (_nextBlock + 1) % _patrolBlocks.Length;
			_animator = GetComponent<Animator>();
			StartCoroutine(Patrol());
			return true;
		}
		else
		{
			Destroy(gameObject);
			return false;
		}
	}

	private void Update()
	{
		// A squared distance under 0.2 means about 0.45 units apart. The _isDead check keeps this
		// from calling Die and playing the sound on every frame.
		if (Vector3.SqrMagnitude(transform.position - _player.transform.position) < 0.2f
            && !_player._isDead)
		{
			GetComponent<AudioSource>().Play();
			_player.Die();
			Destroy(gameObject, 2);
		}
	}

	private IEnumerator Patrol()
	{
		while (true)
		{
			foreach (LevelBlock block in _patrolBlocks)
			{
				// Destroyed Unity objects compare equal to null, so this catches blocks the
				// generator has removed.
				if (block == null)
				{
					Destroy(gameObject);
					yield break;
				}
			}

			Vector3 targetPos = _patrolBlocks[_nextBlock].transform.position + _positionOffset;
			// The wolf walks at a fixed 2 units per second.
			while ((transform.position - targetPos).sqrMagnitude > 0.01)
			{
				transform.position = Vector3.MoveTowards(transform.position, targetPos, 2 * Time.deltaTime);
				yield return null;
			}
			transform.position = targetPos;
			// The block the wolf stands on turns deadly for the one-second stop and goes back to
			// walkable when it leaves, or removes itself.
			_patrolBlocks[_nextBlock].BlockType = BlockType.Deadly;

			yield return new WaitForSeconds(1);

			foreach (LevelBlock block in _patrolBlocks)
			{
				if (block == null)
				{
					_patrolBlocks[_nextBlock].BlockType = BlockType.Walkable;
					Destroy(gameObject);
					yield break;
				}
			}

			// The look target is flattened to the wolf's own height so it turns without tilting.
			Vector3 lookAtPos = _patrolBlocks[(_nextBlock + 1) % _patrolBlocks.Length].transform.position;
			lookAtPos.y = transform.position.y;
			transform.LookAt(lookAtPos);
			_animator.SetTrigger("Jump");
			_patrolBlocks[_nextBlock].BlockType = BlockType.Walkable;
			_nextBlock = (_nextBlock + 1) % _patrolBlocks.Length;
		}
	}
}
