/*
 * When a Player-tagged object touches this pick-up, every child of the Surrounding-tagged object
 * is turned to steel for a while, and the pick-up removes itself. Otherwise it expires after 14
 * real-time seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PickUpShovel : MonoBehaviour {
    private void OnTriggerEnter(Collider col) {
        if (col.gameObject.tag == "Player") {
            GameObject surroundings = GameObject.FindGameObjectWithTag("Surrounding");
            int count = surroundings.transform.childCount;
            for (int i = 0; i < count; i++) {
                // Each child must carry BrickToSteelAndBack, since the component is fetched and
                // used directly.
                surroundings.transform.GetChild(i).GetComponent<BrickToSteelAndBack>().UpgradeBrick();
            }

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
