/*
 * Base for level hazards. Awake looks up the tagged player and level generator for subclasses, and
 * each subclass overrides Initialize to place itself on a block and report success.
 */
using System;
using UnityEngine;

public class DeadlyThreat : MonoBehaviour
{
	protected LevelGenerator _generator;
	protected MovePlayer _player;

	protected void Awake()
	{
		_player = GameObject.FindGameObjectWithTag("Player").GetComponent<MovePlayer>();
		_generator = GameObject.FindGameObjectWithTag("Generator").GetComponent<LevelGenerator>();
	}

	public virtual bool Initialize(LevelBlock block)
	{
		// Calling Initialize on the base type throws.
		throw new Exception("You must override the Initialize method.");
	}
}
