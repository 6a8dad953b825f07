/*
 * Draws the title sequence from a TitleScreenModel's state: an opening card, a second card, then
 * the world map with a fading logo and animated map lights. Each class follows Draw, then Update
 * every frame, then Undraw, and Update only switches renderers on or off to match model.state.
 * OldTitleScreenView shows a single map; TitleScreenView tiles two copies of a scaled map side by
 * side and scrolls them in a loop, with one lights view per copy. Both refresh the HUD on every
 * Update and fade the logo in once the model's LogoFadeInTimer is zero.
 */
using UnityEngine;

/// <summary>
/// Uses one static map and one lights view, shows titleScreen[0] during the PRESENTS states and
/// titleScreen[3] during the PUBLISHER states.
/// </summary>
public class OldTitleScreenView
{
    public TitleScreenModel model;

    public Component presentsPrefab;
    public Component publisherPrefab;
    public Component mapPrefab;
    public Component logoPrefab;

    public SpriteRenderer presentsSpriteRenderer;
    public SpriteRenderer publisherSpriteRenderer;
    public SpriteRenderer mapSpriteRenderer;
    public SpriteRenderer logoSpriteRenderer;

    public WorldMapLightsView lightsView;

    public OldTitleScreenView(TitleScreenModel model)
    {
        this.model = model;
    }

    public void Draw()
    {
        // Both cards share one position; Update only ever shows one of them at a time.
        presentsPrefab = GameObject.Instantiate(model.gm.decalPrefab, new Vector3(4, -3.8f), Quaternion.identity);
        publisherPrefab = GameObject.Instantiate(model.gm.decalPrefab, new Vector3(4, -3.8f), Quaternion.identity);
        mapPrefab = GameObject.Instantiate(model.gm.decalPrefab, new Vector3(0, 0), Quaternion.identity);
        logoPrefab = GameObject.Instantiate(model.gm.decalPrefab, new Vector3(0, 1), Quaternion.identity);

        presentsSpriteRenderer = (SpriteRenderer)presentsPrefab.GetComponent<SpriteRenderer>();
        presentsSpriteRenderer.sprite = model.gm.spriteManager.titleScreen[0];
        presentsSpriteRenderer.sortingOrder = 0;
        publisherSpriteRenderer = (SpriteRenderer)publisherPrefab.GetComponent<SpriteRenderer>();
        publisherSpriteRenderer.sprite = model.gm.spriteManager.titleScreen[3];
        publisherSpriteRenderer.sortingOrder = 0;
        mapSpriteRenderer = (SpriteRenderer)mapPrefab.GetComponent<SpriteRenderer>();
        mapSpriteRenderer.sprite = model.gm.spriteManager.worldMap[0];
        mapSpriteRenderer.sortingOrder = 0;
        logoSpriteRenderer = (SpriteRenderer)logoPrefab.GetComponent<SpriteRenderer>();
        logoSpriteRenderer.sprite = model.gm.spriteManager.titleScreen[1];
        // Sorting order 2 draws the logo over the map at 0; alpha 0 keeps it invisible until the
        // fade starts.
        logoSpriteRenderer.sortingOrder = 2;
        Color color = logoSpriteRenderer.color;
        color.a = 0;
        logoSpriteRenderer.color = color;

        // Only x and y move to the origin; z keeps the camera's depth so the decals stay in view.
        model.gm.camera.transform.position = new Vector3(0, 0, model.gm.camera.transform.position.z);
        lightsView = new WorldMapLightsView(model.gm);
        lightsView.Draw();
    }

    public void Undraw()
    {
        GameObject.Destroy(presentsPrefab.gameObject);
        GameObject.Destroy(publisherPrefab.gameObject);
        GameObject.Destroy(mapPrefab.gameObject);
        GameObject.Destroy(logoPrefab.gameObject);
        lightsView.Undraw();
    }

