/*
 * Models a harmless kid character driven by named PlayAnimation cues. PlayAnimation sets isToy,
 * isPortal, watchingChris or isHappy, or sets facingRight directly. Move keeps facingRight pointed
 * at level.chris while watchingChris is set, and always calls FixedUpdateMovement. Draw creates
 * KidView, which each frame reads kidName and the flags, advances a frame counter in fixed-step
 * units, wraps it by a cycle length that depends on the kid and mode, and picks a sprite from
 * spriteManager.kids or miscellaneousMonsters. There are three modes: normal (optionally happy),
 * toy, and portal (only inside toy).
 */
using UnityEngine;

public class KidModel : MonsterModel
{
    /// <summary>
    /// GetHitbox repeats these values as literals (0.8 wide centred on x, 2.7 high), so the
    /// constants alone do not control the hitbox.
    /// </summary>
    public const float KID_WIDTH = 0.8f;
    public const float KID_HEIGHT = 2.7f;
    /// <summary>
    /// Picks the sprite indices and loop length in KidView, and its enum name becomes the tag.
    /// </summary>
    public KidModel.KidNames kidName;

    /// <summary>
    /// Switches KidView from the normal loops to toy or portal sprites. Nothing in this file sets
    /// it back to false.
    /// </summary>
    public bool isToy;

    /// <summary>
    /// KidView only reads this inside the isToy branch, so it changes nothing on screen unless
    /// isToy is also true.
    /// </summary>
    public bool isPortal;

    /// <summary>
    /// Once set, Move recomputes facingRight from level.chris on every call, which overrides any
    /// "Turn Left" or "Turn Right" cue. No code here clears it.
    /// </summary>
    public bool watchingChris;

    /// <summary>
    /// KidView mirrors the sprite on X while this is true.
    /// </summary>
    public bool facingRight;

    /// <summary>
    /// Swaps in happy frames for the first five KidNames values in normal mode. The sixth and
    /// seventh values, and every toy or portal branch, ignore it.
    /// </summary>
    public bool isHappy;

    /// <summary>
    /// Unlike the gas tank, the kid casts a shadow (shadowScale 1). The tag is the enum name of
    /// kidName.
    /// </summary>
    public KidModel(LevelModel level, float startX, float startY, KidModel.KidNames kidName) : base(level, startX, startY)
    {
        base.dead = false;
        this.type = "kid";
        this.shadowScale = 1f;
        this.kidName = kidName;
        this.tag = kidName.ToString();
    }

