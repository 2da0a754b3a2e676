using UnityEngine;
using UnityEngine.Events;

namespace BradaLix
{
  public static class Window
  {
    /// <summary>
    /// The empty delegate lets OnResize be invoked without a null check.
    /// </summary>
    public static UnityAction<float, float, float> OnResize = delegate {};
    /// <summary>
    /// -1 never equals a real screen size, so the first Calculate always computes.
    /// </summary>
    public static float physicalWidth = -1;
    public static float physicalHeight = -1;
    public static float width = -1;
    public static float height = -1;
    public static float density = 0;

    public static Vector3 mousePosition 
    {
      get
      {
        Vector3 value = Input.mousePosition;
        // Maps pixels to virtual units: with a physical width of 1080 and a width of 360, x 540
        // becomes 180.
        value.x = value.x * width / physicalWidth;
        value.y = value.y * height / physicalHeight;
        return value;
      }
    }

    public static void Calculate()
    {
      // This must be called every frame to detect if orientation has changed
      if (Screen.width != physicalWidth || Screen.height != physicalHeight)
			{
        // Calculate density
        var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        // Each Java reference is disposed right after its last use.
        unityClass.Dispose();
        var resources = activity.Call<AndroidJavaObject>("getResources");
        activity.Dispose();
        var metrics = resources.Call<AndroidJavaObject>("getDisplayMetrics");
        resources.Dispose();
        density = metrics.Get<float>("density");
        metrics.Dispose();
    
        // Save physical framebuffer
        physicalWidth = Screen.width;
        physicalHeight = Screen.height;

        // Calculate virtual framebuffer
        width = physicalWidth / density;
        height = physicalHeight / density;

        // Update main camera orthographic size to fit height
        Camera.main.orthographicSize = height / 2;

        // Tell dependent scripts that screen has been resized
        OnResize(width, height, density);
      }
    }
  }
}
