/*
 * Models a translucent character that hovers, turns to face level.chris and fades in or out on
 * PlayAnimation cues. Each Move call updates facingRight, advances a 4-second hover phase that
 * nudges position.y, and steps alpha toward 0.9 or 0. MemoryCharacterView then reads objectType,
 * facingRight and alpha each frame, picks a left- or right-facing frame from
 * spriteManager.memoryCharacters, and tints the sprite with a fixed colour carrying that alpha.
 * alpha starts at the float default of 0, so the character is fully transparent until "Fade In" is
 * played.
 */
using UnityEngine;

public class MemoryCharacterModel : MonsterModel
{
    /// <summary>
    /// GetHitbox repeats these as literals (1 wide centred on x, 2 high), so changing the constants
    /// does not move the hitbox.
    /// </summary>
    public const float OBJECT_WIDTH = 1f;
    public const float OBJECT_HEIGHT = 2f;
    /// <summary>
    /// Selects which animation set the view plays, and its enum name becomes the tag.
    /// </summary>
    public MemoryCharacterModel.ObjectTypes objectType;

    /// <summary>
    /// PlayAnimation always sets exactly one of FadingIn and FadingOut. Move checks FadingIn first,
    /// so if both were true, only the fade-in would run.
    /// </summary>
    public bool FadingIn;

    public bool FadingOut;

    /// <summary>
    /// Move keeps this between 0 and 0.9, and the view writes it into the sprite colour's alpha.
    /// </summary>
    public float alpha;

    public bool facingRight;

    /// <summary>
    /// Measured in seconds of Time.deltaTime, not fixed steps, and wrapped into 0 to 4.
    /// </summary>
    public float hoverFrame;

    /// <summary>
    /// This is the per-call offset, not an absolute height. It is added to position.y, so the bob
    /// builds up in the position itself.
    /// </summary>
    public float hoverYAdjust;

    public MemoryCharacterModel(LevelModel level, float startX, float startY, MemoryCharacterModel.ObjectTypes objectType)
        : base(level, startX, startY)
    {
        base.dead = false;
        this.type = "memory_character";
        this.shadowScale = 0f;
        this.objectType = objectType;
        this.tag = objectType.ToString();
    }

