/*
 * When a Player-tagged object touches this pick-up, the player tank's level is raised by one and
 * the pick-up removes itself. Left untouched, it disappears after 14 real-time seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PickUpStar : MonoBehaviour {
    private void OnTriggerEnter(Collider col) {
        if (col.gameObject.tag == "Player") {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            player.GetComponent<PlayerMovment>().LevelUp();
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
