using System.Collections.Generic;
using UnityEngine;

public class WorldMapView
{
    public WorldMapView(WorldMapModel model)
    {
        this.model = model;
    }

    public void Draw()
    {
        GameMaster gm = this.model.gm;
        this.mapPrefab = UnityEngine.Object.Instantiate<Transform>(gm.decalPrefab, new Vector3(0f, 0f), Quaternion.identity);
        this.mapSpriteRenderer = this.mapPrefab.GetComponent<SpriteRenderer>();
        this.mapSpriteRenderer.sprite = gm.spriteManager.worldMap[0];
        this.mapSpriteRenderer.sortingLayerName = "Default";
        this.mapSpriteRenderer.sortingOrder = 0;
        gm.camera.transform.position = new Vector3(0f, 0f, gm.camera.transform.position.z);
        this.lightsView = new WorldMapLightsView(gm);
        this.lightsView.Draw();
        this.chrisView = new WorldMapChrisView(this.model.chris);
        for (int i = 0; i < this.model.worldMapNames.Count; i++)
        {
            string name = this.model.worldMapNames[i];
            WorldMapModel.WorldMapLocationData data = WorldMapModel.worldMapLocations[name];
            bool available = data.defaultAvailable;
            string icon = data.defaultIcon;
            bool checkpointActive = false;
            if (gm.gameData.worldMapLocations.ContainsKey(name))
            {
                GameData.WorldLocationData location = gm.gameData.worldMapLocations[name];
                available = location.available;
                icon = location.icon;
                checkpointActive = location.checkpointFilename != null;
            }
            if (!available)
            {
                continue;
            }
            WorldMapDotView dotView = new WorldMapDotView(this.model, icon, checkpointActive);
            dotView.x = data.dotX / 100f - 8f;
            dotView.y = -data.dotY / 100f + 4.5f;
            dotView.sortingOrder = 100 + i;
            this.dotViews.Add(dotView);
            this.dotRootY.Add(dotView.y);
        }
    }

    public void Undraw()
    {
        UnityEngine.Object.Destroy(this.mapPrefab.gameObject);
        this.lightsView.Undraw();
        this.chrisView.Undraw();
        for (int i = 0; i < this.dotViews.Count; i++)
        {
            this.dotViews[i].Undraw();
        }
        this.dotViews.Clear();
        this.dotRootY.Clear();
    }

    public void Update()
    {
        this.model.gm.uiManager.UpdateHUD(this.model.gm);
        this.chrisView.Update();
        for (int i = 0; i < this.dotViews.Count; i++)
        {
            WorldMapDotView dotView = this.dotViews[i];
            dotView.hoverFrame += Time.deltaTime;
            if (dotView.hoverFrame > 4f)
            {
                dotView.hoverFrame -= 4f;
            }
            dotView.y = this.dotRootY[i] + Mathf.Sin(dotView.hoverFrame / 2f * Mathf.PI) / 40f;
            dotView.Update();
        }
        this.lightsView.Update();
        if (this.model.query != null)
        {
            this.model.query.GetView().Update();
        }
    }

    public WorldMapModel model;

    public Component mapPrefab;

    public SpriteRenderer mapSpriteRenderer;

    public WorldMapLightsView lightsView;

    public WorldMapChrisView chrisView;

    public List<WorldMapDotView> dotViews = new List<WorldMapDotView>();

    public List<float> dotRootY = new List<float>();
}
