/*
 * A fish that leaps upward, arcs under gravity and splashes back below the level, or is knocked
 * away and falls faster once hit. Move adds gravity each frame, scaled to fixed-step frames, and
 * caps falling speed. A live fish that drops back below the water line is marked dead with a
 * splash. Deactivate then removes dead fish from the level. The view chooses one of eight sprites
 * from vertical speed, or a ninth once the fish is dead. Contact with it is sharp.
 */
using UnityEngine;

public class FlyingFishModel : MonsterModel
{
    public const float FISH_WIDTH = 1f;
    public const float FISH_HEIGHT = 0.5f;
    
    public bool facingRight;

    public FlyingFishModel(LevelModel level, float startX, float startY)
            : base(level, startX, startY)
    {
        dead = false;
        type = "flying_fish";
        shadowScale = 1;
    }


    public override void Damage(Pow pow)
    {
        // Only the first hit counts; later hits on a dead fish change neither its velocity nor its
        // sound.
        if (!dead)
        {
            PlayDamageSound();
            // Knockback is three quarters of the hit's force on each axis.
            velocity.x = pow.xforce * 0.75f;
            velocity.y = pow.yforce * 0.75f;
            dead = true;
        }
    }


    public override void Draw()
    {
        view = new FlyingFishView(this, position.x, position.y);
    }
    
    
    public override Rect GetHitbox()
    {
        Rect hitboxRect = new Rect(position.x - 0.5f, position.y - 0.25f, 1, 0.5f);
        return hitboxRect;
    }


    public override void Move(bool blockControls)
    {
        float framesPassing = Time.deltaTime / Time.fixedDeltaTime;

        if (!dead)
        {
            // A live fish loses 0.3 per fixed frame, so a launch at 15 peaks after 50 frames; a
            // dead one falls at 0.75 per frame, and both are capped at -14.
            velocity.y -= 1f * framesPassing * 0.3f;
            if (velocity.y < -14)
            {
                velocity.y = -14;
            }
        }
        else
        {
            velocity.y -= 1f * framesPassing * 0.75f;
            if (velocity.y < -14)
            {
                velocity.y = -14;
            }
        }

        // The water line is one unit below the grid's bottom edge. Fish spawn below it, so the
        // downward-velocity check keeps a rising fish from dying as it spawns.
        if (position.y < -level.tiles.tileHeight * level.tiles.tileRows - 1 && velocity.y < 0 && !dead) {
            dead = true;
            SoundManager.PlaySound(level.gm.soundManager.splashSound, view.audioSource, 0.6f, 0.6f, 0.45f, 0.55f, true, position);

        }

        // Runs after gravity and the splash check so this step uses the updated velocity and
        // state.
        FixedUpdateMovement();
    }


    public override void OnDamageChris()
    {
    }


    public override void PlayAnimation(string animationName)
    {
    }


    public override void Deactivate()
    {
        base.Deactivate();

        // Only dead fish are removed; a live fish that is deactivated stays in the level.
        if (dead)
        {
            level.RemoveMonster(this);
        }
    }


    public override Sharpness GetSharpness()
    {
        return Sharpness.SHARP;
    }
    
    
    class FlyingFishView : MonsterView
    {
        public FlyingFishView(MonsterModel monsterModel, float startX, float startY)
                : base(monsterModel, startX, startY)
        {
            // Drawn on a front sorting layer, likely so the fish can appear in front of scenery as
            // it leaps.
            spriteRenderer.sortingLayerName = "Monsters Front2";
        }


        public override void Update()
        {
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
            // A dead fish uses frame 8, flipped to face the way its knockback carries it.
            if (monsterModel.IsDead()) {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.flyingFish[8];
                if (monsterModel.velocity.x > 0) {
                    spriteRenderer.flipX = true;
                }
                else {
                    spriteRenderer.flipX = false;
                }
            }
            else if (monsterModel.velocity.y > 10) {
                // Frames 0 to 7 cover vertical speed bands about 3 units wide from fast rising to
                // falling, e.g. velocity.y 5 picks frame 2 and -14 picks frame 7.
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.flyingFish[0];
            }
            else if (monsterModel.velocity.y > 7) {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.flyingFish[1];
            }
            else if (monsterModel.velocity.y > 4) {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.flyingFish[2];
            }
            else if (monsterModel.velocity.y > 1) {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.flyingFish[3];
            }
            else if (monsterModel.velocity.y > -1) {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.flyingFish[4];
            }
            else if (monsterModel.velocity.y > -4) {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.flyingFish[5];
            }
            else if (monsterModel.velocity.y > -7) {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.flyingFish[6];
            }
            else {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.flyingFish[7];
            }

            this.UpdateShadingAndLighting(null, null);
        }
    }
}
