/*
 * An invisible generator that sends PowerboardModel and WarningLightModel objects leftward at
 * velocity -14 from 4 units past the tile map's right edge. Boards start at y minus the map height
 * minus 4, and lights at minus the map height minus 1.5. On its first Move it prefills the row
 * with a repeating pattern of board, light and two empty 28-unit slots, so the stream is already
 * running. After that, each 400-tick cycle spawns a warning light at tick 300 and a board at tick
 * 400. Since each light starts 100 ticks ahead of the next board at the same x, the light leads
 * the board. Its hitbox exists only in level builder mode.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class PowerboardGeneratorModel : MonsterModel
{
    public const float GENERATOR_WIDTH = 0.2f;
    public const float GENERATOR_HEIGHT = 0.2f;
    /// <summary>
    /// Makes sure each cycle spawns only one warning light. It is cleared when the board spawns.
    /// </summary>
    public bool GeneratedWarningLight;
    /// <summary>
    /// Starting at 190 brings the first light after 110 ticks and the first board after 210.
    /// </summary>
    public float GeneratorTimer = 190;
    /// <summary>
    /// Makes sure the prefill runs only once, on the first Move.
    /// </summary>
    public bool GeneratedInitialThings;

    public PowerboardGeneratorModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        dead = false;
        type = "powerboard_generator";
        shadowScale = 0;
    }

    public override void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        view = new PowerboardGeneratorView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        if (!level.gm.LEVEL_BUILDER_MODE)
            return new Rect(-50, 0, 0, 0);
        Rect rect = new Rect(position.x - GENERATOR_WIDTH, position.y, GENERATOR_WIDTH, GENERATOR_HEIGHT);
        return rect;
    }

    public override void Move(bool blockControls)
    {
        float timeFactor = Time.deltaTime / Time.fixedDeltaTime;

        if (!GeneratedInitialThings)
        {
            GeneratedInitialThings = true;

            // Trace of the prefill, with W the map width: a board at W + 4 - 28, a light at W + 4
            // - 56, two empty slots, then a board at W + 4 - 140. The loop tests before
            // subtracting, so the last slot can land at or below x 0.
            float currentX = level.tiles.tileWidth * level.tiles.tileCols + 4;
            int warningLightCounter = 0;
            while (currentX > 0)
            {
                currentX -= 28;
                // Counter 0 places a board and counter 1 places a light. Counters 2 and 3 leave
                // their 28-unit slots empty.
                if (warningLightCounter == 0)
                {
                    PowerboardModel newBoardModel = new PowerboardModel(level, currentX, -level.tiles.tileHeight * level.tiles.tileRows - 4);
                    newBoardModel.velocity = new Vector2(-14, 0);
                    level.AddMonster(newBoardModel);
                }
                else if (warningLightCounter == 1)
                {
                    WarningLightModel warningLightModel = new WarningLightModel(level, currentX, -level.tiles.tileHeight * level.tiles.tileRows - 1.5f);
                    warningLightModel.velocity = new Vector2(-14, 0);
                    level.AddMonster(warningLightModel);
                }
                warningLightCounter++;
                if (warningLightCounter == 4)
                    warningLightCounter = 0;
            }
        }

        GeneratorTimer += timeFactor;

        if (GeneratorTimer >= 400)
        {
            // Subtracting 400 instead of zeroing keeps the overshoot. The board check comes before
            // the light check, so after a wrap the light check on the same tick sees the small
            // remainder.
            GeneratorTimer -= 400;
            GeneratePowerboard();
            GeneratedWarningLight = false;
        }

        if (GeneratorTimer >= 300 && !GeneratedWarningLight)
        {
            GenerateWarningLight();
            GeneratedWarningLight = true;
        }

        FixedUpdateMovement();
    }

    private void GeneratePowerboard()
    {
        // Spawns at the same point as the prefill, 4 units past the map's right edge.
        PowerboardModel newBoardModel = new PowerboardModel(level, level.tiles.tileWidth * level.tiles.tileCols + 4, -level.tiles.tileHeight * level.tiles.tileRows - 4);
        newBoardModel.velocity = new Vector2(-14, 0);
        level.AddMonster(newBoardModel);
    }

    private void GenerateWarningLight()
    {
        WarningLightModel warningLightModel = new WarningLightModel(level, level.tiles.tileWidth * level.tiles.tileCols + 4, -level.tiles.tileHeight * level.tiles.tileRows - 1.5f);
        warningLightModel.velocity = new Vector2(-14, 0);
        level.AddMonster(warningLightModel);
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
        return MonsterModel.Sharpness.BLUNT;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override bool BlocksSpells()
    {
        return false;
    }

    class PowerboardGeneratorView : MonsterView
    {
        public PowerboardGeneratorView(PowerboardGeneratorModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();

            spriteRenderer.enabled = false;

            UpdateShadingAndLighting();
        }
    }
}
