using System;
using UnityEngine;

public class BouncingBallModel : MonsterModel
{
    public const float BALL_WIDTH = 1f;
    public const float BALL_HEIGHT = 1f;
    public const float BOUNCE_SPEED = 14f;

    public bool facingRight;
    public float SquashTimer;

    bool started;
    bool isPortal;

    public BouncingBallModel(LevelModel level, float startX,float startY) : base(level,startX,startY)
    {
        this.dead = false;
        this.type = "bouncing_ball";
        shadowScale = BALL_WIDTH;
    }

    override public void Damage(Pow pow)
    {
        if (isPortal)
        {
            return;
        }

        if (!dead)
        {
            PlayDamageSound();
            velocity.x = pow.xforce*0.75f;
            velocity.y = pow.yforce*0.75f;
            dead = true;
        }
    }

    public override void Draw()
    {
        view = new BouncingBallView(this,this.position.x,this.position.y);
    }

    public override Rect GetHitbox()
    {
        Rect hitbox = new Rect(this.position.x-BALL_WIDTH*0.5f,this.position.y-BALL_HEIGHT*0.5f,BALL_WIDTH,BALL_HEIGHT);
        return hitbox;
    }

    public override void Move(bool blockControls)
    {
        float dt = (Time.deltaTime/Time.fixedDeltaTime);

        if (isPortal)
        {
            velocity = new Vector2(0,0);
            return;
        }

        if (!dead)
        {
            if (!started)
            {
                started = true;
                facingRight = level.chris.position.x > position.x;
            }

            float speed = 3;
            if (level.gm.gameData.IsMeanMode())
            {
                speed = 4.5f;
            }

            if (facingRight && level.tiles.getObstacle(position.x+BALL_WIDTH*0.5f+0.05f,position.y))
            {
                facingRight = false;
            }
            else if (!facingRight && level.tiles.getObstacle(position.x-BALL_WIDTH*0.5f-0.05f,position.y))
            {
                facingRight = true;
            }
            velocity.x = facingRight ? speed : -speed;

            if (SquashTimer > 0)
            {
                velocity.y = 0;
                SquashTimer -= dt;
                if (SquashTimer <= 0)
                {
                    SquashTimer = 0;
                    velocity.y = BOUNCE_SPEED;
                }
            }
            else
            {
                velocity.y -= 1f*dt*0.75f;
                if (velocity.y < -14)
                {
                    velocity.y = -14;
                }
            }

            if (velocity.y > 0 && level.tiles.getObstacle(position.x,position.y+BALL_HEIGHT*0.5f+velocity.y*0.02f,true,false,false))
            {
                velocity.y = 0;
            }

            float bottom = position.y-BALL_HEIGHT*0.5f+velocity.y*0.02f;
            if (velocity.y < 0 && level.tiles.getObstacle(position.x,bottom,false,false,true))
            {
                float floorY = -(float)Math.Floor(-bottom/level.tiles.tileHeight)*level.tiles.tileHeight;
                position.y = floorY+BALL_HEIGHT*0.5f;
                velocity.y = 0;
                SquashTimer = 4;

                if (level.IsInCamera(this,0))
                {
                    SoundManager.PlaySound(level.gm.soundManager.ballBounceSound,view.audioSource,0.35f,0.45f,0.9f,1.1f,true,position);
                }
            }
        }
        else
        {
            velocity.y -= 1f*dt*0.75f;
            if (velocity.y < -14)
            {
                velocity.y = -14;
            }
        }

        this.FixedUpdateMovement();
    }

    public override void OnDamageChris()
    {
    }

    public override void PlayAnimation(string animationName)
    {
        if (animationName=="Portal")
        {
            isPortal = true;
        }
        else if (animationName == "Unportal")
        {
            isPortal = false;
            started = false;
        }
    }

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
        return Sharpness.BLUNT;
    }

    public override bool CanHurtChris()
    {
        if (isPortal)
        {
            return false;
        }

        return true;
    }

    class BouncingBallView : MonsterView
    {
        BouncingBallModel ballModel;

        public BouncingBallView(BouncingBallModel monsterModel,float startX,float startY) : base(monsterModel,startX,startY)
        {
            ballModel = monsterModel;
        }

        public override void Update()
        {
            this.monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            if (ballModel.IsDead())
            {
                this.spriteRenderer.sprite = monsterModel.level.gm.spriteManager.bouncingBall[2];
                spriteRenderer.flipX = ballModel.velocity.x > 0;
            }
            else if (ballModel.SquashTimer > 0)
            {
                this.spriteRenderer.sprite = monsterModel.level.gm.spriteManager.bouncingBall[1];
                spriteRenderer.flipX = ballModel.facingRight;
            }
            else
            {
                this.spriteRenderer.sprite = monsterModel.level.gm.spriteManager.bouncingBall[0];
                spriteRenderer.flipX = ballModel.facingRight;
            }

            this.UpdateShadingAndLighting(null,null,false,false,1f);
        }
    }
}
