/*
 * A rainbow falls until its first collision, then freezes in place upright.
 */
using UnityEngine;

public class RainbowScript : MonoBehaviour {
    Rigidbody2D rb;
    void Awake() {
        rb = GetComponent<Rigidbody2D>();
    }

    void Update() {
    }

    private void OnCollisionEnter2D(Collision2D coll) {
        rb.bodyType = RigidbodyType2D.Static;
        transform.eulerAngles = Vector3.zero;
    }
}
