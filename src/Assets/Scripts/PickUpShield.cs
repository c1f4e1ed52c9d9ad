/*
 * When a Player-tagged object touches this pick-up, an Indicator prefab instance is attached as a
 * child of that object and the pick-up removes itself. Left untouched, it disappears after 14
 * real-time seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PickUpShield : MonoBehaviour {
    private void OnTriggerEnter(Collider col) {
        if (col.gameObject.tag == "Player") {
            Instantiate(Resources.Load("Prefabs/Indicator"), col.gameObject.transform);
            Destroy(gameObject);
        }
    }

    private void Awake() {
        StartCoroutine(lifeTime());
    }

    private IEnumerator lifeTime() {
        yield return new WaitForSecondsRealtime(14);
        Destroy(gameObject);
    }
}
