using UnityEngine;

public class NormalBalloonModel : MonsterModel
{
    /// <summary>
    /// Selects the per-type behaviour throughout the model and the sprite choice in the view; only
    /// Lantern responds to Damage, emits light and blocks spells, and only Purple spawns particles
    /// and runs the phase timer.
    /// </summary>
    public NormalBalloonTypes balloonType;
    public bool popped;
    /// <summary>
    /// When set on the balloon popped through Pop, every other balloon of exactly this class in the
    /// level is popped too.
    /// </summary>
    public bool popAllBalloonsUponPopping;
    public bool isCollectable;
    /// <summary>
    /// Passed to the player's ForceInflate when a Purple balloon is touched.
    /// </summary>
    public float forceInflateTimer = 180f;
    /// <summary>
    /// Copied into the sprite's local scale on every view Update.
    /// </summary>
    public float scale = 1f;
    /// <summary>
    /// Counts down in fixed-step units; the phase logic runs only while it is above zero, so with
    /// its default of 0 the velocity is never changed by it.
    /// </summary>
    public float MovementTimer;
    public int MovementPhase = 1;

    public NormalBalloonModel(LevelModel level, float startX, float startY, NormalBalloonTypes balloonType) : base(level, startX, startY)
    {
        dead = false;
        type = "normal_balloon";
        shadowScale = 0f;
        infront = true;
        this.balloonType = balloonType;
        tag = balloonType.ToString();
    }

    /// <summary>
    /// Lanterns are immune to hits, so a hit only shoves a tethered lantern's rigid body by the
    /// blow's force; every other type ignores damage. The bounce sound starts only when the source
    /// is idle, so repeated hits do not restart it.
    /// </summary>
    public override void Damage(Pow pow)
    {
        if (balloonType != NormalBalloonTypes.Lantern)
        {
            return;
        }
        if (tetherInfo != null)
        {
            tetherInfo.rigidBody.AddForce(new Vector2(pow.xforce, pow.yforce));
            if (!view.audioSource.isPlaying)
            {
                SoundManager.PlaySound(level.gm.soundManager.lightBounceSound, view.audioSource, 1f, 1f, 0.95f, 1.05f, true, view.monsterPrefab.transform.position);
            }
        }
    }

    public override bool IsImmuneToHits(Pow pow)
    {
        return balloonType == NormalBalloonTypes.Lantern || base.IsImmuneToHits(pow);
    }

    public override void Draw()
    {
        view = new NormalBalloonView(this, position.x, position.y);
    }

    /// <summary>
    /// A lantern's box starts at its position and extends one height from there, while other
    /// balloons are centred vertically on their position; both are centred horizontally.
    /// </summary>
    public override Rect GetHitbox()
    {
        if (balloonType == NormalBalloonTypes.Lantern)
        {
            return new Rect(this.position.x - NORMAL_BALLOON_WIDTH / 2f, this.position.y, NORMAL_BALLOON_WIDTH, NORMAL_BALLOON_HEIGHT);
        }
        else
        {
            return new Rect(this.position.x - NORMAL_BALLOON_WIDTH / 2f, this.position.y - NORMAL_BALLOON_HEIGHT / 2f, NORMAL_BALLOON_WIDTH, NORMAL_BALLOON_HEIGHT);
        }
    }

