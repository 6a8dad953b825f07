/*
 * Steers a homing laser toward Chris: each Move turns its facing at most 3 degrees toward the
 * centre of Chris's hitbox, sets a speed of 5 along that facing, sheds a spark, and explodes into
 * 30 sparks on a tile obstacle just above it or on hitting Chris. The first Move snaps the facing
 * straight at Chris. Outside mean mode any Pow explodes it, while in mean mode Pows are ignored.
 * It supplies a light range and colour, and its view loops a four-step sprite sequence.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HomingLaserModel : MonsterModel
{
    public const float LASER_WIDTH = 0.4f;
    public const float LASER_HEIGHT = 0.4f;
    /// <summary>
    /// Marks that curRotation has been initialised; set on the first Move and never cleared here.
    /// </summary>
    public bool ChasingChris;
    /// <summary>
    /// Current facing, turned toward the target by Quaternion.RotateTowards.
    /// </summary>
    public Quaternion curRotation;

    public HomingLaserModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "homing_laser";
        this.shadowScale = 0.0f;
        this.infront = true;
        this.shade = false;
        this.isProjectile = true;
    }

    public override void Damage(Pow pow)
    {
        // In mean mode no Pow, defensive or not, affects the laser.
        if (level.gm.gameData.IsMeanMode())
           return;
        
        this.Explode();
        this.dead = true;
        base.Deactivate();
        this.level.RemoveMonster(this);
    }

    public override void Draw()
    {
        this.view = new HomingLaserModel.HomingLaserView(this, this.position.x, this.position.y);
    }

    public override Rect GetHitbox()
    {
        return new Rect(this.position.x - 0.2f, this.position.y - 0.2f, 0.4f, 0.4f);
    }

    public override void Move(bool blockControls)
    {
        
        // Direction from the laser to the centre of Chris's hitbox; LookRotation turns it into a
        // rotation whose forward axis points at Chris.
        Vector2 dir = (level.chris.GetHitbox(false).center - (Vector2)this.position);
        Quaternion rot = Quaternion.LookRotation(dir);
        
        if(!ChasingChris)
        {
            ChasingChris = true;
            curRotation = rot;
        }

        // Caps the turn at 3 degrees per Move, so a target directly behind takes 60 Moves to face.
        curRotation = Quaternion.RotateTowards(curRotation, rot, 3f);
        // Forward axis of the facing, normalised and scaled to speed 5.
        velocity = (curRotation * Vector3.forward).normalized * 5;

        Util.ThrowOffSpark((Vector2)this.position, this.level);
        
        // Probes 0.25 above the position for an obstacle before moving.
        if (this.level.tiles.getObstacle(this.position.x, this.position.y + 0.25f, true, false, true))
            this.Explode();
        
        this.FixedUpdateMovement();
    }

    public void Explode()
    {
        // Thirty sparks, then Deactivate removes the laser from the level.
        for(int i = 0; i < 30; i++)
            Util.ThrowOffSpark((Vector2)this.position, this.level);
        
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
        return true;
    }

    public override float GetLightRange()
    {
        return 5f;
    }

    public override Color GetLightColor()
    {
        Color color;
        ColorUtility.TryParseHtmlString("#048848FF", out color);
        return color;
    }

    private class HomingLaserView : MonsterView
    {
        private float frame;

        public HomingLaserView(HomingLaserModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
            this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
            this.frame += deltaTimeRate;
            
            // Eight-step loop with two steps per sprite, playing 22, 23, 24 and back to 23; frame
            // 6.5 gives index 6 and [23].
            int index = (int)this.frame % 8;
            
            if (index < 2)
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.elDoctorPinguino[22];
            else if (index < 4)
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.elDoctorPinguino[23];
            else if (index < 6)
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.elDoctorPinguino[24];
            else
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.elDoctorPinguino[23];
            
            this.UpdateShadingAndLighting(null, null, false, false, 1f);
        }
    }
}
