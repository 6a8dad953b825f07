/*
 * An invisible spawner that adds a rolling boulder at its position on a repeating timer. It counts
 * as always active, cannot hurt Chris and does not block spells. Outside level-builder mode its
 * hitbox is moved away and has no size, so only the builder can interact with it. Its view hides
 * the sprite and passes null light inputs to the shading update.
 */
using UnityEngine;

public class BoulderGeneratorModel : MonsterModel
{
    public const float GENERATOR_WIDTH = 0.2f;
    public const float GENERATOR_HEIGHT = 0.2f;

    public float GeneratorTimer;

    public BoulderGeneratorModel(LevelModel level, float startX,float startY) : base(level,startX,startY)
    {
        this.dead = false;
        this.type = "boulder_generator";
        shadowScale = 0f;
    }

    override public void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        view = new BoulderGeneratorView(this,this.position.x,this.position.y);
    }

    public override Rect GetHitbox()
    {
        if (!level.gm.LEVEL_BUILDER_MODE)
        {
            // A zero-size rect placed at x -50 keeps the generator from overlapping anything
            // during normal play.
            return new Rect(-50,0,0,0);
        }
        // In builder mode the small box sits just to the left of the position rather than centred
        // on it.
        Rect hitbox = new Rect(this.position.x-GENERATOR_WIDTH,this.position.y,GENERATOR_WIDTH,GENERATOR_HEIGHT);
        return hitbox;
    }

    public override void Move(bool blockControls)
    {
        float dt = (Time.deltaTime/Time.fixedDeltaTime);
        // The timer accumulates in fixed-step units. Reaching 65 resets it to zero and discards
        // any overshoot, so each interval is at least 65 units long.
        this.GeneratorTimer += dt;
        if (this.GeneratorTimer >= 65)
        {
            GeneratorTimer = 0;
            BoulderModel boulder = new BoulderModel(level,this.position.x,this.position.y,false);
            // The new boulder starts already rolling to the right at 6 units per second. It is
            // activated before it is added to the level's monsters.
            boulder.behaviorState = BoulderModel.BehaviorStates.ROLLING;
            boulder.velocity = new Vector2(6,0);
            boulder.Activate();
            level.AddMonster(boulder);
        }

        this.FixedUpdateMovement();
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
        return Sharpness.BLUNT;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override bool BlocksSpells()
    {
        return false;
    }

    class BoulderGeneratorView : MonsterView
    {
        public BoulderGeneratorView(BoulderGeneratorModel monsterModel,float startX,float startY) : base(monsterModel,startX,startY)
        {
        }

        public override void Update()
        {
            this.monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            spriteRenderer.enabled = false;
            this.UpdateShadingAndLighting(null,null,false,false,1f);
        }
    }
}
