// Stand-in for the Unity engine's 2D physics (UnityEngine): plain falling and landing, with only
// the members that src/ and example/ call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    /// <summary>
    /// Dynamic bodies fall; a falling body lands on the body below when its centre is over that
    /// body's top face. Kinematic and Static bodies don't move.
    /// </summary>
    public class Rigidbody2D : Component {
        public RigidbodyType2D bodyType;
        public Vector2 velocity;
        public float angularVelocity, angularDrag, gravityScale = 1, mass = 1;
        Rigidbody2D contact;

        Vector3 half => Vector3.Scale(GetComponent<BoxCollider2D>().size, transform.lossyScale) * 0.5f;

        float top => transform.position.y + half.y;

        internal static void Simulate(float deltaTime) {
            List<Rigidbody2D> bodies = PlayerLoop.objects.Where(o => o.inScene && o.activeInHierarchy)
                .Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b).ToList();
            foreach (Rigidbody2D body in bodies.Where(b => b.bodyType == RigidbodyType2D.Dynamic))
                body.Fall(bodies, deltaTime);
        }

        void Fall(List<Rigidbody2D> bodies, float deltaTime) {
            velocity.y -= 9.81f * gravityScale * deltaTime;
            Vector3 position = transform.position;
            float bottom = position.y - half.y, next = bottom + velocity.y * deltaTime;
            Rigidbody2D support = bodies.Where(b => b != this && Math.Abs(position.x - b.transform.position.x) <= b.half.x
                && b.top <= bottom + 0.001f && b.top >= next).OrderBy(b => b.top).LastOrDefault();
            if (support == null) {
                contact = null;
                transform.position = position + (Vector3)velocity * deltaTime;
                return;
            }
            transform.position = new Vector3(position.x, support.top + half.y, position.z);
            velocity = Vector3.zero;
            if (contact == support)
                return;
            contact = support;
            Collide(this);
            Collide(support);
        }

        static void Collide(Rigidbody2D body) {
            foreach (MonoBehaviour behaviour in body.gameObject.components.OfType<MonoBehaviour>().ToList())
                behaviour.Call("OnCollisionEnter2D", new Collision2D());
        }
    }

    /// <summary>
    /// Its size scales with its object.
    /// </summary>
    public class BoxCollider2D : Component {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Collision2D { }

    /// <summary>
    /// Holds friction; it isn't simulated.
    /// </summary>
    public class PhysicsMaterial2D {
        public float friction = 0.4f;
    }
}
