/*
 * A tile-crawling monster that clings to a surface and walks along it, plus a nested view that
 * picks its sprites. Move sorts each update into exactly one state: dead (falling), outside-corner
 * pause (outsideCornerTimer counting down), turning (aiming easing toward targetAngle), or
 * crawling along the surface. aiming points away from the surface the crab clings to, and
 * facingRight picks the walking direction along it. Crawling can reverse direction at walls and
 * level edges. When the ground drops away, it zeroes velocity, sets targetAngle to the next side
 * and starts a 12-frame pause. CrabView reads aiming, facingRight and outsideCornerTimer to rotate
 * the sprite and choose frames.
 */
using UnityEngine;

public class CrabModel : MonsterModel
{
    public const float CRAB_WIDTH = 1.6f;
    public const float CRAB_HEIGHT = 1.2f;

    /// <summary>
    /// Direction pointing away from the surface being crawled. It is a unit axis whenever Move
    /// reaches the crawling branch, because that branch assigns targetAngle to it, and the equality
    /// tests there depend on this.
    /// </summary>
    public Vector2 aiming;
    /// <summary>
    /// Axis that aiming moves toward; GetHitbox uses this rather than aiming, so the hitbox flips
    /// at once while the sprite turns.
    /// </summary>
    public Vector2 targetAngle;
    /// <summary>
    /// When true, the turning state pins position to topPos so the crab pivots about that point
    /// instead of drifting.
    /// </summary>
    public bool rotatingInternalAngle;
    /// <summary>
    /// Pivot point recorded on each crawling update, INTERNAL_ANGLE_BUFFER beyond position along
    /// aiming.
    /// </summary>
    Vector2 topPos;
    /// <summary>
    /// Walking direction, read relative to aiming. With aiming up, true moves +x. With aiming down,
    /// false moves +x. With aiming right, true moves -y. With aiming left, false moves -y.
    /// </summary>
    public bool facingRight;
    public const float INTERNAL_ANGLE_BUFFER = 0.9f;

    /// <summary>
    /// Frames left in the outside-corner pause, set to 12 when one starts. While above zero, the
    /// crab stands still and cannot hurt Chris, and the view plays the corner sprites.
    /// </summary>
    public float outsideCornerTimer;

    public CrabModel(LevelModel level, float startX, float startY, string tag)
            : base(level, startX, startY)
    {
        dead = false;
        type = "crab";
        shadowScale = 0.8f;
        this.tag = tag;

        // The tag picks the starting surface side; any other tag, including null, falls through to
        // aiming up.
        if (tag == "down")
        {
            aiming  = new Vector2(0, -1);
        }
        else if (tag == "left")
        {
            aiming = new Vector2(-1, 0);
        }
        else if (tag == "right")
        {
            aiming = new Vector2(1, 0);
        }
        else
        {
            aiming = new Vector2(0, 1);
        }

        // Matching targetAngle to aiming makes the first Move land in the crawling branch instead
        // of the turning branch.
        targetAngle = aiming;
    }


    public override void Damage(Pow pow)
    {
        // Only the first hit counts; later hits leave the death knockback alone.
        if (!dead)
        {
            PlayDamageSound();
            // Knockback is 75% of the blow, and dead switches Move to the falling state.
            velocity.x = pow.xforce * 0.75f;
            velocity.y = pow.yforce * 0.75f;
            dead = true;
        }
    }


    public override void Draw()
    {
        // A new CrabView is built on every call.
        view = new CrabView(this, position.x, position.y);
    }
    
    
    public override bool CanHurtChris() {
        // Contact is harmless while the corner pause runs.
        return outsideCornerTimer <= 0;
    }


    /// <summary>
    /// The box sits 0.3 beyond position along targetAngle and is centred across it, since 0.8 is
    /// half of CRAB_WIDTH. For example, targetAngle (0,1) at position (5,-3) gives x 4.2 to 5.8 and
    /// y -2.7 to -1.5. Horizontal facings swap width and height.
    /// </summary>
    public override Rect GetHitbox()
    {
        if (targetAngle == new Vector2(0, 1))
        {
            return new Rect(position.x - 0.8f, position.y + 0.3f, CRAB_WIDTH, CRAB_HEIGHT);
        }
        if (targetAngle == new Vector2(0, -1))
        {
            return new Rect(position.x - 0.8f, position.y - 0.3f - CRAB_HEIGHT, CRAB_WIDTH, CRAB_HEIGHT);
        }
        if (targetAngle == new Vector2(1, 0))
        {
            return new Rect(position.x + 0.3f, position.y - 0.8f, CRAB_HEIGHT, CRAB_WIDTH);
        }

        // Covers targetAngle (-1,0) and any non-axis value.
        return new Rect(position.x - 0.3f - CRAB_HEIGHT, position.y - 0.8f, CRAB_HEIGHT, CRAB_WIDTH);
    }
    

