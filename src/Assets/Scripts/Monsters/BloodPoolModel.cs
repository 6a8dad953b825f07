/*
 * A fixed-size blood pool trap whose fill level, PercentFilled, drives its hitbox, whether it can
 * hurt Chris and how it is drawn. The model only changes the fill while draining, which starts
 * when PlayAnimation receives "Drain". The nested view reads PercentFilled every frame. It uses
 * that value to raise or lower a row of animated surface sprites and to set a shader wipe height
 * on the main and front sprites. The view creates its extra sprite objects in its constructor and
 * destroys them in Undraw.
 */
using System;
using UnityEngine;

public class BloodPoolModel : MonsterModel
{
    public const float BLOOD_POOL_WIDTH = 14.95f;
    public const float BLOOD_POOL_HEIGHT=1.8f;

    public float PercentFilled;
    public bool IsDraining;

    public BloodPoolModel(LevelModel level, float startX,float startY) : base(level,startX,startY)
    {
        this.dead = false;
        this.type = "blood_pool";
        shadowScale = 0f;
        infront = false;
        isTrap = true;
    }

    override public void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        view = new BloodPoolView(this,this.position.x,this.position.y);
    }

    /// <summary>
    /// The rect grows from the pool's position by BLOOD_POOL_HEIGHT times the fill, so at 0.5 fill
    /// the hitbox is 14.95 by 0.9, and at zero fill it has no height.
    /// </summary>
    public override Rect GetHitbox()
    {
        Rect hitbox = new Rect(this.position.x,this.position.y,BLOOD_POOL_WIDTH,BLOOD_POOL_HEIGHT*PercentFilled);
        return hitbox;
    }

    public override void Move(bool blockControls)
    {
        // Each step removes 0.02 scaled by deltaTime/fixedDeltaTime, so a full pool empties in
        // about 50 fixed-step units. The check comes before the subtraction, so the last step can
        // leave the value slightly below zero.
        if (IsDraining && PercentFilled > 0)
        {
            PercentFilled -= Time.deltaTime/Time.fixedDeltaTime * 0.02f;
        }
    }

    public override void OnDamageChris()
    {
        // The sound only starts when the pool's audio source is idle and Chris is still alive, so
        // continued contact does not restart the splash every frame.
        if (!view.audioSource.isPlaying && level.chris.DeathState == ChrisModel.DeathStateEnum.ALIVE)
        {
            SoundManager.PlaySound(level.gm.soundManager.splashSound,view.audioSource,1f,1f,0.95f,1.05f,true,level.chris.position);
        }
    }

    public override void PlayAnimation(string animationName)
    {
        // No shown code sets IsDraining back to false, so once draining starts it continues until
        // the fill reaches zero.
        if (animationName=="Drain")
        {
            IsDraining = true;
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

    public override bool CanHurtChris()
    {
        // A draining pool never hurts. Otherwise it hurts only when the fill is strictly above
        // 0.2, so a pool at exactly 0.2 is harmless.
        if (IsDraining)
        {
            return false;
        }
        return PercentFilled > 0.2f;
    }

    class BloodPoolView : MonsterView
    {
        /// <summary>
        /// The 13 surface pieces are spaced 1.15 apart, and 13 × 1.15 = 14.95 matches
        /// BLOOD_POOL_WIDTH, so the row spans the pool's full width.
        /// </summary>
        Component[] surfacePrefabs = new Component[13];
        SpriteRenderer[] surfaceRenderers = new SpriteRenderer[13];
        float[] surfaceFrames = new float[13];
        Component bloodFrontPrefab;
        SpriteRenderer bloodFrontRenderer;

        BloodPoolModel bloodPoolModel;

        public BloodPoolView(BloodPoolModel monsterModel,float startX,float startY) : base(monsterModel,startX,startY)
        {
            bloodPoolModel = monsterModel;

            int startOrder = spriteRenderer.sortingOrder;

            // Each surface piece sorts just above the base sprite and above the previous piece.
            // Its x is set in world coordinates from the index alone, and only its y is changed
            // later.
            for(int index=0;index < 13;index++)
            {
                surfacePrefabs[index] = GameObject.Instantiate(monsterModel.level.gm.monsterPrefab,new Vector3(startX,startY),Quaternion.identity);
                surfaceRenderers[index] = surfacePrefabs[index].GetComponent<SpriteRenderer>();
                surfaceRenderers[index].sortingLayerName = spriteRenderer.sortingLayerName;
                surfaceRenderers[index].sortingOrder = startOrder+1+index;
                surfaceRenderers[index].material = monsterModel.level.gm.spriteManager.materials.masked2;
                Vector2 xyPos = new Vector2(index*1.15f,2);
                surfacePrefabs[index].transform.position = xyPos;
                // The random starting frame desynchronises the pieces so the surface does not
                // animate in lockstep.
                surfaceFrames[index] = UnityEngine.Random.Range(0,15f);
            }

            spriteRenderer.material = monsterModel.level.gm.spriteManager.materials.mask2WipeUp;
            spriteRenderer.transform.localScale = new Vector3(0.99f,0.99f);

            maxMonsterId += 13;

            // The front overlay is a half-transparent copy on the "Monsters Front" layer with
            // sorting order 999, drawn over other sprites.
            bloodFrontPrefab = GameObject.Instantiate(monsterModel.level.gm.monsterPrefab,new Vector3(startX,startY),Quaternion.identity);
            bloodFrontRenderer = bloodFrontPrefab.GetComponent<SpriteRenderer>();
            bloodFrontRenderer.sortingLayerName = "Monsters Front";
            bloodFrontRenderer.color = new Color(1f,1f,1f,0.5f);
            bloodFrontPrefab.transform.position = monsterPrefab.transform.position;
            bloodFrontRenderer.transform.localScale = spriteRenderer.transform.localScale;
            bloodFrontRenderer.material = monsterModel.level.gm.spriteManager.materials.mask2WipeUp;
            bloodFrontRenderer.sortingOrder = 999;
        }

        public override void Update()
        {
            float dt = (Time.deltaTime/Time.fixedDeltaTime);
            this.monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[2];
            bloodFrontRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[20];


            for(int index = 0; index < 13; index++)
            {
                Vector2 xyPos = surfacePrefabs[index].transform.position;
                // The surface height follows the fill: y is -8 when empty and -6 when full.
                xyPos.y = -8 + 2*bloodPoolModel.PercentFilled;
                surfacePrefabs[index].transform.position = xyPos;

                surfaceFrames[index] += dt;

                // Each piece cycles over 15 ticks and shows three sprites for 5 ticks each. For
                // example, a frame of 7.3 selects the second sprite.
                if (surfaceFrames[index] > 15)
                {
                    surfaceFrames[index] -= 15;
                }

                if (surfaceFrames[index] < 5)
                {
                    surfaceRenderers[index].sprite = monsterModel.level.gm.spriteManager.mayanIdol[3];
                }
                else if(surfaceFrames[index] < 10)
                {
                    surfaceRenderers[index].sprite = monsterModel.level.gm.spriteManager.mayanIdol[21];
                }
                else
                {
                    surfaceRenderers[index].sprite = monsterModel.level.gm.spriteManager.mayanIdol[22];
                }
            }

            Bounds spriteBounds = spriteRenderer.bounds;
            // The wipe height scales with the fill, so at 0.5 fill a sprite 2 units tall gets
            // _WipeY = 1. The front overlay is offset 0.2 lower.
            float wipeY = spriteBounds.size.y * bloodPoolModel.PercentFilled;


            spriteRenderer.material.SetFloat("_WipeY",wipeY);
            bloodFrontRenderer.material.SetFloat("_WipeY",wipeY-0.2f);

            this.showShading = false;
            this.showHighlights = false;

        }

        public override void Undraw()
        {
            // The base call handles the view's own sprite. The 13 surface pieces and the front
            // overlay were created here, so they must be destroyed here too.
            base.Undraw();

            for(int index = 0; index < 13; index++)
            {
                GameObject.Destroy(surfacePrefabs[index].gameObject);
            }

            GameObject.Destroy(bloodFrontPrefab.gameObject);
        }
    }
}
