/*
 * Controls the player tank: Update fires on the z key, and FixedUpdate moves and turns the tank
 * with the arrow keys. LevelUp, called by the star pick-up, raises level from 0 up to 3. Each step
 * unlocks an upgrade shown in levelTable: faster movement, then a second bullet in flight, then
 * piercing bullets.
 */
using UnityEngine;

public class PlayerMovment : MonoBehaviour {
    private float speed = 0.7f;
    public GameObject bullet;
    public float bulletOffset;
    private GameObject bulletInFly1;
    private GameObject bulletInFly2;
    private int level;

    void Start() {
        GameManager.instance.levelTable.text = "Level: ___";
    }

    void Update() {
        // Below level 2, one bullet may be in flight. From level 2 on, a second is allowed while
        // the first still exists. Slot 1 is always refilled first.
        if ((Input.GetKeyDown("z") && bulletInFly1 == null) ||
            (level >= 2 && Input.GetKeyDown("z") && bulletInFly1 != null && bulletInFly2 == null)) {
            if (bulletInFly1 == null) {
                // The bullet spawns at an offset along -right, and BulletMenager then pushes it
                // further that way.
                bulletInFly1 = Instantiate(bullet, transform.position - transform.right * bulletOffset, transform.rotation);
                bulletInFly1.GetComponent<BulletMenager>().enemy = false;
                if (level == 3) {
                    // At level 3, bullets can also destroy Steel.
                    bulletInFly1.GetComponent<BulletMenager>().pircing = true;
                }
            } else if (level >= 2 && bulletInFly2 == null) {
                bulletInFly2 = Instantiate(bullet, transform.position - transform.right * bulletOffset, transform.rotation);
                bulletInFly2.GetComponent<BulletMenager>().enemy = false;
                if (level == 3) {
                    bulletInFly2.GetComponent<BulletMenager>().pircing = true;
                }
            }
        }
    }

    private void FixedUpdate() {
        // The else-if chain handles one key per step, with priority left, right, up, down. Up
        // moves toward -x and left toward -z.
        if (Input.GetKey("left")) {
            transform.rotation = Quaternion.LookRotation(-Vector3.right, Vector3.left);
            transform.position += new Vector3(0f, 0f, -speed);
        } else if (Input.GetKey("right")) {
            transform.rotation = Quaternion.LookRotation(Vector3.right, Vector3.left);
            transform.position += new Vector3(0f, 0f, speed);
        } else if (Input.GetKey("up")) {
            transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
            transform.position += new Vector3(-speed, 0f, 0f);
        } else if (Input.GetKey("down")) {
            transform.rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
            transform.position += new Vector3(speed, 0f, 0f);
        }
    }

    public void LevelUp() {
        // Calls beyond level 3 change nothing.
        if (level == 0) {
            level++;
            speed = 1f;
            GameManager.instance.levelTable.text = "Level: __*";
        } else if (level == 1) {
            level++;
            GameManager.instance.levelTable.text = "Level: _**";
        } else if (level == 2) {
            level++;
            GameManager.instance.levelTable.text = "Level: ***";
        }
    }
}
