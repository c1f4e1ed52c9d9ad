/*
 * Turns a brick into steel for a while: UpgradeBrick swaps the material and sets the tag to Steel,
 * and after time real-time seconds the brick material and Wall tag come back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BrickToSteelAndBack : MonoBehaviour {
    public Material brick;
    public Material steel;
    public float time = 5f;

    public void UpgradeBrick() {
        gameObject.GetComponent<Renderer>().material = steel;
        gameObject.tag = "Steel";
        StartCoroutine(duration());
    }

    private IEnumerator duration() {
        yield return new WaitForSecondsRealtime(time);
        gameObject.GetComponent<Renderer>().material = brick;
        gameObject.tag = "Wall";
    }
}
