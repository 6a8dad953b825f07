/*
 * Builds and animates one marker on the world map out of five sprite objects cloned from the
 * game's decal prefab: a base dot, an icon above it, a checkpoint mark to its left, and two vortex
 * layers. The constructor picks sprites from the icon string and the checkpoint flag. After that,
 * the owner sets x, y and sortingOrder and calls Update each frame, which moves the pieces, stacks
 * their draw order and advances the bounce, lightning and shine timers. Undraw destroys all five
 * objects.
 */
using System;
using UnityEngine;

public class WorldMapDotView
{
    public WorldMapDotView(WorldMapModel model, string icon, bool checkpointActive)
    {
        this.model = model;
        this.icon = icon;
        GameMaster gm = model.gm;
        // All five objects start at the world-map coordinates stored in game data, and the
        // checkpoint starts one unit to the left. The first Update replaces these positions with
        // ones derived from x and y.
        this.vortexPrefab = UnityEngine.Object.Instantiate<Transform>(gm.decalPrefab, new Vector3(gm.gameData.worldMapX, gm.gameData.worldMapY), Quaternion.identity);
        this.vortexLightningPrefab = UnityEngine.Object.Instantiate<Transform>(gm.decalPrefab, new Vector3(gm.gameData.worldMapX, gm.gameData.worldMapY), Quaternion.identity);
        this.prefab = UnityEngine.Object.Instantiate<Transform>(gm.decalPrefab, new Vector3(gm.gameData.worldMapX, gm.gameData.worldMapY), Quaternion.identity);
        this.iconPrefab = UnityEngine.Object.Instantiate<Transform>(gm.decalPrefab, new Vector3(gm.gameData.worldMapX, gm.gameData.worldMapY), Quaternion.identity);
        this.checkpointPrefab = UnityEngine.Object.Instantiate<Transform>(gm.decalPrefab, new Vector3((float)gm.gameData.worldMapX - 1f, (float)gm.gameData.worldMapY), Quaternion.identity);
        this.vortexRenderer = this.vortexPrefab.GetComponent<SpriteRenderer>();
        this.vortexLightningRenderer = this.vortexLightningPrefab.GetComponent<SpriteRenderer>();
        this.spriteRenderer = this.prefab.GetComponent<SpriteRenderer>();
        this.iconRenderer = this.iconPrefab.GetComponent<SpriteRenderer>();
        this.checkpointRenderer = this.checkpointPrefab.GetComponent<SpriteRenderer>();
        // This base sprite only lasts until the first Update, which swaps in a frame of the shine
        // cycle.
        this.spriteRenderer.sprite = gm.spriteManager.worldMap[5];
        this.vortexRenderer.enabled = false;
        this.vortexLightningRenderer.enabled = false;
        // Icon strings must match exactly. Any other value, including null, leaves the icon blank.
        // "fire" and "!" also bounce in Update.
        if (icon == "fire")
        {
            this.iconRenderer.sprite = gm.spriteManager.worldMap[32];
        }
        else if (icon == "ice")
        {
            this.iconRenderer.sprite = gm.spriteManager.worldMap[33];
        }
        else if (icon == "help")
        {
            this.iconRenderer.sprite = gm.spriteManager.worldMap[34];
        }
        else if (icon == "!")
        {
            this.iconRenderer.sprite = gm.spriteManager.worldMap[47];
        }
        else if (icon == "vortex")
        {
            // A vortex draws through the two vortex renderers instead of the icon. The lightning
            // layer stays hidden until Update's flash windows turn it on.
            this.iconRenderer.sprite = null;
            this.vortexRenderer.enabled = true;
            this.vortexLightningRenderer.enabled = false;
            this.vortexRenderer.sprite = gm.spriteManager.worldMap[48];
            this.vortexLightningRenderer.sprite = gm.spriteManager.worldMap[49];
        }
        else
        {
            this.iconRenderer.sprite = null;
        }
        this.checkpointRenderer.sprite = gm.spriteManager.worldMap[44];
        this.vortexRenderer.sortingLayerName = "Default";
        this.vortexLightningRenderer.sortingLayerName = "Default";
        this.spriteRenderer.sortingLayerName = "Default";
        this.iconRenderer.sortingLayerName = "Default";
        this.checkpointRenderer.sortingLayerName = "Default";
        this.hoverFrame = UnityEngine.Random.Range(0f, 4f);
        // A random phase across the full 200-unit shine cycle lets separate dots reach their glint
        // at different times.
        this.shineFrame = UnityEngine.Random.Range(0f, 200f);
        this.lightningFrame = 0f;
        this.checkpointRenderer.enabled = checkpointActive;
    }

    /// <summary>
    /// The vortex objects are destroyed even for non-vortex dots, because the constructor creates
    /// all five objects unconditionally.
    /// </summary>
    public void Undraw()
    {
        UnityEngine.Object.Destroy(this.prefab.gameObject);
        UnityEngine.Object.Destroy(this.iconPrefab.gameObject);
        UnityEngine.Object.Destroy(this.checkpointPrefab.gameObject);
        UnityEngine.Object.Destroy(this.vortexPrefab.gameObject);
        UnityEngine.Object.Destroy(this.vortexLightningPrefab.gameObject);
    }

    private bool IsBouncing()
    {
        return this.icon == "fire" || this.icon == "!";
    }

