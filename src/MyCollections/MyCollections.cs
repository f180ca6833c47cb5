/*
 * Closes the generic Pair and Tuple types over fixed type arguments as serializable classes.
 * FloatyPair adds componentwise arithmetic and formatting, and FloatyTuple adds formatting and a
 * copy constructor.
 */
using System;
using UnityEngine;

namespace MyCollections {
    [System.Serializable]
    public class TransformGOPair : Pair<Transform, GameObject> { }
    [Serializable]
    public class PowerupAnimatorPair : Pair<BasePowerupClass.PowerupType, Animator> { }
    [Serializable]
    public class stringRigidbodyConstraintsPair : Pair<string, RigidbodyConstraints> { }
    [Serializable]
    public class FloatStringPair : Pair<float, string> { }
    [Serializable]
    public class FloatyPair : Pair<float, float> {
        public FloatyPair(float first_, float second_) : base(first_, second_) {
            
        }
        public override string ToString () {
 	        return "(" + first + ", " + second + ")";
        }
        /// <summary>
        /// Adds component by component: (1, 2) + (3, 4) gives (4, 6). A new pair is returned and
        /// both operands keep their values.
        /// </summary>
        public static FloatyPair operator + (FloatyPair lhs_, FloatyPair rhs_) {
            return new FloatyPair(lhs_.first + rhs_.first, lhs_.second + rhs_.second);
        }
        /// <summary>
        /// Scales both values by the same factor: (1, 2) * 3 gives (3, 6).
        /// </summary>
        public static FloatyPair operator * (FloatyPair lhs_, float rhs_) {
            return new FloatyPair(lhs_.first * rhs_, lhs_.second * rhs_);
        }
    }
    [System.Serializable]
    public class FloatyTuple : Tuple<float, float, float> {
        public FloatyTuple (float first_, float second_, float third_) : base(first_, second_, third_) {}
        /// <summary>
        /// Builds a new tuple holding the same three values as original_.
        /// </summary>
        public FloatyTuple (FloatyTuple original_) : base(original_.first, original_.second, original_.third) {}
        public override string ToString () {
            return "(" + first + ", " + second + ", " + third + ")";
        }
    }
}
