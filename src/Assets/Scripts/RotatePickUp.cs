using UnityEngine;

public class RotatePickUp : MonoBehaviour {
    public float RotateSpeed = 20f;
    // Update is called once per frame
    private void Update() {
        // Scaled by frame time, so RotateSpeed is degrees per second.
        transform.Rotate(Vector3.up, RotateSpeed * Time.deltaTime);
    }
}
