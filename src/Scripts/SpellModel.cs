/*
 * Models one spell or projectile, with every behaviour chosen by comparing the type string. On
 * each fixed step FixedUpdate plays a creation sound once, moves the spell, adds a damage record
 * to level.pows, throws off particles and sets gone when the spell's life ends. Collide receives
 * the rect that was hit and whether it belongs to an enemy, then destroys, bounces or shatters the
 * spell by type, and for five types it queues an explosion spell through level.AddSpell.
 * GetHitbox, GetLightRange and GetLightColor give per-type geometry and lighting. GetView creates
 * the paired SpellView on first use, so the first sound call can be what creates it.
 */
using UnityEngine;

public class SpellModel : MovingModel
{
    /// <summary>
    /// Type strings are matched by exact equality throughout the class; a type that a branch does
    /// not list gets nothing from it, so a thunder spell never moves and has a zero-size hitbox.
    /// </summary>
    public const string TYPE_FIREBALL = "Fireball";
    public const string TYPE_SUPER_FIREBALL = "SuperFireball";
    public const string TYPE_SUPER_FIREBALL2 = "SuperFireball2";
    public const string TYPE_CRYSTAL = "Crystal";
    public const string TYPE_THUNDER = "Lightning";
    public const string TYPE_DEFENSE = "Defense";
    public const string TYPE_FIREBALL_EXPLOSION = "FireballExplosion";
    public const string TYPE_CRYSTAL_EXPLOSION = "CrystalExplosion";
    public const string TYPE_TORPEDO = "Torpedo";
    public const string TYPE_MASTER_SWORD_SHOT = "MasterSwordShot";

    public LevelModel level;
    public string type;
    /// <summary>
    /// Set once the spell should be removed and never cleared here; IsGone simply reports it.
    /// </summary>
    public bool gone;
    public SpellView view;

    /// <summary>
    /// Set only by hits that end the spell: fireball types, a shattering crystal, a torpedo past
    /// its first step and a sword shot.
    /// </summary>
    public bool collided;
    /// <summary>
    /// Counts down in fixed steps after a crystal bounces off a non-enemy; Collide ignores crystal
    /// hits until it is back at exactly zero.
    /// </summary>
    public float JustBouncedTimer = 0f;
    /// <summary>
    /// A crystal shatters when this reaches zero, so with the default of 2 it bounces off one
    /// surface and breaks on the second, or breaks at once on an enemy.
    /// </summary>
    public int bounces = 2;

    public float defenseAngle;
    public float defenseZAngle;

    public float frame;
    public float thunderAngle;
    public float thunderScale = 1f;

    /// <summary>
    /// Negative means unset; only the two explosion types count it down, and the explosions that
    /// Collide creates start at 8.
    /// </summary>
    public float timeToLive = -1f;

    public Vector2 initialVelocity;

    public int frames;

    /// <summary>
    /// Lets each type play its creation sound on its first fixed step only.
    /// </summary>
    public bool playedCreateSound;

    public SpellModel(string type, LevelModel level, float startX, float startY) : base(startX, startY)
    {
        this.level = level;
        this.type = type;
    }

    public bool PiercesBackdrop()
    {
        // Only the largest fireball reports true here; this class does not itself read the answer.
        return type == TYPE_SUPER_FIREBALL2;
    }