    public override void Move(bool blockControls)
    {
        // Ratio of real frame time to the fixed step, so speeds and timers scale with frame rate.
        // For example, deltaTime 1/30 and fixedDeltaTime 1/60 give 2.
        float framesPassing = Time.deltaTime / Time.fixedDeltaTime;

        if (dead)
        {
            // Gravity of 0.75 per fixed step, with fall speed capped at -14.
            velocity.y -= 1f * framesPassing * 0.75f;
            if (velocity.y < -14)
            {
                velocity.y = -14;
            }
        }
        else if (outsideCornerTimer > 0) {
            outsideCornerTimer -= framesPassing;
            velocity = new Vector2(0, 0);
            // At expiry, aiming jumps straight to the new axis and SetCrabPosition seats the crab
            // against the tile. The factor is -1 only when facingRight and 0 otherwise, so only
            // right-facing crabs get the 0.25 nudge. For example, aiming (1,0) with facingRight
            // moves y down by 0.25.
            if (outsideCornerTimer <= 0) {
                outsideCornerTimer = 0;

                aiming = targetAngle;

                SetCrabPosition();
                if (aiming == new Vector2(1, 0)) {
                    position.y += 0.25f * (facingRight ? -1 : 0);
                }
                if (aiming == new Vector2(-1, 0)) {
                    position.y -= 0.25f * (facingRight ? -1 : 0);
                }
                if (aiming == new Vector2(0, 1)) {
                    position.x -= 0.25f * (facingRight ? -1 : 0);
                }
                if (aiming == new Vector2(0, -1)) {
                    position.x += 0.25f * (facingRight ? -1 : 0);
                }
                // Makes the previous and current positions agree after the jump.
                prePosition = position;
            }
        }
        else if (System.Math.Abs(targetAngle.x - aiming.x) >0.04f || 
                 System.Math.Abs(targetAngle.y - aiming.y) > 0.04f)
        {
            // Each update moves aiming 0.07×framesPassing toward the target. For example, from
            // (0,1) to (1,0) each component moves about 0.0495 per fixed step, so the turn ends
            // after about 20 steps.
            aiming = aiming + ((targetAngle - aiming).normalized * framesPassing * 0.07f);
            velocity = new Vector2(0, 0);

            // Rotating internal angle is a precarious operation that must be done over multiple updates
            // Keep Crab lodged in the selected angle for stability
            if (rotatingInternalAngle) {
                position = topPos - aiming.normalized * INTERNAL_ANGLE_BUFFER;
            }
        }
        else
        {
            // Snapping removes the leftover error under 0.04 so the exact Vector2 comparisons
            // below match.
            aiming = targetAngle;

            SetCrabPosition();

            // Recorded here so a later turn can pivot about this point.
            topPos = (Vector2)position + (aiming.normalized * INTERNAL_ANGLE_BUFFER);

            // Going up
            if (aiming == new Vector2(0, 1))
            {
                if (facingRight)
                {
                    velocity = new Vector2(3, 0);

                    // Wall probe ahead at buffer distance, floor probe 0.1 ahead and 0.25 below,
                    // and level right edge at tileWidth×tileCols.
                    bool obstacleToRight = level.tiles.getObstacle(position.x + INTERNAL_ANGLE_BUFFER, position.y + 0.5f, false, false, false);
                    bool hasSpaceBelow = !level.tiles.getObstacle(position.x + 0.1f, position.y - 0.25f, false, true, false);
                    bool sideExit = position.x + 0.8f + 0.05f > level.tiles.tileWidth * level.tiles.tileCols;

                    // The level edge is tested first, then a wall. Either reverses the walk, and
                    // only open floor ahead starts a corner pause toward (1,0).
                    if (sideExit)
                    {
                        facingRight = !facingRight;
                        velocity.x *= -1;
                    }
                    else if (obstacleToRight)
                    {
                        facingRight = !facingRight;
                        velocity.x *= -1;
                    }
                    else
                    {
                        if (hasSpaceBelow)
                        {
                            velocity = new Vector2(0, 0);
                            outsideCornerTimer = 12;

                            targetAngle = new Vector2(1, 0);
                            rotatingInternalAngle = false;
                        }
                    }
                }
                else {
                    velocity = new Vector2(-3, 0);

                    bool obstacleToLeft = level.tiles.getObstacle(position.x - INTERNAL_ANGLE_BUFFER, position.y + 0.5f, false, false, false);
                    bool hasSpaceBelow = !level.tiles.getObstacle(position.x - 0.1f, position.y - 0.25f, false, true, false);
                    // The left level edge is x = 0; the margin of 0.85 matches the right-edge test
                    // above.
                    bool sideExit = position.x - 0.8f - 0.05f < 0;

                    if (sideExit)
                    {
                        facingRight = !facingRight;
                        velocity.x *= -1;
                    }
                    else if (obstacleToLeft)
                    {
                        facingRight = !facingRight;
                        velocity.x *= -1;
                    }
                    else
                    {
                        if (hasSpaceBelow)
                        {
                            velocity = new Vector2(0, 0);
                            outsideCornerTimer = 12;

                            targetAngle = new Vector2(-1, 0);
                            rotatingInternalAngle = false;
                        }
                    }
                }
            }
            // Going down
            else if (aiming == new Vector2(0, -1))
            {
                // Hanging from a ceiling, the walking directions are mirrored, so !facingRight
                // moves +x here.
                if (!facingRight)
                {
                    velocity = new Vector2(3, 0);

                    bool obstacleToRight = level.tiles.getObstacle(position.x + INTERNAL_ANGLE_BUFFER, position.y - 0.5f, false, false, false);
                    bool hasSpaceAbove = !level.tiles.getObstacle(position.x + 0.1f, position.y + 0.25f, false, true, false);
                    bool sideExit = position.x + 0.8f + 0.05f > level.tiles.tileWidth * level.tiles.tileCols;

                    if (sideExit)
                    {
                        facingRight = !facingRight;
                        velocity.x *= -1;
                    }
                    else if (obstacleToRight)
                    {
                        facingRight = !facingRight;
                        velocity.x *= -1;
                    }
                    else
                    {
                        // With no ceiling ahead, the pause turns the crab toward the side facing
                        // (1,0).
                        if (hasSpaceAbove)
                        {
                            velocity = new Vector2(0, 0);
                            outsideCornerTimer = 12;

                            targetAngle = new Vector2(1, 0);
                            rotatingInternalAngle = false;
                        }
                    }
                }
                else
                {
                    velocity = new Vector2(-3, 0);

                    bool obstacleToLeft = level.tiles.getObstacle(position.x - INTERNAL_ANGLE_BUFFER, position.y - 0.5f, false, false, false);
                    bool hasSpaceAbove = !level.tiles.getObstacle(position.x - 0.1f, position.y + 0.25f, false, true, false);
                    // This left-edge test uses only a 0.1 margin, unlike the 0.85 used when aiming
                    // up.
                    bool sideExit = position.x - 0.1f < 0;

                    if (sideExit)
                    {
                        facingRight = !facingRight;
                        velocity.x *= -1;
                    }
                    else if (obstacleToLeft)
                    {
                        facingRight = !facingRight;
                        velocity.x *= -1;
                    }
                    else
                    {
                        if (hasSpaceAbove)
                        {
                            velocity = new Vector2(0, 0);
                            outsideCornerTimer = 12;

                            targetAngle = new Vector2(-1, 0);
                            rotatingInternalAngle = false;
                        }
                    }
                }
            }


            // Going right
            else if (aiming == new Vector2(1, 0))
            {
                // On a wall facing right, facingRight walks downward. y runs from 0 at the top to
                // -tileHeight×tileRows at the bottom, and sideExit tests that bottom.
                if (facingRight)
                {
                    velocity = new Vector2(0, -3);

                    bool obstacleDown = level.tiles.getObstacle(position.x + 0.5f, position.y - INTERNAL_ANGLE_BUFFER, false, false, false);
                    bool hasSpaceBehind = !level.tiles.getObstacle(position.x - 0.25f, position.y - 0.1f, false, true, false);
                    bool sideExit = position.y - 0.1f < -level.tiles.tileHeight * level.tiles.tileRows;

                    if (sideExit)
                    {
                        facingRight = !facingRight;
                        velocity.y *= -1;
                    }
                    else if (obstacleDown)
                    {
                        facingRight = !facingRight;
                        velocity.x *= -1;
                    }
                    else
                    {
                        if (hasSpaceBehind)
                        {
                            velocity = new Vector2(0, 0);
                            outsideCornerTimer = 12;

                            targetAngle = new Vector2(0, -1);
                            rotatingInternalAngle = false;
                        }
                    }
                }
                else
                {
                    velocity = new Vector2(0, 3);

                    bool obstacleUp = level.tiles.getObstacle(position.x + 0.5f, position.y + INTERNAL_ANGLE_BUFFER, false, false, false);
                    bool hasSpaceBehind = !level.tiles.getObstacle(position.x - 0.25f, position.y + 0.1f, false, true, false);
                    // The top of the level is y = 0.
                    bool sideExit = position.y + 0.8f + 0.05f > 0;

                    if (sideExit)
                    {
                        facingRight = !facingRight;
                        velocity.y *= -1;
                    }
                    else if (obstacleUp)
                    {
                        facingRight = !facingRight;
                        velocity.x *= -1;
                    }
                    else
                    {
                        if (hasSpaceBehind)
                        {
                            velocity = new Vector2(0, 0);
                            outsideCornerTimer = 12;

                            targetAngle = new Vector2(0, 1);
                            rotatingInternalAngle = false;
                        }
                    }
                }
            }

            // Going left
            else if (aiming == new Vector2(-1, 0))
            {
                // On a wall facing left, walking down corresponds to !facingRight.
                if (!facingRight)
                {
                    velocity = new Vector2(0, -3);

                    bool obstacleDown = level.tiles.getObstacle(position.x - 0.5f, position.y - INTERNAL_ANGLE_BUFFER, false, false, false);
                    bool hasSpaceBehind = !level.tiles.getObstacle(position.x + 0.25f, position.y - 0.1f, false, true, false);
                    bool sideExit = position.y - 0.1f < -level.tiles.tileHeight * level.tiles.tileRows;

                    if (sideExit)
                    {
                        facingRight = !facingRight;
                        velocity.y *= -1;
                    }
                    else if (obstacleDown)
                    {
                        facingRight = !facingRight;
                        velocity.x *= -1;
                    }
                    else
                    {
                        if (hasSpaceBehind)
                        {
                            velocity = new Vector2(0, 0);
                            outsideCornerTimer = 12;

                            targetAngle = new Vector2(0, -1);
                            rotatingInternalAngle = false;
                        }
                    }
                }
                else
                {
                    velocity = new Vector2(0, 3);

                    bool obstacleUp = level.tiles.getObstacle(position.x - 0.5f, position.y + INTERNAL_ANGLE_BUFFER, false, false, false);
                    bool hasSpaceBehind = !level.tiles.getObstacle(position.x + 0.25f, position.y + 0.1f, false, true, false);
                    // Same top edge at y = 0, with a 0.1 margin.
                    bool sideExit = position.y + 0.1f > 0;

                    if (sideExit)
                    {
                        facingRight = !facingRight;
                        velocity.y *= -1;
                    }
                    else if (obstacleUp)
                    {
                        facingRight = !facingRight;
                        velocity.x *= -1;
                    } else {
                        if (hasSpaceBehind)
                        {
                            velocity = new Vector2(0, 0);
                            outsideCornerTimer = 12;

                            targetAngle = new Vector2(0, 1);
                            rotatingInternalAngle = false;
                        }
                    }
                }
            }
        }

        // Runs in every state, after velocity is decided above.
        FixedUpdateMovement();
    }

