/*
 * Models a stationary gas tank. While it is on camera and not stopped, each Move call emits one
 * tinted puff particle. When level.chris is in the MORPH_IN float state and either overlaps the
 * tank or the tank has fillRoom set, Move writes color-specific NonHeliumGas settings onto
 * level.chris. Within this file, PlayAnimation is the only code that changes stopped and fillRoom.
 * Draw creates a nested GasTankView, which each frame moves the prefab to the interpolated
 * position and chooses one of three gasTank sprites by color. The tank ignores Damage, never hurts
 * level.chris and reports itself as BOUNCY.
 */
using System;
using UnityEngine;

public class GasTankModel : MonsterModel
{
    /// <summary>
    /// GetHitbox repeats these sizes as literals (1.5 wide centred on x, 3 high), so editing the
    /// constants alone leaves the hitbox unchanged.
    /// </summary>
    public const float OBJECT_WIDTH = 1.5f;
    public const float OBJECT_HEIGHT = 3f;

    /// <summary>
    /// One value drives the particle tint, the sprite index chosen in GasTankView and the gas
    /// values given to level.chris, and its enum name also becomes the tag.
    /// </summary>
    public GasTankModel.Colors color;

    /// <summary>
    /// While true, Move neither spawns particles nor applies gas, but FixedUpdateMovement still
    /// runs.
    /// </summary>
    public bool stopped;

    /// <summary>
    /// While true, the gas reaches level.chris anywhere during MORPH_IN instead of only on hitbox
    /// overlap, and red switches to its own set of values.
    /// </summary>
    public bool fillRoom;

    /// <summary>
    /// The tag is the color's enum name, so a red tank gets the tag "Red". A shadowScale of 0 and
    /// infront set to true are fixed for every tank.
    /// </summary>
    public GasTankModel(LevelModel level, float startX, float startY, GasTankModel.Colors color)
        : base(level, startX, startY)
    {
        base.dead = false;
        this.type = "gas_tank";
        this.shadowScale = 0f;
        this.color = color;
        this.tag = color.ToString();
        this.infront = true;
    }

