/*
 * When a Player-tagged object touches this pick-up, it adds one life, refreshes the life label and
 * removes itself. Left untouched, it disappears after 14 real-time seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PickUpTank : MonoBehaviour {
    private void OnTriggerEnter(Collider col) {
        if (col.gameObject.tag == "Player") {
            GameManager.instance.life++;
            GameManager.instance.lifeTable.text = GameManager.instance.life.ToString();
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