    /// <summary>
    /// Seats the crab flush against the surface behind it along aiming.
    /// </summary>
    void SetCrabPosition()
    {
        if (aiming == new Vector2(0, 1))
        {
            float searchY = position.y;
            // Climbs in 0.5 steps while solid ground lies just under searchY, stopping at the
            // level top, 0. Position then rests crabHeight below the rounded surface. For example,
            // searchY ending at -3.0 gives ceil(-3.11) = -3, so y = -3 - 1 + 0.05 - 0.2 = -4.15.
            while (searchY <= 0 && level.tiles.getObstacle(position.x, searchY - 0.1f, false, true, true))
            {
                searchY += 0.5f;
            }

            float crabHeight = 1f;
            position.y = (int)(System.Math.Ceiling(searchY - 0.11f)) - crabHeight + 0.05f - 0.2f;
        }
        else if (aiming == new Vector2(0, -1))
        {
            float searchY = position.y;
            // Descends in whole steps while solid lies just above, bounded by the level bottom.
            // For example, searchY -5 gives floor(-4.91) = -5, so y = -5 + 1 - 0.04 + 0.3 = -3.74.
            while (searchY >= -level.tiles.tileHeight * level.tiles.tileRows && level.tiles.getObstacle(position.x, searchY + 0.09f, true, true, false))
            {
                searchY -= 1f;
            }

            float crabHeight = 1f;
            position.y = (int)(System.Math.Floor(searchY + 0.09f)) + crabHeight - 0.04f + 0.3f;
        }
        else if (aiming == new Vector2(1, 0))
        {
            // Moves to 0.3 inside the right edge of the current tile column. For example,
            // tileWidth 1 and x 4.6 give (4 + 1) - 0.3 = 4.7.
            position.x = (((int)System.Math.Floor(position.x / level.tiles.tileWidth) + 1) * level.tiles.tileWidth) - 0.05f - 0.25f;
        }
        else if (aiming == new Vector2(-1, 0))
        {
            // Moves to 0.3 inside the left edge of the column, so x 4.6 becomes 4.3.
            position.x = ((int)System.Math.Floor(position.x / level.tiles.tileWidth) * level.tiles.tileWidth) + 0.05f + 0.25f;
        }
    }