    public override void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        this.view = new MemoryCharacterModel.MemoryCharacterView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        Rect result = new Rect(position.x - 0.5f, position.y, 1f, 2f);
        return result;
    }

    public override void Move(bool blockControls)
    {
        // The fade is scaled by this ratio so it advances at the same rate per fixed step whatever
        // the render rate.
        float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
        // The comparison is strict, so when level.chris is at exactly the same x, the character
        // faces right.
        if (level.chris.position.x < position.x)
        {
            facingRight = false;
        }
        else
        {
            facingRight = true;
        }
        hoverFrame += Time.deltaTime;
        if (hoverFrame > 4f)
        {
            hoverFrame -= 4f;
        }
        // The sine completes one period every 4 seconds: positive for the first two, negative for
        // the next two, so the accumulated y rises and then falls back. The largest per-call step
        // is 1/312, about 0.0032, at hoverFrame 1.
        hoverYAdjust = Mathf.Sin(hoverFrame / 2f * 3.1415928f) / 312f;
        position.y += hoverYAdjust;
        if (FadingIn)
        {
            // At 0.02 per fixed step, a fade from 0 reaches the 0.9 cap after 45 steps. FadingIn
            // stays true after that, holding alpha at 0.9.
            alpha += deltaTimeRate * 0.02f;
            if (alpha > 0.9f)
            {
                alpha = 0.9f;
            }
        }
        else
        {
            if (FadingOut)
            {
                // A fade from 0.9 reaches 0 after the same 45 steps and clamps there. FadingOut
                // stays set.
                alpha -= deltaTimeRate * 0.02f;
                if (alpha < 0f)
                {
                    alpha = 0f;
                }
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
        // Each cue resets alpha to its starting value, so replaying "Fade In" part-way through
        // restarts from fully transparent, and "Fade Out" jumps straight to 0.9 first.
        if (animationName == "Fade In")
        {
            FadingIn = true;
            FadingOut = false;
            alpha = 0f;
        }
        else
        {
            if (animationName == "Fade Out")
            {
                FadingIn = false;
                FadingOut = true;
                alpha = 0.9f;
            }
        }
    }

    public override void Deactivate()
    {
    }

    public override MonsterModel.Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.BOUNCY;
    }

    public override bool BlocksSpells()
    {
        return false;
    }

    public enum ObjectTypes
    {
        PECoach,
        BasketballPrep
    }
    /// <summary>
    /// Each frame it mirrors the sprite on facingRight, picks a frame from a looping counter and
    /// applies the model's alpha.
    /// </summary>
    private class MemoryCharacterView : MonsterView
    {
        /// <summary>
        /// Counts fixed-update steps and is never wrapped. The loops below read it through frame %
        /// length instead.
        /// </summary>
        private float frame;

        public MemoryCharacterView(MemoryCharacterModel monsterModel, float startX, float startY)
            : base(monsterModel, startX, startY)
        {
            MemoryCharacterModel.ObjectTypes objectType = monsterModel.objectType;
        }

        public override void Update()
        {
            float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
            if (((MemoryCharacterModel)monsterModel).facingRight)
            {
                spriteRenderer.flipX = true;
            }
            else
            {
                spriteRenderer.flipX = false;
            }
            MemoryCharacterModel.ObjectTypes objectType = ((MemoryCharacterModel)monsterModel).objectType;
            frame += deltaTimeRate;
            string highlightSpriteName = null;
            string shadingSpriteName = null;
            // PECoach runs a 32-unit cycle in 8-unit quarters with indices 8, 9, 10, 9. For
            // example, frame 40 gives 40 % 32 = 8, which is not below 8, so it shows index 9.
            if (objectType == MemoryCharacterModel.ObjectTypes.PECoach)
            {
                if (frame % 32f < 8f)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[8];
                }
                else
                {
                    if (frame % 32f < 16f)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[9];
                    }
                    else
                    {
                        if (frame % 32f < 24f)
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[10];
                        }
                        else
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[9];
                        }
                    }
                }
                // The left-facing frame is assigned first and then overwritten here when facing
                // right, so right-facing frames 19, 20, 21, 20 always win. The sprite is also
                // mirrored on X in that case.
                if (((MemoryCharacterModel)monsterModel).facingRight)
                {
                    if (frame % 32f < 8f)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[19];
                    }
                    else
                    {
                        if (frame % 32f < 16f)
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[20];
                        }
                        else
                        {
                            if (frame % 32f < 24f)
                            {
                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[21];
                            }
                            else
                            {
                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[20];
                            }
                        }
                    }
                    // Takes the name of the sprite just chosen and drops its last character to
                    // form the shading name. This only happens for right-facing frames, and an
                    // empty sprite name would make Substring throw.
                    shadingSpriteName = spriteRenderer.sprite.name.Substring(0, spriteRenderer.sprite.name.Length - 1);
                }
            }
            else
            {
                // BasketballPrep runs a 48-unit cycle of eight 6-unit phases, using indices 0 to 7
                // facing left and 11 to 18 facing right. Frame 100 gives 100 % 48 = 4, so the
                // first index of the active set.
                if (objectType == MemoryCharacterModel.ObjectTypes.BasketballPrep)
                {
                    if (frame % 48f < 6f)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[0];
                    }
                    else
                    {
                        if (frame % 48f < 12f)
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[1];
                        }
                        else
                        {
                            if (frame % 48f < 18f)
                            {
                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[2];
                            }
                            else
                            {
                                if (frame % 48f < 24f)
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[3];
                                }
                                else
                                {
                                    if (frame % 48f < 30f)
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[4];
                                    }
                                    else
                                    {
                                        if (frame % 48f < 36f)
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[5];
                                        }
                                        else
                                        {
                                            if (frame % 48f < 42f)
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[6];
                                            }
                                            else
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[7];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (((MemoryCharacterModel)monsterModel).facingRight)
                    {
                        if (frame % 48f < 6f)
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[11];
                        }
                        else
                        {
                            if (frame % 48f < 12f)
                            {
                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[12];
                            }
                            else
                            {
                                if (frame % 48f < 18f)
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[13];
                                }
                                else
                                {
                                    if (frame % 48f < 24f)
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[14];
                                    }
                                    else
                                    {
                                        if (frame % 48f < 30f)
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[15];
                                        }
                                        else
                                        {
                                            if (frame % 48f < 36f)
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[16];
                                            }
                                            else
                                            {
                                                if (frame % 48f < 42f)
                                                {
                                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[17];
                                                }
                                                else
                                                {
                                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.memoryCharacters[18];
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        shadingSpriteName = spriteRenderer.sprite.name.Substring(0, spriteRenderer.sprite.name.Length - 1);
                    }
                    // Runs after the facing check, so during the first 24 units of every cycle
                    // this fixed name replaces any shading name derived above, in either facing.
                    if (frame % 48f < 24f)
                    {
                        shadingSpriteName = "BasketballPrep01";
                    }
                }
            }
            // The RGB tint (0.3, 0.7, 0.5) is the same for every type. Only the alpha comes from
            // the model, so fading is driven entirely by Move.
            spriteRenderer.color = new Color(0.3f, 0.7f, 0.5f, ((MemoryCharacterModel)monsterModel).alpha);
            UpdateShadingAndLighting(highlightSpriteName, shadingSpriteName, false, false, 1f);
        }

        public override void Undraw()
        {
            base.Undraw();
        }
    }
}