    /// <summary>
    /// Left empty, so hits have no effect on the tank.
    /// </summary>
    public override void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        this.view = new GasTankModel.GasTankView(this, position.x, position.y);
    }

    /// <summary>
    /// The box spans x-0.75 to x+0.75 and y to y+3. For a tank at (10, 2) it starts at (9.25, 2)
    /// and measures 1.5 by 3.
    /// </summary>
    public override Rect GetHitbox()
    {
        Rect result = new Rect(position.x - 0.75f, position.y, 1.5f, 3f);
        return result;
    }

    public override void Move(bool blockControls)
    {
        // Off-camera tanks skip everything except the final movement update, so they neither puff
        // nor gas level.chris.
        if (level.IsInCamera(this, 0f))
        {
            if (!stopped)
            {
                // Spawns one particle per call, 0.5 above the tank's base. The integer
                // Random.Range overloads exclude the upper bound, so timeToLive is 5 to 9,
                // velocity x is -3 to 2, velocity y is 9 to 13 and rotation is 0 to 359.
                ParticleModel particleModel = new ParticleModel("Air Puff",
                    level, position.x, position.y + 0.5f);
                particleModel.timeToLive = UnityEngine.Random.Range(5, 10);
                particleModel.multiplyScale = 1.05f;
                particleModel.ay = 0f;
                particleModel.alpha = 0.75f;
                particleModel.fadeOut = true;
                particleModel.fadeOutImmediately = true;
                // There is no final else, so a color outside the three known values leaves the
                // particle's default tint.
                if (color == GasTankModel.Colors.Red)
                {
                    particleModel.tint = Color.red;
                }
                else
                {
                    if (color == GasTankModel.Colors.Green)
                    {
                        particleModel.tint = Color.green;
                    }
                    else
                    {
                        if (color == GasTankModel.Colors.Blue)
                        {
                            particleModel.tint = Color.blue;
                        }
                    }
                }
                particleModel.rotation = UnityEngine.Random.Range(0, 360);
                particleModel.inFront = true;
                particleModel.velocity = new Vector2((float)UnityEngine.Random.Range(-3, 3),
                    (float)UnityEngine.Random.Range(9, 14));
                level.AddParticle(particleModel);
                // The gas check only happens in the MORPH_IN float state, and it uses the hitbox
                // returned by level.chris.GetHitbox(false).
                if (level.chris.FloatState == ChrisModel.FloatStateEnum.MORPH_IN)
                {
                    if (fillRoom || GetHitbox().Overlaps(level.chris.GetHitbox(false)))
                    {
                        // NonHeliumGas is set before any color test, so every color turns it on.
                        // The branches below then choose the gas color, the maximum Y velocity and
                        // the Y acceleration.
                        level.chris.NonHeliumGas = true;
                        if (color == GasTankModel.Colors.Red && !fillRoom)
                        {
                            level.chris.NonHeliumGasColor = Color.red;
                            level.chris.NonHeliumGasMaxVelocityY = 9f;
                            level.chris.NonHeliumGasAccelY = 1.5f;
                        }
                        else
                        {
                            // A red tank with fillRoom uses 6.5 and 1.25, raised to 8 and 1.5 when
                            // IsMeanMode returns true. A red tank reached through overlap uses 9
                            // and 1.5.
                            if (color == GasTankModel.Colors.Red && fillRoom)
                            {
                                level.chris.NonHeliumGasColor = Color.red;
                                level.chris.NonHeliumGasMaxVelocityY = 6.5f;
                                level.chris.NonHeliumGasAccelY = 1.25f;
                                if (level.gm.gameData.IsMeanMode())
                                {
                                    level.chris.NonHeliumGasMaxVelocityY = 8f;
                                    level.chris.NonHeliumGasAccelY = 1.5f;
                                }
                            }
                            else
                            {
                                // Green and blue ignore fillRoom. Green sets 3.5 and 0.5, and blue
                                // sets a negative maximum Y velocity of -2 with 0.25 acceleration.
                                if (color == GasTankModel.Colors.Green)
                                {
                                    level.chris.NonHeliumGasColor = Color.green;
                                    level.chris.NonHeliumGasMaxVelocityY = 3.5f;
                                    level.chris.NonHeliumGasAccelY = 0.5f;
                                }
                                else
                                {
                                    if (color == GasTankModel.Colors.Blue)
                                    {
                                        level.chris.NonHeliumGasColor = Color.blue;
                                        level.chris.NonHeliumGasMaxVelocityY = -2f;
                                        level.chris.NonHeliumGasAccelY = 0.25f;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // Runs on every call, whether the tank is off camera or stopped.
        FixedUpdateMovement();
    }

    public override void OnDamageChris()
    {
    }

    public override bool CanHurtChris()
    {
        return false;
    }

    /// <summary>
    /// Names other than the two below are ignored. "FillRoom" also clears stopped, so it restarts a
    /// tank halted by "Stop", while "Stop" leaves fillRoom as it is.
    /// </summary>
    public override void PlayAnimation(string animationName)
    {
        if (animationName == "Stop")
        {
            stopped = true;
        }
        if (animationName == "FillRoom")
        {
            stopped = false;
            fillRoom = true;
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

    public enum Colors
    {
        Red,
        Green,
        Blue
    }
    /// <summary>
    /// Each frame it places the prefab at the interpolated position and shows gasTank[0], [1] or
    /// [2] for Red, Green or Blue.
    /// </summary>
    private class GasTankView : MonsterView
    {
        public GasTankView(GasTankModel monsterModel, float startX, float startY)
            : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
            GasTankModel.Colors color = ((GasTankModel)monsterModel).color;
            if (color == GasTankModel.Colors.Red)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.gasTank[0];
            }
            else
            {
                if (color == GasTankModel.Colors.Green)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.gasTank[1];
                }
                else
                {
                    if (color == GasTankModel.Colors.Blue)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.gasTank[2];
                    }
                }
            }
            // The tank passes no highlight or shading sprite names.
            UpdateShadingAndLighting(null, null, false, false, 1f);
        }
    }
}
