/*
 * Runs a boss monster as a per-frame state machine with six states: idle, roaring, walking,
 * jumping, jumping-and-turning and exploding, plus a nested view that picks sprites and sound
 * names from the same state. Move ticks the shared AnimationFrame timer and the blink timer in
 * fixed-step units, checks for death and for Chris dying, then hands off to a per-state mover that
 * sets velocity before FixedUpdateMovement runs. Walking loops a 72-frame stride, fires ice spikes
 * behind it on a timer, and switches to a five-phase jump after a random number of strides or at a
 * level edge. Hits only land outside the idle, roaring and exploding states. At zero hp the
 * creature clears its spikes and, once grounded, plays a timed explosion that removes it and
 * starts the victory script.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IceCreatureModel : MonsterModel {

    /// <summary>
    /// Body size, used for the hitbox, the pow rect placement, the spread of explosion particles
    /// and the margins for the level-edge turn checks.
    /// </summary>
    public const float ICE_CREATURE_WIDTH = 6.62f;
    public const float ICE_CREATURE_HEIGHT = 4.54f;
    /// <summary>
    /// Sets walking direction and spike direction, and the view mirrors the sprite from it every
    /// frame; it flips after a jump-and-turn lands or when a script sends a turn command.
    /// </summary>
    public bool facingRight;

    enum BehaviorStates { IDLE, ROARING, WALKING, JUMPING, JUMPING_AND_TURNING, EXPLODING };
    /// <summary>
    /// Each completed 72-frame stride decrements this, and a jump starts when it reaches 0 or less;
    /// StartWalking refills it.
    /// </summary>
    private int stepsToJump = 2;
    /// <summary>
    /// Phase 1 waits 48 frames, 2 rises, 3 holds 90 frames at the top, 4 falls, and 5 waits 60
    /// frames on the ground; only meaningful while in a jumping state.
    /// </summary>
    private int jumpPhase = 1;
    private BehaviorStates behaviorState = BehaviorStates.IDLE;
    /// <summary>
    /// Counts fixed-step units since the current state or jump phase began, and is reset to 0 on
    /// every change; logic timings and the view's sprite thresholds both read it.
    /// </summary>
    float AnimationFrame;
    /// <summary>
    /// Gates StartExploding and StartRoaring so neither begins mid-air; it is false only during
    /// jump phases 2 to 4.
    /// </summary>
    bool onGround = true;
    /// <summary>
    /// Ensures one stomp sound and shake per stride; cleared when the stride ends at frame 72.
    /// </summary>
    bool playedStompSound = false;
    /// <summary>
    /// Only advances while walking, and keeps its overshoot between shots.
    /// </summary>
    private float ShootBackSpikeTimer = 0;
    /// <summary>
    /// One-shot flags so the glow and the chunk burst each fire once during the explosion.
    /// </summary>
    private bool createdGlow = false;
    private bool createdChunks = false;
    /// <summary>
    /// Holds exactly one slot, which GetMonsterPows overwrites with hunchPow; Rect is a struct, so
    /// the slot is a copy and must be reassigned after each edit.
    /// </summary>
    List<Rect> pows = new List<Rect>();
    Rect hunchPow;

    public IceCreatureModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        dead = false;
        type = "ice_creature";
        shadowScale = 7.5f;
        // Mean mode raises both hp and maxHp from 90 to 100.
        hp = 90f;
        maxHp = 90f;
        if(level.gm.gameData.IsMeanMode())
        {
            hp = 100;
            maxHp = 100;
        }
        infront = true;
        // Creates slot 0 so GetMonsterPows can assign pows[0] without an index error.
        pows.Add(hunchPow);
    }

    /// <summary>
    /// Hits are dropped while idle, roaring or exploding, and while the blink timer runs. Damage is
    /// scaled by 1.2, so a 10-damage pow removes 12 hp, and 90 hp falls after 8 such hits.
    /// </summary>
    override public void Damage(Pow pow) {
        if (behaviorState == BehaviorStates.IDLE || behaviorState == BehaviorStates.ROARING || behaviorState == BehaviorStates.EXPLODING)
        {
            //can't be hurt at this time
            return;
        }
        if (BlinkingInvulnerableTimer > 0)
        {
            return;
        }
        PlayDamageSound();

        // The hurt roar only starts if audioSource2 is silent, so rapid hits do not restart it.
        if(!view.audioSource2.isPlaying)
        {
            SoundManager.PlaySound(level.gm.soundManager.roar1Sound, view.audioSource2, .6f, .7f, .6f, .7f, true, position);
        }
        
        hp -= pow.damage * 1.2f;
        BlinkingInvulnerableTimer = pow.iframes;
        if (hp <= 0)
        {
            // Zeroing the timer stops blinking so the sprite stays visible through the explosion.
            BlinkingInvulnerableTimer = 0;
            // Iterates backward so removing an entry does not shift unvisited ones and skip them.
            for (int i = level.monsters.Count - 1; i >= 0; i--)
            {
                MonsterModel monster = level.monsters[i];
                if (monster.type == "ice_spike" || monster.type == "ice_spike_shooter")
                {
                    level.RemoveMonster(monster);
                }
            }
            // Only marks death here; Move starts the explosion once the creature is grounded, so a
            // kill mid-jump lets the jump finish first, and the phase 4 landing then skips
            // spawning a shooter.
            dead = true;
        }
    }

    override public bool IsImmuneToHits(Pow pow) {
        if (BlinkingInvulnerableTimer > 0)
        {
            return true;
        }
        else
        {
            return base.IsImmuneToHits(pow);
        }
    }

    override public void Draw() {
        // Builds a fresh view each call, bound to this model.
        view = new IceCreatureView(this, position.x, position.y);
    }

    override public bool IsActive() {
        return true;
    }

    override public Rect GetHitbox() {
        // Box is centred on position.x and extends ICE_CREATURE_HEIGHT upward from position.y.
        Rect hitbox = new Rect(position.x - ICE_CREATURE_WIDTH / 2, position.y, ICE_CREATURE_WIDTH, ICE_CREATURE_HEIGHT);
        // In jump phases 2 to 4 the box shifts up 5 units; in phases 1 and 5 it loses 1 unit of
        // height.
        if (behaviorState == BehaviorStates.JUMPING || behaviorState == BehaviorStates.JUMPING_AND_TURNING)
        {
            if (jumpPhase == 2 || jumpPhase == 3 || jumpPhase == 4)
            {
                hitbox.y += 5;
            }
            else
            {
                hitbox.height -= 1;
            }
        }
        else if (behaviorState == BehaviorStates.WALKING)
        {
            // While walking, the box is 1 unit shorter before frame 8 and after frame 32 of each
            // stride.
            if (AnimationFrame < 8 || AnimationFrame > 32)
            {
                hitbox.height -= 1;
            }
        }
        return hitbox;
    }

    override public void Move(bool blockControls) {
        // Converts real frame time into fixed-step units, so timers keep pace across frame rates;
        // for example, a deltaTime of 1/30 with a fixedDeltaTime of 1/60 gives 2.
        float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;

        if (BlinkingInvulnerableTimer > 0)
        {
            BlinkingInvulnerableTimer -= deltaTimeRate;
            if (BlinkingInvulnerableTimer < 0)
            {
                BlinkingInvulnerableTimer = 0;
            }
        }

        // The death check runs before the roar check, and the roar check requires hp above 0, so a
        // dying creature explodes instead of roaring.
        if (hp <= 0 && onGround && behaviorState != BehaviorStates.EXPLODING)
        {
            StartExploding();
        }
        // When Chris is no longer alive and the creature is grounded, roaring takes over from any
        // other state; the ROARING test keeps it from restarting every frame.
        if (level.chris.DeathState != ChrisModel.DeathStateEnum.ALIVE && onGround && behaviorState != BehaviorStates.ROARING && hp > 0)
        {
            StartRoaring();
        }
        if (behaviorState == BehaviorStates.ROARING)
        {
            onGround = true;
            velocity = new Vector2(0, 0);
            AnimationFrame += deltaTimeRate;
        }
        else if (behaviorState == BehaviorStates.IDLE)
        {
            onGround = true;
            velocity = new Vector2(0, 0);
            AnimationFrame += deltaTimeRate;
        }
        else if (behaviorState == BehaviorStates.WALKING)
        {
            onGround = true;
            MoveWalking(deltaTimeRate);
        }
        else if (behaviorState == BehaviorStates.JUMPING || behaviorState == BehaviorStates.JUMPING_AND_TURNING)
        {
            MoveJumping(deltaTimeRate);
        }
        else if (behaviorState == BehaviorStates.EXPLODING)
        {
            onGround = true;
            MoveExploding(deltaTimeRate);
        }

        // Runs for every state after the branch above, so it sees the velocity chosen this frame.
        FixedUpdateMovement();
    }

    private void MoveWalking(float deltaTimeRate)
    {
        AnimationFrame += deltaTimeRate;
        // Moves at 14 units only between frames 15 and 30 of the 72-frame stride and stands still
        // otherwise.
        if (AnimationFrame > 15 && AnimationFrame < 30)
        {
            if (facingRight)
            {
                velocity = new Vector2(14, 0);
            }
            else
            {
                velocity = new Vector2(-14, 0);
            }
        }
        else
        {
            velocity = new Vector2(0, 0);
        }
        // The stomp sound and a 0.5 camera shake fire once per stride, from frame 24 onward.
        if(AnimationFrame >= 24 && !playedStompSound)
        {
            level.gm.soundManager.PlayGlobalSound2(level.gm.soundManager.monsterSmallStep, .9f, 1f, .9f, 1.1f);
            SoundManager.PlaySound(level.gm.soundManager.snowLandSound, view.audioSource3, .7f, .8f, .6f, .7f, true, position);
            level.view.ShakeCamera(0.5f, .1f);
            playedStompSound = true;
        }
        if (AnimationFrame >= 72)
        {
            stepsToJump--;
            playedStompSound = false;
            // The right edge is the level width, tileCols times tileWidth, less half the body and
            // 3; the left margin is half the body plus 2. An edge forces a jump-and-turn before
            // stepsToJump is checked.
            if (facingRight && position.x > (level.tiles.tileCols * level.tiles.tileWidth) - ICE_CREATURE_WIDTH / 2 - 3)
            {
                StartJumpingAndTurning();
            }
            else if (!facingRight && position.x < ICE_CREATURE_WIDTH / 2 + 2)
            {
                StartJumpingAndTurning();
            }
            else if (stepsToJump <= 0)
            {
                StartJumping();
            }
            else
            {
                AnimationFrame = 0;
            }
        }

        // A spike fires every 28 fixed-step units, or every 18 in mean mode.
        float shootBackSpikeCycleDuration = 28;
        if(level.gm.gameData.IsMeanMode())
        {
            shootBackSpikeCycleDuration = 18;
        }
        ShootBackSpikeTimer += deltaTimeRate;
        if (ShootBackSpikeTimer >= shootBackSpikeCycleDuration)
        {
            SoundManager.PlaySound(level.gm.soundManager.snowLandSound, view.audioSource3, .7f, .8f, 1.2f, 1.3f, true, position);
            // Subtracting the cycle instead of zeroing keeps the overshoot; for example, 27.5 plus
            // 2 gives 29.5, which fires and leaves 1.5.
            ShootBackSpikeTimer -= shootBackSpikeCycleDuration;
            IceSpikeModel p = new IceSpikeModel(level, position.x, position.y + 4, false);
            // The angle ranges from -π/6 to π/16 radians, so the spike flies at speed 10 from
            // slightly downward to slightly upward. Its horizontal sign points away from the
            // facing direction, behind the creature.
            float rand = UnityEngine.Random.Range(-0.5235988f, 0.19634955f);
            if (!facingRight)
            {
                p.velocity = new Vector2((float)Math.Cos(rand) * 10, (float)Math.Sin(rand) * 10);
            }
            else
            {
                p.velocity = new Vector2(-(float)Math.Cos(rand) * 10, (float)Math.Sin(rand) * 10);
            }
            level.AddMonster(p);
            ThrowOffCrystalMist(p.velocity);
        }
    }

    public void ThrowOffCrystalMist(Vector2 velocity)
    {
        // Spawns three mist particles along the spike's path at 1.8, 2.0 and 2.2 times its
        // velocity, with small jitter; a (10, 0) spike gives x speeds of about 18, 20 and 22.
        string prefab = "Crystal Mist";
        for (int i = 0; i < 3; i++)
        {
            ParticleModel part = new ParticleModel(prefab, level, position.x, position.y + 4);
            part.checkCollisions = false;
            part.velocity.x = (velocity.x * (1.8f + (.2f * (float)i))) + UnityEngine.Random.Range(-.035f, .035f);
            part.velocity.y = (velocity.y * (1.8f + (.2f * (float)i))) + UnityEngine.Random.Range(-.035f, .035f);
            part.ay = UnityEngine.Random.Range(-.2f, .2f);
            part.rotation = UnityEngine.Random.Range(0, 360);
            part.timeToLive = UnityEngine.Random.Range(12f, 14f);
            part.fadeOut = true;
            part.fadeOutImmediately = true;
            level.AddParticle(part);
        }
    }

    private void MoveJumping(float deltaTimeRate)
    {
        AnimationFrame += deltaTimeRate;
        // Phase 1 holds still on the ground for 48 frames, then launches upward at 10 with the
        // timer reset.
        if (jumpPhase == 1)
        {
            onGround = true;
            velocity = new Vector2(0, 0);
            if(AnimationFrame >= 48 && jumpPhase == 1)
            {
                jumpPhase = 2;
                velocity = new Vector2(0, 10);
                AnimationFrame = 0;
            }
        }
        else if (jumpPhase == 2)
        {
            onGround = false;
            // Gravity is 0.5 per fixed-step unit and falling speed is capped at 7.
            velocity.y -= .5f * deltaTimeRate;
            if (velocity.y < -7)
            {
                velocity.y = -7;
            }
            // Reaching the fixed ceiling height snaps the creature to it, plays a landing stomp
            // with a 1.0 shake, and enters phase 3 with zero velocity.
            if (position.y >= -10.34f)
            {
                level.gm.soundManager.PlayGlobalSound2(level.gm.soundManager.monsterSmallStep, .9f, 1f, .9f, 1.1f);
                SoundManager.PlaySound(level.gm.soundManager.snowLandSound, view.audioSource3, .7f, .8f, .6f, .7f, true, position);
                level.view.ShakeCamera(1f, .1f);
                position.y = -10.34f;
                jumpPhase = 3;
                velocity = new Vector2(0, 0);
                AnimationFrame = 0;
            }
        }
        else if (jumpPhase == 3)
        {
            onGround = false;
            velocity = new Vector2(0, 0);
            // Hangs motionless for 90 frames before starting to fall.
            if(AnimationFrame >= 90)
            {
                jumpPhase = 4;
                AnimationFrame = 0;
            }
        }
        else if (jumpPhase == 4)
        {
            onGround = false;
            // Falls from rest using the same gravity and cap as phase 2.
            velocity.y -= .5f * deltaTimeRate;
            if (velocity.y < -7)
            {
                velocity.y = -7;
            }
            // The floor is tileRows minus 2 rows below zero; for example, 20 rows of height 1 give
            // -18. Position snaps there so the fall never overshoots.
            if (position.y <= -(level.tiles.tileHeight * (level.tiles.tileRows - 2)))
            {
                position.y = -(level.tiles.tileHeight * (level.tiles.tileRows - 2));
                jumpPhase = 5;
                AnimationFrame = 0;
                velocity = new Vector2(0, 0);

                level.gm.soundManager.PlayGlobalSound2(level.gm.soundManager.monsterBigStep, .9f, 1f, .9f, 1.1f);
                SoundManager.PlaySound(level.gm.soundManager.snowLandSound, view.audioSource3, .7f, .8f, .6f, .7f, true, position);
                level.view.ShakeCamera(3f, .1f);

                // A living creature sends out a spike shooter at y = -1, moving at 10 toward
                // Chris's side; a dead one spawns nothing.
                if (!dead)
                {
                    IceSpikeShooterModel spikeShooter = new IceSpikeShooterModel(level, position.x, -1);
                    if (level.chris.position.x < position.x)
                    {
                        spikeShooter.velocity = new Vector2(-10, 0);
                    }
                    else
                    {
                        spikeShooter.velocity = new Vector2(10, 0);
                    }
                    level.AddMonster(spikeShooter);
                }
            }
        }
        else if (jumpPhase == 5)
        {
            onGround = true;
            velocity = new Vector2(0, 0);
            // After 60 grounded frames a jump-and-turn flips facing, and both variants return to
            // walking with a new stepsToJump.
            if (AnimationFrame >= 60)
            {
                if (behaviorState == BehaviorStates.JUMPING_AND_TURNING)
                {
                    facingRight = !facingRight;
                }
                StartWalking();
            }
        }
    }

    private void MoveExploding(float deltaTimeRate)
    {
        AnimationFrame += deltaTimeRate;
        // Spawns an explosion whenever the whole part of the timer is a multiple of 6, up to 120.
        // At a rate of 1 that means frames 6, 12 and so on up to 120; at a rate below 1 one
        // multiple can fire twice, for example 6.0 and 6.5.
        if((int)AnimationFrame % 6 == 0 && AnimationFrame <= 120)
        {
            CreateExplosion();
        }
        // After 24 frames a single glow particle appears, forced to the side opposite the facing
        // flag, matching the view's mirrored sprite.
        if (!createdGlow && AnimationFrame > 24)
        {
            level.view.ShakeCamera(2f, .1f);
            createdGlow = true;
            ParticleModel glowPart = new ParticleModel("Ice Creature Glow", level, position.x, position.y);
            glowPart.ay = 0;
            glowPart.velocity = new Vector2(0, 0);
            glowPart.timeToLive = 60;
            glowPart.fadeIn = true;
            glowPart.inFront = true;
            if (facingRight)
            {
                glowPart.forceLeft = true;
            }
            else
            {
                glowPart.forceRight = true;
            }
            level.AddParticle(glowPart);
        }
        // After 84 frames seven chunks scatter, the creature removes itself and the victory script
        // starts.
        if (!createdChunks && AnimationFrame > 84)
        {
            level.view.ShakeCamera(4f, .1f);
            createdChunks = true;
            CreateChunk("Ice Creature Chunk1", 12, 14);
            CreateChunk("Ice Creature Chunk2", 6, -4);
            CreateChunk("Ice Creature Chunk3", 16, 0);
            CreateChunk("Ice Creature Chunk4", -8, -2);
            CreateChunk("Ice Creature Chunk5", -12, 16);
            CreateChunk("Ice Creature Chunk6", -16, 2);
            CreateChunk("Ice Creature Chunk7", 4, 4);
            level.RemoveMonster(this);
            level.StartVictoryScript();

            PurpleSpellModel firePurpleSpell = new PurpleSpellModel(level, position.x, position.y + 3);
            firePurpleSpell.PlayAnimation("IceMagic");
            firePurpleSpell.id = "IceMagic";
            level.AddMonster(firePurpleSpell);
            // Registers the spell in monsterMap under its id so other code can find it by that
            // key.
            level.monsterMap[firePurpleSpell.id] = firePurpleSpell;
        }
    }

    private void CreateChunk(string type, float vx, float vy)
    {
        ParticleModel p = new ParticleModel(type, level, position.x, position.y);
        p.velocity = new Vector2(vx, vy);
        // A horizontal speed of zero counts as moving right.
        if (vx < 0)
        {
            p.forceLeft = true;
        }
        else
        {
            p.forceRight = true;
        }
        level.AddParticle(p);
    }

    private void CreateExplosion()
    {
        // Places the explosion at a random point inside the body box.
        ParticleModel p = new ParticleModel("Explosion", level, position.x + UnityEngine.Random.Range(-ICE_CREATURE_WIDTH/2, ICE_CREATURE_WIDTH/2), position.y + UnityEngine.Random.Range(0, ICE_CREATURE_HEIGHT));
        p.velocity.x = 0;
        p.velocity.y = 0;
        p.ay = 0;
        p.timeToLive = 16;
        p.fadeOut = true;
        p.inFront = true;
        level.AddParticle(p);
        level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.fireballLandBigSound, .9f, 1f, .8f, 1.2f);
        Util.Rumble(0.5f, 1f);
    }

    private void StartRoaring()
    {
        behaviorState = BehaviorStates.ROARING;
        velocity = new Vector2(0, 0);
        AnimationFrame = 0;

        // Uses the first audio source, separate from the hurt roar on audioSource2, so both can
        // sound together.
        SoundManager.PlaySound(level.gm.soundManager.roar1Sound, view.audioSource, 1f, 1f, .7f, .7f, true, position);
    }

    private void StartWalking()
    {
        behaviorState = BehaviorStates.WALKING;
        velocity = new Vector2(0, 0);
        AnimationFrame = 0;
        // The integer overload of Random.Range excludes its maximum, so this yields 2 or 3 strides
        // before the next jump.
        stepsToJump = UnityEngine.Random.Range(2, 4);
    }

    private void StartJumping()
    {
        behaviorState = BehaviorStates.JUMPING;
        velocity = new Vector2(0, 0);
        AnimationFrame = 0;
        // Every jump starts at phase 1 with the timer at 0, because phase timings count from zero.
        jumpPhase = 1;
    }

    private void StartJumpingAndTurning()
    {
        behaviorState = BehaviorStates.JUMPING_AND_TURNING;
        velocity = new Vector2(0, 0);
        AnimationFrame = 0;
        jumpPhase = 1;
    }

    private void StartExploding()
    {
        behaviorState = BehaviorStates.EXPLODING;
        velocity = new Vector2(0, 0);
        AnimationFrame = 0;
    }

    public override void OnDamageChris() {

    }

    public override bool BlocksSpells() {
        // Uses the same set of vulnerable states as Damage, so spells pass through exactly when
        // hits are ignored.
        if (behaviorState == BehaviorStates.IDLE || behaviorState == BehaviorStates.ROARING || behaviorState == BehaviorStates.EXPLODING)
        {
            return false;
        }
        return true;
    }

    public override bool CanBeLightninged() {
        if (behaviorState == BehaviorStates.IDLE || behaviorState == BehaviorStates.ROARING || behaviorState == BehaviorStates.EXPLODING)
        {
            return false;
        }
        return true;
    }

    public override bool CanHurtChris() {
        // Also false once dead, which in turn makes GetMonsterPows return null.
        if (dead || behaviorState == BehaviorStates.IDLE || behaviorState == BehaviorStates.ROARING || behaviorState == BehaviorStates.EXPLODING)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Hides an inherited member of the same name; as a nested class it reads the model's private
    /// state, jumpPhase and AnimationFrame, directly.
    /// </summary>
    new private class IceCreatureView : MonsterView {
        IceCreatureModel iceCreatureModel;
        public float frame;

        public IceCreatureView(IceCreatureModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            iceCreatureModel = monsterModel;
            forceHighlightAlpha = 1;
            tintHighlights = false;
        }

        public override void Update()
        {
            string sound = null;
            string shading = null;
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            // flipX is set again from facingRight every Update, so the extra toggles in the jump
            // branches mirror only the current frame and never build up.
            if (iceCreatureModel.facingRight)
            {
                spriteRenderer.flipX = true;
            }
            else
            {
                spriteRenderer.flipX = false;
            }

            if (iceCreatureModel.behaviorState == BehaviorStates.IDLE)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[0];
            }
            else if (iceCreatureModel.behaviorState == BehaviorStates.ROARING)
            {
                if(iceCreatureModel.AnimationFrame < 6)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[13];
                }
                else if (iceCreatureModel.AnimationFrame < 12)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[14];
                }
                else if (iceCreatureModel.AnimationFrame < 18)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[15];
                }
                else if (iceCreatureModel.AnimationFrame < 84)
                {
                    // After frame 18 the roar loops sprites 16 to 18 in 6-frame steps until frame
                    // 84; for example, frame 50 gives (50 - 18) % 18 = 14, which selects index 18.
                    float f = (iceCreatureModel.AnimationFrame - 18) % 18;
                    if (f < 6)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[16];
                    }
                    else if (f < 12)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[17];
                    }
                    else
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[18];
                    }
                    sound = "IceCreatureRoar4";
                }
                else if (iceCreatureModel.AnimationFrame < 88)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[19];
                }
                else
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[0];
                }
            }
            else if (iceCreatureModel.behaviorState == BehaviorStates.WALKING)
            {
                // Walk sprites change every 5 frames up to frame 50, then hold until 64, and show
                // the idle sprite for the rest of the 72-frame stride.
                if (iceCreatureModel.AnimationFrame < 5)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[20];
                }
                else if (iceCreatureModel.AnimationFrame < 10)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[21];
                }
                else if (iceCreatureModel.AnimationFrame < 15)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[22];
                }
                else if (iceCreatureModel.AnimationFrame < 20)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[23];
                }
                else if (iceCreatureModel.AnimationFrame < 25)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[24];
                }
                else if (iceCreatureModel.AnimationFrame < 30)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[25];
                }
                else if (iceCreatureModel.AnimationFrame < 35)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[27];
                }
                else if (iceCreatureModel.AnimationFrame < 40)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[28];
                }
                else if (iceCreatureModel.AnimationFrame < 45)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[29];
                }
                else if (iceCreatureModel.AnimationFrame < 50)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[30];
                }
                else if (iceCreatureModel.AnimationFrame < 64)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[31];
                }
                else
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[0];
                }
            }
            else if (iceCreatureModel.behaviorState == BehaviorStates.JUMPING || iceCreatureModel.behaviorState == BehaviorStates.JUMPING_AND_TURNING)
            {
                if(iceCreatureModel.jumpPhase == 1)
                {
                    if(iceCreatureModel.AnimationFrame < 8)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[1];
                    }
                    else
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[2];
                    }
                }
                else if (iceCreatureModel.jumpPhase == 2)
                {
                    if (iceCreatureModel.AnimationFrame < 8)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[3];
                    }
                    else
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[4];
                    }
                }
                else if (iceCreatureModel.jumpPhase == 3)
                {
                    if (iceCreatureModel.AnimationFrame < 8)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[5];
                    }
                    else
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[6];
                    }
                }
                else if (iceCreatureModel.jumpPhase == 4)
                {
                    // The turning variant steps through three sprites, while the plain jump shows
                    // the last one mirrored against facing.
                    if (iceCreatureModel.AnimationFrame < 8)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[7];
                    }
                    else if(iceCreatureModel.behaviorState == BehaviorStates.JUMPING_AND_TURNING)
                    {
                        if (iceCreatureModel.AnimationFrame < 16)
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[8];
                        }
                        else if (iceCreatureModel.AnimationFrame < 24)
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[9];
                        }
                        else
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[10];
                        }
                    }
                    else
                    {
                        spriteRenderer.flipX = !spriteRenderer.flipX;
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[10];
                    }
                }
                else if (iceCreatureModel.jumpPhase == 5)
                {
                    // The plain jump stays mirrored on landing, until StartWalking returns to
                    // normal facing.
                    if (iceCreatureModel.behaviorState != BehaviorStates.JUMPING_AND_TURNING)
                    {
                        spriteRenderer.flipX = !spriteRenderer.flipX;
                    }
                    if(iceCreatureModel.AnimationFrame < 4)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[11];
                    }
                    else
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[12];
                    }
                }
            }
            else if (iceCreatureModel.behaviorState == BehaviorStates.EXPLODING)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[15];
                if (iceCreatureModel.AnimationFrame < 8)
                {
                    sound = "IceCreatureExploding1";
                }
                else if (iceCreatureModel.AnimationFrame < 16)
                {
                    sound = "IceCreatureExploding2";
                }
                else if (iceCreatureModel.AnimationFrame < 24)
                {
                    sound = "IceCreatureExploding3";
                }
                else if (iceCreatureModel.AnimationFrame < 32)
                {
                    sound = "IceCreatureExploding4";
                }
                else if (iceCreatureModel.AnimationFrame < 56)
                {
                    sound = "IceCreatureExploding5";
                }
                else
                {
                    sound = "IceCreatureExploding6";
                }
            }

            if (iceCreatureModel.BlinkingInvulnerableTimer > 0)
            {
                // Visible when the whole part of the timer is even, so the sprite blinks once per
                // fixed-step unit; a timer of 5.3 hides it and 4.9 shows it.
                if ((int)iceCreatureModel.BlinkingInvulnerableTimer % 2 == 0)
                {
                    spriteRenderer.enabled = true;
                }
                else
                {
                    spriteRenderer.enabled = false;
                }
            }
            else
            {
                spriteRenderer.enabled = true;
            }
            UpdateShadingAndLighting(sound, shading);
            // All three sources are re-panned each frame while playing, so sounds follow the
            // moving creature.
            if (audioSource.isPlaying)
            {
                SoundManager.PanSoundToLocation(audioSource, iceCreatureModel.position);
            }
            if (audioSource2.isPlaying)
            {
                SoundManager.PanSoundToLocation(audioSource2, iceCreatureModel.position);
            }
            if (audioSource3.isPlaying)
            {
                SoundManager.PanSoundToLocation(audioSource3, iceCreatureModel.position);
            }
        }

        override public void Undraw()
        {
            base.Undraw();
        }
    }

    public override void Deactivate()
    {

    }

    override public MonsterModel.Sharpness GetSharpness() {
        return Sharpness.SHARP;
    }

    public override int GetBossPortraitIndex()
    {
        return 6;
    }

    /// <summary>
    /// The only damaging rect is a 4.06-by-0.91 strip centred on position.x, resting on top of the
    /// body box.
    /// </summary>
    public override List<Rect> GetMonsterPows() {
        if (CanHurtChris())
        {
            hunchPow.y = position.y + ICE_CREATURE_HEIGHT;
            hunchPow.height = .91f;
            hunchPow.width = 4.06f;
            hunchPow.x = position.x - hunchPow.width / 2;
            // It drops 1 unit in jump phases 1 and 5, and while walking before frame 10 or after
            // frame 40, tracking the body's lower poses.
            if (behaviorState == BehaviorStates.JUMPING || behaviorState == BehaviorStates.JUMPING_AND_TURNING)
            {
                if (jumpPhase == 2 || jumpPhase == 3 || jumpPhase == 4)
                {
                }
                else
                {
                    hunchPow.y -= 1;
                }
            }
            else if (behaviorState == BehaviorStates.WALKING)
            {
                if (AnimationFrame < 10 || AnimationFrame > 40)
                {
                    hunchPow.y -= 1;
                }
            }
            // The same list instance comes back on every call with its single slot refreshed; null
            // means no contact damage.
            pows[0] = hunchPow;

            return pows;
        }
        return null;
    }
    public override bool CheckMonsterPowsAsHitbox() {
        return true;
    }

    public override void PlayAnimation(string animationName) {
        // Script hooks: "Turn Left" and "Turn Right" change only the facing flag, and unknown
        // names do nothing.
        if (animationName == "Idle")
        {
            behaviorState = BehaviorStates.IDLE;
        }
        else if (animationName == "Turn Left")
        {
            facingRight = false;
        }
        else if (animationName == "Turn Right")
        {
            facingRight = true;
        }
        else if (animationName == "Pose")
        {
            StartRoaring();
        }
        else if (animationName == "Fight")
        {
            StartWalking();
            // Overrides the random count from StartWalking, so the first jump comes after exactly
            // two strides.
            stepsToJump = 2;
        }
    }
}
