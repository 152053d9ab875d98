/*
 * Sets up each stackable shape: a random fully saturated colour shared by its sprite and line
 * renderer, a mass of 1000, no upward motion, and heavy damping on first contact. GameManager
 * reads its speeds to decide when it has settled and switches its body type.
 */
using UnityEngine;

public class ObjectScript : MonoBehaviour {

    public Rigidbody2D rb;
    public LineRenderer lr;
    bool hitSmt;
    public Vector3 hitPos, lastPos;

    private void Awake() {
        rb = GetComponent<Rigidbody2D>();
        lr = GetComponent<LineRenderer>();
        Color chosenColor = Random.ColorHSV(0, 1, 1, 1, 1, 1);
        GetComponent<SpriteRenderer>().material.color = chosenColor;
        lr.material.color = chosenColor;
        lr.enabled = false;
        rb.mass = 1000;
    }

    // Update is called once per frame
    void FixedUpdate() {
        // Clamping upward velocity to zero means bounces can never lift a shape.
        if (rb.velocity.y > 0) {
            rb.velocity = new Vector2(rb.velocity.x, 0);
        }
    }

    /// <summary>
    /// Only the first collision counts: it records hitPos and stops all linear and angular motion.
    /// </summary>
    void OnCollisionEnter2D(Collision2D coll) {
        if (hitSmt) return;
        hitSmt = true;
        hitPos = transform.position;
        rb.angularVelocity = 0;
        rb.angularDrag = 0;
        rb.velocity = Vector3.zero;
    }

    public float getSpeedMagnitude() {
        return rb.velocity.magnitude;
    }

    public float getAngularSpeed() {
        return rb.angularVelocity;
    }

    /// <summary>
    /// Compares hitPos with the current position, both rounded to 0.01 (1.234 becomes 1.23), and
    /// also stores the rounded values back into both fields.
    /// </summary>
    public bool stayedStable() {
        lastPos = transform.position;
        hitPos.x = Mathf.Round(hitPos.x * 100) / 100;
        hitPos.y = Mathf.Round(hitPos.y * 100) / 100;
        lastPos.x = Mathf.Round(lastPos.x * 100) / 100;
        lastPos.y = Mathf.Round(lastPos.y * 100) / 100;

        if (hitPos.x == lastPos.x && hitPos.y == lastPos.y)
            return true;
        return false;
    }

    public void setBodyType(RigidbodyType2D t) {
        rb.bodyType = t;
    }

    public void setLineRenderer(bool active) {
        lr.enabled = active;
    }

}
