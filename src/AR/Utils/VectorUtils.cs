/*
 * Vector helpers. Averages points, replaces single components, and gives Euler angles that point
 * the up axis along a direction.
 */
using System.Linq;
using UnityEngine;
namespace AR.Utils
{
    public static class VectorUtils
    {
        public static Vector3 CenterOfVectors(Vector3 point1, Vector3 point2)
        {
            return CenterOfVectors(new[] {point1, point2});
        }

        public static Vector3 CenterOfVectors(Vector3[] vectors)
        {
            var sum = Vector3.zero;
            // A null or empty array averages to Vector3.zero instead of dividing by zero.
            if (vectors == null || vectors.Length == 0)
            {
                return sum;
            }

            sum = vectors.Aggregate(sum, (current, vec) => current + vec);
            // (0,0,0) and (2,4,0) sum to (2,4,0), and dividing by 2 gives (1,2,0).
            return sum / vectors.Length;
        }

        /// <summary>
        /// Vector3 is a struct, so these helpers return a changed copy and leave the argument
        /// untouched.
        /// </summary>
        public static Vector3 SetX(this Vector3 vector, float x) => new Vector3(x, vector.y, vector.z);
        public static Vector3 SetY(this Vector3 vector, float y) => new Vector3(vector.x, y, vector.z);
        public static Vector3 SetZ(this Vector3 vector, float z) => new Vector3(vector.x, vector.y, z);

        public static Vector3 CalculateAngle(Vector3 from, Vector3 to)
        {
            // Rotation that turns Vector3.up onto the direction from 'from' to 'to', as Euler
            // angles in degrees.
            return Quaternion.FromToRotation(Vector3.up, to - from).eulerAngles;
        }
    }
}