    public void Update()
    {
        // The HUD is refreshed every frame, whatever the state.
        model.gm.uiManager.UpdateHUD(model.gm);

        if (model.state == TitleScreenModel.TitleScreenState.PRESENTS || model.state == TitleScreenModel.TitleScreenState.PRESENTS_FADE_OUT)
        {
            presentsSpriteRenderer.enabled = true;
            publisherSpriteRenderer.enabled = false;
            mapSpriteRenderer.enabled = false;
            logoSpriteRenderer.enabled = false;
        } else
        if (model.state == TitleScreenModel.TitleScreenState.PUBLISHER || model.state == TitleScreenModel.TitleScreenState.PUBLISHER_FADE_OUT)
        {
            presentsSpriteRenderer.enabled = false;
            publisherSpriteRenderer.enabled = true;
            mapSpriteRenderer.enabled = false;
            logoSpriteRenderer.enabled = false;
        } else
        {
            presentsSpriteRenderer.enabled = false;
            publisherSpriteRenderer.enabled = false;
            mapSpriteRenderer.enabled = true;
            logoSpriteRenderer.enabled = true;

            lightsView.Update();

            // Waits until LogoFadeInTimer is exactly 0, then adds 0.75 alpha per second, so a full
            // fade takes about 1.33 s.
            if (logoSpriteRenderer.color.a < 1 && model.LogoFadeInTimer == 0)
            {
                Color color = logoSpriteRenderer.color;
                color.a += 0.75f * Time.deltaTime;
                logoSpriteRenderer.color = color;
            }
        }
    }
}



// ------------------------------------------------------ //



public class TitleScreenView
{
    public TitleScreenModel model;

    public Component presentsPrefab;
    public Component publisherPrefab;
    public Component mapPrefab;
    /// <summary>
    /// A second copy of the same map, kept one map width to the right of the first so the pair can
    /// scroll without a gap.
    /// </summary>
    public Component mapPrefab2;
    public Component logoPrefab;

    public SpriteRenderer presentsSpriteRenderer;
    public SpriteRenderer publisherSpriteRenderer;
    public SpriteRenderer mapSpriteRenderer;
    public SpriteRenderer mapSpriteRenderer2;
    public SpriteRenderer logoSpriteRenderer;

    public WorldMapLightsView lightsView1;
    public WorldMapLightsView lightsView2;

    /// <summary>
    /// Scroll position in map widths; starts at 0, only decreases, and is wrapped back into the
    /// range -1 to 0.
    /// </summary>
    public float mapScrollX;

    public TitleScreenView(TitleScreenModel model)
    {
        this.model = model;
    }

    public void Draw()
    {
        presentsPrefab = GameObject.Instantiate(model.gm.decalPrefab, new Vector3(5.75f, -3.2f), Quaternion.identity);
        publisherPrefab = GameObject.Instantiate(model.gm.decalPrefab, new Vector3(5.55f, -3.2f), Quaternion.identity);
        mapPrefab = GameObject.Instantiate(model.gm.decalPrefab, new Vector3(0, 0), Quaternion.identity);
        mapPrefab2 = GameObject.Instantiate(model.gm.decalPrefab, new Vector3(0, 0), Quaternion.identity);
        logoPrefab = GameObject.Instantiate(model.gm.decalPrefab, new Vector3(0, 1), Quaternion.identity);

        presentsSpriteRenderer = (SpriteRenderer)presentsPrefab.GetComponent<SpriteRenderer>();
        presentsSpriteRenderer.sprite = model.gm.spriteManager.titleScreen[0];
        presentsSpriteRenderer.sortingOrder = 0;
        // The cards are shrunk here; this class places them at x 5.75 and 5.55 instead of sharing
        // one spot.
        presentsSpriteRenderer.transform.localScale = new Vector2(0.33f, 0.33f);
        publisherSpriteRenderer = (SpriteRenderer)publisherPrefab.GetComponent<SpriteRenderer>();
        publisherSpriteRenderer.sprite = model.gm.spriteManager.titleScreen[3];
        publisherSpriteRenderer.sortingOrder = 0;
        publisherSpriteRenderer.transform.localScale = new Vector2(0.5f, 0.5f);

        mapSpriteRenderer = (SpriteRenderer)mapPrefab.GetComponent<SpriteRenderer>();
        mapSpriteRenderer.sprite = model.gm.spriteManager.worldMap[37];
        mapSpriteRenderer.sortingOrder = 0;
        mapSpriteRenderer2 = (SpriteRenderer)mapPrefab2.GetComponent<SpriteRenderer>();
        mapSpriteRenderer2.sprite = model.gm.spriteManager.worldMap[37];
        mapSpriteRenderer2.sortingOrder = 0;

        logoSpriteRenderer = (SpriteRenderer)logoPrefab.GetComponent<SpriteRenderer>();
        logoSpriteRenderer.sprite = model.gm.spriteManager.titleScreen[1];
        // When the demo-mode flag is set, titleScreen[2] replaces the logo sprite.
        if (model.gm.STEAM_DEMO_MODE)
            logoSpriteRenderer.sprite = model.gm.spriteManager.titleScreen[2];
        logoSpriteRenderer.sortingOrder = 2;
        Color color = logoSpriteRenderer.color;
        color.a = 0;
        logoSpriteRenderer.color = color;

        model.gm.camera.transform.position = new Vector3(0, 0, model.gm.camera.transform.position.z);

        lightsView1 = new WorldMapLightsView(model.gm);
        lightsView1.Draw();
        // One lights view per map copy, so the lights travel with each copy as it scrolls.
        lightsView2 = new WorldMapLightsView(model.gm);
        lightsView2.Draw();
    }

