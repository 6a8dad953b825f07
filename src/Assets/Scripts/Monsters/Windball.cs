/*
 * Models a translucent gust projectile with a tall, narrow hitbox that ignores tiles and has no
 * splat effect. Contact with Chris does nothing to it, so it keeps flying afterwards. It is
 * removed only by Damage, either at once for a defense Pow or on the next Move otherwise, or by
 * touching another monster after being reflected. The view flips the sprite to the direction of
 * travel and plays four frames before holding the last one.
 */
using UnityEngine;

public class WindballModel : MonsterModel
{
    public const float WINDBALL_WIDTH = .1f;
    /// <summary>
    /// The hitbox is 0.1 wide and 1 tall, centred on position.
    /// </summary>
    public const float WINDBALL_HEIGHT = 1f;

    private int FramesTilDead = 0;
    private bool reflected = false;

    public WindballModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "windball";
        this.shadowScale = 0;
        this.infront = true;
        this.FramesTilDead = 0;
        this.isProjectile = true;
    }

    public override void Damage(Pow pow)
    {
        if (reflected)
            return;

        // In mean mode every hit is ignored.
        if (level.gm.gameData.IsMeanMode())
            return;

        // A defense Pow removes the windball at once. Any other Pow defers removal to the next
        // Move.
        if (pow.defense)
        {
            dead = true;
            base.Deactivate();
            level.RemoveMonster(this);
        }
        else
        {
            FramesTilDead = 1;
        }
    }

    public override void Draw()
    {
        view = new WindballView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        Rect r = new Rect(position.x - WINDBALL_WIDTH / 2,
                position.y - WINDBALL_HEIGHT / 2, WINDBALL_WIDTH, WINDBALL_HEIGHT);
        return r;
    }

    public override void Move(bool blockControls)
    {
        // Removal that was left pending by a non-defense hit.
        if (FramesTilDead == 1)
        {
            dead = true;
            base.Deactivate();
            level.RemoveMonster(this);
        }

        if (reflected)
        {
            // The Pow covers the tall hitbox and carries 1.5 times the velocity.
            Pow pow = new Pow(GetHitbox(), velocity.x * 1.5f, velocity.y * 1.5f, 1, 8, false, false, true, false);
            pow.reflected = true;
            level.pows.Add(pow);
            if (CheckForCollisionWithOtherMonster())
            {
                dead = true;
                base.Deactivate();
                level.RemoveMonster(this);
            }
        }

        FixedUpdateMovement();
    }

    /// <summary>
    /// Left empty, so the windball survives hitting Chris and keeps moving.
    /// </summary>
    public override void OnDamageChris()
    {
    }

    public override void ReflectProjectile()
    {
        reflected = true;
    }

    public override bool CanHurtChris()
    {
        return !reflected;
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public override void Deactivate()
    {
        base.Deactivate();
        level.RemoveMonster(this);
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.BLUNT;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    //////////////////////////////////////////////////////

    private class WindballView : MonsterView
    {
        private float frame = 0;

        public WindballView(WindballModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            // Only alpha is changed, to 0.4. The existing colour channels are kept.
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, .4f);
        }

        public override void Update()
        {
            float frames = Time.deltaTime / Time.fixedDeltaTime;

            //Flip x
            if (monsterModel.velocity.x < 0)
            {
                spriteRenderer.flipX = true;
            }
            else
            {
                spriteRenderer.flipX = false;
            }

            // The whole prefab is drawn at half size on x and y.
            monsterPrefab.transform.localScale = new Vector3(.5f, .5f, 1);

            //Set position:
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            //Update frame:
            frame += frames;
            // Each of the first three frames lasts 4 fixed steps. From 12 onward the fourth frame
            // holds.
            if (frame < 4)
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscParticles[0];
            else if (frame < 8)
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscParticles[1];
            else if (frame < 12)
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscParticles[2];
            else
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscParticles[3];

            // Shading and highlights are both turned off for the gust.
            showShading = false;
            showHighlights = false;
        }
    }
}