    /// <summary>
    /// Timers advance by deltaTime / fixedDeltaTime, so they count in fixed-step units. A frame as
    /// long as one fixed step adds 1, and a frame twice as long adds 2.
    /// </summary>
    public void Update()
    {
        Vector3 position = this.prefab.transform.position;
        position.x = this.x;
        position.y = this.y;
        this.prefab.transform.position = position;
        // The icon sits 0.2 above the dot and the checkpoint 0.25 to its left. This replaces the
        // one-unit offset set in the constructor.
        this.iconPrefab.transform.position = new Vector3(position.x, position.y + 0.2f);
        this.checkpointPrefab.transform.position = new Vector3(position.x - 0.25f, position.y);
        if (this.IsBouncing())
        {
            this.bounceFrame += Time.deltaTime / Time.fixedDeltaTime;
            if (this.bounceFrame > 50f)
            {
                this.bounceFrame -= 50f;
            }
            // bounceFrame wraps every 50 units into a triangle wave that rises from 0 to 1 over
            // 0–25 and falls back over 25–50, smoothed between scale 1 and 1.2. For example, 12.5
            // gives t = 0.5 and 37.5 gives 1 − 12.5/25 = 0.5, and both yield a scale of 1.1.
            float bounceScale = Mathf.SmoothStep(1f, 1.2f, (this.bounceFrame >= 25f) ? (1f - (this.bounceFrame - 25f) / 25f) : (this.bounceFrame / 25f));
            this.iconPrefab.transform.localScale = new Vector3(bounceScale, bounceScale, 1f);
        }
        else
        {
            // Scale is reset every frame, so a non-bouncing icon always stays at its natural size.
            this.iconPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        // Within the Default layer, a higher order draws on top. The dot and checkpoint therefore
        // cover the icon (−50), which covers the lightning (−51), which covers the vortex (−52).
        this.vortexRenderer.sortingOrder = this.sortingOrder - 52;
        this.vortexLightningRenderer.sortingOrder = this.sortingOrder - 51;
        this.spriteRenderer.sortingOrder = this.sortingOrder;
        this.iconRenderer.sortingOrder = this.sortingOrder - 50;
        this.checkpointRenderer.sortingOrder = this.sortingOrder;
        if (this.icon == "vortex")
        {
            this.vortexPrefab.transform.position = new Vector3(position.x, position.y);
            this.vortexLightningPrefab.transform.position = new Vector3(position.x, position.y);
            this.lightningFrame += Time.deltaTime / Time.fixedDeltaTime;
            // lightningFrame never wraps; the modulo repeats a 175-unit cycle. Phase 0–4 shows
            // full-strength lightning, phase 6–14 shows a second flash at half strength, and the
            // rest hides it and fades the vortex to alpha 0.92. For example, 352 % 175 = 2 falls
            // in the first flash.
            if (this.lightningFrame % 175f < 4f)
            {
                this.vortexRenderer.color = new UnityEngine.Color(1f, 1f, 1f, 0.96f);
                this.vortexLightningRenderer.enabled = true;
                this.vortexLightningRenderer.color = new UnityEngine.Color(1f, 1f, 1f, 1f);
            }
            else if (this.lightningFrame % 175f > 6f && this.lightningFrame % 175f < 14f)
            {
                this.vortexRenderer.color = new UnityEngine.Color(1f, 1f, 1f, 0.96f);
                this.vortexLightningRenderer.enabled = true;
                this.vortexLightningRenderer.color = new UnityEngine.Color(1f, 1f, 1f, 0.5f);
            }
            else
            {
                this.vortexRenderer.color = new UnityEngine.Color(1f, 1f, 1f, 0.92f);
                this.vortexLightningRenderer.enabled = false;
            }
        }
        this.shineFrame += Time.deltaTime / Time.fixedDeltaTime;
        if (this.shineFrame > 200f)
        {
            this.shineFrame -= 200f;
        }
        // shineFrame in 0–170 shows sprite 2. The last 30 units step through 3, 4, 5, 4, 3 in
        // 6-unit slices, so 185 shows sprite 5 and 196 shows sprite 3.
        if (this.shineFrame > 194f)
        {
            this.spriteRenderer.sprite = this.model.gm.spriteManager.worldMap[3];
        }
        else if (this.shineFrame > 188f)
        {
            this.spriteRenderer.sprite = this.model.gm.spriteManager.worldMap[4];
        }
        else if (this.shineFrame > 182f)
        {
            this.spriteRenderer.sprite = this.model.gm.spriteManager.worldMap[5];
        }
        else if (this.shineFrame > 176f)
        {
            this.spriteRenderer.sprite = this.model.gm.spriteManager.worldMap[4];
        }
        else if (this.shineFrame > 170f)
        {
            this.spriteRenderer.sprite = this.model.gm.spriteManager.worldMap[3];
        }
        else
        {
            this.spriteRenderer.sprite = this.model.gm.spriteManager.worldMap[2];
        }
    }

    /// <summary>
    /// Object for the base dot. Its position is the one Update derives from x and y.
    /// </summary>
    public Component prefab;

    public Component iconPrefab;

    public Component checkpointPrefab;

    public Component vortexPrefab;

    public Component vortexLightningPrefab;

    public SpriteRenderer spriteRenderer;

    public SpriteRenderer iconRenderer;

    public SpriteRenderer checkpointRenderer;

    public SpriteRenderer vortexRenderer;

    public SpriteRenderer vortexLightningRenderer;

    public WorldMapModel model;

    public float hoverFrame;

    public float shineFrame;

    public float lightningFrame;

    /// <summary>
    /// Target position set by the owner. It takes effect on the next Update.
    /// </summary>
    public float x;

    public float y;

    /// <summary>
    /// Base order for the dot and checkpoint. The icon and vortex layers are drawn at fixed offsets
    /// below it.
    /// </summary>
    public int sortingOrder;

    public string icon;

    /// <summary>
    /// Starts at 0 and advances only while the icon bounces.
    /// </summary>
    public float bounceFrame;
}
