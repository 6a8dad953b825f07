/*
 * Drives a candle fireball that first forms in place for 16 fixed steps, then either shoots
 * straight up until a tile obstacle lies just above it or, when ChasingChris is set, homes on
 * Chris by turning its heading a small step each tick. While flying it sheds a spark every tick
 * and bursts into sparks on hitting Chris or an obstacle. FormingTimer and ChasingAngle are the
 * state shared with the nested view, which shows forming sprites, then rotates the sprite to match
 * the flight and loops four flame frames. A defensive Pow removes it, and isSuperEnemy raises its
 * damage to 36.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FireballModel : MonsterModel
{
    public const float FIREBALL_WIDTH = 0.1f;
    public const float FIREBALL_HEIGHT = 0.2f;
    /// <summary>
    /// Counts fixed-step equivalents since spawning; above 16 the fireball is launched.
    /// </summary>
    private float FormingTimer;
    public bool ChasingChris;
    /// <summary>
    /// Heading in radians, starting at pi/2 (straight up); it changes only while chasing.
    /// </summary>
    public double ChasingAngle = 1.5707963267948966;
    public bool isSuperEnemy;
    public FireballModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "fireball";
        this.shadowScale = 0.0f;
        this.infront = true;
        this.shade = false;
        this.isProjectile = true;
    }

    public override void Damage(Pow pow)
    {
        if (!pow.defense)
            return;
        
        this.dead = true;
        base.Deactivate();
        this.level.RemoveMonster(this);
    }

    public override void Draw()
    {
        this.view = new FireballModel.FireballView(this, this.position.x, this.position.y);
    }

    public override Rect GetHitbox()
    {
        return new Rect(this.position.x - 0.05f, this.position.y, FIREBALL_WIDTH, FIREBALL_HEIGHT);
    }

    public override void Move(bool blockControls)
    {
        float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
        this.FormingTimer += deltaTimeRate;
        
        if ((double)this.FormingTimer > 16.0)
        {
            if (!this.ChasingChris)
            {
                // velocity.y is 0 only on the first launched tick, since it is set to 10 right
                // after; the one-time 2-unit lift is applied to both position and prePosition.
                if ((double)this.velocity.y == 0.0)
                {
                    this.position.y += 2f;
                    this.prePosition.y += 2f;
                }
                this.velocity = new Vector2(0.0f, 10f);
                if (this.level.tiles.getObstacle(this.position.x, this.position.y + 0.25f, true, false, true))
                    this.Explode();
            }
            else
            {
                // Speed 3 along the current heading, 4.5 in mean mode; the heading is adjusted
                // after this, so each turn shows up in the next tick's velocity.
                this.velocity = new Vector2((float) Math.Cos(this.ChasingAngle) * 3f, (float) Math.Sin(this.ChasingAngle) * 3f);
                
                if (this.level.gm.gameData.IsMeanMode())
                    this.velocity *= 1.5f;

                var target = this.level.chris.GetHitbox(false).center;
                double newAngleMoving = Math.Atan2(target.y - this.position.y, target.x - this.position.x);

                // Atan2 returns -pi..pi while ChasingAngle can drift outside that range; shifting
                // by 2pi keeps the target within pi of the heading so it turns the shorter way.
                // E.g. heading 3.0 and target -3.0: 3.0 - (-3.0) = 6 > pi, so the target becomes
                // about 3.28 and the heading increases.
                if (newAngleMoving - ChasingAngle > Math.PI)
                    newAngleMoving -= Math.PI * 2;
                
                if ((ChasingAngle) - newAngleMoving > Math.PI)
                    newAngleMoving += Math.PI * 2;
                
                // A dead zone of pi/30 (6 degrees) around the target, wider than the pi/60 (3
                // degree) turn step, so a nearly aligned heading does not flip back and forth.
                // From pi/2 toward a target due left (pi) the heading rises 3 degrees per tick.
                if (ChasingAngle > (newAngleMoving + (Math.PI / 30)))
                    ChasingAngle -= Math.PI / 60.0;
                
                if (ChasingAngle < (newAngleMoving - (Math.PI / 30)))
                    ChasingAngle += Math.PI / 60.0;
            }
            // One spark per tick once launched, in either flight mode.
            Util.ThrowOffSpark((Vector2) this.position, this.level);
        }
        else
            this.velocity = new Vector2(0.0f, 0.0f);
        
        this.FixedUpdateMovement();
    }

    public void Explode()
    {
        Util.ThrowOffSpark((Vector2) this.position, this.level);
        Util.ThrowOffSpark((Vector2) this.position, this.level);
        Util.ThrowOffSpark((Vector2) this.position, this.level);
        Util.ThrowOffSpark((Vector2) this.position, this.level);
        Util.ThrowOffSpark((Vector2) this.position, this.level);
        Util.ThrowOffSpark((Vector2) this.position, this.level);
        Util.ThrowOffSpark((Vector2) this.position, this.level);
        Util.ThrowOffSpark((Vector2) this.position, this.level);
        Util.ThrowOffSpark((Vector2) this.position, this.level);
        // Removes the fireball from the level through the Deactivate override below.
        this.Deactivate();
    }

    public override void OnDamageChris()
    {
        this.Explode();
    }

    public override bool CanHurtChris()
    {
        return true;
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public override void Deactivate()
    {
        base.Deactivate();
        this.level.RemoveMonster(this);
    }

    public override MonsterModel.Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.SHARP;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override float GetLightRange()
    {
        return 5f;
    }

    public override Color GetLightColor()
    {
        Color color;
        ColorUtility.TryParseHtmlString("#472B06FF", out color);
        return color;
    }

    public override float GetDamageToChrisLevel()
    {
        if (isSuperEnemy)
            return 36f;

        return base.GetDamageToChrisLevel();
    }

    private class FireballView : MonsterView
    {
        private float frame;
        private bool rotated;

        public FireballView(FireballModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
            this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();

            // Reads the model's private timer and switches to flight sprites at the same threshold
            // Move uses; below it the candelabra frames 4 to 7 show in 4-step bands.
            if ((double) ((FireballModel)this.monsterModel).FormingTimer > 16.0)
            {
                if (!((FireballModel) this.monsterModel).ChasingChris)
                {
                    // The straight-up flight turns the sprite a quarter turn once; rotated
                    // prevents repeating it on every frame.
                    if (!this.rotated)
                        this.spriteRenderer.transform.Rotate(new Vector3(0.0f, 0.0f, 90f));

                    this.rotated = true;
                }
                else
                {
                    Quaternion localRotation = this.spriteRenderer.transform.localRotation;
                    // Converts the heading from radians to degrees for the z rotation, e.g. pi/2
                    // becomes 90.
                    localRotation.eulerAngles = new Vector3(0.0f, 0.0f, (float) (((FireballModel) this.monsterModel).ChasingAngle / Math.PI * 180.0));
                    this.spriteRenderer.transform.localRotation = localRotation;
                }
                this.frame += deltaTimeRate;

                // Eight-step loop with two steps per sprite: frame 5.3 gives index 5 and
                // fireball[2].
                int index = (int)this.frame % 8;

                if (index < 2)
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.fireball[0];
                else if (index < 4)
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.fireball[1];
                else if (index < 6)
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.fireball[2];
                else
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.fireball[3];
            }
            else if ((double) ((FireballModel)this.monsterModel).FormingTimer < 4.0)
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.candelabra[4];
            else if ((double) ((FireballModel)this.monsterModel).FormingTimer < 8.0)
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.candelabra[5];
            else if ((double) ((FireballModel)this.monsterModel).FormingTimer < 12.0)
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.candelabra[6];
            else
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.candelabra[7];
            
            this.UpdateShadingAndLighting(null, null, false, false, 1f);
        }
    }
}
