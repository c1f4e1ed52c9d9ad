/*
 * Drives an enemy tank without input. Each frame it restarts a direction-change timer and a firing
 * timer whenever the previous run has finished, and each physics step moves the tank by the
 * current movment vector. freezeTime sets a flag for five seconds that stops both the timer
 * restarts and the movement. When the tank is destroyed, it lowers both of the manager's enemy
 * counters and refreshes the score label.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class EnemyNormalMovment : MonoBehaviour {
    /// <summary>
    /// It starts heading toward +x at 0.5 per step, which matches the initial direction 2.
    /// </summary>
    private Vector3 movment = new Vector3(0.5f, 0f, 0f);
    public GameObject bullet;
    public float bulletOffset;
    private GameObject bulletInFly;
    private int direction = 2;

    private bool canShoot = true;
    private bool changeDirection = true;

    private bool freeze;

    private void Update() {
        if (!freeze) {
            // Each coroutine clears its flag before its first yield, so only one copy of each runs
            // at a time.
            if (canShoot) {
                StartCoroutine(bulletDelay());
            }

            if (changeDirection) {
                StartCoroutine(movmentDelay());
            }
        }
    }

    private void FixedUpdate() {
        if (!freeze) {
            transform.position += movment;
        }
    }

    private void OnDestroy() {
        // This fires for every destruction, including bomb and level clean-up, so each destroyed
        // tank counts against the level quota.
        GameManager.instance.enemyCount--;
        GameManager.instance.currentEnemyCount--;
        GameManager.instance.scoreTable.text = GameManager.instance.enemyCount.ToString();
    }

    private IEnumerator movmentDelay() {
        changeDirection = false;

        int newDirection;
        do {
            // Random.Range with ints excludes the upper bound, so this yields 0 to 3. It rerolls
            // until the value differs from the current heading.
            newDirection = Random.Range(0, 4);
        }

        while (direction == newDirection);

        // Cases 0 and 2 move along -x and +x, and cases 1 and 3 move along +z and -z, each at 0.7
        // per physics step.
        switch (newDirection) {
            case 0:
                transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
                movment = new Vector3(-0.7f, 0f, 0f);
                direction = 0;
                break;
            case 1:

                transform.rotation = Quaternion.LookRotation(Vector3.right, Vector3.left);
                movment = new Vector3(0f, 0f, 0.7f);
                direction = 1;
                break;
            case 2:
                transform.rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
                movment = new Vector3(0.7f, 0f, 0f);
                direction = 2;
                break;
            case 3:
                transform.rotation = Quaternion.LookRotation(-Vector3.right, Vector3.left);
                movment = new Vector3(0f, 0f, -0.7f);
                direction = 3;
                break;
        }

        // Keeps the new heading for 1 or 2 real-time seconds.
        yield return new WaitForSecondsRealtime(Random.Range(1, 3));

        changeDirection = true;
    }

    private IEnumerator bulletDelay() {
        canShoot = false;

        // Only one bullet per tank is in flight at a time. The reference reads as null once the
        // bullet is destroyed, which allows the next shot.
        if (bulletInFly == null) {
            bulletInFly = Instantiate(bullet, transform.position - transform.right * bulletOffset, transform.rotation);
            bulletInFly.GetComponent<BulletMenager>().enemy = true;
        }

        // The next firing check comes after 0, 1 or 2 real-time seconds.
        yield return new WaitForSecondsRealtime(Random.Range(0, 3));

        canShoot = true;
    }

    public IEnumerator freezeTime() {
        freeze = true;

        yield return new WaitForSecondsRealtime(5);

        freeze = false;
    }
}
