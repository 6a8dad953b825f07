/*
 * A stationary blue fire trap that always counts as active, always hurts Chris on contact, and
 * casts a light of range 7. In mean mode it deals 24 damage and ignores Chris's invulnerability;
 * otherwise it uses the base behaviour. Its nested view animates four sprites in a loop over 16
 * ticks.
 */
using UnityEngine;

public class BlueFireModel : MonsterModel
{
    public const float FIRE_WIDTH = 0.9f;
    public const float FIRE_HEIGHT = 0.9f;

    public BlueFireModel(LevelModel level, float startX,float startY) : base(level,startX,startY)
    {
        this.dead = false;
        this.type = "blue_fire";
        shadowScale = 0f;
        infront = true;
        isTrap = true;
    }

    override public void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        view = new BlueFireView(this,this.position.x,this.position.y);
    }

    public override Rect GetHitbox()
    {
        // A 0.9 by 0.9 square centred on the position, so for a fire at (10, -5) the hitbox spans
        // x 9.55 to 10.45 and y -5.45 to -4.55.
        Rect hitbox = new Rect(this.position.x-FIRE_WIDTH*0.5f,this.position.y-FIRE_HEIGHT*0.5f,FIRE_WIDTH,FIRE_HEIGHT);
        return hitbox;
    }

    public override void Move(bool blockControls)
    {

        this.FixedUpdateMovement();
    }

    public override void OnDamageChris()
    {
    }

    public override bool IsActive()
    {
        return true;
    }

    public override bool CanHurtChris()
    {
        return true;
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public override void Deactivate()
    {
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.BLUNT;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override float GetLightRange()
    {
        return 7;
    }

    public override float GetDamageToChrisLevel()
    {
        // Mean mode overrides both the damage amount and the invulnerability rule below, so the
        // fire punishes repeated contact even right after a hit.
        if (level.gm.gameData.IsMeanMode())
        {
            return 24f;
        }
        return base.GetDamageToChrisLevel();
    }

    public override bool IgnoresChrisInvulnerability()
    {
        if (level.gm.gameData.IsMeanMode())
        {
            return true;
        }
        return base.IgnoresChrisInvulnerability();
    }

    public override Color GetLightColor()
    {
        Color lightColor;
        // The colour is parsed from an HTML hex string on every call, and the out value is
        // returned as is.
        ColorUtility.TryParseHtmlString("#070f13FF",out lightColor);
        return lightColor;
    }

    class BlueFireView : MonsterView
    {
        float frame;

        public BlueFireView(BlueFireModel monsterModel,float startX,float startY) : base(monsterModel,startX,startY)
        {
            // The random start lies only within the first sprite's 4-tick window, so fires begin
            // on the same sprite but change at different moments.
            this.frame = UnityEngine.Random.Range(0,4f);
        }

        public override void Update()
        {
            float dt = (Time.deltaTime/Time.fixedDeltaTime);
            this.monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            // Frame advances in fixed-step units. After 16 it wraps, and each 4-tick band selects
            // one of the four sprites, so a frame of 9 shows the third sprite.
            frame += dt;
            if (frame > 16)
            {
                frame -= 16;
            }

            if (frame < 4)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[46];
            }
            else if(frame < 8)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[47];
            }
            else if (frame < 12)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[48];
            }
            else
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[49];
            }
        }
    }
}
