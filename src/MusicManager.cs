/*
 * Keeps a music player across scene loads and starts a random clip from Musics whenever nothing is
 * playing, checking every 3 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour
{

	public AudioClip[] Musics;
	private AudioSource _audio;

	// Use this for initialization
	void Start()
	{
		// More than one object with the tag means another manager already exists.
		if (GameObject.FindGameObjectsWithTag("MusicManager").Length > 1)
		{
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
		_audio = GetComponent<AudioSource>();
		StartCoroutine(PlayMusic());
	}

	IEnumerator PlayMusic()
	{
		while (true)
		{
			if (!_audio.isPlaying)
			{
				_audio.clip = Musics[Random.Range(0, Musics.Length)];
				_audio.Play();
			}
			yield return new WaitForSeconds(3);
		}
	}
}
