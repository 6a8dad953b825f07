/*
 * Draws a string sprite that follows a base monster sprite, copying its position, scale, flip and
 * visibility each Update and choosing between a six-step move animation and a four-step idle
 * animation from the model's horizontal velocity. The constructor creates the sprite object,
 * Update then runs every frame, and Undraw destroys the object.
 */
using System;
using UnityEngine;

public class BalloonStringView {
    
    private MonsterModel baseModel;
    private SpriteRenderer baseRenderer;
    private LevelModel level;
    
    private Component stringPrefab;
    public SpriteRenderer stringRenderer;
    
    /// <summary>
    /// Animation counters in fixed-step units; only one advances at a time, and the other is held
    /// at zero.
    /// </summary>
    private float idleFrame;
    private float moveFrame;
    
    public BalloonStringView(LevelModel level, float startX, float startY, MonsterModel baseModel, SpriteRenderer baseRenderer) {
	this.baseModel = baseModel;
	this.baseRenderer = baseRenderer;
	this.level = level;
	
	stringPrefab = UnityEngine.Object.Instantiate(level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
	stringRenderer = stringPrefab.GetComponent<SpriteRenderer>();
	stringRenderer.sortingLayerName = baseRenderer.sortingLayerName;
	// Sorted four steps above the base sprite on the same layer, so the string draws in front of
	// it.
	stringRenderer.sortingOrder = baseRenderer.sortingOrder + 4;
	
	MonsterView.maxMonsterId += 1;
    }
    
    public void Update() {
	// Frames advanced per render frame; at 60 fps with a 0.02 s fixed step this is about 0.83.
	float physTimeFactor = Time.deltaTime / Time.fixedDeltaTime;
	
	stringPrefab.transform.position = baseRenderer.transform.position;
	stringPrefab.transform.localScale = baseRenderer.transform.localScale;
	stringRenderer.flipX = baseRenderer.flipX;
	stringRenderer.enabled = baseRenderer.enabled;

	// A horizontal speed of at least 1 in either direction starts the move cycle. Once inside it,
	// frames 8 to 24 keep it running after the speed drops, so the cycle only ends after wrapping
	// below 8.
	if (baseModel.velocity.x >= 1.0f || baseModel.velocity.x <= -1.0f || (moveFrame >= 8.0f && moveFrame <= 24.0f)) {
	    // Move frame
	    idleFrame = 0;
	    moveFrame += physTimeFactor;
	    if (moveFrame > 24.0f) {
		moveFrame -= 24.0f;
	    }
	    
	    if (moveFrame < 4.0f) {
		stringRenderer.sprite = level.gm.spriteManager.balloonVillager[15];
	    } else if (moveFrame < 8.0f) {
		stringRenderer.sprite = level.gm.spriteManager.balloonVillager[16];
	    } else if (moveFrame < 12.0f) {
		stringRenderer.sprite = level.gm.spriteManager.balloonVillager[17];
	    } else if (moveFrame < 16.0f) {
		stringRenderer.sprite = level.gm.spriteManager.balloonVillager[18];
	    } else if (moveFrame < 20.0f) {
		stringRenderer.sprite = level.gm.spriteManager.balloonVillager[17];
	    } else {
		stringRenderer.sprite = level.gm.spriteManager.balloonVillager[16];
	    }
	} else {
	    // Idle
	    moveFrame = 0;
	    idleFrame += physTimeFactor;
	    if (idleFrame > 32.0f) {
		idleFrame -= 32.0f;
	    }
	    
	    if (idleFrame < 8.0f) {
		stringRenderer.sprite = level.gm.spriteManager.balloonVillager[19];
	    } else if (idleFrame < 16.0f) {
		stringRenderer.sprite = level.gm.spriteManager.balloonVillager[20];
	    } else if (idleFrame < 24.0f) {
		stringRenderer.sprite = level.gm.spriteManager.balloonVillager[21];
	    } else {
		stringRenderer.sprite = level.gm.spriteManager.balloonVillager[20];
	    }
	}
	
	Color lightingTint = level.view.GetLightingTint(baseRenderer.transform.position, null);
	
	stringRenderer.material.SetColor("_AmbientColor", level.chrisAmbientLightColor);
	stringRenderer.material.SetColor("_LightColor", lightingTint);
    }
    
    public void Undraw() {
	UnityEngine.Object.Destroy(stringPrefab.gameObject);
    }
}
