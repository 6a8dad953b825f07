using UnityEngine;

public class WorldMapPinMonsterModel : WorldMapMonsterModel
{
    private class WorldMapPinMonsterView : MonsterView
    {
        public float bounceFrame = 0;

        public WorldMapPinMonsterView(WorldMapPinMonsterModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            float frameFactor = Time.deltaTime / Time.fixedDeltaTime;
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.worldMap[1];
            bounceFrame += frameFactor;
            if (bounceFrame > 50f)
            {
                bounceFrame -= 50f;
            }
            float scale = Mathf.SmoothStep(1f, 1.2f, (bounceFrame >= 25f) ? (1f - (bounceFrame - 25f) / 25f) : (bounceFrame / 25f));
            monsterPrefab.transform.localScale = new Vector3(scale, scale, 1f);
            UpdateShadingAndLighting();
        }
    }

    public const float PIN_WIDTH = 0.5f;

    public const float PIN_HEIGHT = 0.5f;

    public WorldMapPinMonsterModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.type = "world_map_pin";
        this.infront = true;
    }

    public override void Draw()
    {
        this.view = new WorldMapPinMonsterModel.WorldMapPinMonsterView(this, this.position.x, this.position.y);
    }

    public override Rect GetHitbox()
    {
        Rect rect = new Rect(this.position.x - PIN_WIDTH * 0.5f, this.position.y - PIN_HEIGHT * 0.5f, PIN_WIDTH, PIN_HEIGHT);
        return rect;
    }
}
