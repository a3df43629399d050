/*
 * Interpolates a height over a triangle: barycentric weights for a point are found from dot
 * products of its edge vectors, then used to blend the y values of the three vertices.
 */
using System;
using UnityEngine;

namespace Prinelix
{
    [Serializable]
    public struct Triangle
    {
        public Vector3 P0;
        public Vector3 P1;
        public Vector3 P2;

        public Triangle(Vector3 p0, Vector3 p1, Vector3 p2)
        {
            P0 = p0;
            P1 = p1;
            P2 = p2;
        }
    }

    public static class Triangulation
    {
        private static Vector3 GetBarycentricCoordsAtPoint(Vector3 point, Triangle triangle)
        {
            Vector3 Vector1 = triangle.P1 - triangle.P0;
            Vector3 Vector2 = triangle.P2 - triangle.P0;
            Vector3 Vector3 = point - triangle.P0;

            float d00 = Vector3.Dot(Vector1, Vector1);
            float d01 = Vector3.Dot(Vector1, Vector2);
            float d11 = Vector3.Dot(Vector2, Vector2);
            float d20 = Vector3.Dot(Vector3, Vector1);
            float d21 = Vector3.Dot(Vector3, Vector2);

            // A degenerate triangle, with collinear or equal vertices, makes this zero, and the
            // weights come out infinite or NaN.
            float denominator = d00 * d11 - d01 * d01;

            float v = (d11 * d20 - d01 * d21) / denominator;
            float w = (d00 * d21 - d01 * d20) / denominator;
            float u = 1f - v - w;

            // The weights belong to the point's orthogonal projection onto the triangle's plane
            // and sum to 1; outside the triangle some of them go negative.
            return new Vector3(u, v, w);
        }

        public static float GetHeightAtPoint(Vector3 point, Triangle triangle)
        {
            Vector3 weights = GetBarycentricCoordsAtPoint(point, triangle);
            // For example, weights (0.5, 0.25, 0.25) with vertex heights 2, 4 and 0 give 1 + 1 + 0
            // = 2.
            return weights.x * triangle.P0.y + weights.y * triangle.P1.y + weights.z * triangle.P2.y;
        }
    }
}