    public void FixedUpdate()
    {
        // Counts fixed steps since creation; Collide uses it to ignore torpedo hits before the
        // second step.
        frames++;

        if (type == TYPE_FIREBALL || type == TYPE_SUPER_FIREBALL || type == TYPE_SUPER_FIREBALL2)
        {
            if (!playedCreateSound)
            {
                playedCreateSound = true;
                if (type == TYPE_SUPER_FIREBALL2)
                {
                    SoundManager.PlaySound(level.gm.soundManager.fireballBigSound, GetView().audioSource, 0.65f, 0.75f, 0.8f, 1.2f, true, this.position);
                }
                else
                {
                    SoundManager.PlaySound(level.gm.soundManager.fireballSound, GetView().audioSource, 0.7f, 0.8f, 0.8f, 1.2f, true, this.position);
                }
            }

            FixedUpdateMovement();

            // Defaults for the two Pow values that vary by size: the plain fireball keeps 1 and 8,
            // the super fireball raises only the first to 1.5, and the second super fireball uses
            // 2 and 20.
            float scale = 1.0f;
            float speed = 8f;
            if (type == TYPE_SUPER_FIREBALL)
            {
                scale = 1.5f;
            }
            else if (type == TYPE_SUPER_FIREBALL2)
            {
                scale = 2f;
                speed = 20f;
            }
            // A new Pow is added on every fixed step while the spell flies, built from the current
            // hitbox and 1.5 times the current velocity.
            Pow pow = new Pow(GetHitbox(), velocity.x * 1.5f, velocity.y * 1.5f, scale, speed, charged: false, defense: false, isMagic: true, isMelee: false);
            level.pows.Add(pow);

            // Each call spawns a spark three times in four, so two calls give on average 1.5
            // sparks per step.
            ThrowOffFirespark(false);
            ThrowOffFirespark(false);
            // Smoke is keyed to the player's frame counter rather than to this spell's own frames,
            // so it appears every fourth player frame.
            if (type == TYPE_SUPER_FIREBALL2 && level.chris.frame % 4 == 0)
            {
                Util.ThrowOffSmoke(this.position, level, velocity, false);
            }
        }
        else if (type == TYPE_CRYSTAL)
        {
            if (!playedCreateSound)
            {
                playedCreateSound = true;
                SoundManager.PlaySound(level.gm.soundManager.crystalSound, GetView().audioSource, 0.9f, 1f, 0.8f, 1.2f, true, this.position);
            }

            FixedUpdateMovement();

            Pow pow = new Pow(GetHitbox(), velocity.x * 1.5f, velocity.y * 1.5f, damage: 1.0f, iframes: 8f, charged: false, defense: false, isMagic: true, isMelee: false);
            level.pows.Add(pow);

            // Inside FixedUpdate, Unity's Time.deltaTime equals Time.fixedDeltaTime, so this ratio
            // is 1 and the timer drops by one per step; the clamp below then keeps it from going
            // negative, because Collide tests for exactly zero.
            if (JustBouncedTimer > 0)
            {
                JustBouncedTimer -= Time.deltaTime / Time.fixedDeltaTime;
            }

            if (JustBouncedTimer < 0)
            {
                JustBouncedTimer = 0;
            }

            ThrowOffCrystalMist();
        }
        else if (type == TYPE_DEFENSE)
        {
            if (!playedCreateSound)
            {
                playedCreateSound = true;
                SoundManager.PlaySound(level.gm.soundManager.defenseOnSound, GetView().audioSource, 0.4f, 0.4f, 1f, 1f, true, this.position);
            }

            // The shield orbits an ellipse 1.05 wide and 0.21 tall, centred 0.95 above the player;
            // at 6 degrees per step one orbit takes 60 steps.
            float radiusX = 1.05f;
            defenseAngle += 6;
            if (defenseAngle > 360)
            {
                defenseAngle -= 360;
            }
            float newX = level.chris.position.x + Mathf.Cos(defenseAngle * Mathf.PI / 180) * radiusX;
            float newY = level.chris.position.y + 0.95f + Mathf.Sin(defenseAngle * Mathf.PI / 180) * radiusX * 0.2f;
            Vector3 newShield = new Vector3(newX, newY, 0);
            // Tilts the whole ellipse by defenseZAngle around the same centre, so the orbit can
            // lean without changing its shape.
            newShield = Util.RotatePointAroundPivot(newShield, new Vector3(level.chris.position.x, level.chris.position.y + 0.95f, 0), new Vector3(0, 0, defenseZAngle));
            this.position = newShield;
            // The shield lives only while the game data says defense is active; once it goes off,
            // the spell ends with a sound and a shatter particle in that same step.
            if (!level.gm.gameData.defenseActive)
            {
                gone = true;
                SoundManager.PlaySound(level.gm.soundManager.defenseOffSound, GetView().audioSource, 0.4f, 0.4f, 1f, 1f, true, this.position);
                ThrowOffDefenseShatter();
            }
        }
        else if (type == TYPE_THUNDER)
        {
            // Adds one per fixed step, so frame is 1 after the first step (not yet above 1) and 2
            // after the second, which ends the bolt.
            frame += Time.deltaTime / Time.fixedDeltaTime;
            if (frame > 1)
            {
                this.gone = true;
            }
        }
        else if (type == TYPE_FIREBALL_EXPLOSION || type == TYPE_CRYSTAL_EXPLOSION)
        {
            // Counts down one per step; an explosion created with 8 is gone on its eighth step.
            timeToLive -= Time.deltaTime / Time.fixedDeltaTime;
            if (timeToLive <= 0)
            {
                gone = true;
            }
        }
        else if (type == TYPE_TORPEDO)
        {
            if (!playedCreateSound)
            {
                playedCreateSound = true;
                SoundManager.PlaySound(level.gm.soundManager.fireballBigSound, GetView().audioSource, 0.45f, 0.55f, 0.7f, 0.9f, true, this.position);
            }

            FixedUpdateMovement();

            float scale = 1f;

            // Same damage record as the fireballs but built with isMagic false, which makes it the
            // only non-magic pow in this class.
            Pow pow = new Pow(GetHitbox(), velocity.x * 1.5f, velocity.y * 1.5f, scale, iframes: 8f, charged: false, defense: false, isMagic: false, isMelee: false);
            level.pows.Add(pow);

            // Bubbles start half a unit behind the torpedo along its heading and drift backward at
            // about three quarters of its speed.
            Vector2 pos = (Vector2)this.position + velocity.normalized * -0.5f;

            Util.ThrowOffBubble(level, pos, velocity * -0.77f, false, 1f);
            Util.ThrowOffBubble(level, pos, velocity * -0.75f, false, 1f);
            Util.ThrowOffBubble(level, pos, velocity * -0.73f, false, 1f);
        }
        else if (type == TYPE_MASTER_SWORD_SHOT)
        {
            if (!playedCreateSound)
            {
                playedCreateSound = true;
                SoundManager.PlaySound(level.gm.soundManager.fireballBigSound, GetView().audioSource, 0.45f, 0.55f, 1.2f, 1.3f, true, this.position);
            }

            FixedUpdateMovement();

            float scale = 1f;

            Pow pow = new Pow(GetHitbox(), velocity.x * 1.5f, velocity.y * 1.5f, scale, iframes: 8f, charged: false, defense: false, isMagic: true, isMelee: false);
            level.pows.Add(pow);

            Util.ThrowOffGreenSpark(this.position, level);
            Util.ThrowOffGreenSpark(this.position, level);
        }

        // Runs for every type on each step, so the view and its audio source exist from the first
        // step even for types that play no sound.
        SoundManager.PanSoundToLocation(GetView().audioSource, this.position);
    }

