/*
 * Runs a candelabra that is either a hazard or a harmless prop. As an enemy it hurts Chris, emits
 * light and, while near the camera, fires fireballs on a fixed-step timer. Setting the
 * "SuperEnemy" animation shortens that interval, marks the spawned fireballs and raises contact
 * damage. The "Cake" animation only changes how the view draws it. The nested view alternates two
 * flame sprites for enemies and shows static sprites otherwise.
 */
using UnityEngine;

public class CandelabraModel : MonsterModel
{
    public const float CANDELABRA_WIDTH = 0.6f;
    public const float CANDELABRA_HEIGHT = 1.3f;

    /// <summary>
    /// Counts fixed steps while the candelabra is on screen. Subtracting the interval keeps the
    /// overshoot, so 34.5 becomes 0.5 rather than 0.
    /// </summary>
    public float ShootTimer;
    public bool isEnemy = true;

    public bool isCake;
    public bool isSuperEnemy;

    public CandelabraModel(LevelModel level, float startX,float startY, bool isEnemy) : base(level,startX,startY)
    {
        this.dead = false;
        this.type = "candelabra";
        shadowScale = CANDELABRA_WIDTH;
        this.isEnemy = isEnemy;
        infront = true;
    }

    override public void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        view = new CandelabraView(this,this.position.x,this.position.y);
    }

    public override Rect GetHitbox()
    {
        // Anchored at the base: x is centred on position.x and the box extends 1.3 upward from
        // position.y.
        Rect hitbox = new Rect(this.position.x-CANDELABRA_WIDTH*0.5f,this.position.y,CANDELABRA_WIDTH,CANDELABRA_HEIGHT);
        return hitbox;
    }

    public override void Move(bool blockControls)
    {
        float dt = (Time.deltaTime/Time.fixedDeltaTime);

        if (isEnemy)
        {
            // The timer advances only within the camera plus a margin of 4, so off-screen
            // candelabras neither charge nor fire.
            if (level.IsInCamera(this,4f))
            {
                ShootTimer+= dt;

                if (isSuperEnemy==false)
                {
                    // Fires once per 34 fixed steps normally, and once per 14 when super.
                    if (ShootTimer > 34)
                    {
                        ShootTimer -= 34;
                        MonsterModel fireball = new FireballModel(level,position.x,position.y);
                        SoundManager.PlaySound(level.gm.soundManager.fireballSound,view.audioSource,0.4f,0.5f,0.95f,1.05f,true,position);
                        level.AddMonster(fireball);
                    }
                }
                else
                {
                    if (ShootTimer > 14)
                    {
                        ShootTimer -= 14;
                        FireballModel fireball = new FireballModel(level,position.x,position.y);
                        fireball.isSuperEnemy = true;
                        SoundManager.PlaySound(level.gm.soundManager.fireballSound,view.audioSource,0.4f,0.5f,0.95f,1.05f,true,position);
                        level.AddMonster(fireball);
                    }
                }
            }
        }

        this.FixedUpdateMovement();
    }

    public override void OnDamageChris()
    {
    }

    public override bool CanHurtChris()
    {
        return this.isEnemy;
    }

    public override void PlayAnimation(string animationName)
    {
        if (animationName=="Cake")
        {
            this.isCake = true;
        }
        else if (animationName == "SuperEnemy")
        {
            isSuperEnemy = true;
        }
    }

    public override void Deactivate()
    {
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.SHARP;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override float GetLightRange()
    {
        // A non-enemy candelabra gives no light: range 0 and black.
        if (!isEnemy)
        {
            return 0f;
        }
        return 5;
    }

    public override Color GetLightColor()
    {
        if (!isEnemy)
        {
            return Color.black;
        }
        Color lightColor;
        ColorUtility.TryParseHtmlString("#514b1bFF",out lightColor);
        return lightColor;
    }

    public override float GetDamageToChrisLevel()
    {
        if (isSuperEnemy)
        {
            return 36;
        }
        return base.GetDamageToChrisLevel();
    }

    class CandelabraView : MonsterView
    {
        /// <summary>
        /// Flame animation clock in fixed steps, cycling over 16.
        /// </summary>
        float frame;

        public CandelabraView(CandelabraModel monsterModel,float startX,float startY) : base(monsterModel,startX,startY)
        {
        }

        public override void Update()
        {
            float dt = (Time.deltaTime/Time.fixedDeltaTime);

            this.monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            CandelabraModel candelabraModel = (CandelabraModel)monsterModel;

            if (!candelabraModel.isCake)
            {
                if (candelabraModel.isSuperEnemy)
                {
                    // The purple tint is only ever set here and is never reset within this view.
                    this.forceTint = new Color(0.5f,0,0.5f,1);
                }
                if (candelabraModel.isEnemy)
                {
                    this.frame += dt;

                    if (this.frame > 16)
                    {
                        this.frame -= 16;
                    }

                    // The first 8 steps of each 16-step cycle show flame frame 2 and the rest show
                    // frame 3. Non-enemies use frame 0.
                    if (this.frame < 8)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.candelabra[2];
                    }
                    else
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.candelabra[3];
                    }
                }
                else
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.candelabra[0];
                }

                this.UpdateShadingAndLighting("Candelabra","Candelabra",false,false,1f);
            }
            else
            {
                // The cake look uses frame 1 and passes no shading names, unlike the regular look.
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.candelabra[1];
                this.UpdateShadingAndLighting(null,null,false,false,1f);
            }
        }
    }
}
