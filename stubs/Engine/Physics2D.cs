// Stand-in for the engine: 2D colliders, the trigger messages between overlapping colliders (one of
// them a trigger, one with a Rigidbody2D), the mouse messages to the topmost collider under the
// pointer, and orthographic cameras.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal Canvas Canvas => GetComponentInParent<Canvas>();

        /// <summary>The collider's outline in world space; null for a shape with no area.</summary>
        internal abstract Vector2[] WorldShape();

        public bool OverlapPoint(Vector2 point)
        {
            var shape = WorldShape();
            return shape != null && Geometry.Contains(shape, point);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2[] WorldShape()
        {
            var s = transform.lossyScale;
            Vector2 c = transform.TransformPoint(offset);
            // The box stays axis-aligned because rotation is ignored, unlike Unity, which turns
            // the box with its transform.
            float hx = Math.Abs(size.x * s.x) / 2, hy = Math.Abs(size.y * s.y) / 2;
            return new[] { new Vector2(c.x - hx, c.y - hy), new Vector2(c.x + hx, c.y - hy), new Vector2(c.x + hx, c.y + hy), new Vector2(c.x - hx, c.y + hy) };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override Vector2[] WorldShape() =>
            points.Length < 3 ? null : points.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray();
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        /// <summary>
        /// Edge colliders have no shape in this stub, so they never send trigger messages; in Unity
        /// an edge collider still triggers against other colliders.
        /// </summary>
        internal override Vector2[] WorldShape() => null;
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Velocity is only stored and Simulate moves nothing, whereas Unity's physics moves the
        /// body by its velocity and gravity.
        /// </summary>
        public Vector2 velocity;
    }

    internal static class Geometry
    {
        /// <summary>Even-odd test, right for any simple polygon; a point on an edge is inside.</summary>
        public static bool Contains(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                if (OnSegment(poly[j], poly[i], p)) return true;
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            }
            return inside;
        }

        static float Cross(Vector2 a, Vector2 b, Vector2 c) => (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);

        static bool OnSegment(Vector2 a, Vector2 b, Vector2 p) =>
            Math.Abs(Cross(a, b, p)) < 1e-5f && p.x >= Math.Min(a.x, b.x) - 1e-5f && p.x <= Math.Max(a.x, b.x) + 1e-5f &&
            p.y >= Math.Min(a.y, b.y) - 1e-5f && p.y <= Math.Max(a.y, b.y) + 1e-5f;

        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
            return (d1 > 0) != (d2 > 0) && (d3 > 0) != (d4 > 0);
        }

        public static bool Overlap(Vector2[] a, Vector2[] b)
        {
            if (a.Any(p => Contains(b, p)) || b.Any(p => Contains(a, p))) return true;
            for (int i = 0; i < a.Length; i++)
                for (int j = 0; j < b.Length; j++)
                    if (SegmentsCross(a[i], a[(i + 1) % a.Length], b[j], b[(j + 1) % b.Length])) return true;
            return false;
        }
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() { _contacts = new HashSet<(Collider2D, Collider2D)>(); }

        internal static IEnumerable<Collider2D> ActiveColliders() =>
            EngineLoop.LiveObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go._components.OfType<Collider2D>()).Where(c => c.enabled && !c._destroyed);

        /// <summary>Sends OnTriggerEnter2D, OnTriggerStay2D and OnTriggerExit2D to both objects of each pair.</summary>
        internal static void Simulate()
        {
            var colliders = ActiveColliders().Select(c => (c, shape: c.WorldShape())).Where(x => x.shape != null).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, sa) = colliders[i];
                    var (b, sb) = colliders[j];
                    // Only two colliders on the same object are skipped here; Unity also ignores a
                    // pair whose colliders share one Rigidbody2D.
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (Geometry.Overlap(sa, sb)) now.Add((a, b));
                }
            foreach (var (a, b) in _contacts.Where(p => !now.Contains(p)).ToList())
                Send(a, b, "OnTriggerExit2D");
            foreach (var pair in now)
                Send(pair.Item1, pair.Item2, _contacts.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            _contacts = now;
        }

        static void Send(Collider2D a, Collider2D b, string message)
        {
            if (a && a.gameObject.IsLive) EngineLoop.SendToObject(a.gameObject, message, b);
            if (b && b.gameObject.IsLive) EngineLoop.SendToObject(b.gameObject, message, a);
        }
    }

    /// <summary>
    /// Each frame the topmost enabled collider under the pointer gets OnMouseEnter, OnMouseOver and
    /// OnMouseExit, and OnMouseDown/OnMouseUp for the left button. Colliders under a Canvas are hit
    /// through that canvas's camera first, then the scene's through Camera.main; the nearest z wins,
    /// and of equal z the one made last.
    /// </summary>
    internal static class MouseEvents
    {
        static Collider2D _over;
        static Collider2D _pressed;

        internal static void Reset() { _over = _pressed = null; }

        internal static Collider2D HitUnderPointer()
        {
            var colliders = ActiveColliders();
            var main = Camera.main;
            return Topmost(colliders.Where(x => x.c.Canvas != null), c => c.Canvas.worldCamera)
                   ?? Topmost(colliders.Where(x => x.c.Canvas == null), c => main);
        }

        static List<(Collider2D c, int order)> ActiveColliders()
        {
            var list = new List<(Collider2D, int)>();
            int order = 0;
            foreach (var c in Physics2D.ActiveColliders()) list.Add((c, order++));
            return list;
        }

        static Collider2D Topmost(IEnumerable<(Collider2D c, int order)> colliders, Func<Collider2D, Camera> camera)
        {
            Collider2D best = null;
            float bestZ = float.MaxValue;
            foreach (var (c, _) in colliders)
            {
                var cam = camera(c);
                if (cam == null) continue;
                var p = cam.ScreenToWorldPoint(Input.mousePosition);
                if (!c.OverlapPoint(p)) continue;
                var z = c.transform.position.z;
                if (z <= bestZ) { best = c; bestZ = z; }
            }
            return best;
        }

        internal static void Process()
        {
            var hit = HitUnderPointer();
            if (_over != hit)
            {
                if (_over && _over.gameObject.IsLive) EngineLoop.SendToObject(_over.gameObject, "OnMouseExit");
                _over = hit;
                if (hit) EngineLoop.SendToObject(hit.gameObject, "OnMouseEnter");
            }
            if (hit) EngineLoop.SendToObject(hit.gameObject, "OnMouseOver");
            if (Input.GetMouseButtonDown(0) && hit)
            {
                _pressed = hit;
                EngineLoop.SendToObject(hit.gameObject, "OnMouseDown");
            }
            if (Input.GetMouseButtonUp(0) && _pressed)
            {
                var pressed = _pressed;
                _pressed = null;
                if (pressed.gameObject.IsLive) EngineLoop.SendToObject(pressed.gameObject, "OnMouseUp");
            }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The conversions below never read this flag, always use orthographic math and ignore the
        /// camera's rotation, unlike Unity with a perspective or turned camera.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;

        /// <summary>The enabled camera of an active object tagged MainCamera.</summary>
        public static Camera main =>
            EngineLoop.LiveObjects().Where(go => go.activeInHierarchy && go.CompareTag("MainCamera"))
                .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(p.x + (position.x / Screen.width * 2 - 1) * HalfWidth,
                p.y + (position.y / Screen.height * 2 - 1) * orthographicSize, p.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(((position.x - p.x) / HalfWidth + 1) / 2, ((position.y - p.y) / orthographicSize + 1) / 2, position.z - p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }
}
