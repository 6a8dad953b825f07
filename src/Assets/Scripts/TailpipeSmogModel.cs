/*
 * Hazard that periodically puffs a growing cloud of smog from a tailpipe and hurts the player only
 * in the middle of each puff. Move cycles ShootTimer down from 72 (54 in mean mode) at 1.25 per
 * fixed-step unit. CanHurtChris, GetMonsterPows and the view's smog sprite all read that one
 * timer. Each 4-unit band picks both a smog frame and the matching damage rects. A defensive pow
 * pushes the timer back to 66, cutting a puff short. The tailpipe sprite can be hidden while the
 * smog still works.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TailpipeSmogModel : MonsterModel
{
    public const float TAILPIPE_SMOG_WIDTH = 0.2f;
    public const float TAILPIPE_SMOG_HEIGHT = 0.2f;


    public float ShootTimer;
    /// <summary>
    /// When false, the tailpipe sprite is hidden in play and the model gets the "hide" tag. The
    /// smog cycle runs either way.
    /// </summary>
    public bool showTailpipe = true;

    /// <summary>
    /// Damage areas for each smog frame, fixed at construction from startX and startY, so they
    /// don't follow the model if it moves. frame2Pows pairs with smog sprite 2, frame3Pows with
    /// sprite 3, and so on.
    /// </summary>
    public List<Rect> frame2Pows = new List<Rect>();
    public List<Rect> frame3Pows = new List<Rect>();
    public List<Rect> frame4Pows = new List<Rect>();
    public List<Rect> frame5Pows = new List<Rect>();
    public List<Rect> frame6Pows = new List<Rect>();
    public List<Rect> frame7Pows = new List<Rect>();
    public List<Rect> frame8Pows = new List<Rect>();
    public List<Rect> frame9Pows = new List<Rect>();

    public TailpipeSmogModel(LevelModel level, float startX, float startY, bool showTailpipe) : base(level, startX, startY)
    {
        dead = false;
        type = "tailpipe_smog";
        shadowScale = 0;
        infront = true;
        isTrap = true;
        this.showTailpipe = showTailpipe;
        if(!showTailpipe)
        {
            tag = "hide";
        }

        // Each rect is given by its top edge, using startY + top - height as y. frame2's rect
        // spans 1.41 to 1.12 left of the pipe, with its top 0.88 above. frame3 repeats that rect
        // and adds a larger one further out.
        frame2Pows.Add(new Rect(startX - 1.41f, startY + 0.88f - 0.33f, 0.29f, 0.33f));
        frame3Pows.Add(new Rect(startX - 1.41f, startY + 0.88f - 0.33f, 0.29f, 0.33f));
        frame3Pows.Add(new Rect(startX - 2.35f, startY + 1.6f - 0.46f, 0.48f, 0.46f));
        frame4Pows.Add(new Rect(startX - 2.97f, startY + 2.03f - 0.82f, 0.6f, 0.82f));
        frame5Pows.Add(new Rect(startX - 3.86f, startY + 2.95f - 1.46f, 1.58f, 1.46f));
        frame6Pows.Add(new Rect(startX - 3.84f, startY + 3.43f - 1.53f, 1.14f, 1.53f));
        frame7Pows.Add(new Rect(startX - 4.40f, startY + 4.05f - 1.68f, 1.65f, 1.68f));
        frame8Pows.Add(new Rect(startX - 4.57f, startY + 4.28f - 1.44f, 1.51f, 1.44f));
        frame9Pows.Add(new Rect(startX - 4.63f, startY + 4.44f - 0.94f, 1.51f, 0.94f));
    }



    public override void Damage(Pow pow)
    {
        if (pow.defense)
        {
            // A defensive pow resets the timer to 66, above the 44 at which smog appears. This
            // ends any ongoing puff, and harm resumes only after (66 - 40) / 1.25 = 20.8 units.
            ShootTimer = 66;
        }
    }

    public override void Draw()
    {
        view = new TailpipeSmogView(this, position.x, position.y);
    }


    public override Rect GetHitbox()
    {
        if (!level.gm.LEVEL_BUILDER_MODE)
        {
            // Outside the level builder this returns a zero-size rect placed far to the left.
            return new Rect(-50, 0, 0, 0);
        }
        Rect rect = new Rect(position.x - TAILPIPE_SMOG_WIDTH, position.y, TAILPIPE_SMOG_WIDTH, TAILPIPE_SMOG_HEIGHT);
        return rect;
    }
    public override void Move(bool blockControls)
    {

        float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
        
        // Drains 1.25 per fixed-step unit. ShootTimer starts at 0, so the first Move rearms it at
        // once.
        ShootTimer -= deltaTimeRate * 1.25f;

        if (ShootTimer <= 0)
        {
            // A normal cycle is 72 / 1.25 = 57.6 units. Mean mode's 54 gives 43.2 units and starts
            // only 10 above the smog threshold of 44.
            ShootTimer = 68 + 4;
            if (level.gm.gameData.IsMeanMode())
            {
                ShootTimer = 54;
            }
        }

        FixedUpdateMovement();
    }
 


    public override void OnDamageChris()
    {
      
    }
    public override bool CanHurtChris()
    {
        // Harmful while ShootTimer is in (8, 40], the same span in which GetMonsterPows returns a
        // frame list. For example, 30 is harmful but 44 and 8 are not.
        return ShootTimer <= 40 && ShootTimer > 8;
    }
    public override void PlayAnimation(string animationName)
    {
        
    }
    public override void Deactivate()
    {
        
    }

    public override MonsterModel.Sharpness GetSharpness()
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
    public override List<Rect> GetMonsterPows()
    {

        // Each band is 4 wide and includes its upper bound, so 40 picks frame2Pows and 36 picks
        // frame3Pows, matching the view's thresholds. Outside (8, 40], the base list is returned.
        if (ShootTimer <= 40 && ShootTimer > 36)
        {
            return frame2Pows;
        }
        else if (ShootTimer <= 36 && ShootTimer > 32)
        {
            return frame3Pows;
        }
        else if (ShootTimer <= 32 && ShootTimer > 28)
        {
            return frame4Pows;
        }
        else if (ShootTimer <= 28 && ShootTimer > 24)
        {
            return frame5Pows;
        }
        else if (ShootTimer <= 24 && ShootTimer > 20)
        {
            return frame6Pows;
        }
        else if (ShootTimer <= 20 && ShootTimer > 16)
        {
            return frame7Pows;
        }
        else if (ShootTimer <= 16 && ShootTimer > 12)
        {
            return frame8Pows;
        }
        else if (ShootTimer <= 12 && ShootTimer > 8)
        {
            return frame9Pows;
        }
        return base.GetMonsterPows();
    }

    public override bool CheckMonsterPowsAsHitbox()
    {
        return true;
    }
    // Monster View //


    private class TailpipeSmogView : MonsterView
    {
        private Component smogPrefab;
        private SpriteRenderer smogRenderer;

        public TailpipeSmogView(TailpipeSmogModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {

            smogPrefab = MonoBehaviour.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
            smogRenderer = smogPrefab.GetComponent<SpriteRenderer>();
            // The smog sits on the Monsters Front sorting layer. Its position and scale are copied
            // only here; Update never moves it.
            smogRenderer.sortingLayerName = "Monsters Front";

            smogPrefab.transform.position = monsterPrefab.transform.position;

            smogRenderer.transform.localScale = spriteRenderer.transform.localScale;
        }


        public override void Update()
        {
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            TailpipeSmogModel tailModel = (TailpipeSmogModel)monsterModel;

            // The level builder always shows the pipe, even one hidden in play.
            if(tailModel.showTailpipe || monsterModel.level.gm.LEVEL_BUILDER_MODE)
            {
                spriteRenderer.enabled = true;
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.tailpipeSmog[0];
            }
            else
            {
                spriteRenderer.enabled = false;
            }
            

            UpdateShadingAndLighting(null, null, false, false, 1);

            // No smog is drawn while the timer is at or above 44 or the model is inactive. Below
            // 44, the sprite index rises by one every 4 units, from 1 in (40, 44) to 11 at 4 and
            // below.
            if (tailModel.ShootTimer >= 44 || !tailModel.IsActive())
            {
                smogRenderer.enabled = false;
            }
            else
            {
                smogRenderer.enabled = true;
            
                // Example: a ShootTimer of 30 falls in (28, 32], which shows sprite 4, the same
                // band in which GetMonsterPows returns frame4Pows.
                if (tailModel.ShootTimer > 40)
                {
                    smogRenderer.sprite = monsterModel.level.gm.spriteManager.tailpipeSmog[1];
                }
                else if (tailModel.ShootTimer > 36)
                {
                    smogRenderer.sprite = monsterModel.level.gm.spriteManager.tailpipeSmog[2];
                }
                else if (tailModel.ShootTimer > 32)
                {
                    smogRenderer.sprite = monsterModel.level.gm.spriteManager.tailpipeSmog[3];
                }
                else if (tailModel.ShootTimer > 28)
                {
                    smogRenderer.sprite = monsterModel.level.gm.spriteManager.tailpipeSmog[4];
                }
                else if (tailModel.ShootTimer > 24)
                {
                    smogRenderer.sprite = monsterModel.level.gm.spriteManager.tailpipeSmog[5];
                }
                else if (tailModel.ShootTimer > 20)
                {
                    smogRenderer.sprite = monsterModel.level.gm.spriteManager.tailpipeSmog[6];
                }
                else if (tailModel.ShootTimer > 16)
                {
                    smogRenderer.sprite = monsterModel.level.gm.spriteManager.tailpipeSmog[7];
                }
                else if (tailModel.ShootTimer > 12)
                {
                    smogRenderer.sprite = monsterModel.level.gm.spriteManager.tailpipeSmog[8];
                }
                else if (tailModel.ShootTimer > 8)
                {
                    smogRenderer.sprite = monsterModel.level.gm.spriteManager.tailpipeSmog[9];
                }
                else if (tailModel.ShootTimer > 4)
                {
                    // Sprites 10 and 11 come after the harm window: at 8 and below the smog still
                    // shows, but CanHurtChris is false.
                    smogRenderer.sprite = monsterModel.level.gm.spriteManager.tailpipeSmog[10];
                }
                else
                {
                    smogRenderer.sprite = monsterModel.level.gm.spriteManager.tailpipeSmog[11];
                }
            }
        }

        public override void Undraw()
        {
            base.Undraw();
            // The smog object belongs to this view and is destroyed after the base cleanup.
            MonoBehaviour.Destroy(smogPrefab.gameObject);
        }
    }
}
