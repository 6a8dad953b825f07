/*
 * A stationary, harmless spawner that launches a flying fish each time the player stands in a
 * window to its right and its countdown has run out. The countdown is kept in fixed-step frames,
 * so it runs at the same rate whatever the render frame rate. Each fish starts below the bottom of
 * the tile grid with an upward and rightward velocity, and a splash plays as it leaves. The
 * spawner's sprite is shown only in level builder mode.
 */
using UnityEngine;

public class FlyingFishGeneratorModel : MonsterModel
{
    public const float FISH_WIDTH = 1f;
    public const float FISH_HEIGHT = 0.5f;

    public float ShootFishTimer;

    public FlyingFishGeneratorModel(LevelModel level, float startX, float startY)
            : base(level, startX, startY)
    {
        dead = false;
        type = "flying_fish_generator";
        shadowScale = 0;
    }


    public override void Damage(Pow pow)
    {
    }


    public override void Draw()
    {
        view = new FlyingFishGeneratorView(this, position.x, position.y);
    }
    
    
    public override Rect GetHitbox()
    {
        Rect hitboxRect = new Rect(position.x - 0.5f, position.y - 0.25f, 1, 0.5f);
        return hitboxRect;
    }


    public override void Move(bool blockControls)
    {
        // Converts this render frame into fixed-step frames; with deltaTime 1/30 and
        // fixedDeltaTime 1/60 it is 2, so the timer drops twice as fast per call.
        float framesPassing = Time.deltaTime / Time.fixedDeltaTime;

        if (ShootFishTimer > 0)
        {
            ShootFishTimer -= framesPassing;
        }

        // Clamping to zero leaves the spawner armed, so it fires as soon as the player enters the
        // window.
        if (ShootFishTimer <= 0) {
            ShootFishTimer = 0;
            // The trigger window runs from 3 to 9 units right of the spawner and covers any height
            // below 5 units above it.
            if (level.chris.position.x >= position.x + 3
                    && level.chris.position.x <= position.x + 9
                    && level.chris.position.y < position.y + 5)
            {
                // 240 fixed frames is 4 seconds at a 1/60 fixed step; mean mode halves it.
                ShootFishTimer = 240;
                if (level.gm.gameData.IsMeanMode())
                {
                    ShootFishTimer = 120;
                }
                // Spawn height is two units below the grid's bottom edge, e.g. tileHeight 1 with
                // 20 rows gives -22.
                FlyingFishModel monster = new FlyingFishModel(level, position.x, -level.tiles.tileHeight * level.tiles.tileRows - 2);
                monster.velocity = new Vector2(7, 15);
                level.AddMonster(monster);

                // Uses the view's audio source, so Draw must have created the view before Move
                // fires.
                SoundManager.PlaySound(level.gm.soundManager.splashSound, view.audioSource, 0.6f, 0.6f, 0.95f, 1.05f, true, position);
            }
        }
    }


    public override void OnDamageChris()
    {
    }


    public override void PlayAnimation(string animationName)
    {
    }


    public override void Deactivate()
    {
    }

    
    public override bool CanHurtChris() {
        return false;
    }
    
    
    public override bool CanBeLightninged() {
        return false;
    }

    
    class FlyingFishGeneratorView : MonsterView
    {
        public FlyingFishGeneratorView(MonsterModel monsterModel, float startX, float startY)
                : base(monsterModel, startX, startY)
        {
        }


        public override void Update()
        {
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.flyingFish[0];
            // Outside the level builder the spawner is invisible, leaving only its fish on screen.
            if (!monsterModel.level.gm.LEVEL_BUILDER_MODE) {
                spriteRenderer.enabled = false;
            }

            this.UpdateShadingAndLighting(null, null);
        }
    }
}