    /// <summary>
    /// Returns a rect centred on position, with pixel-style sizes converted through Util; for
    /// example the fireball's 18 by 18 box starts 9 left of and 9 below the centre. The torpedo
    /// uses fixed world sizes, and every other type gets a zero rect.
    /// </summary>
    public Rect GetHitbox()
    {
        if (type == TYPE_FIREBALL)
        {
            return new Rect(position.x - Util.ConvertWidthFromAirToUnity(9), position.y - Util.ConvertWidthFromAirToUnity(9), Util.ConvertWidthFromAirToUnity(18), Util.ConvertWidthFromAirToUnity(18));
        }
        else if (type == TYPE_SUPER_FIREBALL)
        {
            return new Rect(position.x - Util.ConvertWidthFromAirToUnity(11), position.y - Util.ConvertWidthFromAirToUnity(12), Util.ConvertWidthFromAirToUnity(22), Util.ConvertWidthFromAirToUnity(24));
        }
        else if (type == TYPE_SUPER_FIREBALL2)
        {
            return new Rect(position.x - Util.ConvertWidthFromAirToUnity(18), position.y - Util.ConvertWidthFromAirToUnity(20), Util.ConvertWidthFromAirToUnity(36), Util.ConvertWidthFromAirToUnity(40));
        }
        else if (type == TYPE_CRYSTAL)
        {
            return new Rect(position.x - Util.ConvertWidthFromAirToUnity(12), position.y - Util.ConvertWidthFromAirToUnity(12), Util.ConvertWidthFromAirToUnity(24), Util.ConvertWidthFromAirToUnity(24));
        }
        else if (type == TYPE_TORPEDO)
        {
            return new Rect(position.x - 0.5f, position.y - 0.15f, 1f, 0.3f);
        }
        else if (type == TYPE_MASTER_SWORD_SHOT)
        {
            return new Rect(position.x - Util.ConvertWidthFromAirToUnity(11), position.y - Util.ConvertWidthFromAirToUnity(12), Util.ConvertWidthFromAirToUnity(22), Util.ConvertWidthFromAirToUnity(24));
        }
        return new Rect(0, 0, 0, 0);
    }