    public override void Move(bool blockControls)
    {
        // Scales per-frame countdowns to fixed-step units, e.g. a 1/60 s frame with a 0.02 s fixed
        // step gives about 0.83.
        float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
        if (popped)
        {
            // Removal waits until both pop sounds have finished, because removing the monster
            // earlier would undraw the view that owns the audio sources.
            if (!view.audioSource.isPlaying && !view.audioSource2.isPlaying)
            {
                level.RemoveMonster(this);
            }
        }
        else if (tetherInfo != null)
        {
            // Integer Range excludes 12, so each Move has a 1 in 12 chance of a small rightward
            // push on the tether.
            if (UnityEngine.Random.Range(0, 12) == 0)
            {
                tetherInfo.rigidBody.AddForce(new Vector2(2f, 0f));
            }
            // While tethered, the physics body drives the model; setting prePosition equal to
            // position means no motion is left to interpolate between the two.
            velocity = tetherInfo.rigidBody.velocity;
            position = tetherInfo.rigidBody.position;
            prePosition = position;
        }
        else
        {
            if (isCollectable)
            {
                if (level.chris.GetHitbox(false).Overlaps(GetHitbox()))
                {
                    SoundManager.PlaySound(level.gm.soundManager.balloonCollectSound, view.audioSource, 1f, 1f, 1f, 1f, true, position);
                    level.gm.gameData.balloons++;
                    // Collecting always adds one, then clamps: with 5 of a maximum of 5, the count
                    // goes to 6 and back to 5, so the sound plays and the balloon pops even when
                    // the count cannot grow.
                    if (level.gm.gameData.balloons > level.gm.gameData.maxBalloons)
                    {
                        level.gm.gameData.balloons = level.gm.gameData.maxBalloons;
                    }
                    popped = true;
                }
            }
            // Purple balloons trail one magenta puff per Move, living 5 to 9 ticks with a random
            // spin and a velocity of -7 to 6 on each axis.
            if (balloonType == NormalBalloonTypes.Purple)
            {
                ParticleModel particleModel = new ParticleModel("Air Puff", level, this.position.x, this.position.y);
                particleModel.timeToLive = UnityEngine.Random.Range(5, 10);
                particleModel.multiplyScale = 1.05f;
                particleModel.ay = 0f;
                particleModel.alpha = 0.5f;
                particleModel.fadeOut = true;
                particleModel.fadeOutImmediately = true;
                particleModel.tint = Color.magenta;
                particleModel.rotation = UnityEngine.Random.Range(0, 360);
                particleModel.inFront = true;
                particleModel.velocity = new Vector2((float)UnityEngine.Random.Range(-7, 7), (float)UnityEngine.Random.Range(-7, 7));
                level.AddParticle(particleModel);
                // Touching a purple balloon pops it and forces the player to inflate; the rest of
                // this Move still runs in the same call.
                if (this.level.chris.GetHitbox(false).Overlaps(GetHitbox()))
                {
                    Pop();
                    level.chris.ForceInflate(forceInflateTimer);
                }
                if (MovementTimer > 0f)
                {
                    MovementTimer -= deltaTimeRate;
                    if (MovementTimer <= 0f)
                    {
                        MovementPhase++;
                        if (MovementPhase == 2)
                        {
                            velocity = new Vector2(0f, 0f);
                            MovementTimer = 10f;
                        }
                        else
                        {
                            velocity = new Vector2(0f, 7f);
                        }
                    }
                }
            }
            // Runs for every untethered, unpopped balloon, including one that was collected or
            // popped earlier in this call.
            FixedUpdateMovement();
        }
    }

    /// <summary>
    /// Marks the balloon popped so the next Move removes it once both sounds end, and plays them on
    /// the two separate audio sources so they can overlap.
    /// </summary>
    public void Pop()
    {
        popped = true;
        SoundManager.PlaySound(level.gm.soundManager.balloonCollectSound, view.audioSource, 0.7f, 0.7f, 0.95f, 1.05f, true, position);
        SoundManager.PlaySound(level.gm.soundManager.portalSuckSound, view.audioSource2, 0.7f, 0.7f, 1.45f, 1.55f, true, position);
        if (popAllBalloonsUponPopping)
        {
            for (int i = 0; i < level.monsters.Count; i++)
            {
                MonsterModel m = level.monsters[i];
                // Skips itself because it is already popped and would replay its sounds.
                if (ReferenceEquals(m, this))
                {
                    continue;
                }
                // Exact type comparison excludes subclasses. The flag is cleared before each
                // nested Pop so that balloon does not run the cascade again.
                if (m.GetType().Equals(typeof(NormalBalloonModel)))
                {
                    ((NormalBalloonModel)m).popAllBalloonsUponPopping = false;
                    ((NormalBalloonModel)m).Pop();
                }
            }
        }
    }

    public override void OnDamageChris()
    {
    }

    public override bool CanHurtChris()
    {
        return false;
    }

