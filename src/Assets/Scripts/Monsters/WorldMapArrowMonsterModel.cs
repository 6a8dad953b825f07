using UnityEngine;

public class WorldMapArrowMonsterModel : WorldMapMonsterModel
{
    private class WorldMapArrowMonsterView : MonsterView
    {
        public WorldMapArrowMonsterView(WorldMapArrowMonsterModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[27];
            UpdateShadingAndLighting();
        }
    }

    public const float ARROW_WIDTH = 1f;

    public const float ARROW_HEIGHT = 1f;

    public bool isStatic;

    public float hoverFrame;

    public float hoverYAdjust;

    public WorldMapArrowMonsterModel(LevelModel level, float startX, float startY, bool isStatic) : base(level, startX, startY)
    {
        this.type = "world_map_arrow";
        this.infront = true;
        this.isStatic = isStatic;
        if (isStatic)
        {
            this.tag = "static";
        }
    }

    public override void Draw()
    {
        this.view = new WorldMapArrowMonsterModel.WorldMapArrowMonsterView(this, this.position.x, this.position.y);
    }

    public override Rect GetHitbox()
    {
        Rect rect = new Rect(this.position.x - ARROW_WIDTH * 0.5f, this.position.y - ARROW_HEIGHT * 0.5f, ARROW_WIDTH, ARROW_HEIGHT);
        return rect;
    }

    public override void Move(bool blockControls)
    {
        if (!isStatic)
        {
            hoverFrame += Time.deltaTime;
            if (hoverFrame > 1f)
            {
                hoverFrame -= 1f;
            }
            hoverYAdjust = Mathf.Sin(hoverFrame * 2f * Mathf.PI) / 48f;
            position.y += hoverYAdjust;
        }
        this.FixedUpdateMovement();
    }
}