    public void ThrowOffFirespark(bool anyDirection)
    {
        string newType;

        // With int arguments, Random.Range returns 0 to 3 with the maximum excluded, so each
        // sprite has one chance in four and a 3 spawns nothing.
        float rand = UnityEngine.Random.Range(0, 4);
        if (rand < 1)
        {
            newType = "Firespark1";
        }
        else if (rand < 2)
        {
            newType = "Firespark2";
        }
        else if (rand < 3)
        {
            newType = "Firespark3";
        }
        else
        {
            return;
        }

        ParticleModel p = new ParticleModel(newType, level, position.x + UnityEngine.Random.Range(-0.1f, 0.1f), position.y + UnityEngine.Random.Range(-0.1f, 0.1f));
        p.checkCollisions = true;
        // Drifts behind the fireball: with velocity.x 30 this gives (30 - 20) / 5 = 2; the
        // vertical speed is random within plus or minus 2.
        p.velocity.x = (this.velocity.x - Mathf.Sign(this.velocity.x) * 20f) / 5f;
        p.velocity.y = UnityEngine.Random.Range(-10f, 10f) / 5f;
        p.ay = -0.1f;
        // The burst on impact overrides the trailing motion with a random velocity in any
        // direction and stronger gravity.
        if (anyDirection)
        {
            p.velocity.x = (float)UnityEngine.Random.Range(-10f, 10f);
            p.velocity.y = (float)UnityEngine.Random.Range(-10f, 10f);
            p.ay = -0.5f;
        }
        p.timeToLive = 30f + UnityEngine.Random.Range(-10f, 10f);
        p.fadeOut = true;
        level.AddParticle(p);
    }

    /// <summary>
    /// Values 1 to 7 pick their own sprite, and any other value, including 0 or negatives, falls
    /// through to the eighth.
    /// </summary>
    public void ThrowOffCrystalPiece(int pieceType)
    {
        string newType;

        if (pieceType == 1)
        {
            newType = "Crystal Piece1";
        }
        else if (pieceType == 2)
        {
            newType = "Crystal Piece2";
        }
        else if (pieceType == 3)
        {
            newType = "Crystal Piece3";
        }
        else if (pieceType == 4)
        {
            newType = "Crystal Piece4";
        }
        else if (pieceType == 5)
        {
            newType = "Crystal Piece5";
        }
        else if (pieceType == 6)
        {
            newType = "Crystal Piece6";
        }
        else if (pieceType == 7)
        {
            newType = "Crystal Piece7";
        }
        else
        {
            newType = "Crystal Piece8";
        }

        ParticleModel p = new ParticleModel(newType, level, position.x + UnityEngine.Random.Range(-0.1f, 0.1f), position.y + UnityEngine.Random.Range(-0.1f, 0.1f));
        p.checkCollisions = true;
        p.velocity.x = (float)UnityEngine.Random.Range(-10f, 10f);
        p.velocity.y = (float)UnityEngine.Random.Range(-10f, 10f);
        p.ay = -1f;
        p.timeToLive = 30f + UnityEngine.Random.Range(-10f, 10f);
        p.fadeOut = true;
        level.AddParticle(p);
    }

    public void ThrowOffCrystalMist()
    {
        string newType;

        // An int from 0 to 3, so mist appears three times in four steps.
        float rand = UnityEngine.Random.Range(0, 4);
        if (rand < 3)
        {
            newType = "Crystal Mist";
        }
        else
        {
            return;
        }

        ParticleModel p = new ParticleModel(newType, level, position.x, position.y);
        p.checkCollisions = false;
        // Each axis moves 20 units against the spell's motion and is then halved, so with
        // velocity.x 30 the mist gets 5.
        p.velocity.x = (this.velocity.x - Mathf.Sign(this.velocity.x) * 20f) / 2f;
        p.velocity.y = (this.velocity.y - Mathf.Sign(this.velocity.y) * 20f) / 2f;
        // Mathf.Sign(0) is 1, so a still axis would otherwise gain -10; forcing it to zero keeps
        // mist from drifting on an axis the spell is not moving on.
        if (velocity.x == 0)
        {
            p.velocity.x = 0;
        }
        if (velocity.y == 0)
        {
            p.velocity.y = 0;
        }
        p.ay = UnityEngine.Random.Range(-0.2f, 0.2f);
        p.rotation = UnityEngine.Random.Range(0, 360);
        p.timeToLive = UnityEngine.Random.Range(4f, 6f);
        p.fadeOut = true;
        level.AddParticle(p);
    }