    public override bool CanBeLightninged()
    {
        return balloonType == NormalBalloonTypes.Lantern;
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public override void Deactivate()
    {
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.BOUNCY;
    }

    /// <summary>
    /// Only lanterns give light, with a range of 3; the others return 0 and black.
    /// </summary>
    public override float GetLightRange()
    {
        if (balloonType == NormalBalloonTypes.Lantern)
        {
            return 3f;
        }
        return 0f;
    }

    public override Color GetLightColor()
    {
        if (balloonType == NormalBalloonTypes.Lantern)
        {
            ColorUtility.TryParseHtmlString("#514e15FF", out Color color);
            return color;
        }
        return Color.black;
    }

    public override bool BlocksSpells()
    {
        return balloonType == NormalBalloonTypes.Lantern;
    }

    /// <summary>
    /// Renders the balloon from its model each frame; lanterns get a second prefab that carries an
    /// animated glow sprite layered over the balloon.
    /// </summary>
    private class NormalBalloonView : MonsterView
    {
        private Transform glowPrefab;
        private SpriteRenderer glowRenderer;
        private float glowFrame;

        public NormalBalloonView(NormalBalloonModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            if (monsterModel.balloonType == NormalBalloonTypes.Lantern)
            {
                // The glow prefab exists only for lanterns, so every other use of glowPrefab and
                // glowRenderer is guarded by the Lantern type.
                glowPrefab = MonoBehaviour.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
                glowRenderer = glowPrefab.GetComponent<SpriteRenderer>();
                glowRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
                // One higher sorting order on the same layer draws the glow on top of the balloon
                // sprite.
                glowRenderer.sortingOrder = spriteRenderer.sortingOrder + 1;
                MonsterView.maxMonsterId++;
            }
        }

        public override void Update()
        {
            float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
            spriteRenderer.transform.localScale = new Vector2(((NormalBalloonModel)monsterModel).scale, ((NormalBalloonModel)monsterModel).scale);
            if (((NormalBalloonModel)monsterModel).popped)
            {
                // Hides the sprite once popped while the view stays alive for its sounds; for
                // lanterns the glow follows this through its enabled flag below.
                spriteRenderer.enabled = false;
            }
            if (((NormalBalloonModel)monsterModel).tetherInfo == null)
            {
                // Tethered balloons skip this, so the interpolated model position is not applied
                // to the prefab while a tether exists.
                monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
            }
            if (((NormalBalloonModel)monsterModel).balloonType == NormalBalloonTypes.Blue)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.blueBalloon[0];
            }
            else if (((NormalBalloonModel)monsterModel).balloonType == NormalBalloonTypes.Teal)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.blueBalloon[1];
            }
            else if (((NormalBalloonModel)monsterModel).balloonType == NormalBalloonTypes.Purple)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.blueBalloon[9];
            }
            else if (((NormalBalloonModel)monsterModel).balloonType == NormalBalloonTypes.Lantern)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.blueBalloon[2];
                // The glow copies the balloon's position, scale, flip and visibility every frame
                // so it stays aligned.
                glowPrefab.transform.position = spriteRenderer.transform.position;
                glowPrefab.transform.localScale = spriteRenderer.transform.localScale;
                glowRenderer.flipX = spriteRenderer.flipX;
                glowRenderer.enabled = spriteRenderer.enabled;
                glowFrame += deltaTimeRate;
                // Wraps a 36-unit cycle while keeping the overshoot, e.g. 37.5 becomes 1.5; the
                // four 9-unit quarters show glow sprites 3, 4, 5 and 4 for a pulse that goes up
                // and back down.
                if (glowFrame > 36f)
                {
                    glowFrame -= 36f;
                }
                if (glowFrame < 9f)
                {
                    glowRenderer.sprite = monsterModel.level.gm.spriteManager.blueBalloon[3];
                }
                else if (glowFrame < 18f)
                {
                    glowRenderer.sprite = monsterModel.level.gm.spriteManager.blueBalloon[4];
                }
                else if (glowFrame < 27f)
                {
                    glowRenderer.sprite = monsterModel.level.gm.spriteManager.blueBalloon[5];
                }
                else
                {
                    glowRenderer.sprite = monsterModel.level.gm.spriteManager.blueBalloon[4];
                }
            }
            UpdateShadingAndLighting(null, null, false, false, 1f);
            if (((NormalBalloonModel)monsterModel).tetherInfo != null)
            {
                TetherUtil.UpdateTether(((NormalBalloonModel)monsterModel).tetherInfo);
            }
        }

        /// <summary>
        /// Tears down the tether and clears the model's reference, so a later Move no longer
        /// follows a removed rigid body; the glow object is destroyed only for lanterns, the one
        /// case where it was created.
        /// </summary>
        public override void Undraw()
        {
            base.Undraw();
            if (((NormalBalloonModel)monsterModel).tetherInfo != null)
            {
                TetherUtil.RemoveTether(((NormalBalloonModel)monsterModel).tetherInfo);
            }
            ((NormalBalloonModel)monsterModel).tetherInfo = null;
            if (((NormalBalloonModel)monsterModel).balloonType == NormalBalloonTypes.Lantern)
            {
                Object.Destroy(glowPrefab.gameObject);
            }
        }
    }

    public const float NORMAL_BALLOON_WIDTH = 0.9f;

    public const float NORMAL_BALLOON_HEIGHT = 1f;

    public enum NormalBalloonTypes
    {
        Blue,
        Teal,
        Lantern,
        Purple
    }
}
