/*
 * Runs a repeating sweep of flickering lights across the world map. Draw creates the lights at
 * fixed bitmap pixel positions as transparent clones of the decal prefab. Update, called each
 * frame, resets every light to unlit once per 300 fixed-step units and sends a wave front
 * rightward from x = −8. Each light the front passes is lit and given a short fade in and out.
 * Positions are redrawn from stored roots through lightsScale and lightsOffset, and Undraw
 * destroys the objects and empties the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldMapLightsView
{
    public WorldMapLightsView(GameMaster gm)
    {
        this.gm = gm;
    }

    public void Draw()
    {
        // Coordinates are bitmap pixels that CreateFlicker converts to world units. A repeated
        // pair creates a second light at the same spot.
        this.CreateFlicker(98f, 211f);
        this.CreateFlicker(132f, 260f);
        this.CreateFlicker(168f, 414f);
        this.CreateFlicker(304f, 550f);
        this.CreateFlicker(373f, 667f);
        this.CreateFlicker(483f, 685f);
        this.CreateFlicker(529f, 770f);
        this.CreateFlicker(591f, 681f);
        this.CreateFlicker(318f, 355f);
        this.CreateFlicker(326f, 426f);
        this.CreateFlicker(758f, 638f);
        this.CreateFlicker(685f, 488f);
        this.CreateFlicker(848f, 512f);
        this.CreateFlicker(901f, 566f);
        this.CreateFlicker(640f, 264f);
        this.CreateFlicker(724f, 326f);
        this.CreateFlicker(838f, 429f);
        this.CreateFlicker(1027f, 219f);
        this.CreateFlicker(1047f, 533f);
        this.CreateFlicker(1047f, 533f);
        this.CreateFlicker(1081f, 604f);
        this.CreateFlicker(1194f, 582f);
        this.CreateFlicker(1318f, 466f);
        this.CreateFlicker(1361f, 449f);
        this.CreateFlicker(1447f, 385f);
        this.CreateFlicker(1274f, 678f);
        this.CreateFlicker(1369f, 729f);
        this.CreateFlicker(1452f, 784f);
        this.CreateFlicker(235f, 391f);
        this.CreateFlicker(255f, 448f);
        this.CreateFlicker(449f, 270f);
        this.CreateFlicker(467f, 748f);
        this.CreateFlicker(529f, 770f);
        this.CreateFlicker(884f, 750f);
        this.CreateFlicker(954f, 534f);
        this.CreateFlicker(980f, 153f);
        this.CreateFlicker(1293f, 237f);
        this.CreateFlicker(1194f, 583f);
        this.CreateFlicker(1262f, 502f);
        this.CreateFlicker(1537f, 287f);
        this.CreateFlicker(272f, 375f);
        this.CreateFlicker(1150f, 109f);
        this.CreateFlicker(1406f, 267f);
        this.CreateFlicker(775f, 681f);
        this.CreateFlicker(963f, 411f);
        this.CreateFlicker(374f, 667f);
        this.CreateFlicker(1391f, 452f);
        // Starting at 250 makes the first sweep begin after 50 units instead of a full 300.
        this.FlickerTimer = 250f;
    }

    public void Undraw()
    {
        for (int i = 0; i < this.flickers.Count; i++)
        {
            UnityEngine.Object.Destroy(this.flickers[i].prefab.gameObject);
        }
        this.flickers.Clear();
    }

    public void Update()
    {
        // FlickerTimer counts fixed-step units, each being deltaTime / fixedDeltaTime.
        this.FlickerTimer += Time.deltaTime / Time.fixedDeltaTime;
        if (this.FlickerTimer >= 300f)
        {
            this.FlickerTimer = 0f;
            for (int i = 0; i < this.flickers.Count; i++)
            {
                this.flickers[i].lit = false;
            }
            FlickerWaveX = -8f;
        }
        // −999 means no sweep has started yet. After the first reset the front keeps moving past
        // the last light until the next reset, and the lit flags stop any light from firing twice.
        if (this.FlickerWaveX != -999f)
        {
            // The front's speed per unit is 0.12 plus a boost of 0.24·(1 − |x|/5), floored at
            // 0.01. This gives 0.13 at x = −8, 0.24 at x = −2.5 and 0.36 at x = 0.
            float waveSpeed = (1f-Mathf.Abs(this.FlickerWaveX)/5f)*0.24f;
            if (waveSpeed < 0.01f)
            {
                waveSpeed = 0.01f;
            }
            this.FlickerWaveX += (waveSpeed+0.12f) * Time.deltaTime / Time.fixedDeltaTime;
            for (int i = 0; i < this.flickers.Count; i++)
            {
                WorldMapLightsView.Flicker flicker = this.flickers[i];
                // The test uses the unscaled rootPosition, so lightsScale and lightsOffset move
                // where lights are drawn but not when they fire.
                if (flicker.rootPosition.x < this.FlickerWaveX && !flicker.lit)
                {
                    flicker.lit = true;
                    // Range with integer bounds excludes the upper bound, so each light gets 16 to
                    // 23 units of flicker.
                    flicker.flickerFrame = (float)(16+UnityEngine.Random.Range(0,8));
                }
            }
        }
        for (int i = 0; i < this.flickers.Count; i++)
        {
            WorldMapLightsView.Flicker flicker = this.flickers[i];
            if (flicker.flickerFrame > 0f)
            {
                flicker.flickerFrame -= Time.deltaTime / Time.fixedDeltaTime;
                UnityEngine.Color color = flicker.spriteRenderer.color;
                // Above 8, alpha = 1 − (f − 8)/8 rises to 1 at f = 8, so f = 12 gives 0.5. Below
                // 8, alpha = f/8 fades out, so f = 4 gives 0.5.
                if (flicker.flickerFrame >= 8f)
                {
                    color.a = 1f - (flicker.flickerFrame - 8f) / 8f;
                }
                else
                {
                    color.a = flicker.flickerFrame / 8f;
                }
                flicker.spriteRenderer.color = color;
            }
            Vector3 position = flicker.spriteRenderer.transform.position;
            // Drawn position is rebuilt every call as root · scale + offset. With the defaults (1,
            // 1) and (0, 0) it equals the root.
            position.x = flicker.rootPosition.x*lightsScale.x+lightsOffset.x;
            position.y = flicker.rootPosition.y*lightsScale.y+lightsOffset.y;
            flicker.spriteRenderer.transform.position = position;
        }
    }

    /// <summary>
    /// Converts bitmap pixels to world units at 100 pixels per unit, shifting x by −8 and flipping
    /// y around +4.5. For example, (800, 450) maps to (0, 0) and (0, 0) maps to (−8, 4.5). The
    /// light starts at alpha 0, scale 2 and sorting order 1.
    /// </summary>
    public void CreateFlicker(float bitmapX, float bitmapY)
    {
        WorldMapLightsView.Flicker flicker = new WorldMapLightsView.Flicker();
        flicker.prefab = UnityEngine.Object.Instantiate<Transform>(this.gm.decalPrefab, new Vector3(0f, 0f), Quaternion.identity);
        flicker.spriteRenderer = flicker.prefab.GetComponent<SpriteRenderer>();
        flicker.spriteRenderer.sprite = this.gm.spriteManager.worldMap[19];
        flicker.spriteRenderer.sortingOrder = 1;
        Color color = flicker.spriteRenderer.color;
        color.a = 0f;
        flicker.spriteRenderer.color = color;
        Vector3 position = flicker.spriteRenderer.transform.position;
        position.x = bitmapX / 100f - 8f;
        position.y = -bitmapY / 100f + 4.5f;
        flicker.spriteRenderer.transform.position = position;
        flicker.rootPosition = position;
        Vector3 localScale = flicker.spriteRenderer.transform.localScale;
        localScale.x = 2f;
        localScale.y = 2f;
        flicker.spriteRenderer.transform.localScale = localScale;
        this.flickers.Add(flicker);
    }

    public GameMaster gm;

    public float FlickerTimer;

    public List<WorldMapLightsView.Flicker> flickers = new List<WorldMapLightsView.Flicker>();

    /// <summary>
    /// Wave front's x in world units, or the −999 sentinel before the first sweep.
    /// </summary>
    public float FlickerWaveX = -999f;

    /// <summary>
    /// Applied in Update to each root position. Offset is added after scaling.
    /// </summary>
    public Vector2 lightsOffset = new Vector2(0.0f,0.0f);

    public Vector2 lightsScale = new Vector2(1.0f,1.0f);

    public class Flicker
    {
        public Component prefab;

        public SpriteRenderer spriteRenderer;

        /// <summary>
        /// Units left in this light's fade. At 0 or below the light keeps its last color.
        /// </summary>
        public float flickerFrame;

        /// <summary>
        /// Cleared for all lights at each sweep reset, and set when the front passes.
        /// </summary>
        public bool lit;

        /// <summary>
        /// Unscaled world position from CreateFlicker, used for both wave tests and drawing.
        /// </summary>
        public Vector2 rootPosition;
    }
}