    public override void OnDamageChris()
    {
    }


    public override void PlayAnimation(string animationName)
    {
    }


    /// <summary>
    /// A dead crab is also taken out of the level's monster list; a living one stays registered.
    /// </summary>
    public override void Deactivate()
    {
        base.Deactivate();

        if (dead)
        {
            level.RemoveMonster(this);
        }
    }


    public override Sharpness GetSharpness()
    {
        return Sharpness.SHARP;
    }
    
    
    class CrabView : MonsterView
    {
        /// <summary>
        /// Animation clock in fixed steps, wrapping every 32.
        /// </summary>
        float frame = 0;
        /// <summary>
        /// Counts completed 32-step loops, modulo 4.
        /// </summary>
        int rollEyeCycle = 0;

        public CrabView(MonsterModel monsterModel, float startX, float startY)
                : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            float framesPassing = Time.deltaTime / Time.fixedDeltaTime;

            // Placed at the model's interpolated position, not the raw update position.
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
            CrabModel crabModel = (CrabModel)monsterModel;

            Quaternion spriteAngle = spriteRenderer.transform.localRotation;

            // Cleared each update; only the corner pause sets it again.
            spriteRenderer.flipX = false;
            if (monsterModel.IsDead())
            {
                // Dead crabs show one fixed frame and keep whatever rotation the sprite last had.
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.crab[18];
            }
            else if (crabModel.outsideCornerTimer > 0) {
                // The 12-frame pause splits into three frames: above 8, above 4, then the rest.
                if (crabModel.outsideCornerTimer > 8) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.crab[19];
                }
                else if (crabModel.outsideCornerTimer > 4) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.crab[20];
                }
                else {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.crab[21];
                }