    public void ThrowOffDefenseShatter()
    {
        string newType = "Defense Shatter";

        ParticleModel p = new ParticleModel(newType, level, position.x, position.y);
        p.checkCollisions = false;
        p.velocity.x = 0;
        p.velocity.y = 0;
        p.ay = 0;
        p.timeToLive = UnityEngine.Random.Range(6f, 8f);
        p.fadeOut = false;
        level.AddParticle(p);
    }

    public bool IsGone()
    {
        return this.gone;
    }

    public void Collide(Rect hitbox, bool isEnemy)
    {
        if (type == TYPE_FIREBALL || type == TYPE_SUPER_FIREBALL || type == TYPE_SUPER_FIREBALL2)
        {
            gone = true;

            // Sixty calls each spawn a spark three times in four, so about 45 sparks burst in
            // random directions.
            for (int i = 1; i <= 60; i++)
            {
                ThrowOffFirespark(true);
            }

            if (type != TYPE_SUPER_FIREBALL2)
            {
                ParticleModel p = new ParticleModel("Fireball Burst", level, position.x + UnityEngine.Random.Range(-0.1f, 0.1f), position.y + UnityEngine.Random.Range(-0.1f, 0.1f));
                p.velocity.x = 0;
                p.velocity.y = 0;
                p.ay = 0;
                p.timeToLive = 8f;
                p.fadeOut = true;
                level.AddParticle(p);

                SoundManager.PlaySound(level.gm.soundManager.fireballLandSound, GetView().audioSource, 0.7f, 0.8f, 0.8f, 1.2f, true, this.position);
            }
            else
            {
                ParticleModel p = new ParticleModel("Explosion", level, position.x + UnityEngine.Random.Range(-0.1f, 0.1f), position.y + UnityEngine.Random.Range(-0.1f, 0.1f));
                p.velocity.x = 0;
                p.velocity.y = 0;
                p.ay = 0;
                p.timeToLive = 16f;
                p.fadeOut = true;
                level.AddParticle(p);

                SoundManager.PlaySound(level.gm.soundManager.fireballLandBigSound, GetView().audioSource, 0.9f, 1f, 0.8f, 1.2f, true, this.position);
            }

            collided = true;
        }
        else if (type == TYPE_CRYSTAL)
        {
            // Hits during the cooldown after a wall bounce are ignored completely, so touching the
            // same surface over several steps costs only one bounce.
            if (JustBouncedTimer == 0)
            {
                if (!isEnemy)
                {
                    bounces--;
                    JustBouncedTimer = 3;
                }
                else
                {
                    bounces = 0;
                }

                float hitCenterX = hitbox.x + (hitbox.width / 2.0f);
                float hitCenterY = hitbox.y + (hitbox.height / 2.0f);
                float hitHorizontal = Mathf.Abs(position.x - hitCenterX);
                float hitVertical = Mathf.Abs(position.y - hitCenterY);

                // Chooses the axis to reflect from where the hit rect's centre lies: a centre
                // farther away sideways than vertically flips the horizontal velocity, otherwise
                // the vertical one.
                if (hitHorizontal > hitVertical)
                {
                    // Flips only when moving toward the hit centre; a crystal already moving away
                    // keeps its direction, so a second contact cannot send it back into the
                    // surface.
                    if (hitCenterX > position.x)
                    {
                        if (velocity.x > 0)
                        {
                            velocity.x *= -1;
                        }
                    }
                    else
                    {
                        if (velocity.x < 0)
                        {
                            velocity.x *= -1;
                        }
                    }
                }
                else
                {
                    if (hitCenterY > position.y)
                    {
                        if (velocity.y > 0)
                        {
                            velocity.y *= -1;
                        }
                    }
                    else
                    {
                        if (velocity.y < 0)
                        {
                            velocity.y *= -1;
                        }
                    }
                }

                if (bounces == 0)
                {
                    // The two loops together throw sixteen pieces, two of each of the eight
                    // sprites.
                    for (int i = 1; i <= 8; i++)
                    {
                        ThrowOffCrystalPiece(i);
                    }

                    for (int i = 1; i <= 8; i++)
                    {
                        ThrowOffCrystalPiece(i);
                    }

                    gone = true;

                    collided = true;

                    SoundManager.PlaySound(level.gm.soundManager.crystalShatterSound, GetView().audioSource, 0.3f, 0.4f, 0.8f, 1.2f, true, this.position);
                }
                else
                {
                    SoundManager.PlaySound(level.gm.soundManager.crystalBounceSound, GetView().audioSource, 0.3f, 0.4f, 0.8f, 1.2f, true, this.position);
                }
            }
        }
        else if (type == TYPE_TORPEDO)
        {
            // frames is 1 after the first FixedUpdate, so hits before the second step are ignored,
            // and this early return also skips the explosion spell added below.
            if (frames < 2)
            {
                return;
            }

            gone = true;

            ParticleModel p = new ParticleModel("Explosion", level, position.x + UnityEngine.Random.Range(-0.1f, 0.1f), position.y + UnityEngine.Random.Range(-0.1f, 0.1f));
            p.velocity.x = 0;
            p.velocity.y = 0;
            p.ay = 0;
            p.timeToLive = 16f;
            p.fadeOut = true;
            level.AddParticle(p);

            SoundManager.PlaySound(level.gm.soundManager.fireballLandBigSound, GetView().audioSource, 0.9f, 1f, 0.8f, 1.2f, true, this.position);

            collided = true;
        }
        else if (type == TYPE_MASTER_SWORD_SHOT)
        {
            gone = true;

            for (int i = 1; i <= 60; i++)
            {
                Util.ThrowOffGreenSpark(this.position, level);
            }

            SoundManager.PlaySound(level.gm.soundManager.fireballLandBigSound, GetView().audioSource, 0.9f, 1f, 1.4f, 1.5f, true, this.position);

            collided = true;
        }

        // Runs after the branch above for these five types, so a crystal adds a crystal explosion
        // on every hit that reaches here, bounces included, while the sword shot adds none.
        if (type == TYPE_FIREBALL || type == TYPE_SUPER_FIREBALL || type == TYPE_SUPER_FIREBALL2 || type == TYPE_CRYSTAL || type == TYPE_TORPEDO)
        {
            SpellModel s = new SpellModel(type == TYPE_CRYSTAL ? TYPE_CRYSTAL_EXPLOSION : TYPE_FIREBALL_EXPLOSION, level, position.x, position.y);
            s.timeToLive = 8f;
            level.AddSpell(s);
        }
    }

