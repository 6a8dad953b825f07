using Galaxy.Api;
using UnityEngine;

public static class GogGalaxyManager
{
  private static bool initialized;

  public static void Initialize()
  {
    if (initialized)
    {
      return;
    }

    try {
        GalaxyInstance.Init();
        initialized = true;
    } catch (GalaxyInstance.Error e) {
        Debug.LogWarning("Galaxy Init failed for reason " + e);
    }
  }

  public static bool IsInitialized()
  {
    return initialized;
  }
}
