using UnityEngine;
using System;
using Facebook.Unity;

namespace BradaLix
{
  public static class Utils
  {
    // ----------------------------
    // Detect Samsung Galaxy S8
    // ----------------------------

    public static bool isSamsungGalaxyS8 
    { get { return SystemInfo.deviceModel.ToLower().IndexOf("samsung") >= 0 && Window.height == 740f; } }

    // ----------------------------
    // Files
    // ----------------------------

    public static string persistentDataPath 
    { 
      get
      {
        // Unity's path is only the starting value; it is replaced by the canonical path of the
        // activity's files directory.
        var path = Application.persistentDataPath;

        // The using blocks release the Java references when done.
        using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
          using (var actObject = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
          {
            // Use the filesDir() method of the current activity to get the path to your app internal storage (/data/data/<your.package>/files)
            using (var filesDir = actObject.Call<AndroidJavaObject>("getFilesDir"))
            {
              path = filesDir.Call<string>("getCanonicalPath");
            }
          }
        }

        return path;
      }
    }

    // ----------------------------
    // Text formats
    // ----------------------------

    public static string Format(int value) { return string.Format("{0:#,0}", value); }
    public static string Format(long value) { return string.Format("{0:#,0}", value); }
    /// <summary>
    /// Always two decimals: 1234.5 gives "1,234.50".
    /// </summary>
    public static string Format(float value) { return string.Format("{0:#,0.00}", value); }

    // ----------------------------
    // Vectors
    // ----------------------------

    /// <summary>
    /// Create a new vector with the given z
    /// </summary>
    /// <returns>A new vector</returns>
    /// <param name="position">Vector position</param>
    /// <param name="z">New Z</param>
    public static Vector3 TranslateZ(Vector3 position, float z)
    {
      // Vector3 is a struct, so the caller's vector is unchanged.
      position.z = z;
      return position;
    }

    // ----------------------------
    // UI components
    // ----------------------------
    public static T Instantiate<T>(T prefab, string name, Transform parent = null) where T : Transform
    {
      var value = GameObject.Instantiate(prefab);
      value.name = name;
      // false keeps the prefab's local layout rather than its world position. A null parent leaves
      // the object at the scene root.
      value.SetParent(parent, false);
      return value;
    }
	}
}
