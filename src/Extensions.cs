/*
 * Small extension helpers: conversions between Vector2 and Vector3 that keep x and y, rotation
 * about the z axis, eager iteration over sequences, component-wise products, bool and int
 * conversion, and alpha replacement. The iteration helpers run their action at once and return the
 * same sequence, so calls can be chained.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Extensions {
    public static Vector3 ToXYVector3(this Vector2 @this, float zComp = 0f) => new Vector3(@this.x, @this.y, zComp);
    public static Vector3 ToXYVector3(this Vector3 @this, float zComp = 0f) => new Vector3(@this.x, @this.y, zComp);
    public static Vector2 ToVector2(this Vector3 @this) => new Vector2(@this.x, @this.y);
    /// <summary>
    /// Quaternion.Euler(0, 0, degrees) turns around the z axis; for the Vector2 overload the
    /// product is a Vector3 whose z is dropped on return.
    /// </summary>
    public static Vector2 Rotate(this Vector2 v, float degrees) {
        return Quaternion.Euler(0, 0, degrees) * v;
    }
    public static Vector3 Rotate(this Vector3 v, float degrees) {
        return Quaternion.Euler(0, 0, degrees) * v;
    }
    /// <summary>
    /// Returning the source rather than a copy means a lazy sequence is enumerated again by any
    /// later chained call.
    /// </summary>
    public static IEnumerable<T> ForEach<T>(this IEnumerable<T> @this, Action<T> action) {
        foreach (var thing in @this)
            action(thing);
        return @this;
    }
    public static IEnumerable<T> ForEach<T>(this IEnumerable<T> @this, Action<T> action, Action onComplete) {
        foreach (var thing in @this)
            action(thing);

        onComplete();
        return @this;
    }
    /// <summary>
    /// indexMax is inclusive and the whole sequence is still walked: with indexMax 2 and five
    /// items, the action runs on the first three.
    /// </summary>
    public static IEnumerable<T> For<T>(this IEnumerable<T> @this, int indexMax, Action<T> action) {
        int i = 0;
        foreach (var thing in @this) {
            if (i <= indexMax) {
                action(thing);
            }
            i++;
        }
        return @this;
    }
    public static IEnumerable<T> For<T>(this IEnumerable<T> @this, int indexMax, Action<T, int> action) {
        int i = 0;
        foreach (var thing in @this) {
            if (i <= indexMax) {
                action(thing, i);
            }
            i++;
        }
        return @this;
    }
    public static Vector3 ToXVector3(this Vector3 @this) => new Vector3(@this.x, 0f, 0f);
    public static Vector3 ToYVector3(this Vector3 @this) => new Vector3(0f, @this.y, 0f);
    public static Vector3 MultiplyWith(this Vector3 a1, Vector3 a2) => new Vector3(a1.x * a2.x, a1.y * a2.y, a1.z * a2.z);
    public static Vector2 MultiplyWith(this Vector2 a1, Vector2 a2) => new Vector2(a1.x * a2.x, a1.y * a2.y);
    public static int BoolToInt(this bool @this) => @this ? 1 : 0;
    /// <summary>
    /// Only positive values map to true; 0 and negatives give false.
    /// </summary>
    public static bool IntToBool(this int @this) => @this > 0;

    public static Color ChangeAlpha(this Color @this, float alpha) => new Color(@this.r, @this.g, @this.b, Mathf.Clamp01(alpha));
}
