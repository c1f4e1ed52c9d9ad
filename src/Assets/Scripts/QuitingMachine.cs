/*
 * Closes the application whenever Escape is pressed.
 */
using UnityEngine;

public class QuitingMachine : MonoBehaviour {
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
    }
}
