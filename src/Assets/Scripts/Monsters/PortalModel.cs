/*
 * A portal entity that cannot be damaged, cannot hurt Chris and has no hitbox, and whose sprite,
 * light range and light colour grow in when opened and shrink away when closed. The model holds
 * the opening flag, the scale and the colour choice. The nested view advances that scale every
 * frame, so the model's light getters follow the same animation. Draw must run before
 * PlayAnimation("Open"), because opening plays its sound through the view's audio source.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class PortalModel : MonsterModel
{
    /// <summary>
    /// Both start in the open state at full size, so a portal that never receives "Open" appears at
    /// once.
    /// </summary>
    bool opening = true;
    float scale = 1;
    /// <summary>
    /// Chooses the light colour and which half of the portal sprite table the view uses: purple
    /// uses indices 0–11, the other colour uses 12–23.
    /// </summary>
    bool isPurple = true;

    public PortalModel(LevelModel level, float startX, float startY, bool isPurple) : base(level, startX, startY)
    {
        dead = false;
        type = "portal";
        shadowScale = 0;
        infront = false;
        shade = false;
        this.isPurple = isPurple;
    }

    public override void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        view = new PortalView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        // An empty rect at the origin, giving the portal no collision area.
        Rect rect = new Rect(0, 0, 0, 0);
        return rect;
    }

    public override void Move(bool blockControls)
    {
    }

    public override void OnDamageChris()
    {
    }

    public override void PlayAnimation(string animationName)
    {
        if (animationName == "Open")
        {
            this.opening = true;
            // Restarts from almost nothing. The view then grows the scale by 2 per second, so it
            // reaches 1 after about half a second.
            this.scale = 0.01f;
            // Dereferences view, so Draw must already have created the view.
            SoundManager.PlaySound(level.gm.soundManager.portalSound, view.audioSource, 1f, 1f, 1f, 1f, true, position);
        }
        else if (animationName == "Close")
            this.opening = false;
    }

    public override void Deactivate()
    {
        base.Deactivate();
    }

    public override Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.BOUNCY;
    }

    public override bool CanHurtChris()
    {
        return false;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override bool BlocksSpells()
    {
        return false;
    }

    public override float GetLightRange()
    {
        // The light radius follows the animation: at scale 0.5 the range is 5, and when fully
        // closed it is 0.
        return 10 * scale;
    }

    public override Color GetLightColor()
    {
        Color color;
        if (isPurple)
        {
            ColorUtility.TryParseHtmlString("#693475FF", out color);
        }
        else
        {
            ColorUtility.TryParseHtmlString("#5ab5ccFF", out color);
        }
        // Multiplying by scale affects all four channels, alpha included, so at scale 0 the colour
        // is fully black and transparent.
        color *= scale;
        return color;
    }

    class PortalView : MonsterView
    {
        public PortalView(MonsterModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
        }
        float frame = 0;
        public override void Update()
        {
            // The frame counter advances in fixed-update ticks, not render frames. For example, a
            // 0.0167 s frame with a 0.02 s fixed step adds about 0.83.
            float timeFactor = Time.deltaTime / Time.fixedDeltaTime;
            monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
            spriteRenderer.sortingOrder = -3;

            frame += timeFactor;
            // One cycle is 36 ticks, and each of the 12 sprites shows for 3 ticks. Subtracting
            // keeps the overshoot, so 36.5 wraps to 0.5 instead of 0.
            if (frame > 36)
            {
                frame -= 36;
            }

            int frameOffset = 0;
            if (!((PortalModel)monsterModel).isPurple)
            {
                frameOffset = 12;
            }

            if (frame < 3)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.portal[0 + frameOffset];
            else if (frame < 6)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.portal[1 + frameOffset];
            else if (frame < 9)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.portal[2 + frameOffset];
            else if (frame < 12)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.portal[3 + frameOffset];
            else if (frame < 15)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.portal[4 + frameOffset];
            else if (frame < 18)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.portal[5 + frameOffset];
            else if (frame < 21)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.portal[6 + frameOffset];
            else if (frame < 24)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.portal[7 + frameOffset];
            else if (frame < 27)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.portal[8 + frameOffset];
            else if (frame < 30)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.portal[9 + frameOffset];
            else if (frame < 33)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.portal[10 + frameOffset];
            else
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.portal[11 + frameOffset];

            PortalModel portalModel = (PortalModel)monsterModel;
            if (portalModel.opening && portalModel.scale < 1)
            {
                // Scale grows in real seconds, not ticks, and is clamped so it never exceeds 1.
                portalModel.scale += Time.deltaTime * 2;
                if (portalModel.scale > 1)
                {
                    portalModel.scale = 1;
                }
            }
            // Closing mirrors opening: the scale shrinks to 0 over half a second, and the clamp
            // keeps it from going negative.
            if (!portalModel.opening && portalModel.scale > 0)
            {
                portalModel.scale -= Time.deltaTime * 2;
                if (portalModel.scale < 0)
                {
                    portalModel.scale = 0;
                }
            }

            // Only x and y take the scale, and z keeps its current value.
            Vector3 currentScale = this.spriteRenderer.transform.localScale;
            currentScale.x = portalModel.scale;
            currentScale.y = portalModel.scale;
            this.spriteRenderer.transform.localScale = currentScale;

            UpdateShadingAndLighting();
        }
    }
}
