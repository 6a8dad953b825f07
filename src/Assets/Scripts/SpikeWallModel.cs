/*
 * Stone wall with spikes on its right face that stays still until the player gets far enough to
 * its right, then drives right until switched off. Its damage is heavy and ignores the player's
 * invulnerability. When the trigger is met, Move turns moving on. While moving and not off, it
 * sets a fixed rightward velocity each frame, keeps the rumble going and leaves air puffs at the
 * top and bottom edges. PlayAnimation("Off") is the only way to stop it. The nested view builds
 * the wall from 17 extra sprite objects plus its own and moves them along x every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class SpikeWallModel : MonsterModel
{
    public const float SPIKEWALL_WIDTH = 1f;
    public const float SPIKEWALL_HEIGHT = 6f;

  
    /// <summary>
    /// Set once by the trigger and never cleared here. Because it stays true, a switched-off wall
    /// still uses the raised damage.
    /// </summary>
    public bool moving = false;
    /// <summary>
    /// Set by PlayAnimation("Off"). Once it is set, Move neither starts nor drives the wall.
    /// </summary>
    public bool off = false;

    public SpikeWallModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        dead = false;
        type = "spike_wall";
        shadowScale = 0;
        infront = true;
        isTrap = true;
    }



    public override void Damage(Pow pow)
    {

    }

    public override void Draw()
    {
        view = new SpikeWallView(this, position.x, position.y);
    }


    public override Rect GetHitbox()
    {
        // The hitbox is 1 wide and 6 tall, centred on x and standing on position.y, covering the
        // column of six spike sprites.
        Rect rect = new Rect(position.x - 0.5f * SPIKEWALL_WIDTH, position.y + 0f, SPIKEWALL_WIDTH, SPIKEWALL_HEIGHT);
        return rect;
    }

    public override bool IsActive()
    {
        // Overrides the base check so the wall reports active unconditionally.
        return true;
    }
   


    public override void Move(bool blockControls)
    {


        // Trigger: the player is more than 12.75 (15 - 2.25) to the right of the wall's current x.
        // The flags make sure the boulder sound plays only once.
        if(level.chris.position.x > position.x + 15f - 2.25f && !moving && !off)
        {
            moving = true;
            SoundManager.PlaySound(level.gm.soundManager.boulderSound, view.audioSource, 1f, 1f, 1f, 1f, true, position);
        }
        
        if(moving && !off)
        {
            // Velocity is reassigned every frame: 9 to the right, or 10.8 in mean mode. Anything
            // else that changes velocity is overwritten on the next Move while the wall runs.
            velocity = new Vector2(9, 0f);
            if(level.gm.gameData.IsMeanMode())
            {
                velocity.x *= 1.2f;
            }

            if (!view.audioSource2.isPlaying)
            {
                SoundManager.PlaySound(level.gm.soundManager.rumbleSound, view.audioSource2, 1, 1, 0.45f, 0.5f, true, position);
            }

            // Each frame while moving, one puff appears at the base and one at the top edge, 6
            // higher.
            ThrowOffPoof(level, "Air Puff", position);
            ThrowOffPoof(level, "Air Puff", new Vector2(position.x, position.y + SPIKEWALL_HEIGHT));
        }



        // Runs every frame, even when the wall is idle. A switched-off wall had its velocity
        // zeroed by PlayAnimation, so it stays put.
        FixedUpdateMovement();

    }



    public override void OnDamageChris()
    {
       
    }

    /// <summary>
    /// Spawns one faint, fading particle of the given type. It drifts right at 4 with a random
    /// vertical speed in [-1, 1] and lives 25 to 35 units. The type parameter hides the model's own
    /// type field inside this method.
    /// </summary>
    public void ThrowOffPoof(LevelModel level, string type, Vector2 start)
    {
        ParticleModel landPoof = new ParticleModel(type, level, start.x, start.y);
        landPoof.checkCollisions = false;
        landPoof.velocity = new Vector2(4, UnityEngine.Random.Range(-1f, 1f));
        landPoof.ay = 0;
        landPoof.timeToLive = 30f + UnityEngine.Random.Range(-5f, 5f);
        landPoof.fadeOut = true;
        landPoof.alpha = 0.2f;
        landPoof.inFront = true;
        level.AddParticle(landPoof);
    }

    public override bool CanHurtChris()
    {
        return true;
    }
    public override void PlayAnimation(string animationName)
    {
        // "Off" stops the wall for good. Any other animation name is ignored.
        if (animationName == "Off")
        {
            off = true;
            velocity = new Vector2(0,0);
        }
    }
    public override void Deactivate()
    {
        
    }

    public override MonsterModel.Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.SHARP;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override bool BlocksSpells()
    {
        return true;
    }

    public override float GetDamageToChrisLevel()
    {
        if (moving)
        {
            // A wall that has started moving deals 24. One that never started uses the base value.
            return 24f;
        }
        return base.GetDamageToChrisLevel();
    }

    public override bool IgnoresChrisInvulnerability()
    {
        return true;
    }
    // Monster View //


    private class SpikeWallView : MonsterView
    {
        private SpikeWallModel spikeWallModel;
        /// <summary>
        /// Five tiles in the column one unit left of the spikes, filling y+2 to y+6 above the main
        /// tile at y+1.
        /// </summary>
        private Component[] stonePrefabs = new Component[5];
        private SpriteRenderer[] stoneRenderers = new SpriteRenderer[5];
        /// <summary>
        /// Six spike sprites at the wall's own x, placed at y+0.5 to y+5.5 and rotated 270 degrees.
        /// </summary>
        private Component[] spikePrefabs = new Component[6];
        private SpriteRenderer[] spikeRenderers = new SpriteRenderer[6];

        /// <summary>
        /// A second column of six tiles, two units left of the spikes, at y+1 to y+6.
        /// </summary>
        private Component[] stone2Prefabs = new Component[6];
        private SpriteRenderer[] stone2Renderers = new SpriteRenderer[6];

        public SpikeWallView(SpikeWallModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            spikeWallModel = monsterModel;


            for(int i = 0; i < 5; i++)
            {
                Component stone = MonoBehaviour.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX-1, startY + 2 + i*1f), Quaternion.identity);
                SpriteRenderer stoneRenderer = stone.GetComponent<SpriteRenderer>();
                stoneRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
                // Sorting orders: stones at base+1 to +5, spikes at base+7 to +12, the second
                // column at base+13 to +18. All are above the main tile.
                stoneRenderer.sortingOrder = spriteRenderer.sortingOrder + 1 + i;
                stonePrefabs[i] = stone;
                stoneRenderers[i] = stoneRenderer;
                stoneRenderer.sprite = monsterModel.level.spriteManager.spritesByName["WallTile"];
            }


            for (int i = 0; i < 6; i++)
            {
                Component stone = MonoBehaviour.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX - 2, startY + 1 + i * 1f), Quaternion.identity);
                SpriteRenderer stoneRenderer = stone.GetComponent<SpriteRenderer>();
                stoneRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
                stoneRenderer.sortingOrder = spriteRenderer.sortingOrder + 13 + i;
                stone2Prefabs[i] = stone;
                stone2Renderers[i] = stoneRenderer;
                stoneRenderer.sprite = monsterModel.level.spriteManager.spritesByName["WallTile"];
            }

            for (int i = 0; i < 6; i++)
            {
                Component spike = MonoBehaviour.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY + i*1f + 0.5f), Quaternion.identity);
                SpriteRenderer spikeRenderer = spike.GetComponent<SpriteRenderer>();
                spikeRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
                spikeRenderer.sortingOrder = spriteRenderer.sortingOrder + 7 + i;
                spikePrefabs[i] = spike;
                spikeRenderers[i] = spikeRenderer;
                spikeRenderer.sprite = monsterModel.level.spriteManager.spritesByName["Spikes"];
                spikeRenderer.transform.eulerAngles = new Vector3(0,0,270);
            }


            spriteRenderer.sprite = monsterModel.level.spriteManager.spritesByName["WallTile"];
            // 5 + 6 + 6 = 17, the number of extra instances made above.
            MonsterView.maxMonsterId += 17;
        }


        public override void Update()
        {
            Vector2 fullPosition = monsterModel.GetInterpolatedUpdatePosition();
            // The main tile sits in the near column at y+1, directly below the five stones.
            monsterPrefab.transform.position = new Vector2(fullPosition.x - 1f, fullPosition.y + 1);

            for(int i = 0; i < 5; i++)
            {
                // Only x follows the model. Each piece keeps the y it was given at construction,
                // so vertical model motion would move only the main tile.
                stonePrefabs[i].transform.position = new Vector2(fullPosition.x - 1f, stonePrefabs[i].transform.position.y);
            }
            for (int i = 0; i < 6; i++)
            {
                stone2Prefabs[i].transform.position = new Vector2(fullPosition.x - 2f, stone2Prefabs[i].transform.position.y);
            }
            for (int i = 0; i < 6; i++)
            {
                spikePrefabs[i].transform.position = new Vector2(fullPosition.x, spikePrefabs[i].transform.position.y);
            }

            showShading = false;
            showHighlights = false;
        }

        public override void Undraw()
        {
            base.Undraw();

            // Destroys every extra piece the constructor made. The main tile is left to the base
            // cleanup.
            for(int i = 0;i < 5; i++)
            {
                MonoBehaviour.Destroy(stonePrefabs[i].gameObject);
            }
            for (int i = 0; i < 6; i++)
            {
                MonoBehaviour.Destroy(stone2Prefabs[i].gameObject);
            }
            for (int i = 0; i < 6; i++)
            {
                MonoBehaviour.Destroy(spikePrefabs[i].gameObject);
            }
        }
    }

}
