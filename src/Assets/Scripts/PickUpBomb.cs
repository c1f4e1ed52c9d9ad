/*
 * When a Player-tagged object touches this pick-up, the manager destroys all enemy tanks. Left
 * untouched, the pick-up removes itself after 14 real-time seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PickUpBomb : MonoBehaviour {
    private void OnTriggerEnter(Collider col) {
        if (col.gameObject.tag == "Player") {
            GameManager.instance.BombPickedUp();
            Destroy(gameObject);
        }
    }

    void Awake() {
        StartCoroutine(lifeTime());
    }

    private IEnumerator lifeTime() {
        yield return new WaitForSecondsRealtime(14);
        Destroy(gameObject);
    }
}
