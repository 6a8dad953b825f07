/*
 * Draws a sword and a shield sprite that follow a base monster sprite, copying its scale, flip and
 * visibility and placing both at a position shifted vertically by the model's vertical velocity.
 * The public swordPosition field chooses the pose each Update: READY moves the shield forward,
 * JOUST also moves and tilts the sword, and STUCK swaps the sword sprite and its shading lookup.
 * Undraw destroys both objects.
 */
using System;
using UnityEngine;

public class BalloonSwordView {
    public enum Positions {
	REST,
	READY,
	JOUST,
	STUCK
    }

    private MonsterModel baseModel;
    private SpriteRenderer baseRenderer;
    private LevelModel level;
    private bool colorSword;
    
    
    private Component swordPrefab;
    public SpriteRenderer swordRenderer;
    
    private Component shieldPrefab;
    public SpriteRenderer shieldRenderer;
    
    public Positions swordPosition;
    
    public BalloonSwordView(LevelModel level, float startX, float startY, MonsterModel baseModel, SpriteRenderer baseRenderer, bool colorSword) {
	this.baseModel = baseModel;
	this.baseRenderer = baseRenderer;
	this.level = level;
	this.colorSword = colorSword;

	swordPrefab = UnityEngine.Object.Instantiate(level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
	swordRenderer = swordPrefab.GetComponent<SpriteRenderer>();
	swordRenderer.sortingLayerName = baseRenderer.sortingLayerName;
	// The sword sits one step above the base sprite and the shield two, so the shield draws in
	// front of the sword.
	swordRenderer.sortingOrder = baseRenderer.sortingOrder + 1;

	shieldPrefab = UnityEngine.Object.Instantiate(level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
	shieldRenderer = shieldPrefab.GetComponent<SpriteRenderer>();
	shieldRenderer.sortingLayerName = baseRenderer.sortingLayerName;
	shieldRenderer.sortingOrder = baseRenderer.sortingOrder + 2;
	
	MonsterView.maxMonsterId += 2;
    }
    
    public void Update(float additionalYAdjust) {
	Vector2 desiredPos = baseRenderer.transform.position;
	// Worked example: a vertical velocity of 10 with no extra adjustment moves both down by (10 ×
	// 0.002) × 5 = 0.1.
	desiredPos.y += -(baseModel.velocity.y * 0.002f + additionalYAdjust) * 5.0f;
	
	swordPrefab.transform.position = desiredPos;
	swordPrefab.transform.localScale = baseRenderer.transform.localScale;
	swordRenderer.flipX = baseRenderer.flipX;
	swordRenderer.enabled = baseRenderer.enabled;

	shieldPrefab.transform.position = desiredPos;
	shieldPrefab.transform.localScale = baseRenderer.transform.localScale;
	shieldRenderer.flipX = baseRenderer.flipX;
	shieldRenderer.enabled = baseRenderer.enabled;
	
	swordRenderer.sprite = level.gm.spriteManager.balloonVillager[29];
	shieldRenderer.sprite = level.gm.spriteManager.balloonVillager[30];
	if (colorSword) {
	    swordRenderer.sprite = level.gm.spriteManager.balloonVillager[31];
	}
	
	// Rotate below is relative, so the rotation is reset each frame; without this the joust tilt
	// would build up every Update.
	swordPrefab.transform.rotation = Quaternion.identity;
	if (swordPosition == Positions.READY || swordPosition == Positions.JOUST) {
	    Vector2 shieldPos = desiredPos;
	    shieldPos.y += 0.087848f;
	    // Forward is negative x when not flipped and positive x when flipped, so the offsets
	    // mirror with the facing.
	    if (!swordRenderer.flipX) {
		shieldPos.x -= 0.683995f;
	    } else {
		shieldPos.x += 0.683995f;
	    }
	    shieldPrefab.transform.position = shieldPos;
	}
	if (swordPosition == Positions.JOUST) {
	    Vector2 swordPos = desiredPos;
	    swordPos.y += 0.223848f;
	    if (!swordRenderer.flipX) {
		swordPos.x -= 0.737995f;
	    } else {
		swordPos.x += 0.737995f;
	    }
	    swordPrefab.transform.position = swordPos;
	    
	    if (swordRenderer.flipX) {
		swordPrefab.transform.Rotate(new Vector3(0, 0, -61.678f));
	    } else {
		swordPrefab.transform.Rotate(new Vector3(0, 0, 61.678f));
	    }
	}
	
	string sname = "BalloonSword";
	if (swordPosition == Positions.STUCK) {
	    swordRenderer.sprite = level.gm.spriteManager.balloonVillager[32];
	    sname = "StuckSword";
	}
	
	// The shading and highlight sprites are looked up by name (uppercased inside Util), so the
	// name must change along with the stuck sprite.
	Util.UpdateShadingAndLighting(level, baseModel, swordPrefab, swordRenderer, Color.black, true, 0.0f, highlightSpriteName: sname, shadingSpriteName: sname);
	
	Util.UpdateShadingAndLighting(level, baseModel, shieldPrefab, shieldRenderer, Color.black, true, 0, highlightSpriteName: "BalloonShield", shadingSpriteName: "BalloonShield");
    }
    
    public void Undraw() {
	UnityEngine.Object.Destroy(swordPrefab.gameObject);
	UnityEngine.Object.Destroy(shieldPrefab.gameObject);
    }
}
