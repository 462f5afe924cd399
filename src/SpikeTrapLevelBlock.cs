/*
 * A trap tile whose spikes lower by spikeHeightVariation and stay walkable for one second, then
 * rise with a sound and stay deadly for a second before the cycle repeats. Its type starts deadly
 * and follows the spike position, and the spikes move at spikeMoveSpeed units per second.
 */
using System.Collections;
using UnityEngine;

public class SpikeTrapLevelBlock : LevelBlock {
    public Transform Spikes;
    public float spikeMoveSpeed;
    public float spikeHeightVariation = 0.3f;

    float _startSpikeHeight;


	void Start () {
        BlockType = BlockType.Deadly;
        // This starting height is the top the spikes rise back to.
        _startSpikeHeight = Spikes.position.y;

        StartCoroutine(Execute());
	}

    IEnumerator Execute()
    {
        while (true)
        {
            while (Spikes.position.y > _startSpikeHeight - spikeHeightVariation)
            {
                Spikes.Translate(Vector3.down * spikeMoveSpeed * Time.deltaTime);
                yield return null;
            }
            BlockType = BlockType.Walkable;
            yield return new WaitForSeconds(1f);
            BlockType = BlockType.Deadly;
            GetComponent<AudioSource>().Play();

            while (Spikes.position.y < _startSpikeHeight)
            {
                Spikes.Translate(Vector3.up * spikeMoveSpeed * Time.deltaTime);
                yield return null;
            }

            yield return new WaitForSeconds(1f);
        }
    }
}
