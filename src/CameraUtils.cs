using UnityEngine;

/// <summary>
/// Camera utils.
/// </summary>
public class CameraUtils
{
    /// <summary>
    /// Calculates the frustum height at a given distance from the camera, projecting a rectangle of height 2x this distance, rotated at the fov angle, onto a right triangle of half-height this distance.
    /// </summary>
    public static float FrustumHeightAtDistance(float distance, float fov)
    {
        // A 60° vertical fov at distance 10 gives 2 × 10 × tan 30°, about 11.55.
        return 2f * distance * Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad); // fov = verticalFOV
    }

    /// <summary>
    /// Calculates the necessary field of view to expect to fit this height at this distance.
    /// </summary>
    public static float FOVForHeightAndDistance(float height, float distance)
    {
        // This inverts the height formula: height 11.55 at distance 10 gives about 60°.
        return 2f * Mathf.Atan(height * .5f / distance) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Calculates the distance from the camera needed to fit a target height at a given field of view.
    /// </summary>
    public static float DistanceForFOVAndHeight(float fov, float height)
    {
        // Solving the same relation for distance: fov 60 and height 11.55 give about 10.
        return height * .5f / Mathf.Tan(fov * .5f * Mathf.Deg2Rad);
    }
}
