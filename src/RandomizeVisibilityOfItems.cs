/*
 * Hides each listed item independently with a chance of one in the list length, once at start;
 * with four items, each has a 25% chance.
 */
using UnityEngine;

public class RandomizeVisibilityOfItems : MonoBehaviour {
    public Transform[] Items;

	// Use this for initialization
	void Start () {
        if (Items == null)
            return;

        for (int i = 0; i < Items.Length; i++)
        {
            if (Random.Range(0, Items.Length) == 0 && Items[i] != null)
            {
                Items[i].gameObject.SetActive(false);
            }
        }
	}
}
