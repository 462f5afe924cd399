/*
 * A trap tile that plays its sound and fires the child animator's close trigger each time it is
 * walked on.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class WolfTrapLevelBlock : LevelBlock {

    public override void WalkOn()
    {
        GetComponent<AudioSource>().Play();
		GetComponentInChildren<Animator> ().SetTrigger ("CloseWolfTrap");
    }
}