    public void Undraw()
    {
        GameObject.Destroy(presentsPrefab.gameObject);
        GameObject.Destroy(publisherPrefab.gameObject);
        GameObject.Destroy(mapPrefab.gameObject);
        GameObject.Destroy(mapPrefab2.gameObject);
        GameObject.Destroy(logoPrefab.gameObject);
        lightsView1.Undraw();
        lightsView2.Undraw();
    }

    public void Update()
    {
        model.gm.uiManager.UpdateHUD(model.gm);

        // In the PRESENTS states this class shows publisherSpriteRenderer (titleScreen[3]), and in
        // the PUBLISHER states presentsSpriteRenderer (titleScreen[0]).
        if (model.state == TitleScreenModel.TitleScreenState.PRESENTS || model.state == TitleScreenModel.TitleScreenState.PRESENTS_FADE_OUT)
        {
            presentsSpriteRenderer.enabled = false;
            publisherSpriteRenderer.enabled = true;
            mapSpriteRenderer.enabled = false;
            mapSpriteRenderer2.enabled = false;
            logoSpriteRenderer.enabled = false;
        }
        else
        if (model.state == TitleScreenModel.TitleScreenState.PUBLISHER || model.state == TitleScreenModel.TitleScreenState.PUBLISHER_FADE_OUT)
        {
            presentsSpriteRenderer.enabled = true;
            publisherSpriteRenderer.enabled = false;
            mapSpriteRenderer.enabled = false;
            mapSpriteRenderer2.enabled = false;
            logoSpriteRenderer.enabled = false;
        }
        else
        {
            presentsSpriteRenderer.enabled = false;
            publisherSpriteRenderer.enabled = false;
            mapSpriteRenderer.enabled = true;
            mapSpriteRenderer2.enabled = true;
            logoSpriteRenderer.enabled = true;

            // NO_LOGO only hides the logo; the fade below still runs, so the logo reappears at
            // whatever alpha it has reached.
            if (model.state == TitleScreenModel.TitleScreenState.NO_LOGO)
            {
                logoSpriteRenderer.enabled = false;
            }

            if (logoSpriteRenderer.color.a < 1 && model.LogoFadeInTimer == 0)
            {
                Color color = logoSpriteRenderer.color;
                color.a += 0.75f * Time.deltaTime;
                logoSpriteRenderer.color = color;
            }

            // Moves left 0.001 map widths per fixed tick, so one full loop takes 1000 ticks;
            // adding 1 after passing -1 hands the first copy the second copy's place.
            float frameAdvance = Time.deltaTime / Time.fixedDeltaTime;
            mapScrollX -= frameAdvance * 0.001f;
            if (mapScrollX < -1)
                mapScrollX += 1;
            // The 1.5 scale is set before bounds are read, so bounds.size.x is the scaled width
            // used for positioning.
            Vector2 scale = mapSpriteRenderer.transform.localScale;
            scale.x = 1.5f;
            scale.y = 1.5f;
            mapSpriteRenderer.transform.localScale = scale;
            mapSpriteRenderer2.transform.localScale = scale;
            Vector2 mapPos = mapSpriteRenderer.transform.position;
            // With width W and mapScrollX -0.25, the first copy sits at -0.25W and the second at
            // 0.75W, exactly one width apart.
            mapPos.x = mapScrollX * mapSpriteRenderer.bounds.size.x;
            mapSpriteRenderer.transform.position = mapPos;
            mapPos = mapSpriteRenderer2.transform.position;
            mapPos.x = (1 + mapScrollX) * mapSpriteRenderer2.bounds.size.x;
            mapSpriteRenderer2.transform.position = mapPos;

            // Lights sit 0.4 left of each copy's x at height 2.2 and share its scale, and are
            // updated only after the maps have moved.
            lightsView1.lightsOffset = new Vector2(mapSpriteRenderer.transform.position.x - 0.4f, 2.2f);
            lightsView2.lightsOffset = new Vector2(mapSpriteRenderer2.transform.position.x - 0.4f, 2.2f);

            lightsView1.lightsScale = scale;
            lightsView2.lightsScale = scale;

            lightsView1.Update();
            lightsView2.Update();
        }
    }
}
