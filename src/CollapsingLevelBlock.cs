/*
 * A walkable tile that collapses after it is first stepped on. It shakes with dust and sound for
 * one second, then turns deadly and sinks for two more seconds. WalkOn starts the collapse
 * coroutine, and the recorded start time keeps it from starting twice.
 */
using System.Collections;
using UnityEngine;

public class CollapsingLevelBlock : LevelBlock {
    MovePlayer _player;
    float _beginShakeTime = 0f;
    Vector3 _startPos;
    public ParticleSystem dustPrefab;

	// Use this for initialization
    void Start()
    {
        BlockType = BlockType.Walkable;
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<MovePlayer>();
    }

    IEnumerator BeginCollapse()
    {
        _beginShakeTime = Time.time;
        _startPos = transform.position;
        var dust = Instantiate(dustPrefab, transform.position, Quaternion.identity);
        GetComponent<AudioSource>().Play();
        dust.transform.parent = transform;
        while (_beginShakeTime + 1f > Time.time)
        {
            transform.position = _startPos + Random.insideUnitSphere * 0.05f;
            yield return new WaitForSeconds(0.1f);
        }
        BlockType = BlockType.Deadly;
        while (_beginShakeTime + 3f > Time.time)
        {
            transform.Translate(Vector3.down * 0.15f);
            yield return new WaitForSeconds(0.01f);
        }
    }

    public override void WalkOn()
    {
        // _beginShakeTime stays 0 until the coroutine sets it, so later steps never restart the
        // collapse.
        if (_beginShakeTime == 0)
            StartCoroutine(BeginCollapse());
    }
}
