/*
 * Moves a spawned bullet and decides, from the other object's tag, what the bullet and that object
 * do when they touch.
 */
using UnityEngine;

public class BulletMenager : MonoBehaviour {
    public float scaleBullet;
    public float bulletSpeed = 1000f;
    public bool enemy;

    public bool pircing { get; set; }

    // Start is called before the first frame update
    private void Start() {
        transform.localScale += new Vector3(scaleBullet, scaleBullet, scaleBullet);
        transform.Rotate(0f, 180f, 0f);
        // After the 180-degree turn, right points opposite to the shooter's right, the same way as
        // the shooter's -right spawn offset, so the bullet flies away from the tank.
        GetComponent<Rigidbody>().AddForce(transform.right * bulletSpeed);
    }

    /// <summary>
    /// Order matters here: a piercing bullet destroys Steel before the plain Steel case can stop
    /// it. Enemy bullets pass through Tank objects. Player, Base, Wall and Bullet objects are
    /// destroyed by any bullet. Any other tag leaves the bullet flying.
    /// </summary>
    private void OnTriggerEnter(Collider col) {
        if (col.gameObject.tag == "Border") {
            Destroy(gameObject);
        } else if (col.gameObject.tag == "Wall") {
            Destroy(col.gameObject);
            Destroy(gameObject);
        } else if (col.gameObject.tag == "Tank" && !enemy) {
            Destroy(col.gameObject);
            Destroy(gameObject);
        } else if (col.gameObject.tag == "Player") {
            Destroy(col.gameObject);
            Destroy(gameObject);
        } else if (col.gameObject.tag == "Steel" && pircing) {
            Destroy(col.gameObject);
            Destroy(gameObject);
        } else if (col.gameObject.tag == "Steel") {
            Destroy(gameObject);
        } else if (col.gameObject.tag == "Base") {
            Destroy(col.gameObject);
            Destroy(gameObject);
        } else if (col.gameObject.tag == "Bullet") {
            Destroy(col.gameObject);
            Destroy(gameObject);
        }
    }
}
