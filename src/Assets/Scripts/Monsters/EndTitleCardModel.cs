using UnityEngine;

public class EndTitleCardModel : MonsterModel
{
    public const float CARD_WIDTH = 0.2f;
    public const float CARD_HEIGHT = 0.2f;
    public const float FADE_IN_FRAMES = 60f;

    protected int logoIndex = 1;

    public EndTitleCardModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        dead = false;
        type = "end_title_card";
        shadowScale = 0;
        infront = true;
        shade = false;
    }

    public override void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        view = new EndTitleCardView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        if (!level.gm.LEVEL_BUILDER_MODE)
            return new Rect(-50, 0, 0, 0);
        Rect rect = new Rect(position.x - CARD_WIDTH, position.y, CARD_WIDTH, CARD_HEIGHT);
        return rect;
    }

    public override void Move(bool blockControls)
    {
        Rect cameraRect = level.gm.GetCameraRect();
        position.x = cameraRect.center.x;
        position.y = cameraRect.center.y;
        velocity = new Vector2(0, 0);
    }

    public override void OnDamageChris()
    {
    }

    public override bool CanHurtChris()
    {
        return false;
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public override bool IsActive()
    {
        return true;
    }

    public override void Deactivate()
    {
    }

    public override Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.BLUNT;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override bool BlocksSpells()
    {
        return false;
    }

    class EndTitleCardView : MonsterView
    {
        Component logoPrefab;
        SpriteRenderer logoRenderer;
        float fadeInFrame;

        public EndTitleCardView(EndTitleCardModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            logoPrefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.decalPrefab, new Vector3(startX, startY), Quaternion.identity);
            logoRenderer = logoPrefab.GetComponent<SpriteRenderer>();
            logoRenderer.sprite = monsterModel.level.gm.spriteManager.titleScreen[monsterModel.logoIndex];

            spriteRenderer.sortingLayerName = "ForegroundAtmosphere";
            spriteRenderer.sortingOrder = 1000;
            logoRenderer.sortingLayerName = "ForegroundAtmosphere";
            logoRenderer.sortingOrder = 1001;
        }

        public override void Update()
        {
            float timeFactor = Time.deltaTime / Time.fixedDeltaTime;
            Rect cameraRect = monsterModel.level.gm.GetCameraRect();
            Vector3 center = new Vector3(cameraRect.center.x, cameraRect.center.y);

            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.worldMap[37];
            monsterPrefab.transform.position = center;
            logoPrefab.transform.position = center;

            float scale = 1;
            if (spriteRenderer.sprite != null)
            {
                Vector3 size = spriteRenderer.sprite.bounds.size;
                if (size.x > 0 && size.y > 0)
                    scale = Mathf.Max(cameraRect.width / size.x, cameraRect.height / size.y);
            }
            monsterPrefab.transform.localScale = new Vector3(scale, scale, 1);

            fadeInFrame += timeFactor;
            if (fadeInFrame > FADE_IN_FRAMES)
                fadeInFrame = FADE_IN_FRAMES;
            float alpha = fadeInFrame / FADE_IN_FRAMES;
            spriteRenderer.color = new Color(1, 1, 1, alpha);
            logoRenderer.color = new Color(1, 1, 1, alpha);

            UpdateShadingAndLighting();
        }

        public override void Undraw()
        {
            base.Undraw();
            UnityEngine.Object.Destroy(logoPrefab.gameObject);
        }
    }
}
