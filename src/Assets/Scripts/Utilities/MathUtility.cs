/*
 * Float helpers for Euclid's greatest common factor, the least common multiple built on it, and an
 * exponential damping factor.
 */
using UnityEngine;

namespace BraviLor.Scripts.Utilities
{
    public static class MathUtility
    {
        public static float GreatestCommonFactor(float a, float b)
        {
            while (b > 0)
            {
                float rem = b;
                b = a % b;
                a = rem;
            }

            return a;
        }

        public static float LeastCommonMultiple(float a, float b)
        {
            return a / GreatestCommonFactor(a, b) * b;
        }

        /// <summary>
        /// Gives 1 - e^(-speed*elapsed), rising from 0 toward 1 over time; a negative speed gives
        /// 1.
        /// </summary>
        public static float DampenFactor(float speed, float elapsed)
        {
            if (speed < 0.0) 
                return 1;
            return 1 - Mathf.Pow(System.MathF.E, -speed * elapsed);
        }
    }
}