                if (!crabModel.facingRight) {
                    spriteRenderer.flipX = true;
                }
            }
            else
            {
                // Each crawl sprite holds for 4 steps, with 8 sprites per 32-step loop.
                frame += framesPassing;
                if (frame > 32)
                {
                    frame -= 32;
                    rollEyeCycle++;
                    if (rollEyeCycle >= 4) {
                        rollEyeCycle -= 4;
                    }
                }
                int eyeOffset = 8;
                // One loop in four, cycle 1, uses crab[0..7]; the other three use crab[8..15].
                if (rollEyeCycle == 1)
                {
                    eyeOffset = 0;
                }
                if (frame < 4)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.crab[0 + eyeOffset];
                }
                else if (frame < 8)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.crab[1 + eyeOffset];
                }
                else if (frame < 12)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.crab[2 + eyeOffset];
                }
                else if (frame < 16)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.crab[3 + eyeOffset];
                }
                else if (frame < 20)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.crab[4 + eyeOffset];
                }
                else if (frame < 24)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.crab[5 + eyeOffset];
                }
                else if (frame < 28)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.crab[6 + eyeOffset];
                }
                else
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.crab[7 + eyeOffset];
                }

                // Rotates the sprite to match aiming. Up gives 0 degrees, right -90, down 180 and
                // left 90. For example, aiming (0,1) is 90 degrees counterclockwise to (-1,0), and
                // negating that and adding 90 gives 0.
                double angle = -Vector2.SignedAngle(crabModel.aiming, new Vector2(-1, 0));
                spriteAngle.eulerAngles = new Vector3(0, 0, (float)(angle + 90));
            }

            // Only the crawling state changes the angle, so pauses and death keep the last
            // rotation.
            spriteRenderer.transform.localRotation = spriteAngle;
            spriteRenderer.transform.localScale = new Vector2(0.75f, 0.75f);
            this.UpdateShadingAndLighting(null, null);
        }
    }
}
