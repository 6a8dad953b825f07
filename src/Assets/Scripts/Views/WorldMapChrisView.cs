/*
 * Shows Chris on the world map as a floating sprite. The constructor spawns it at the map
 * coordinates saved in game data. Each Update picks a floating frame from horizontal speed, flips
 * it to face the direction of travel, places it at the model's interpolated position plus a sine
 * hover, then sets shading. The sprite set comes from the saved outfit, and shading adds a warm
 * light that fades with distance from a fixed point, plus shadow and highlight textures looked up
 * by sprite name.
 */
using UnityEngine;

public class WorldMapChrisView
{
    public Component chrisPrefab;
    public SpriteRenderer chrisSpriteRenderer;
    public WorldMapChrisModel model;
    /// <summary>
    /// Seconds into the hover cycle, wrapped to stay within 0 to 4.
    /// </summary>
    public float hoverFrame;

    public WorldMapChrisView(WorldMapChrisModel model)
    {
        this.model = model;
        GameMaster gm = model.worldMap.gm;

        // Spawns at the saved world map coordinates in gameData.
        chrisPrefab = GameObject.Instantiate(gm.chrisPrefab, new Vector3(gm.gameData.worldMapX, gm.gameData.worldMapY), Quaternion.identity);
        chrisSpriteRenderer = chrisPrefab.GetComponent<SpriteRenderer>();

        chrisSpriteRenderer.sprite = GetChrisSprites().chrisFloating[5];
        chrisSpriteRenderer.sortingLayerName = "Default";
        chrisSpriteRenderer.sortingOrder = 301;
    }

    public SpriteManager.ChrisSprites GetChrisSprites()
    {
        // Any outfit other than green, gold or red falls back to the blue set.
        if (model.worldMap.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.GREEN)
        {
            return model.worldMap.gm.spriteManager.greenChris;
        }
        else if (model.worldMap.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.GOLD)
        {
            return model.worldMap.gm.spriteManager.goldChris;
        }
        else if (model.worldMap.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RED)
        {
            return model.worldMap.gm.spriteManager.redChris;
        }
        else 
        {
            return model.worldMap.gm.spriteManager.blueChris;
        }
    }

    public void Undraw()
    {
        GameObject.Destroy(chrisPrefab.gameObject);
    }

    public void Update()
    {
        // Frame 5 while |velocity.x| is under 0.02, frame 4 under 0.5, otherwise frame 3; a
        // velocity.x of -0.3 gives frame 4.
        if (model.velocity.x > -0.02f && model.velocity.x < 0.02f)
        {
            chrisSpriteRenderer.sprite = GetChrisSprites().chrisFloating[5];
        } else
        if (model.velocity.x > -0.5f && model.velocity.x < 0.5f)
        {
            chrisSpriteRenderer.sprite = GetChrisSprites().chrisFloating[4];
        } else
        {
            chrisSpriteRenderer.sprite = GetChrisSprites().chrisFloating[3];
        }

        // Between -0.02 and 0.02 the facing is left as it was, so slow drift does not flip the
        // sprite back and forth.
        if (model.velocity.x <= -0.02f && chrisSpriteRenderer.flipX == false)
        {
            chrisSpriteRenderer.flipX = true;
        }
        if (model.velocity.x >= 0.02f && chrisSpriteRenderer.flipX == true)
        {
            chrisSpriteRenderer.flipX = false;
        }

        // The position is reset from the model each frame, so the hover offset below never builds
        // up.
        chrisPrefab.transform.position = model.GetInterpolatedUpdatePosition();

        // hovering
        hoverFrame += Time.deltaTime;
        if (hoverFrame > 4)
            hoverFrame -= 4;
        // A sine with a 4-second period and 0.1 amplitude: hoverFrame 1 gives sin(π/2) / 10 =
        // +0.1.
        float hoverOffset = Mathf.Sin(hoverFrame / 2 * Mathf.PI) / 10;
        Vector3 hoverPos = chrisPrefab.transform.position;
        hoverPos.y += hoverOffset;
        chrisPrefab.transform.position = hoverPos;

        UpdateChrisShading();
        // Sorting order is set again after shading on every frame.
        chrisSpriteRenderer.sortingOrder = 301;
    }

    public Sprite getShadowSprite()
    {
        // Drops the last five characters of the sprite name; a result of "floating" or
        // "floatingforward" is mapped to its "01" name.
        string spriteName = chrisSpriteRenderer.sprite.name.Substring(0, chrisSpriteRenderer.sprite.name.Length - 5);
        if (spriteName == "floating")
            spriteName = "floating01";
        if (spriteName == "floatingforward")
            spriteName = "floatingforward01";
        // Returns null when no shading sprite has that name, and the caller then clears the
        // shading texture.
        if (!model.worldMap.gm.spriteManager.shadingSpritesByName.ContainsKey(spriteName))
            return null;
        Sprite shadowSprite = model.worldMap.gm.spriteManager.shadingSpritesByName[spriteName];
        return shadowSprite;
    }

    private void UpdateChrisShading()
    {
        Sprite shadowSprite = getShadowSprite();
        Sprite highlightSprite = model.worldMap.gm.spriteManager.highlightSpritesByName["shine"];
        if (chrisSpriteRenderer.flipX)
        {
            highlightSprite = model.worldMap.gm.spriteManager.highlightSpritesByName["shine-flip"];
        }
        Vector2 warmLightPos = new Vector2(0, 4.5f);
        Color warmLightColor = Color.white;
        ColorUtility.TryParseHtmlString("#753200ff", out warmLightColor);
        Color coolLightColor = Color.white;
        ColorUtility.TryParseHtmlString("#2071dbff", out coolLightColor);
        // Warm light falls off linearly to zero at distance 9 from (0, 4.5): a model at (0, 0) is
        // 4.5 away and gets half the warm color.
        float distFalloff = Vector2.Distance(warmLightPos, model.position);
        distFalloff = 9f - distFalloff;
        if (distFalloff < 0) distFalloff = 0;
        warmLightColor = warmLightColor * distFalloff / 9f;
        Util.UpdateMainTextureRect(chrisSpriteRenderer);
        chrisSpriteRenderer.material.SetColor("_AmbientColor", coolLightColor);
        chrisSpriteRenderer.material.SetColor("_LightColor", warmLightColor);
        // Textures are cleared when no sprite is found, so an earlier frame's shading does not
        // linger.
        if (shadowSprite != null)
            Util.UpdateShadingTexture(chrisSpriteRenderer, shadowSprite);
        else
            chrisSpriteRenderer.material.SetTexture("_ShadingTex", null);
        if (highlightSprite != null)
            Util.UpdateHighlightTexture(chrisSpriteRenderer, highlightSprite);
        else
            chrisSpriteRenderer.material.SetTexture("_HighlightTex", null);
    }
}
