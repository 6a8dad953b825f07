using System.Collections.Generic;
using UnityEngine;

public class DarknessPunchOut : MonoBehaviour
{
  public struct PunchOutCircle
  {
    public Vector2 centre;
    public float radius;

    public PunchOutCircle(Vector2 centre, float radius)
    {
      this.centre = centre;
      this.radius = radius;
    }
  }

  public List<PunchOutCircle> circles = new List<PunchOutCircle>();

  public void AddPunchOutCircle(Vector2 centre, float radius)
  {
    circles.Add(new PunchOutCircle(centre, radius));
  }

  public void ClearPunchOutCircles()
  {
    circles.Clear();
  }

  protected override void OnCloned(Component original)
  {
    circles = new List<PunchOutCircle>(circles);
  }
}
