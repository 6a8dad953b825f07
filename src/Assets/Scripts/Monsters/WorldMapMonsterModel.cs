using UnityEngine;

public class WorldMapMonsterModel : MonsterModel
{
    private class WorldMapMonsterView : MonsterView
    {
        public WorldMapMonsterView(WorldMapMonsterModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            spriteRenderer.sortingLayerName = "BackgroundDecorations";
        }

        public override void Update()
        {
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.worldMap[0];
            UpdateShadingAndLighting();
        }
    }

    public const float OBJECT_WIDTH = 1f;

    public const float OBJECT_HEIGHT = 1f;

    public WorldMapMonsterModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "world_map";
        this.shadowScale = 0f;
    }

    public override void Damage(Pow pow)
    {
        // No action needed
    }

    public override void Draw()
    {
        this.view = new WorldMapMonsterModel.WorldMapMonsterView(this, this.position.x, this.position.y);
    }

    public override Rect GetHitbox()
    {
        Rect rect = new Rect(this.position.x - OBJECT_WIDTH * 0.5f, this.position.y - OBJECT_HEIGHT * 0.5f, OBJECT_WIDTH, OBJECT_HEIGHT);
        return rect;
    }

    public override void Move(bool blockControls)
    {
        this.FixedUpdateMovement();
    }

    public override void OnDamageChris()
    {
        // No action needed
    }

    public override bool CanHurtChris()
    {
        return false;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override void PlayAnimation(string animationName)
    {
        // No action needed
    }

    public override void Deactivate()
    {
        // No action needed
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.BOUNCY;
    }

    public override bool BlocksSpells()
    {
        return false;
    }
}