    /// <summary>
    /// Left empty, so hits have no effect on kids.
    /// </summary>
    public override void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        this.view = new KidModel.KidView(this, position.x, position.y);
    }

    /// <summary>
    /// For a kid at (5, 0) the rect starts at (4.6, 0) and measures 0.8 by 2.7, matching the
    /// constants above.
    /// </summary>
    public override Rect GetHitbox()
    {
        Rect result = new Rect(position.x - 0.4f, position.y, 0.8f, 2.7f);
        return result;
    }

    public override void Move(bool blockControls)
    {
        if (watchingChris)
        {
            // The comparison is strict, so when level.chris stands at exactly the kid's x,
            // facingRight becomes true.
            if (level.chris.position.x < position.x)
            {
                facingRight = false;
            }
            else
            {
                facingRight = true;
            }
        }
        // Runs whether or not watchingChris is set.
        FixedUpdateMovement();
    }

    public override void OnDamageChris()
    {
    }

    /// <summary>
    /// Together with the empty OnDamageChris, this keeps the kid from harming level.chris.
    /// </summary>
    public override bool CanHurtChris()
    {
        return false;
    }

    /// <summary>
    /// Matching is exact and case-sensitive, and names outside the six below are ignored. The flags
    /// are only ever set to true here, so once a kid becomes a toy, portal, watcher or happy, later
    /// cues cannot undo that. The two turn cues set facingRight directly, but Move overwrites it on
    /// its next call if watchingChris is set.
    /// </summary>
    public override void PlayAnimation(string animationName)
    {
        if (animationName == "Toy")
        {
            isToy = true;
        }
        else
        {
            if (animationName == "Portal")
            {
                isPortal = true;
            }
            else
            {
                if (animationName == "Watch Chris")
                {
                    watchingChris = true;
                }
                else
                {
                    if (animationName == "Turn Left")
                    {
                        facingRight = false;
                    }
                    else
                    {
                        if (animationName == "Turn Right")
                        {
                            facingRight = true;
                        }
                        else
                        {
                            if (animationName == "Happy")
                            {
                                isHappy = true;
                            }
                        }
                    }
                }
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

    public override bool CanBeLightninged()
    {
        return false;
    }

    public enum KidNames
    {
        Ganaraj,
        Guillermo,
        Josh,
        Kim,
        Suntah,
        Ute,
        Kyle
    }
    /// <summary>
    /// Holds a per-view frame counter measured in fixed-update steps, so loop speed does not depend
    /// on the render frame rate.
    /// </summary>
    private class KidView : MonsterView
    {
        /// <summary>
        /// One counter serves every branch. Changing mode or flags does not reset it, so a new loop
        /// starts from wherever the old one left off and is wrapped by the new branch's length.
        /// </summary>
        private float frame;

        public KidView(KidModel monsterModel, float startX, float startY)
            : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            // Converts the render step to fixed steps. With deltaTime 1/60 and fixedDeltaTime 1/50
            // it is about 0.833, so a 5-unit phase lasts six rendered frames.
            float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
            // Follows the model's facingRight on every frame, so turn cues and the watching logic
            // in Move show up on the next Update.
            if (((KidModel)monsterModel).facingRight)
            {
                spriteRenderer.flipX = true;
            }
            else
            {
                spriteRenderer.flipX = false;
            }
            // The model fields are read fresh each frame, so PlayAnimation changes take effect on
            // the next Update without rebuilding the view.
            KidModel.KidNames kidName = ((KidModel)monsterModel).kidName;
            bool isToy = ((KidModel)monsterModel).isToy;
            bool isHappy = ((KidModel)monsterModel).isHappy;
            // Advanced before any wrap. Each branch below subtracts its own cycle length once when
            // frame goes past it, so a branch with a longer cycle lets frame run higher before
            // wrapping.
            frame += deltaTimeRate;
            // These stay null unless a branch below names an extra sprite, and both go to
            // UpdateShadingAndLighting at the end.
            string highlightSpriteName = null;
            string shadingSpriteName = null;
            // Normal mode splits each kid's cycle into four equal phases, usually showing frames
            // A, B, C, B so the middle pose appears twice. A few happy variants use four distinct
            // frames instead.
            if (!isToy)
            {
                // The first KidNames value uses a 20-unit cycle in 5-unit quarters: indices 0, 1,
                // 2, 1, or 47 to 50 when happy. For example, frame 12.3 is at least 10 and below
                // 15, giving index 2, or 49 when happy.
                if (kidName == KidModel.KidNames.Ganaraj)
                {
                    // The test is '>' and not '>=', so at exactly 20 no wrap happens, and the
                    // final else shows index 1, or 50 when happy.
                    if (frame > 20f)
                    {
                        frame -= 20f;
                    }
                    if (!isHappy)
                    {
                        if (frame < 5f)
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[0];
                        }
                        else
                        {
                            if (frame < 10f)
                            {
                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[1];
                            }
                            else
                            {
                                if (frame < 15f)
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[2];
                                }
                                else
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[1];
                                }
                            }
                        }
                    }
                    else
                    {
                        if (frame < 5f)
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[47];
                        }
                        else
                        {
                            if (frame < 10f)
                            {
                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[48];
                            }
                            else
                            {
                                if (frame < 15f)
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[49];
                                }
                                else
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[50];
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The second KidNames value uses a 24-unit cycle in 6-unit quarters: indices
                    // 3, 4, 5, 4, or 51, 52, 53, 52 when happy. Frame 13 falls in the 12 to 18
                    // band, giving 5 or 53.
                    if (kidName == KidModel.KidNames.Guillermo)
                    {
                        if (frame > 24f)
                        {
                            frame -= 24f;
                        }
                        if (!isHappy)
                        {
                            if (frame < 6f)
                            {
                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[3];
                            }
                            else
                            {
                                if (frame < 12f)
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[4];
                                }
                                else
                                {
                                    if (frame < 18f)
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[5];
                                    }
                                    else
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[4];
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (frame < 6f)
                            {
                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[51];
                            }
                            else
                            {
                                if (frame < 12f)
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[52];
                                }
                                else
                                {
                                    if (frame < 18f)
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[53];
                                    }
                                    else
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[52];
                                    }
                                }
                            }
                            // This is the only normal-mode branch that sets shadingSpriteName, and
                            // only when happy. Its non-happy frames pass null.
                            shadingSpriteName = "GuillermoHappy1";
                        }
                    }
                    else
                    {
                        // The third KidNames value uses a 34-unit cycle in 8.5-unit quarters:
                        // indices 6, 7, 8, 7, or 54, 55, 56, 55 when happy. Frame 20 falls in the
                        // 17 to 25.5 band, giving 8 or 56.
                        if (kidName == KidModel.KidNames.Josh)
                        {
                            if (frame > 34f)
                            {
                                frame -= 34f;
                            }
                            if (!isHappy)
                            {
                                if (frame < 8.5f)
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[6];
                                }
                                else
                                {
                                    if (frame < 17f)
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[7];
                                    }
                                    else
                                    {
                                        if (frame < 25.5f)
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[8];
                                        }
                                        else
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[7];
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (frame < 8.5f)
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[54];
                                }
                                else
                                {
                                    if (frame < 17f)
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[55];
                                    }
                                    else
                                    {
                                        if (frame < 25.5f)
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[56];
                                        }
                                        else
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[55];
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The fourth KidNames value uses a 36-unit cycle in 9-unit quarters:
                            // indices 9, 10, 11, 10. Its happy loop runs through four distinct
                            // indices, 57 to 60.
                            if (kidName == KidModel.KidNames.Kim)
                            {
                                if (frame > 36f)
                                {
                                    frame -= 36f;
                                }
                                if (!isHappy)
                                {
                                    if (frame < 9f)
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[9];
                                    }
                                    else
                                    {
                                        if (frame < 18f)
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[10];
                                        }
                                        else
                                        {
                                            if (frame < 27f)
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[11];
                                            }
                                            else
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[10];
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (frame < 9f)
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[57];
                                    }
                                    else
                                    {
                                        if (frame < 18f)
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[58];
                                        }
                                        else
                                        {
                                            if (frame < 27f)
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[59];
                                            }
                                            else
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[60];
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The fifth KidNames value uses a 28-unit cycle in 7-unit
                                // quarters: indices 12, 13, 14, 13, or 61, 62, 63, 62 when happy.
                                if (kidName == KidModel.KidNames.Suntah)
                                {
                                    if (frame > 28f)
                                    {
                                        frame -= 28f;
                                    }
                                    if (!isHappy)
                                    {
                                        if (frame < 7f)
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[12];
                                        }
                                        else
                                        {
                                            if (frame < 14f)
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[13];
                                            }
                                            else
                                            {
                                                if (frame < 21f)
                                                {
                                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[14];
                                                }
                                                else
                                                {
                                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[13];
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (frame < 7f)
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[61];
                                        }
                                        else
                                        {
                                            if (frame < 14f)
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[62];
                                            }
                                            else
                                            {
                                                if (frame < 21f)
                                                {
                                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[63];
                                                }
                                                else
                                                {
                                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[62];
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The sixth KidNames value has no happy check. It always uses
                                    // a 26-unit cycle in 6.5-unit quarters: indices 15, 16, 17,
                                    // 16.
                                    if (kidName == KidModel.KidNames.Ute)
                                    {
                                        if (frame > 26f)
                                        {
                                            frame -= 26f;
                                        }
                                        if (frame < 6.5f)
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[15];
                                        }
                                        else
                                        {
                                            if (frame < 13f)
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[16];
                                            }
                                            else
                                            {
                                                if (frame < 19.5f)
                                                {
                                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[17];
                                                }
                                                else
                                                {
                                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[16];
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The seventh KidNames value uses the same 26-unit timing
                                        // as the sixth, but takes its frames from
                                        // miscellaneousMonsters (33, 34, 35, 34) instead of kids.
                                        if (kidName == KidModel.KidNames.Kyle)
                                        {
                                            if (frame > 26f)
                                            {
                                                frame -= 26f;
                                            }
                                            if (frame < 6.5f)
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[33];
                                            }
                                            else
                                            {
                                                if (frame < 13f)
                                                {
                                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[34];
                                                }
                                                else
                                                {
                                                    if (frame < 19.5f)
                                                    {
                                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[35];
                                                    }
                                                    else
                                                    {
                                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[34];
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Toy mode without isPortal gives each kid its own loop, often with a different
                // length from its normal one. The seventh KidNames value has no toy branch, so it
                // keeps whatever sprite was last assigned.
                if (!((KidModel)monsterModel).isPortal)
                {
                    // The first KidNames value as a toy uses a 20-unit cycle in 5-unit quarters:
                    // indices 18, 19, 20, 19.
                    if (kidName == KidModel.KidNames.Ganaraj)
                    {
                        if (frame > 20f)
                        {
                            frame -= 20f;
                        }
                        if (frame < 5f)
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[18];
                        }
                        else
                        {
                            if (frame < 10f)
                            {
                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[19];
                            }
                            else
                            {
                                if (frame < 15f)
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[20];
                                }
                                else
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[19];
                                }
                            }
                        }
                    }
                    else
                    {
                        // An 80-unit cycle that shows 23, 22, 23 during the first 9 units and then
                        // holds index 21 for the remaining 71, so one pose fills most of the loop.
                        // shadingSpriteName is set on every frame of this branch.
                        if (kidName == KidModel.KidNames.Josh)
                        {
                            shadingSpriteName = "JoshToy1";
                            if (frame > 80f)
                            {
                                frame -= 80f;
                            }
                            if (frame < 3f)
                            {
                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[23];
                            }
                            else
                            {
                                if (frame < 6f)
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[22];
                                }
                                else
                                {
                                    if (frame < 9f)
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[23];
                                    }
                                    else
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[21];
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A 16-unit cycle whose 4-unit phases step through four distinct
                            // indices, 24 to 27, without repeating the middle frame.
                            if (kidName == KidModel.KidNames.Kim)
                            {
                                if (frame > 16f)
                                {
                                    frame -= 16f;
                                }
                                if (frame < 4f)
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[24];
                                }
                                else
                                {
                                    if (frame < 8f)
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[25];
                                    }
                                    else
                                    {
                                        if (frame < 12f)
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[26];
                                        }
                                        else
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[27];
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A 24-unit cycle in 6-unit quarters: indices 28, 29, 30, 29.
                                // Frame 19 is past 18, so it shows index 29.
                                if (kidName == KidModel.KidNames.Ute)
                                {
                                    if (frame > 24f)
                                    {
                                        frame -= 24f;
                                    }
                                    if (frame < 6f)
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[28];
                                    }
                                    else
                                    {
                                        if (frame < 12f)
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[29];
                                        }
                                        else
                                        {
                                            if (frame < 18f)
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[30];
                                            }
                                            else
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[29];
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The only branch that sets highlightSpriteName instead of
                                    // shadingSpriteName. It uses a 28-unit cycle in 7-unit
                                    // quarters: indices 31, 32, 33, 32.
                                    if (kidName == KidModel.KidNames.Suntah)
                                    {
                                        highlightSpriteName = "SuntahToy1";
                                        if (frame > 28f)
                                        {
                                            frame -= 28f;
                                        }
                                        if (frame < 7f)
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[31];
                                        }
                                        else
                                        {
                                            if (frame < 14f)
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[32];
                                            }
                                            else
                                            {
                                                if (frame < 21f)
                                                {
                                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[33];
                                                }
                                                else
                                                {
                                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[32];
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The longest four-phase toy loop: 40 units in 10-unit
                                        // quarters, indices 34, 35, 36, 35. Frame 25 falls in the
                                        // 20 to 30 band and shows 36.
                                        if (kidName == KidModel.KidNames.Guillermo)
                                        {
                                            if (frame > 40f)
                                            {
                                                frame -= 40f;
                                            }
                                            if (frame < 10f)
                                            {
                                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[34];
                                            }
                                            else
                                            {
                                                if (frame < 20f)
                                                {
                                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[35];
                                                }
                                                else
                                                {
                                                    if (frame < 30f)
                                                    {
                                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[36];
                                                    }
                                                    else
                                                    {
                                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[35];
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Portal mode shows one static sprite per kid, indices 37 to 42 in enum order.
                    // frame still advances above but is never wrapped or read here. The seventh
                    // KidNames value has no portal sprite and keeps its previous one.
                    if (kidName == KidModel.KidNames.Ganaraj)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[37];
                    }
                    else
                    {
                        if (kidName == KidModel.KidNames.Guillermo)
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[38];
                        }
                        else
                        {
                            if (kidName == KidModel.KidNames.Josh)
                            {
                                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[39];
                            }
                            else
                            {
                                if (kidName == KidModel.KidNames.Kim)
                                {
                                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[40];
                                }
                                else
                                {
                                    if (kidName == KidModel.KidNames.Suntah)
                                    {
                                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[41];
                                    }
                                    else
                                    {
                                        if (kidName == KidModel.KidNames.Ute)
                                        {
                                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[42];
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached on every path, with null names unless one of the branches above set one.
            UpdateShadingAndLighting(highlightSpriteName, shadingSpriteName, false, false, 1f);
        }
    }
}
