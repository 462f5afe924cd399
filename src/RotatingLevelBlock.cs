/*
 * A tile that flips back and forth forever, switching between walkable and deadly. The coroutine
 * sets a new target rotation every two seconds and swaps the type shortly after, while Update
 * eases toward the target each frame.
 */
using System.Collections;
using UnityEngine;

public class RotatingLevelBlock : LevelBlock {
    public float smooth;

    Quaternion _targetRotation;
    float _direction = 1;

	// Use this for initialization
	void Start () {
        StartCoroutine(Rotate());
	}

    IEnumerator Rotate()
    {
        // A random start delay of up to one second keeps neighbouring rotating tiles out of step.
        yield return new WaitForSeconds(Random.Range(0f, 1f));
        while (true)
        {
            GetComponent<AudioSource>().Play();
            // _direction alternates sign so each cycle turns the tile the opposite way.
            _targetRotation = Quaternion.FromToRotation(transform.forward, -transform.forward * _direction);
            _direction *= -1;

            if (BlockType == BlockType.Walkable)
            {
                yield return new WaitForSeconds(0.4f);
                BlockType = BlockType.Deadly;
                yield return new WaitForSeconds(1.6f);
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
                BlockType = BlockType.Walkable;
                yield return new WaitForSeconds(1.5f);
            }
        }
    }

    void Update()
    {
        // A larger smooth closes more of the remaining angle each frame.
        transform.rotation = Quaternion.Slerp(transform.rotation, _targetRotation, smooth * Time.deltaTime);
    }
}
