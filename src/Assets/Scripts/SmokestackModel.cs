/*
 * Invisible trap that keeps launching smogballs upward from where it stands. Move counts
 * ShootTimer down in fixed-step units. When the timer reaches zero, Move adds a new SmogballModel
 * to the level and rearms the timer. The stack never hurts the player and ignores damage. Its
 * sprite and hitbox only take up space in level builder mode, so in play it acts purely as an
 * emitter.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SmokestackModel : MonsterModel
{
    public const float SMOKESTACK_WIDTH = 0.4f;
    public const float SMOKESTACK_HEIGHT = 0.4f;

    
    /// <summary>
    /// Counts down in fixed-step units. It starts at 0, so the first Move call fires a smogball at
    /// once. After each shot it is rearmed to 60, or to 40 in mean mode.
    /// </summary>
    public float ShootTimer;



    public SmokestackModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        dead = false;
        type = "smokestack";
        shadowScale = 0;
        infront = true;
        isTrap = true;
        
    }



    public override void Damage(Pow pow)
    {

    }

    public override void Draw()
    {
        view = new SmokestackView(this, position.x, position.y);
    }


    public override Rect GetHitbox()
    {
        if (!level.gm.LEVEL_BUILDER_MODE)
        {
            // Outside the level builder it returns a zero-size rect, so collisions in play never
            // reach the stack.
            return new Rect(0f, 0f, 0f, 0f);
        }
        Rect rect = new Rect(position.x - 0.5f * SMOKESTACK_WIDTH, position.y - 0.5f * SMOKESTACK_HEIGHT, SMOKESTACK_WIDTH, SMOKESTACK_HEIGHT);
        return rect;
    }
    public override void Move(bool blockControls)
    {

        // This is the frame time divided by the fixed step. A frame twice the fixed step gives 2,
        // so the timer drains at the same real-time rate whatever the frame rate.
        float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
        
        ShootTimer -= deltaTimeRate;
        
        if (ShootTimer <= 0)
        {
            // The smogball spawns 0.3 below the stack's origin with an upward velocity of 3, and
            // is added to the level as a separate monster.
            SmogballModel smogball = new SmogballModel(level, position.x, position.y - 0.3f);
            smogball.velocity = new Vector2(0f, 3f);
            smogball.ay = 0.4f;
            smogball.startScale = 0.25f;
            level.AddMonster(smogball);
            ShootTimer = 60;

            if (level.gm.gameData.IsMeanMode())
            {
                ShootTimer = 40;
            }
        }

        FixedUpdateMovement();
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
    public override void Deactivate()
    {
        
    }

    public override MonsterModel.Sharpness GetSharpness()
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


    // Monster View //


    private class SmokestackView : MonsterView
    {
        public SmokestackView(SmokestackModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
           
        }

        public override void Update()
        {
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            if (monsterModel.level.gm.LEVEL_BUILDER_MODE)
            {
                spriteRenderer.enabled = true;
                // The sprite is shown only in level builder mode, using index 10 of smogMonster.
                // In play the renderer is disabled, so the stack is never seen.
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.smogMonster[10];
            }
            else
            {
                spriteRenderer.enabled = false;
            }

            UpdateShadingAndLighting(null, null, false, false, 1);
        }

        public override void Undraw()
        {
            base.Undraw();
        }
    }

}
