/*
 * Follows the assigned player at a fixed offset each frame and stays idle while none exists.
 */
using UnityEngine;

public class CameraMovment : MonoBehaviour {

    public GameObject player;  
    public Vector3 offset;     

    void Update() {
        if (player) {
            transform.position = player.transform.position + offset;
        }
    }
}
