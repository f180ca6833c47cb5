/*
 * Standalone extension helpers for GameObjects, vectors, rects, arrays and digit handling.
 * numberAsArray sizes its result with numberLength, and the FloatyPair Sum relies on FloatyPair's
 * + operator.
 */
using UnityEngine;
using System.Collections.Generic;
using MyCollections;
using System;

/// <summary>
/// A place to put extension methods for things in unity that dont' already 
/// have extension methods to do what you want.
/// </summary>
public static class MyExtensionMethods {
    /// <summary>
    /// Recurses up through the parents, so "Hand" under "Arm" under root "Body" gives
    /// "Body:Arm:Hand".
    /// </summary>
    public static string getNameChain(this GameObject go) {
        var parent = go.transform.parent;
        return (parent != null ? parent.gameObject.getNameChain() + ":" : string.Empty) + go.name;
    }
    public static Vector3 Sum(this IEnumerable<Vector3> num_) {
        Vector3 result = Vector3.zero;
        foreach (var v in num_) {
            result += v;
        }
        return result;
    }
    public static FloatyPair Sum(this IEnumerable<FloatyPair> num_) {
        FloatyPair result = new FloatyPair(0, 0);
        foreach (var v in num_) {
            result += v;
        }
        return result;
    }
    /// <summary>
    /// Appends the separator after every item and then trims the last one: "a" and "b" with ","
    /// build "a,b," and return "a,b". An empty sequence returns the empty string.
    /// </summary>
    public static string Sum(this IEnumerable<string> num_, string separator_) {
        string final = string.Empty;
        foreach (var v in num_) {
            final += v + separator_;
        }
        if (final != string.Empty) {
            final = final.Substring(0, final.Length - separator_.Length);
        }
        return final;
    }
    public static void setLayerRecursively(this GameObject go_, int layerValue_) {
        // GetComponentsInChildren includes the root itself, so go_ gets the layer too, and inactive
        // objects (a player is given its layer before it is activated).
        foreach (Transform t in go_.GetComponentsInChildren<Transform>(true)) {
            t.gameObject.layer = layerValue_;
        }
    }
    public static T getOrAddComponent<T>(this GameObject obj_) where T : Component {
        T comp = obj_.GetComponent<T>();
        if (comp == null) {
            comp = obj_.AddComponent<T>();
        }
        return comp;
    }
    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so each index from 0 to Length - 1
    /// can be chosen.
    /// </summary>
    public static T getRandomEntry<T>(this T[] array_) where T : class {
        return array_[UnityEngine.Random.Range(0, array_.Length)];
    }
    /// <summary>
    /// Splits a number into decimal digits, most significant first. 407 has length 3: 407/100 gives
    /// 4 and leaves 7, 7/10 gives 0, and 7/1 gives 7, so the result is [4, 0, 7]. Zero gives [0].
    /// </summary>
    public static uint[] numberAsArray(this uint value_) {
        int length = value_.numberLength();
        uint[] arr = new uint[length];
        uint temp = value_;
        for (int i = 0; i < length; i++) {
            arr[i] = temp / (uint)Mathf.Pow(10, (length - i - 1));
            temp -= arr[i] * (uint)Mathf.Pow(10, (length - i - 1));
        }
        return arr;
    }
    /// <summary>
    /// Counts digits by dividing by ten until nothing is left: 0 and 9 both give 1, and 407 gives
    /// 3.
    /// </summary>
    public static int numberLength(this uint value_) {
        int numLength = 1;
        uint tens = value_ / 10;
        while (tens > 0) {
            tens = tens / 10;
            ++numLength;
        }
        return numLength;
    }
    /// <summary>
    /// Collects components only at exactly depth x_: 0 means this object, 1 its direct children, 2
    /// its grandchildren. At the first level of children, those with activeSelf false are skipped
    /// unless includeInactive_ is set.
    /// </summary>
    public static T[] getComponentsInChildrenXLayersDown<T>(this GameObject go_, int x_, bool includeInactive_ = false) where T : UnityEngine.Component {
        List<T> list = new List<T>();
        if (x_ == 0) {
            list.AddRange(go_.GetComponents<T>());
        }
        else {
            for (int i = 0; i < go_.transform.childCount; ++i) {
                var child = go_.transform.GetChild(i).gameObject;
                if (includeInactive_ || child.activeSelf) {
                    list.AddRange(child.getComponentsInChildrenXLayersDown<T>(x_ - 1));
                }
            }
        }
        return list.ToArray();
    }
    public static Vector3 componentDivide(this Vector3 first_, Vector3 second_) {
        // Divides axis by axis; a zero component in second_ follows float rules and gives infinity
        // or NaN on that axis.
        return new Vector3(first_.x / second_.x, first_.y / second_.y, first_.z / second_.z);
    }
    public static Vector3 clampVector(this Vector3 vector_, Vector3 min_, Vector3 max_) {
        return new Vector3(Mathf.Clamp(vector_.x, min_.x, max_.x), Mathf.Clamp(vector_.y, min_.y, max_.y), Mathf.Clamp(vector_.z, min_.z, max_.z));
    }
    public static void drawRect(this Rect rect_, Color color_, float duration_) {
        // Derives the other two corners from min and size, then draws the four edges as debug
        // lines lasting duration_ seconds.
        Vector2 topRight = rect_.min + Vector2.Scale(rect_.size, Vector2.up);
        Vector2 bottomRight = rect_.min + Vector2.Scale(rect_.size, Vector2.right);
        Debug.DrawLine(rect_.min,topRight, color_, duration_);
        Debug.DrawLine(rect_.min, bottomRight, color_, duration_);
        Debug.DrawLine(rect_.max, topRight, color_, duration_);
        Debug.DrawLine(rect_.max, bottomRight, color_, duration_);
    }
    /// <summary>
    /// Scales both corners, so the position moves along with the size: (1,1)-(2,2) scaled by (2,2)
    /// becomes (2,2)-(4,4).
    /// </summary>
    public static Rect Scale(this Rect rect_, Vector2 vec_) {
        Vector2 minPoint = rect_.min;
        Vector2 maxPoint = rect_.max;
        minPoint.Scale(vec_);
        maxPoint.Scale(vec_);
        return Rect.MinMaxRect(minPoint.x, minPoint.y, maxPoint.x, maxPoint.y);
    }
}
