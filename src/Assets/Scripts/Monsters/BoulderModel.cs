/*
 * Runs a falling-and-rolling boulder trap. It starts WAITING, then falls when Chris passes a band
 * below it or when a "Drop" animation is requested, and lands on a tile. On landing it rolls
 * horizontally toward the middle of the level until a tile blocks its leading edge, then stops.
 * Each step while falling or rolling, Move calls AddPows, which pushes two cross-shaped damage
 * rectangles from GetMonsterPows into the level. The nested view draws a spinning sprite and a
 * second shading sprite that follows it and is tinted by local light.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoulderModel : MonsterModel
{
    public enum BehaviorStates
    {
        WAITING,
        FALLING,
        ROLLING,
        STOPPED,
    }

    public const float BOULDER_WIDTH = 3f;
    public const float BOULDER_HEIGHT = 3f;

    /// <summary>
    /// Advanced by Move and by PlayAnimation; CanHurtChris reads it, so only FALLING and ROLLING
    /// are dangerous.
    /// </summary>
    public BoulderModel.BehaviorStates behaviorState;
    /// <summary>
    /// When true, the proximity trigger in Move is skipped and only a "Drop" animation can start
    /// the fall.
    /// </summary>
    public bool wait;

    Rect upDownPow;
    Rect leftRightPow;

    /// <summary>
    /// Holds exactly two entries, added in the constructor in the order that GetMonsterPows
    /// overwrites: index 0 is the left-right rectangle and index 1 is the up-down one.
    /// </summary>
    List<Rect> pows = new List<Rect>();

    /// <summary>
    /// While set, Move freezes the boulder, CanHurtChris returns false and the view shows the
    /// portal sprite.
    /// </summary>
    bool isPortal;

    public BoulderModel(LevelModel level, float startX,float startY,bool wait) : base(level,startX,startY)
    {
        this.dead = false;
        this.type = "boulder";
        shadowScale = 3f;
        infront = true;
        this.wait = wait;
        isTrap = true;

        pows.Add(leftRightPow);
        pows.Add(upDownPow);
    }

    override public void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        view = new BoulderView(this,this.position.x,this.position.y);
    }

    public override Rect GetHitbox()
    {
        // A 2 by 2 box centred on the boulder, half a unit inside its 3 by 3 size on every side: x
        // runs from position.x-1 to position.x+1.
        Rect hitbox = new Rect(this.position.x-BOULDER_WIDTH*0.5f+0.5f,this.position.y-BOULDER_HEIGHT*0.5f+0.5f,2,2);
        return hitbox;
    }

    public override void Move(bool blockControls)
    {
        // Frame time in fixed-step units, so a frame as long as one fixed step gives 1.
        float dt = (Time.deltaTime/Time.fixedDeltaTime);

        if (isPortal)
        {
            velocity = new Vector2(0,0);
            return;
        }

        if (behaviorState==BehaviorStates.WAITING && wait==false)
        {
            velocity = new Vector2(0,0);

            // Triggers only when Chris is between 2.25 and 3 units below the boulder's centre.
            if (level.chris.position.y < position.y-2.25 && level.chris.position.y > position.y-3)
            {
                behaviorState = BehaviorStates.FALLING;
            }
        }
        else if (behaviorState == BehaviorStates.FALLING)
        {
            this.AddPows();
            // Gravity adds 2 per fixed step only while the downward speed is above 20.
            if (velocity.y > -20)
            {
                velocity.y += -2*dt;
            }

            // Probes the tile at the boulder's bottom edge, half its 3-unit size below the centre.
            if (level.tiles.getObstacle(position.x,position.y-3*0.5f,false,false,false))
            {
                SoundManager.PlaySound(level.gm.soundManager.boulderSound,view.audioSource,1,1,1f,1f,true,position);
                behaviorState = BehaviorStates.ROLLING;
                float rollSpeed = 6;
                // Rolls toward the level's horizontal middle: a boulder right of half of
                // tileCols*tileWidth gets -6, otherwise +6.
                if (position.x>level.tiles.tileCols*level.tiles.tileWidth/2)
                {
                    rollSpeed *= -1;
                }
                velocity = new Vector2(rollSpeed,0);

                float landingY = position.y-BOULDER_WIDTH*0.5f;
                while(landingY <= 0 && level.tiles.getObstacle(position.x,landingY-0.1f,false,false,false))
                {
                    landingY += 1;
                }
                // Snaps the bottom to a whole unit plus 0.15, and the next line restores the
                // centre. For example, position.y 6.3 gives landingY 4.8, Ceiling(4.7)=5,
                // 5-1+0.15=4.15, and the centre becomes 5.65.
                position.y = (int)System.Math.Ceiling(landingY - 0.1f) - 1 + 0.15f;

                position.y += BOULDER_WIDTH*0.5f;

                level.view.ShakeCamera(4,0.1f);
            }
        }
        else if (behaviorState == BehaviorStates.ROLLING)
        {
            AddPows();
            // The rumble loop is restarted only when it has stopped and the boulder is within the
            // camera with a margin of 3.
            if (!view.audioSource2.isPlaying && level.IsInCamera(this,3))
            {
                SoundManager.PlaySound(level.gm.soundManager.rumbleSound,view.audioSource2,0.8f,0.8f,0.45f,0.5f,true,position);
            }
            // Puffs dust from under the centre and, below, from 0.3 ahead in the rolling direction
            // while ground lies beneath.
            if (level.tiles.getObstacle(position.x,position.y-BOULDER_WIDTH*0.5f-0.2f,false,false,false))
            {
                ThrowOffPoof(level,"Air Puff",new Vector2(position.x,position.y-BOULDER_WIDTH*0.5f+0.05f));
            }
            if (velocity.x > 0)
            {
                if (level.tiles.getObstacle(position.x+0.3f,position.y-BOULDER_WIDTH*0.5f-0.2f,false,false,false))
                {
                    ThrowOffPoof(level,"Air Puff",new Vector2(position.x+0.3f,position.y-BOULDER_WIDTH*0.5f+0.05f));
                }
                // Stops when a tile sits at the leading edge at centre height. It also silences
                // the rumble so the stopped boulder makes no sound.
                if (level.tiles.getObstacle(position.x+BOULDER_WIDTH*0.5f,position.y,false,false,false))
                {
                    behaviorState = BehaviorStates.STOPPED;

                    velocity = new Vector2(0,0);
                    view.audioSource2.Stop();
                }
            }
            else
            {
                if (level.tiles.getObstacle(position.x-0.3f,position.y-BOULDER_WIDTH*0.5f-0.2f,false,false,false))
                {
                    ThrowOffPoof(level,"Air Puff",new Vector2(position.x-0.3f,position.y-BOULDER_WIDTH*0.5f+0.05f));
                }
                if (level.tiles.getObstacle(position.x-BOULDER_WIDTH*0.5f,position.y,false,false,false))
                {
                    behaviorState = BehaviorStates.STOPPED;

                    velocity = new Vector2(0,0);
                    view.audioSource2.Stop();
                }
            }
        }

        this.FixedUpdateMovement();
    }

    /// <summary>
    /// Spawns one non-colliding, fading dust particle. It drifts at speed 3 against the left,
    /// mirrored when the boulder moves left, rises by a random 0 to 1.2, and lives 35 to 45 steps.
    /// </summary>
    public void ThrowOffPoof(LevelModel level,string type,Vector2 start)
    {
        ParticleModel particle = new ParticleModel(type,level, start.x,start.y);
        particle.checkCollisions = false;
        particle.velocity = new Vector2(3f,UnityEngine.Random.Range(-0.1f,1.2f));
        if (velocity.x < 0)
        {
            particle.velocity.x *= -1;
        }
        particle.ay = 0;
        particle.timeToLive = 40f + UnityEngine.Random.Range(-5f,5f);
        particle.fadeOut = true;
        particle.alpha = 0.2f;
        particle.inFront = true;
        particle.scale = 0.5f;
        particle.addToScale = 0.02f;
        level.AddParticle(particle);
    }

    public override void OnDamageChris()
    {
    }

    public override void PlayAnimation(string animationName)
    {
        // "Drop" only moves a WAITING boulder, so it cannot restart a stopped one.
        if (animationName=="Drop")
        {
            if (behaviorState == BehaviorStates.WAITING)
            {
                behaviorState = BehaviorStates.FALLING;
            }
        }
        else if (animationName=="Portal")
        {
            isPortal = true;
        }else if (animationName == "Unportal")
        {
            // "Unportal" always resumes as FALLING, whatever the earlier state. The falling branch
            // then lands it again and picks the roll direction afresh.
            isPortal = false;
            behaviorState = BehaviorStates.FALLING;
        }
    }


    public override void Deactivate()
    {
        base.Deactivate();
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.BLUNT;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override bool CanHurtChris()
    {
        if (isPortal)
        {
            return false;
        }

        // Damages Chris only while falling or rolling, and never while in a portal.
        return this.behaviorState==BehaviorStates.FALLING || this.behaviorState == BehaviorStates.ROLLING;
    }

    public override float GetDamageToChrisLevel()
    {
        return 20;
    }

    public override bool IsActive()
    {
        return true;
    }

    public override bool CheckMonsterPowsAsHitbox()
    {
        return true;
    }

    public override bool IgnoresChrisInvulnerability()
    {
        return true;
    }

    public override List<Rect> GetMonsterPows()
    {
        // Builds a cross: leftRightPow spans the full 3-unit width and is 0.6 tall, centred
        // vertically. upDownPow spans the full 3-unit height and is 0.6 wide, centred
        // horizontally.
        this.leftRightPow.x = position.x-BOULDER_WIDTH*0.5f;
        this.leftRightPow.width = BOULDER_WIDTH;
        this.leftRightPow.y = position.y-BOULDER_HEIGHT*0.5f+1.2f;
        this.leftRightPow.height = BOULDER_HEIGHT - 2*1.2f;

        this.upDownPow.x = position.x-BOULDER_WIDTH*0.5f+1.2f;
        this.upDownPow.width = BOULDER_WIDTH - 2*1.2f;
        this.upDownPow.y = position.y-BOULDER_HEIGHT*0.5f;
        this.upDownPow.height = BOULDER_HEIGHT;

        // Rect is a value type, so the updated copies must be written back into the list.
        this.pows[0] = leftRightPow;
        this.pows[1] = upDownPow;

        return this.pows;
    }

    void AddPows()
    {
        // Called each step while falling or rolling. Each rectangle becomes a new Pow carrying
        // twice the boulder's velocity, so the level receives two Pows per step.
        List<Rect> powList = this.GetMonsterPows();
        for(int index = 0; index < powList.Count; index++)
        {
            Rect pow = powList[index];
            Pow boulderPow = new Pow(pow,velocity.x*2f,velocity.y*2f,24,3,false,false,false,false);
            level.pows.Add(boulderPow);
        }
    }

    class BoulderView : MonsterView
    {
        BoulderModel boulderModel;

        Component shadingPrefab;
        SpriteRenderer shadingRenderer;

        public BoulderView(BoulderModel monsterModel,float startX,float startY) : base(monsterModel,startX,startY)
        {
            boulderModel = monsterModel;
            // A second sprite object carries the shading material. It sorts one above the boulder
            // sprite and is destroyed in Undraw.
            shadingPrefab = GameObject.Instantiate(monsterModel.level.gm.monsterPrefab,new Vector3(startX,startY),Quaternion.identity);
            shadingRenderer = shadingPrefab.GetComponent<SpriteRenderer>();
            shadingRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
            shadingRenderer.sortingOrder = spriteRenderer.sortingOrder+1;
            shadingRenderer.material = monsterModel.level.gm.spriteManager.materials.shading;
            maxMonsterId += 1;
        }

        public override void Update()
        {
            float dt = (Time.deltaTime/Time.fixedDeltaTime);

            this.monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            // Sprite 10 is normal and sprite 11 is the portal look; shading is hidden in the
            // portal state.
            this.spriteRenderer.sprite = monsterModel.level.gm.spriteManager.templeTraps[10];
            if (boulderModel.isPortal)
            {
                this.spriteRenderer.sprite = monsterModel.level.gm.spriteManager.templeTraps[11];

                shadingRenderer.enabled = false;
            }
            else
            {
                shadingRenderer.enabled = true;
            }

            if (boulderModel.behaviorState == BehaviorStates.ROLLING)
            {
                if (boulderModel.velocity.x>0)
                {
                    // Spins 6 degrees per fixed step, clockwise when moving right and
                    // counter-clockwise when moving left, only while rolling.
                    monsterPrefab.transform.Rotate(new Vector3(0,0,-6)*dt);
                }
                else
                {
                    monsterPrefab.transform.Rotate(new Vector3(0,0,6)*dt);
                }
            }

            this.showShading = false;
            this.UpdateShadingAndLighting(null,null,true,false,1f);

            shadingPrefab.transform.position = monsterPrefab.transform.position;
            shadingPrefab.transform.localScale = monsterPrefab.transform.localScale;

            shadingRenderer.flipX = spriteRenderer.flipX;
            // The shading sprite is looked up by the upper-cased name of the current boulder
            // sprite, so each sprite used needs a matching entry.
            shadingRenderer.sprite = monsterModel.level.gm.spriteManager.monsterShadingSpritesByName[spriteRenderer.sprite.name.ToUpper()];

            Color lightTint = monsterModel.level.view.GetLightingTint(spriteRenderer.bounds.center,monsterModel);

            Color combinedColor = monsterModel.level.chrisAmbientLightColor + lightTint;
            // The shading's alpha is the luminance of ambient plus local light, using the Rec. 709
            // weights. Brighter surroundings make the shading more opaque.
            float combinedLight = 0.2126f * combinedColor.r + 0.7152f * combinedColor.g + 0.0722f * combinedColor.b;
            Color alphaColor = monsterModel.level.shadowAmbientLightColor;
            alphaColor.a = combinedLight;

            shadingRenderer.color = alphaColor;
        }

        public override void Undraw()
        {
            base.Undraw();
            GameObject.Destroy(shadingPrefab.gameObject);
        }
    }
}
