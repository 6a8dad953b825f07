using UnityEngine;

public class DemoReelModel : EndTitleCardModel
{
    public DemoReelModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        type = "demo_reel";
        logoIndex = 2;
    }
}
