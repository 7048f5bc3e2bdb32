using UnityEngine;

/// <summary>
/// Picks the body scale and gravity radius of the next galaxy body. CreateArrays splits the
/// galaxy's min..max ranges into evenly spaced sizes. While steps to the radius decay remain, only
/// the largest sizes are drawn (one more smaller size opens per step), so a run starts with big,
/// easy orbits; once the steps are used up any size can come. Each size stays within the step
/// limit of the previous body's size and inside the galaxy's range, and the gravity radius is
/// capped so the orbit always fits the view's width.
/// </summary>
public class PlanetSizesGenerator
{
    #region Fields

    /// <summary>
    /// How many sizes each range is split into.
    /// </summary>
    private const int SIZES_COUNT = 5;

    /// <summary>
    /// GameSceneConfigManager keeps the new orbit (gravity radius + 0.15, padded by 10%) away from
    /// both screen edges, so its radius must not pass halfViewWidth / 1.1 - 0.15.
    /// </summary>
    private const float VIEW_PADDING = 1.1f;
    private const float ORBIT_CLEARANCE = 0.15f;

    private static float[] _bodyScales = { 0.5f, 0.55f, 0.6f, 0.65f, 0.7f };
    private static float[] _gravityRadiuses = { 2f, 2.15f, 2.3f, 2.45f, 2.6f };

    #endregion

    public static void CreateArrays(float bodyMinScale, float bodyMaxScale, float gravityRadiusMin, float gravityRadiusMax)
    {
        _bodyScales = CreateArray(bodyMinScale, bodyMaxScale);
        _gravityRadiuses = CreateArray(gravityRadiusMin, gravityRadiusMax);
    }

    /// <summary>
    /// stepsToDecay may be negative once the decay is over. A previous size of 0 means there is no
    /// previous body, so no step limit applies.
    /// </summary>
    public void SizesRandom(int stepsToDecay, float maxBodyScaleStep, float maxGravityRadiusStep, float prevBodyScale, float prevGravityRadius, float halfViewWidth, out float bodyScale, out float gravityRadius)
    {
        int minIndex = Mathf.Clamp(stepsToDecay, 0, SIZES_COUNT - 1);
        int index = Random.Range(minIndex, SIZES_COUNT);

        bodyScale = LimitStep(_bodyScales, index, prevBodyScale, maxBodyScaleStep);
        gravityRadius = LimitStep(_gravityRadiuses, index, prevGravityRadius, maxGravityRadiusStep);

        float maxGravityRadius = halfViewWidth / VIEW_PADDING - ORBIT_CLEARANCE;
        if (gravityRadius > maxGravityRadius && maxGravityRadius > 0)
        {
            // The body shrinks with its field, so it keeps its share of the orbit.
            bodyScale *= maxGravityRadius / gravityRadius;
            gravityRadius = maxGravityRadius;
        }
    }

    private static float[] CreateArray(float min, float max)
    {
        float[] sizes = new float[SIZES_COUNT];
        for (int i = 0; i < SIZES_COUNT; i++)
        {
            sizes[i] = Mathf.Lerp(min, max, (float)i / (SIZES_COUNT - 1));
        }
        return sizes;
    }

    /// <summary>
    /// The step limit gives way to the galaxy's range when the previous body came from another
    /// galaxy.
    /// </summary>
    private static float LimitStep(float[] sizes, int index, float prevValue, float maxStep)
    {
        float value = sizes[index];
        if (prevValue > 0)
        {
            value = Mathf.Clamp(value, prevValue - maxStep, prevValue + maxStep);
        }
        return Mathf.Clamp(value, sizes[0], sizes[sizes.Length - 1]);
    }
}
