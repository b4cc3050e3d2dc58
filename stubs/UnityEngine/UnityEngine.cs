// Stand-in for the Unity engine, not the engine itself: only the members that WallClimb calls,
// so the mod builds and runs outside the game.
namespace UnityEngine;

public struct Vector3 {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}

public static class Mathf {
    public static float Abs(float f) => System.Math.Abs(f);
    public static float Max(float a, float b) => a > b ? a : b;
    public static float Sqrt(float f) => (float)System.Math.Sqrt(f);
}

public static class Physics {
    /// <summary>Scene gravity, pointing down at Earth's 9.81 m/s² until something sets it.</summary>
    public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
}
