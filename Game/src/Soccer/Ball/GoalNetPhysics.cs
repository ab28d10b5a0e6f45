/*
 * Builds a collision mesh of eight triangles for a goal net from its width, height and two depths,
 * then answers ball queries against it. SphereCast moves the ball into the object's space, sweeps
 * it for one timestep against every triangle and reports the earliest touch along with an
 * absorbing impulse. IsOnPositiveSide and FixPenetrationError then take the hit triangle's index
 * to keep the ball on its side of the net. Build fills the list; Awake calls it, and SphereCast
 * calls it if that has not happened.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Soccer.Ball
{
    // The goal's net as a set of triangles (back, sides and roof) the ball's sweep is tested
    // against. The object stands at the middle of the goal line on the ground, its forward axis
    // pointing to the field; the net hangs behind it. Triangle normals point into the goal. The
    // triangles are kept in the object's space, so the object can be placed at any time.
    public class GoalNetPhysics : MonoBehaviour
    {
        /// <summary>
        /// Result of SphereCast, given in world space; triangleIndex stays -1 when nothing was hit
        /// and otherwise indexes the list the other queries use.
        /// </summary>
        public struct Hit
        {
            public Vector3 point;
            public Vector3 normal;
            public Vector3 j;
            public Vector3 relativeVelocity;
            public int triangleIndex;
        }

        struct Triangle
        {
            public Vector3 a, b, c;
            public Vector3 normal;
        }

        public float width = Soccer.goalWidth;
        public float height = Soccer.goalHeight;
        /// <summary>
        /// The net slopes: at the crossbar it reaches depthTop behind the goal line, at the ground
        /// depthBottom.
        /// </summary>
        public float depthTop = 1.0f;
        public float depthBottom = 2.0f;
        // Share of the ball's speed into the net that the net takes away.
        public float absorption = 0.45f;

        /// <summary>
        /// Filled two triangles per quad in order, so indices i and i ^ 1 are the two halves of one
        /// quad; FixPenetrationError depends on this pairing.
        /// </summary>
        readonly List<Triangle> triangles = new List<Triangle>();

        public bool inited { get; private set; }

        void Awake()
        {
            Build();
        }

        /// <summary>
        /// Rebuilds from the current fields, so call it again after changing the sizes; the quads
        /// are back, left side, right side and roof, with no ground or front face.
        /// </summary>
        public void Build()
        {
            triangles.Clear();
            float w = width * 0.5f;
            Vector3 backLowL = Local(-w, 0f, -depthBottom);
            Vector3 backLowR = Local(w, 0f, -depthBottom);
            Vector3 backTopL = Local(-w, height, -depthTop);
            Vector3 backTopR = Local(w, height, -depthTop);
            Vector3 frontLowL = Local(-w, 0f, 0f);
            Vector3 frontLowR = Local(w, 0f, 0f);
            Vector3 frontTopL = Local(-w, height, 0f);
            Vector3 frontTopR = Local(w, height, 0f);
            // A point inside the goal volume, used only to turn each triangle's normal towards the
            // inside.
            Vector3 inside = Local(0f, height * 0.5f, -depthTop * 0.5f);

            AddQuad(backLowL, backLowR, backTopR, backTopL, inside);
            AddQuad(frontLowL, backLowL, backTopL, frontTopL, inside);
            AddQuad(frontLowR, backLowR, backTopR, frontTopR, inside);
            AddQuad(frontTopL, frontTopR, backTopR, backTopL, inside);
            inited = true;
        }

        /// <summary>
        /// Returns the coordinates unchanged, since all corners are already given in the object's
        /// space.
        /// </summary>
        static Vector3 Local(float x, float y, float z)
        {
            return new Vector3(x, y, z);
        }

        void AddQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Vector3 inside)
        {
            AddTriangle(a, b, c, inside);
            AddTriangle(a, c, d, inside);
        }

        void AddTriangle(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
        {
            // The winding of the corners does not matter: the normal is flipped whenever it points
            // away from the inside point.
            Vector3 n = Vector3.Cross(b - a, c - a).normalized;
            if (Vector3.Dot(inside - a, n) < 0f)
                n = -n;
            triangles.Add(new Triangle { a = a, b = b, c = c, normal = n });
        }

        // Sweeps a sphere of the given radius from position along velocity for one timestep and
        // returns the first net triangle it touches.
        public bool SphereCast(Vector3 position, float radius, Vector3 velocity, float timestep, out Hit hit)
        {
            hit = new Hit { triangleIndex = -1 };
            if (!inited)
                Build();

            // The world velocity is kept for the hit report before velocity is converted into
            // local space.
            Vector3 worldVelocity = velocity;
            position = transform.InverseTransformPoint(position);
            velocity = transform.InverseTransformDirection(velocity);
            Vector3 end = position + velocity * timestep;
            float best = float.MaxValue;
            for (int i = 0; i < triangles.Count; ++i)
            {
                Triangle tri = triangles[i];
                // d0 and d1 are signed distances of the start and end from the triangle's plane;
                // side flips both so that the start counts as positive.
                float d0 = Vector3.Dot(position - tri.a, tri.normal);
                float d1 = Vector3.Dot(end - tri.a, tri.normal);
                float side = d0 >= 0f ? 1f : -1f;
                float s0 = d0 * side;
                float s1 = d1 * side;
                // The triangle is skipped when the sweep ends at least a radius from the plane, or
                // when the ball is not getting closer to it.
                if (s1 >= radius || s0 <= s1)
                    continue;

                // t is the share of the step at which the sphere's surface first reaches the
                // plane, and 0 if it starts within radius; e.g. s0 0.5, s1 -0.3, radius 0.11 gives
                // t = 0.39 / 0.8 ≈ 0.49.
                float t = s0 <= radius ? 0f : (s0 - radius) / (s0 - s1);
                Vector3 center = Vector3.Lerp(position, end, t);
                // The centre at that moment is projected onto the plane, and the touch counts only
                // if that point lies in the triangle widened by radius.
                Vector3 onPlane = center - tri.normal * Vector3.Dot(center - tri.a, tri.normal);
                if (!Inside(tri, onPlane, radius))
                    continue;

                // The smallest time into the step wins, so the face reached first along the motion
                // is the one reported.
                float travelled = t * timestep;
                if (travelled < best)
                {
                    best = travelled;
                    // n faces the side the ball came from, which can be either side of the net.
                    Vector3 n = tri.normal * side;
                    float into = Vector3.Dot(velocity, n);
                    hit.point = transform.TransformPoint(onPlane);
                    hit.normal = transform.TransformDirection(n);
                    // into is the speed along n and is negative when the ball moves into the net;
                    // e.g. into -10 with absorption 0.45 gives j = n × -4.5.
                    hit.j = into < 0f ? hit.normal * (into * absorption) : Vector3.zero;
                    hit.relativeVelocity = worldVelocity;
                    hit.triangleIndex = i;
                }
            }
            return hit.triangleIndex >= 0;
        }

        /// <summary>
        /// True when the point lies on the side the normal faces, which is the inside of the goal,
        /// and also for an index out of range.
        /// </summary>
        public bool IsOnPositiveSide(int triangleIndex, Vector3 position)
        {
            if (triangleIndex < 0 || triangleIndex >= triangles.Count)
                return true;
            Triangle tri = triangles[triangleIndex];
            return Vector3.Dot(transform.InverseTransformPoint(position) - tri.a, tri.normal) >= 0f;
        }

        // Puts a ball that went through the net (the triangle's quad) back on the side it came
        // from; returns the corrected position.
        public Vector3 FixPenetrationError(int triangleIndex, Vector3 position, bool positiveSide)
        {
            if (triangleIndex < 0 || triangleIndex >= triangles.Count)
                return position;
            Triangle tri = triangles[triangleIndex];
            Vector3 local = transform.InverseTransformPoint(position);
            float d = Vector3.Dot(local - tri.a, tri.normal);
            // A ball closer than this to the plane on the wrong side of the requested one is
            // placed exactly this far from it on the requested side.
            const float margin = 0.13f;
            Vector3 onPlane = local - tri.normal * d;
            // The correction applies only when the projected point lies over this triangle or its
            // partner i ^ 1 of the same quad, within margin; elsewhere the position is returned
            // unchanged.
            if (!Inside(tri, onPlane, margin) && !Inside(triangles[triangleIndex ^ 1], onPlane, margin))
                return position;
            // E.g. d 0.05 on the positive side moves the ball 0.08 along the normal, so it ends at
            // d 0.13.
            if (positiveSide && d < margin)
                return transform.TransformPoint(local + tri.normal * (margin - d));
            if (!positiveSide && d > -margin)
                return transform.TransformPoint(local - tri.normal * (margin + d));
            return position;
        }

        /// <summary>
        /// Accepts a point whose signed distances to all three edges share one sign within
        /// tolerance, so either winding works; tolerance widens the triangle by roughly that
        /// distance.
        /// </summary>
        static bool Inside(Triangle tri, Vector3 p, float tolerance)
        {
            Vector3 n = tri.normal;
            return EdgeSide(tri.a, tri.b, p, n) >= -tolerance && EdgeSide(tri.b, tri.c, p, n) >= -tolerance && EdgeSide(tri.c, tri.a, p, n) >= -tolerance
                || EdgeSide(tri.a, tri.b, p, n) <= tolerance && EdgeSide(tri.b, tri.c, p, n) <= tolerance && EdgeSide(tri.c, tri.a, p, n) <= tolerance;
        }

        static float EdgeSide(Vector3 a, Vector3 b, Vector3 p, Vector3 n)
        {
            Vector3 edge = b - a;
            float length = edge.magnitude;
            // A degenerate edge yields 0, which passes both sign tests.
            if (length < 1e-6f)
                return 0f;
            // Dividing by the edge length turns the cross product into the point's distance from
            // the edge's line.
            return Vector3.Dot(Vector3.Cross(edge, p - a), n) / length;
        }
    }
}
