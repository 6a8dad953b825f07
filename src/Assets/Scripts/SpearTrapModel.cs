/*
 * Spear that shoots up out of a floor hole when the player stands over it, then slowly sinks back.
 * Move runs a three-state machine (ASLEEP, ACTIVATED, RETRACTING) that drives Extension between 0
 * and 1. GetHitbox and CanHurtChris both read Extension. The nested view also reads it to lower
 * and mask the spear sprite, which is drawn between back and front hole sprites. Move plays sounds
 * through the view's audio sources, so Draw must have run first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpearTrapModel : MonsterModel
{
    public const float SPEAR_TRAP_WIDTH = 0.1f;
    public const float SPEAR_TRAP_HEIGHT = 2f;
    /// <summary>
    /// Fraction of the spear that is out: 0 when hidden, 1 at full reach. It can pass 1, or drop
    /// below 0, by one step before the next Move clamps it.
    /// </summary>
    public float Extension = 0;

    enum BehaviorStates { ASLEEP, ACTIVATED, RETRACTING };
    BehaviorStates behaviorState;
    /// <summary>
    /// Countdown in fixed-step units. It gives a 16-unit pause before the spear rises and another
    /// before it sinks.
    /// </summary>
    float AlertedTimer;


    public SpearTrapModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        dead = false;
        type = "spear_trap";
        shadowScale = 0;
        isTrap = true;
    }



    public override void Damage(Pow pow)
    {

    }

    public override void Draw()
    {
        view = new SpearTrapView(this, position.x, position.y);
    }


    public override Rect GetHitbox()
    {
        // The hitbox is 0.1 wide, centred on x, and starts 0.052 above the base. Its height scales
        // with Extension: at Extension 1 it is 2 - 0.052 = 1.948 tall.
        Rect rect = new Rect(position.x - 0.5f * SPEAR_TRAP_WIDTH, position.y + 0.052f, SPEAR_TRAP_WIDTH, SPEAR_TRAP_HEIGHT * Extension - 0.052f);
        return rect;
    }


    public override void Move(bool blockControls)
    {

        float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;

        if (behaviorState == BehaviorStates.ASLEEP)
        {
            Extension = 0;

            // Trigger zone: within one spear width (0.1) either side on x, and from 0.2 below to 2
            // above the base on y.
            if (
                level.chris.position.x < position.x + SPEAR_TRAP_WIDTH && level.chris.position.x > position.x - SPEAR_TRAP_WIDTH &&
                level.chris.position.y > position.y - 0.2f && level.chris.position.y < position.y + 2f)
            {
                SoundManager.PlaySound(level.gm.soundManager.clickSound, view.audioSource2, 0.7f, 0.7f, 1.25f, 1.35f, true, position);
                behaviorState = BehaviorStates.ACTIVATED;
                AlertedTimer = 16f;
                SoundManager.PlaySound(level.gm.soundManager.spearTrapSound, view.audioSource, 0.9f, 0.9f, 0.95f, 1.05f, true, position);
            }
        }
        else if (behaviorState == BehaviorStates.ACTIVATED)
        {
            if (AlertedTimer > 0)
            {
                AlertedTimer -= deltaTimeRate;
            }
            else
            {
                AlertedTimer = 0;


                if (Extension < 1)
                {
                    // Rises by 0.1 per fixed-step unit, reusing the width constant as the rate.
                    // Full reach therefore takes about 10 units after the 16-unit pause.
                    Extension += deltaTimeRate * SPEAR_TRAP_WIDTH;
                }
                else
                {
                    // Clamps any overshoot, then holds the spear fully out for another 16 units.
                    Extension = 1;
                    behaviorState = BehaviorStates.RETRACTING;
                    AlertedTimer = 16f;
                }
            }
        }
        else if (behaviorState == BehaviorStates.RETRACTING)
        {
            if (AlertedTimer > 0)
            {
                AlertedTimer -= deltaTimeRate;
            }
            else
            {

                // The rumble starts only when the second source is idle, so the sound is not
                // restarted every frame while the spear sinks.
                if(!view.audioSource2.isPlaying)
                {
                    SoundManager.PlaySound(level.gm.soundManager.rumbleSound, view.audioSource2, 0.4f, 0.4f, 2f, 2.2f, true, position);
                }

                AlertedTimer = 0;

                if (Extension > 0)
                {
                    // Sinks at 0.01 per unit, ten times slower than it rose, so it takes about 100
                    // units to go from full reach to hidden.
                    Extension -= deltaTimeRate * 0.01f;
                }
                else
                {
                    Extension = 0;
                    behaviorState = BehaviorStates.ASLEEP;
                    // Stops the rumble once the spear is back in. The trap can trigger again on
                    // the next Move.
                    view.audioSource2.Stop();
                }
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
        // After the base handling, a trap flagged dead is also removed from the level's monster
        // list.
        base.Deactivate();
        if (dead)
        {
            level.RemoveMonster(this);
        }

    }

    public override MonsterModel.Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.SHARP;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override bool CanHurtChris()
    {
        // The spear only harms once more than 15% is out. By the hitbox formula, that is a hitbox
        // about 2 * 0.15 - 0.052 = 0.248 tall.
        return Extension > 0.15f;
    }




    // Monster View //


    private class SpearTrapView : MonsterView
    {
        private SpearTrapModel spearTrapModel;
        private Component frontHolePrefab;
        private SpriteRenderer frontHoleRenderer;
        private Component backHolePrefab;
        private SpriteRenderer backHoleRenderer;

        public SpearTrapView(SpearTrapModel monsterModel, float startX, float startY) : base (monsterModel, startX, startY)
        {
            spearTrapModel = monsterModel;

            // Two extra instances of the shared monster prefab hold the back and front hole
            // sprites. Undraw destroys them.
            frontHolePrefab = MonoBehaviour.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
            backHolePrefab = MonoBehaviour.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);


            frontHoleRenderer = frontHolePrefab.GetComponent<SpriteRenderer>();
            backHoleRenderer = backHolePrefab.GetComponent<SpriteRenderer>();


            frontHoleRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
            backHoleRenderer.sortingLayerName = spriteRenderer.sortingLayerName;


            // Draw order is back hole, spear, front hole, so the spear is drawn between the two
            // hole sprites.
            int baseSortingLevel = spriteRenderer.sortingOrder;
            backHoleRenderer.sortingOrder = baseSortingLevel;
            spriteRenderer.sortingOrder = baseSortingLevel + 1;
            frontHoleRenderer.sortingOrder = baseSortingLevel + 2;

            spriteRenderer.material = monsterModel.level.gm.spriteManager.materials.litWipeDown;
            // Advanced by two, one per extra instance made above.
            MonsterView.maxMonsterId += 2;
        }


        public override void Update()
        {
            float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;

            Vector2 oldPosition = monsterPrefab.transform.position;

            Vector2 fullPosition = monsterModel.GetInterpolatedUpdatePosition();
            monsterPrefab.transform.position = fullPosition;

            frontHolePrefab.transform.position = monsterPrefab.transform.position;
            frontHolePrefab.transform.localScale = monsterPrefab.transform.localScale;
            frontHoleRenderer.flipX = spriteRenderer.flipX;

            backHolePrefab.transform.position = monsterPrefab.transform.position;
            backHolePrefab.transform.localScale = monsterPrefab.transform.localScale;
            backHoleRenderer.flipX = spriteRenderer.flipX;

            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.templeTraps[0];
            backHoleRenderer.sprite = monsterModel.level.gm.spriteManager.templeTraps[1];
            frontHoleRenderer.sprite = monsterModel.level.gm.spriteManager.templeTraps[2];

            Bounds fullBounds = spriteRenderer.bounds;
            Vector3 finalPosition = monsterPrefab.transform.position;
            // Lowers the spear by the hidden part of its sprite height. Example: a 2-tall sprite
            // at Extension 0.25 gives 2 * 0.75 = 1.5 below its base.
            float clippedHeight = fullBounds.size.y * (1f - spearTrapModel.Extension);
            finalPosition.y -= clippedHeight;

            // Lerp runs from last frame's position. Vector2.Lerp clamps t at 1, so a frame of at
            // least one fixed step snaps the spear to its target, and shorter frames move it part
            // way.
            monsterPrefab.transform.position = Vector2.Lerp(oldPosition, finalPosition, deltaTimeRate);

            // How far the drawn spear sits below its model position, plus the 0.052 offset the
            // hitbox also uses. In the example above, once at target, this is 1.5 + 0.052 = 1.552,
            // which is passed to the material as _WipeY.
            float wipedPixels = fullPosition.y - monsterPrefab.transform.position.y + 0.052f;
            spriteRenderer.material.SetFloat("_WipeY", wipedPixels);

            UpdateShadingAndLighting(null, null, false, false, 1);
        }

        public override void Undraw()
        {
            base.Undraw();

            // The two hole objects belong to this view, so it destroys them itself after the base
            // cleanup.
            MonoBehaviour.Destroy(frontHolePrefab.gameObject);
            MonoBehaviour.Destroy(backHolePrefab.gameObject);
        }
    }
}
