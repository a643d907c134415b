using UnityEngine;

namespace Teldelix.Combustion.Extensions
{
    /// <summary>
    /// A collection of functions for working with VectorXs
    /// </summary>
    public static class VectorExtensions
    {
        #region Vector2 functions

        /// <summary>
        /// Converts a vector3 to a vector2
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static Vector2 ToVector2(this Vector3 vector)
        {
            // The z component is dropped.
            return new Vector2(vector.x, vector.y);
        }

        /// <summary>
        /// Randomizes the vector values to be between -1 and 1
        /// </summary>
        /// <param name="vector"></param>
        public static void Randomize(this ref Vector2 vector)
        {
            // The vector is passed by reference, so the caller's own vector changes.
            vector.x = (Random.value * 2.0f) - 1.0f;
            vector.y = (Random.value * 2.0f) - 1.0f;
        }

        /// <summary>
        /// Randomizes the vector values to be between -1 and 1
        /// </summary>
        /// <param name="vector"></param>
        public static void Randomize(this ref Vector2 vector, bool normalize)
        {
            // Each component falls in [-1, 1), which comes from Random.value times 2 minus 1.
            vector.x = (Random.value * 2.0f) - 1.0f;
            vector.y = (Random.value * 2.0f) - 1.0f;
            if (normalize)
            {
                // Normalize works on the caller's vector here as well.
                vector.Normalize();
            }
        }

        #endregion
        #region Vector3

        /// <summary>
        /// Converts a vector2 to a vector3
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static Vector3 ToVector3(this Vector2 vector)
        {
            // This uses the two-argument constructor, so z is set to 0.
            return new Vector3(vector.x, vector.y);
        }

        /// <summary>
        /// Randomizes the vector values to be between -1 and 1
        /// </summary>
        /// <param name="vector"></param>
        public static void Randomize(this ref Vector3 vector)
        {
            // Vector3 is passed by reference, so the caller's vector changes.
            vector.x = (Random.value * 2.0f) - 1.0f;
            vector.y = (Random.value * 2.0f) - 1.0f;
            vector.z = (Random.value * 2.0f) - 1.0f;
        }

        /// <summary>
        /// Randomizes the vector values to be between -1 and 1
        /// </summary>
        /// <param name="vector"></param>
        public static void Randomize(this ref Vector3 vector, bool normalize)
        {
            vector.x = (Random.value * 2.0f) - 1.0f;
            vector.y = (Random.value * 2.0f) - 1.0f;
            vector.z = (Random.value * 2.0f) - 1.0f;
            if (normalize)
            {
                vector.Normalize();
            }
        }

        /// <summary>
        /// Converts a 3d vector into a 2D plane aligned unit vector
        /// </summary>
        /// <param name="vector">The vector to modify.</param>
        /// <param name="normalIndex">The value to omit.</param>
        public static void ConvertToRandomPlaneUnitVector(this ref Vector3 vector, int normalIndex)
        {
            // As in Randomize, these assignments change the caller's vector.
            vector.x = (Random.value * 2.0f) - 1.0f;
            vector.y = (Random.value * 2.0f) - 1.0f;
            vector.z = (Random.value * 2.0f) - 1.0f;
            // The Vector3 indexer accepts only 0, 1 and 2 for x, y and z. Any other value throws.
            vector[normalIndex] = 0.0f;
            // Normalize returns a zero vector when the length is very small, so the result may
            // have length 0 instead of 1.
            vector.Normalize();
        }

        #endregion
        #region Vector arrays

        /// <summary>
        /// Converts a Vector3 array to a Vector2 array.
        /// </summary>
        /// <param name="vectors">
        /// A Vector3 array.
        /// </param>
        /// <returns>
        /// An equivalent Vector2 array.
        /// </returns>
        public static Vector2[] ToVector2Array(this Vector3[] vectors)
        {
            // A null array throws. An empty array gives an empty result.
            Vector2[] result = new Vector2[vectors.Length];
            for (int index = 0; index < vectors.Length; index++)
            {
                result[index] = new Vector2(vectors[index].x, vectors[index].y);
            }
            return result;
        }

        /// <summary>
        /// Converts a Vector2 array to a Vector3 array.
        /// </summary>
        /// <param name="vectors">
        /// A Vector2 array to convert to Vector3 array.
        /// </param>
        /// <returns>
        /// An equivalent Vector3 array.
        /// </returns>
        public static Vector3[] ToVector3Array(this Vector2[] vectors)
        {
            Vector3[] result = new Vector3[vectors.Length];
            for (int index = 0; index < vectors.Length; index++)
            {
                // Every element gets z = 0.
                result[index] = new Vector3(vectors[index].x, vectors[index].y, 0.0f);
            }
            return result;
        }

        #endregion
    }
}