    /// <summary>
    /// Creates the view on first request at the current position and reuses it afterwards.
    /// </summary>
    public SpellView GetView()
    {
        if (view == null)
        {
            view = new SpellView(this, position.x, position.y);
        }
        return view;
    }

    public float GetLightRange()
    {
        if (type == TYPE_FIREBALL || type == TYPE_SUPER_FIREBALL || type == TYPE_SUPER_FIREBALL2)
        {
            return 5;
        }
        else if (type == TYPE_CRYSTAL)
        {
            return 3;
        }
        else if (type == TYPE_DEFENSE)
        {
            return 3;
        }
        else if (type == TYPE_THUNDER)
        {
            return 5;
        }
        else if (type == TYPE_FIREBALL_EXPLOSION)
        {
            // Fades with the remaining life: 5 at 8 steps left, 2.5 at 4, and 0 at the end; the
            // crystal explosion fades the same way from 3.
            return 5 * (timeToLive / 8f);
        }
        else if (type == TYPE_CRYSTAL_EXPLOSION)
        {
            return 3 * (timeToLive / 8f);
        }
        else if (type == TYPE_MASTER_SWORD_SHOT)
        {
            return 3;
        }
        return 0;
    }

    public Color GetLightColor()
    {
        if (type == TYPE_FIREBALL || type == TYPE_SUPER_FIREBALL || type == TYPE_SUPER_FIREBALL2 || type == TYPE_FIREBALL_EXPLOSION)
        {
            Color color;
            // The parse result is ignored; colour is whatever TryParseHtmlString writes.
            ColorUtility.TryParseHtmlString("#472B06FF", out color);
            return color;
        }
        else if (type == TYPE_CRYSTAL || type == TYPE_CRYSTAL_EXPLOSION)
        {
            Color color;
            ColorUtility.TryParseHtmlString("#272f33FF", out color);
            return color;
        }
        else if (type == TYPE_DEFENSE)
        {
            Color color;
            ColorUtility.TryParseHtmlString("#032502FF", out color);
            return color;
        }
        else if (type == TYPE_THUNDER)
        {
            Color color;
            ColorUtility.TryParseHtmlString("#424236FF", out color);
            return color;
        }
        else if (type == TYPE_MASTER_SWORD_SHOT)
        {
            Color color;
            ColorUtility.TryParseHtmlString("#75fa79FF", out color);
            return color;
        }
        // Types with no light colour, including the torpedo, get black, and GetLightRange gives
        // the torpedo 0 as well.
        return Color.black;
    }
}
