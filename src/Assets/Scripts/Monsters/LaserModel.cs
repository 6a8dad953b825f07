/*
 * A directional laser trap on a 120-frame cycle taken from the level's global frame. It idles for
 * the first part of the cycle and fires when the cycle frame is above 60. The tag picks the
 * direction by its prefix and a phase offset from its second underscore-separated part. While
 * firing, Move steps outward from the emitter until it meets a tile obstacle and spawns one
 * LaserStreamModel spanning that distance on the first firing tick. When it goes idle it removes
 * those streams and stops the sound. The nested view rotates the sprite to the angle and picks
 * charge, flash and flicker sprites from the same cycle frame.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class LaserModel : MonsterModel
{
    public const float LASER_WIDTH = 0.9f;
    public const float LASER_HEIGHT = 1f;

    /// <summary>
    /// Position within the current 120-frame cycle. Move sets it and the view reads it to choose
    /// sprites.
    /// </summary>
    float frame;
    float frameOffset;
    /// <summary>
    /// Sprite rotation in degrees, also used to choose the step direction. It stays 0 (the same as
    /// "down") when no prefix matches.
    /// </summary>
    int angle;

    const float FRAME_START_ATTACK = 60;
    const float FRAME_STOP_ATTACK = 120;

    bool StartedLaser;

    /// <summary>
    /// Streams spawned during the current burst, kept so they can be removed from the level when
    /// firing ends. 20 is only the starting capacity.
    /// </summary>
    List<LaserStreamModel> lasers = new List<LaserStreamModel>(20);

    public LaserModel(LevelModel level, float startX, float startY, string tag) : base(level, startX, startY)
    {
        dead = false;
        type = "laser";
        shadowScale = 0;
        this.tag = tag;
        if (tag.StartsWith("left"))
            angle = 270;
        if (tag.StartsWith("right"))
            angle = 90;
        if (tag.StartsWith("up"))
            angle = 180;
        if (tag.StartsWith("down"))
            angle = 0;

        // The tag must contain an underscore. parts[1] is the text between the first and second
        // underscore, so "left_30" gives an offset of 30.
        string[] parts = tag.Split('_');
        frameOffset = Util.ParseFloat(parts[1]);

        infront = true;
        isTrap = true;
    }

    public override void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        view = new LaserView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        Rect rect = new Rect(position.x - 0.45f, position.y - 0.5f, LASER_WIDTH, LASER_HEIGHT);
        return rect;
    }

    public override void Move(bool blockControls)
    {
        // With the offset added, e.g. globalFrame 1000 and offset 30, (1000 + 30) % 120 = 70. That
        // is above 60, so the laser is firing.
        frame = (level.globalFrame + frameOffset) % FRAME_STOP_ATTACK;
        if (frame > FRAME_START_ATTACK)
        {
            Vector2 center = position;
            // Default step for a tag whose prefix matched nothing other than the four checked
            // below.
            Vector2 movement = new Vector2(0.22f, 0);

            if (angle == 90)
                movement = new Vector2(0.22f, 0);
            if (angle == 180)
                movement = new Vector2(0, 0.22f);
            if (angle == 270)
                movement = new Vector2(-0.22f, 0);
            if (angle == 0)
                movement = new Vector2(0, -0.22f);

            // The walk starts two steps out, so the beam begins clear of the emitter itself.
            center += movement * 2;

            Vector2 startingCenter = center;

            // Walks in 0.22-unit steps until the tile map reports an obstacle or y reaches 1.
            while (!level.tiles.getObstacle(center.x, center.y) && center.y < 1)
                center += movement;

            // Beam length is the distance walked, e.g. five steps after the start give 5 × 0.22 =
            // 1.1.
            float length = (center - startingCenter).magnitude;

            // Only the first firing tick of a burst spawns a stream, so its length is fixed for
            // that burst. The spark below follows the endpoint recomputed on every tick.
            if (!StartedLaser)
            {
                // Midpoint between start and end, so the stream, given its length and angle, spans
                // the whole gap.
                Vector2 laserCenter = ((center - startingCenter) * 0.5f) + startingCenter;

                LaserStreamModel laserModel = new LaserStreamModel(level, laserCenter.x, laserCenter.y);
                laserModel.angle = angle;
                laserModel.length = length;
                level.AddMonster(laserModel);
                lasers.Add(laserModel);
                SoundManager.PlaySound(level.gm.soundManager.laserStreamSound, view.audioSource, 0.3f, 0.4f, LASER_WIDTH, 1.1f, true, position);
            }
            // Sparks go half a step back from the point where the walk stopped.
            Util.ThrowOffSpark(center - (movement * 0.5f), level);
            StartedLaser = true;
        }
        else
        {
            // Idle phase: clears the streams of the burst that just ended, so the next burst
            // spawns fresh ones.
            if (lasers.Count > 0)
            {
                for (int i = 0; i < lasers.Count; i++)
                    level.RemoveMonster(lasers[i]);

                lasers.Clear();
            }

            StartedLaser = false;

            // Stops the looping stream sound when the beam turns off.
            if (view.audioSource.isPlaying)
                view.audioSource.Stop();
        }

        FixedUpdateMovement();
    }

    public override void OnDamageChris()
    {
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public override bool BlocksSpells()
    {
        return false;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.BLUNT;
    }

    public override float GetDamageToChrisLevel()
    {
        return 2.5f;
    }

    public override bool CanHurtChris()
    {
        return false;
    }

    public override bool IsActive()
    {
        return true;
    }

    class LaserView : MonsterView
    {
        public LaserView(MonsterModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            Quaternion newRotation = spriteRenderer.transform.localRotation;
            // Z rotation by angle, so one sprite set serves all four directions.
            newRotation.eulerAngles = new Vector3(0, 0, ((LaserModel)monsterModel).angle);
            spriteRenderer.transform.localRotation = newRotation;
        }

        public override void Update()
        {
            monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();

            LaserModel laserModel = (LaserModel)monsterModel;
            // Below 60 shows the idle sprite. Frames 60–63 show laser[1] and 64–67 show laser[2].
            // After that frame % 8 alternates, e.g. 84 gives 4 and laser[3], 85 gives 5 and
            // laser[2]. The cycle frame is always under 120, so the second branch covers every
            // frame from 60 up.
            if (laserModel.frame < FRAME_START_ATTACK)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.laser[0];
            else if (laserModel.frame < FRAME_STOP_ATTACK)
            {
                if (laserModel.frame < FRAME_START_ATTACK + 4)
                    spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.laser[1];
                else if (laserModel.frame < FRAME_START_ATTACK + 8)
                    spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.laser[2];
                else
                {
                    if ((laserModel.frame % 8) <= 4)
                        spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.laser[3];
                    else
                        spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.laser[2];
                }
            }

            UpdateShadingAndLighting();
        }
    }
}
