/*
 * A large moving hazard that hurts Chris on contact, blocks spells and moves with whatever
 * velocity its creator gives it. It removes itself once its x drops below -5. It plays a
 * propulsion sound once, just before it enters the camera view from the right. Its hitbox and
 * light sit 7.42 units above its position, and the light flickers in range with a fixed colour.
 * The view builds it from four sprite objects: the usual monster object as the back layer, plus
 * front, glow and spark objects on the foreground layer. All four follow the interpolated
 * position, and Undraw destroys the three extra ones.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class PowerboardModel : MonsterModel
{
    public const float POWERBOARD_WIDTH = 2.96f;
    public const float POWERBOARD_HEIGHT = 3.34f;
    /// <summary>
    /// Makes sure the propulsion sound plays only once in the board's life.
    /// </summary>
    public bool PlayedSound;

    public PowerboardModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        dead = false;
        type = "powerboard";
        shadowScale = 0;
        infront = false;
    }

    public override void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        view = new PowerboardView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        // The box spans x from position.x - 1.5 for 2.96 units and y from position.y + 7.42 to +
        // 10.76.
        return new Rect(position.x - 1.5f, position.y + 7.42f, POWERBOARD_WIDTH, POWERBOARD_HEIGHT);
    }

    public override void Move(bool blockControls)
    {
        // Marks the board dead and inactive as well as taking it off the level's monster list.
        if (position.x < -5)
        {
            active = false;
            dead = true;
            level.RemoveMonster(this);
        }

        if (!PlayedSound)
        {
            // Triggers 4 units before the camera's right edge, so the sound starts just ahead of
            // the board's arrival in view.
            if (position.x < level.gm.GetCameraRect().xMax + 4)
            {
                PlayedSound = true;
                SoundManager.PlaySound(level.gm.soundManager.propulsionKickSound, view.audioSource, 1f, 1f, 0.5f, 0.5f, true, position);
            }
        }

        FixedUpdateMovement();
    }

    public override void OnDamageChris()
    {
    }

    public override bool CanHurtChris()
    {
        return true;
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
        return true;
    }

    public override float GetLightRange()
    {
        // A new random range is picked on every call, which makes the light flicker between 3 and
        // 6.
        return UnityEngine.Random.Range(3f, 6f);
    }

    public override Color GetLightColor()
    {
        Color color;
        ColorUtility.TryParseHtmlString("#91bbb4FF", out color);
        return color;
    }

    public override Vector2 GetLightCenter()
    {
        // Same 7.42 offset as the hitbox, so the light sits at the hitbox's lower edge.
        return new Vector2(position.x, position.y + 7.42f);
    }

    class PowerboardView : MonsterView
    {
        /// <summary>
        /// Front layer, drawn over the actors on ForegroundDecorations.
        /// </summary>
        Component frontPrefab;
        SpriteRenderer frontRenderer;

        /// <summary>
        /// Glow layer whose alpha pulses in Update.
        /// </summary>
        Component glowPrefab;
        SpriteRenderer glowRenderer;

        /// <summary>
        /// Spark layer that gets a random sprite on every update.
        /// </summary>
        Component sparkPrefab;
        SpriteRenderer sparkRenderer;


        public PowerboardView(PowerboardModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            // The main sprite goes behind the actors as the board's back layer.
            spriteRenderer.sortingLayerName = "BackgroundDecorations";

            frontPrefab = GameObject.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
            glowPrefab = GameObject.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
            sparkPrefab = GameObject.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);

            frontRenderer = frontPrefab.GetComponent<SpriteRenderer>();
            glowRenderer = glowPrefab.GetComponent<SpriteRenderer>();
            sparkRenderer = sparkPrefab.GetComponent<SpriteRenderer>();

            // The three extra layers stack in sorting orders 1 to 3: front, then glow, then spark
            // on top.
            frontRenderer.sortingLayerName = "ForegroundDecorations";
            glowRenderer.sortingLayerName = "ForegroundDecorations";
            sparkRenderer.sortingLayerName = "ForegroundDecorations";

            frontRenderer.sortingOrder = 1;
            glowRenderer.sortingOrder = 2;
            sparkRenderer.sortingOrder = 3;

            // Dark grey tint with zero alpha, passed to the shading calls below as forceTint.
            forceTint = new Color(0.2f, 0.2f, 0.2f, 0);
        }

        /// <summary>
        /// Pulse counter in fixed-step ticks, kept between 0 and 16.
        /// </summary>
        float frame;

        public override void Update()
        {
            float timeFactor = Time.deltaTime / Time.fixedDeltaTime;

            frame += timeFactor;
            // Wraps by subtraction, e.g. 16.5 becomes 0.5.
            if (frame > 16)
                frame -= 16;

            monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
            frontPrefab.transform.position = monsterPrefab.transform.position;
            glowPrefab.transform.position = monsterPrefab.transform.position;
            sparkPrefab.transform.position = monsterPrefab.transform.position;

            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.powerboard[1];
            frontRenderer.sprite = monsterModel.level.gm.spriteManager.powerboard[0];
            glowRenderer.sprite = monsterModel.level.gm.spriteManager.powerboard[2];

            Color glowColor = glowRenderer.color;
            // Alpha ramps from 0.5 to 1 over the 16-tick pulse, e.g. frame 8 gives 0.75, then it
            // drops back at the wrap.
            glowColor.a = 0.5f + (0.5f * frame) / 16f;
            glowRenderer.color = glowColor;

            // The integer Range excludes its upper bound, so this picks 0–3 and powerboard[3] to
            // [6].
            int sparkIndex = UnityEngine.Random.Range(0, 4);
            sparkRenderer.sprite = monsterModel.level.gm.spriteManager.powerboard[3 + sparkIndex];

            // The back and front layers are shaded separately, both with the PowerboardShadow
            // setting.
            UpdateShadingAndLighting(null, "PowerboardShadow", false, true, 1f);
            Util.UpdateShadingAndLighting(monsterModel.level, monsterModel, frontPrefab, frontRenderer, forceTint, tintHighlights, forceHighlightAlpha, showHighlights, null, showShading, "PowerboardShadow", false, false, null, null, 1f);

            // Sounds from this board are panned to follow its position as it moves.
            if (audioSource.isPlaying)
                SoundManager.PanSoundToLocation(audioSource, monsterModel.position);

            if (audioSource2.isPlaying)
                SoundManager.PanSoundToLocation(audioSource2, monsterModel.position);
        }

        public override void Undraw()
        {
            base.Undraw();
            // The three extra objects made in the constructor are destroyed here alongside
            // base.Undraw.
            GameObject.Destroy(frontPrefab.gameObject);
            GameObject.Destroy(glowPrefab.gameObject);
            GameObject.Destroy(sparkPrefab.gameObject);
        }
    }
}
