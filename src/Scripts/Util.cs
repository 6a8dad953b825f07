using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public static class Util {
    /// <summary>
    /// Converts the given width from AIR coordinates to Unity coordinates.
    /// </summary>
    /// <returns>The converted width.</returns>
    /// <param name="airValue">Air value.</param>
    public static float ConvertWidthFromAirToUnity(float airValue) {
        // 48 AIR units become 1.15 Unity units wide but only 1 unit tall (see the height
        // conversion). The same value is therefore 15% larger as a width.
        return airValue / 48f * 1.15f;
    }

    /// <summary>
    /// Converts the given height from AIR coordinates to Unity coordinates.
    /// </summary>
    /// <returns>The converted height.</returns>
    /// <param name="airValue">Air value.</param> 
    public static float ConvertHeightFromAirToUnity(float airValue) {
        return airValue / 48f * 1f;
    }

    private static System.Random rng = new System.Random();

    // Fisher-Yates shuffle.
    public static void Shuffle<T> (this IList<T> list) {  
	int n = list.Count;  
	while (n > 1) {  
	    n--;  
	    // k spans 0..n inclusive, so an element may stay in place. Lists of 0 or 1 items are left
	    // unchanged. This uses the shared System.Random, not UnityEngine.Random.
	    int k = rng.Next(n + 1);  
	    T value = list[k];  
	    list[k] = list[n];  
	    list[n] = value;  
	}
    }

    /// <summary>
    /// Rotates a given point around a pivot a certain number of degrees.
    /// </summary>
    /// <param name="point">Point.</param>
    /// <param name="pivot">Pivot.</param>
    /// <param name="angles">Amount to rotate by.</param>
    public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles) {
	Vector3 dir = point - pivot; // get point direction relative to pivot
	dir = Quaternion.Euler(angles) * dir; // rotate it
	point = dir + pivot; // calculate rotated point
	return point; // return it
    }

    /// <summary>
    /// Converts a color to a string hex which can be used to make another string colored.
    /// </summary>
    /// <param name="c">Color to be converted to a string hex.</param>
    public static string ToRGBHex(Color c) {
	// Alpha comes last. Color(1, 0.5, 0, 1) gives "#FF7F00FF", because 0.5 × 255 = 127.5 truncates
	// to 127.
	return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
    }

    public static byte ToByte(float f) {
	f = Mathf.Clamp01(f);
	// The cast truncates rather than rounds. Clamping first keeps the result within 0..255.
	return (byte)(f * 255);
    }

    /// <summary>
    /// Given three points specifying a parabola, returns its coefficients.
    /// </summary>
    /// <param name="p1">Point 1.</param>
    /// <param name="p2">Point 2.</param>
    /// <param name="p3">Point 3.</param>
    /// <param name="a">Output for coefficient for x squared.</param>
    /// <param name="b">Output for coefficient for x.</param>
    /// <param name="c">Output for constant.</param>
    public static void SolveParabola(
        Vector2 p1, Vector2 p2, Vector2 p3,
        out float a, out float b, out float c)
    {
        // The three x values must be distinct. If two match, denom is zero and the float divisions
        // give infinity or NaN rather than throwing. For example, (0,0), (1,1), (2,4) give denom
        // −2 and a = 1, b = 0, c = 0.
        float denom = (p1.x - p2.x) * (p1.x - p3.x) * (p2.x - p3.x);
        
        // Formula from http://www.wikihow.com/Find-the-Equation-of-a-Parabola-Given-3-Points
        a = (p3.x * (p2.y - p1.y) + p2.x * (p1.y - p3.y) + p1.x * (p3.y - p2.y)) / denom;
        b = (p3.x * p3.x * (p1.y - p2.y) + p2.x * p2.x * (p3.y - p1.y) + p1.x * p1.x * (p2.y - p3.y)) / denom;
        c = (p2.x * p3.x * (p2.x - p3.x) * p1.y + p3.x * p1.x * (p3.x - p1.x) * p2.y + p1.x * p2.x * (p1.x - p2.x) * p3.y) / denom;
    }

    /// <summary>
    /// Throws off the spark particles around the player's point of impact on an anvil.
    /// </summary>
    /// <param name="start">Start position for the particle.</param>
    /// <param name="level">Level.</param>
    public static void ThrowOffSpark(Vector2 start, LevelModel level) {
	string type;

	// Both arguments are int literals, so this is the int overload with results 0..4. Values 0–2
	// pick a spark and 3–4 spawn nothing, so about 3 calls in 5 emit one.
	float spark = Random.Range(0, 5);
	if (spark < 1.0f) {
	    type = "Firespark1";
	} else if (spark < 2.0f) {
	    type = "Firespark2";
	} else if (spark < 3.0f) {
	    type = "Firespark3";
	} else {
	    return; // no spark, then
	}
	
	// A start of exactly (0,0) spawns nothing, though the random draw above has already happened.
	if (start.x != 0 || start.y != 0) {
	    ParticleModel newModel = new ParticleModel(type, level, start.x + Random.Range(-0.1f, 0.1f), start.y + Random.Range(-0.1f, 0.1f));
	    newModel.checkCollisions = true;
	    newModel.velocity.x = Random.Range(-5.0f, 5.0f);
	    newModel.velocity.y = Random.Range(-5.0f, 5.0f);
	    newModel.ay = -0.5f;
	    // Lifetime spans 0..20, so a spark can start with no time to live.
	    newModel.timeToLive = 10.0f + Random.Range(-10.0f, 10.0f);
	    newModel.fadeOut = true;
	    level.AddParticle(newModel);
	}
    }

    /// <summary>
    /// Throws off the purple spark particles around the player's point of impact on
    /// an anvil broken by the staff, because of course the staff-created purple anvil
    /// also creates purple sparks.
    /// </summary>
    /// <param name="start">Start position for the particle.</param>
    /// <param name="level">Level.</param>
    public static void ThrowOffPurpleSpark(Vector2 start, LevelModel level) {
	Color color;
	ColorUtility.TryParseHtmlString("#B152C8FF", out color);
	ThrowOffColoredSpark(start, level, color);
    }

    public static void ThrowOffGreenSpark(Vector2 start, LevelModel level) {
	Color color;
	ColorUtility.TryParseHtmlString("#75fa79FF", out color);
	ThrowOffColoredSpark(start, level, color);
    }

    public static void ThrowOffColoredSpark(Vector2 start, LevelModel level, Color color) {
	string type;

	float spark = Random.Range(0, 5);
	if (spark < 1.0f) {
	    type = "Whitespark1";
	} else if (spark < 2.0f) {
	    type = "Whitespark2";
	} else if (spark < 3.0f) {
	    type = "Whitespark3";
	} else {
	    return; // no spark, then
	}
	
	if (start.x != 0 || start.y != 0) {
	    ParticleModel newModel = new ParticleModel(type, level, start.x + Random.Range(-0.1f, 0.1f), start.y + Random.Range(-0.1f, 0.1f));
	    newModel.checkCollisions = true;
	    newModel.velocity.x = Random.Range(-5.0f, 5.0f);
	    newModel.velocity.y = Random.Range(-5.0f, 5.0f);
	    newModel.ay = -0.5f;
	    // Colored sparks last 20..40, longer than the fire sparks' 0..20.
	    newModel.timeToLive = 30.0f + Random.Range(-10.0f, 10.0f);
	    newModel.fadeOut = true;
	    newModel.tint = color;

	    level.AddParticle(newModel);
	}
    }

    public static void ThrowOffSmoke(Vector2 start, LevelModel level, Vector2 velocity, bool small) {
	ParticleModel newModel = new ParticleModel("Smoke", level, start.x, start.y);
	// Only a quarter of the horizontal velocity carries over. Vertical velocity is replaced by a
	// small random drift.
	newModel.velocity.x = velocity.x / 4.0f;
	newModel.velocity.y = Random.Range(-0.1f, 0.1f);
	newModel.fadeOut = true;
	newModel.ay = 0;
	if (small) {
	    newModel.scale = 0.3f;
	}
	newModel.alpha = 0.4f;
	newModel.multiplyScale = 1.1f;
	newModel.timeToLive = 12f;
	level.AddParticle(newModel);
    }

    public static void ThrowOffThunderParticle(Vector2 start, Vector2 apparentVelocity, LevelModel level, Color tint, bool small=false) {
	string type = "Thunder Particle1";
	int rd = Random.Range(1, 4);
	if (rd == 1) {
	    type = "Thunder Particle1";
	} else if (rd == 2) {
	    type = "Thunder Particle2";
	} else if (rd == 3) {
	    type = "Thunder Particle3";
	} else {
	    type = "Thunder Particle4";
	}
	ParticleModel newModel = new ParticleModel(type, level, start.x, start.y);
	newModel.ay = 0;
	newModel.velocity.x = apparentVelocity.x;
	newModel.velocity.y = apparentVelocity.y;
	newModel.lockVelocityToChris = true;
	newModel.fadeOut = true;
	newModel.timeToLive = 6f;
	if (!small) {
	    newModel.scale = 3f;
	}
	// The int overload yields whole degrees from 0 to 359.
	newModel.rotation = Random.Range(0, 360);
	newModel.tint = tint;
	level.AddParticle(newModel);
    }

    public static void ThrowOffShockedParticle(Vector2 start, LevelModel level, Color color, Vector2 velocity) {
	// This uses the int overload, giving 0..8. Values 0–4 give a colored spark, which itself emits
	// only 3 times in 5; 5 gives smoke, 6 gives thunder, and 7–8 give nothing.
	float rd = Random.Range(0, 9);
	if (rd < 5) {
	    ThrowOffColoredSpark(start, level, color);
	} else if (rd < 6) {
	    ThrowOffSmoke(start, level, velocity, true);
	} else if (rd < 7) {
	    ThrowOffThunderParticle(start, velocity, level, color, true);
	}
    }

    public static void ThrowOffPoof(LevelModel level, string type, Vector2 start, Vector2 hitboxCenter) {
	ParticleModel newModel = new ParticleModel(type, level, start.x, start.y);
	newModel.checkCollisions = false;
	// Velocity points away from the hitbox center and grows with distance. A start 0.5 units right
	// of center gives (1.5, 0), and a start exactly at the center gives zero velocity.
	newModel.velocity = (start - hitboxCenter) * 3.0f;
	newModel.ay = 0;
	newModel.timeToLive = 20.0f + Random.Range(-5.0f, 5.0f);
	newModel.fadeOut = true;
	level.AddParticle(newModel);
    }

    public static void ThrowOffBubble(LevelModel level, Vector2 start, Vector2 initVelocity, bool inFront=false, float scale=1.0f) {
	string type;

	// This uses the int overload, giving 0..3. A value of 3 spawns no bubble, so about 3 calls in
	// 4 emit one.
	float ext = Random.Range(0, 4);
	if (ext < 1) {
	    type = "Bubble1";
	} else if (ext < 2) {
	    type = "Bubble2";
	} else if (ext < 3) {
	    type = "Bubble3";
	} else {
	    return; // no bubble, then
	}
	
	ParticleModel newModel = new ParticleModel(type, level, start.x + Random.Range(-0.1f, 0.1f), start.y + Random.Range(-0.1f, 0.1f));
	newModel.velocity = initVelocity;
	newModel.velocity.x = newModel.velocity.x + Random.Range(-2.0f, 2.0f);
	newModel.velocity.y = newModel.velocity.y + Random.Range(-2.0f, 2.0f);
	newModel.ay = 0.5f;
	newModel.timeToLive = 25.0f + Random.Range(-5.0f, 5.0f);
	newModel.fadeOut = false;
	newModel.scale = 0.7f * scale;
	newModel.alpha = 0.7f;
	newModel.inFront = inFront;
	newModel.checkCollisions = false;

	level.AddParticle(newModel);
    }
    
    public static void AddTransformationPoofs(LevelModel level, Rect hitbox, bool small=false) {
	if (!small) {
	    // Large poofs spread over the hitbox grown by 1 unit left and right and 0.5 up and down.
	    // The center stays the same.
	    hitbox = new Rect(hitbox.x - 1.0f, hitbox.y - 0.5f, hitbox.width + 2.0f, hitbox.height + 1.0f);
	    
	    // The 0.01 nudge gives this poof a slow drift of (0.03, 0.03) instead of none.
	    Util.ThrowOffPoof(level, "Transformation Poof4", new Vector2(hitbox.center.x + 0.01f, hitbox.center.y + 0.01f), hitbox.center);
	    Util.ThrowOffPoof(level, "Transformation Poof3", new Vector2(hitbox.x + (hitbox.width * 0.25f), hitbox.y + (hitbox.height * 0.95f)), hitbox.center);
	}
	
	var pointCount = 30;
	if (small) pointCount = 5;
	
	for (var i=0; i < pointCount; i++) {
	    var poofType = "Transformation Poof1";
	    var rand = UnityEngine.Random.Range(1, 3); 
	    if (rand == 2) poofType = "Transformation Poof2";
	    if (rand == 3) poofType = "Transformation Poof5";
	    
	    // This float overload can place start points anywhere inside the possibly grown hitbox,
	    // edges included.
	    var startPoint = new Vector2(UnityEngine.Random.Range(hitbox.x, hitbox.x + hitbox.width), UnityEngine.Random.Range(hitbox.y, hitbox.y + hitbox.height));
	    
	    Util.ThrowOffPoof(level, poofType, startPoint, hitbox.center);
	}
    }
    
    /// <summary>
    /// Converts a point from "bitmap space" (0,0 is the top left of the sprite) to "world space."
    /// </summary>
    /// <param name="spriteRenderer">A sprite renderer object on the object containing the point</param>
    /// <param name="bitmapPoint">A point in bitmap coordinates</param>
    /// <returns>The same point, in world coordinates</returns>
    public static Vector2 ConvertBitmapPointToWorldPoint(SpriteRenderer spriteRenderer, Vector2 bitmapPoint, bool scalePointBy22Percent = false) {
	if (scalePointBy22Percent) {
	    // Scaling happens before both the flip and the pixel-to-world mapping.
	    bitmapPoint.x *= 0.22f;
	    bitmapPoint.y *= 0.22f;
	}

	var ws = spriteRenderer.bounds.size.x;
	var hs = spriteRenderer.bounds.size.y;
	var ww = spriteRenderer.sprite.rect.width;
	var hh = spriteRenderer.sprite.rect.height;

	if (spriteRenderer.flipX) {
	    // This mirrors against the sprite's pixel width, so in a 100 px sprite x = 25 becomes 75.
	    bitmapPoint.x = ww - bitmapPoint.x;
	}
	
	var x = spriteRenderer.bounds.min.x + bitmapPoint.x * (ws / ww);
	// Bitmap y grows downward, so it is subtracted from the top of the bounds. With bounds 2 units
	// wide over 100 px, x = 25 maps to bounds.min.x + 0.5.
	var y = spriteRenderer.bounds.max.y - bitmapPoint.y * (hs / hh);

	return new Vector2(x, y);
    }

    public static void UpdateShadingAndLighting(LevelModel level, MovingModel baseModel, Component basePrefab, SpriteRenderer baseRenderer, Color forceTint, bool tintHighlights, float forceHighlightAlpha, bool showHighlights=true, string highlightSpriteName = null, bool showShading=true, string shadingSpriteName = null, bool lockRotation=false, bool ignoreLevelLighting=false, Sprite forceShadingSprite=null, Sprite forceHighlightSprite=null, float forceLightMultiplier=1) {
	// A null sprite disables the renderer and skips every material update. Nothing in this method
	// turns it back on.
	if (baseRenderer.sprite == null) {
	    baseRenderer.enabled = false;
	    return;
	}
	
	// This handles the case when the sprite has been updated. (Adjust the coordinates of the main texture.)
	UpdateMainTextureRect(baseRenderer);

	// Update the shading sprite to the current frame.
	Sprite shadingSprite = null;
	// Precedence is the forced sprite, then a lookup by the renderer's current sprite name, then
	// the given name. Keys are matched upper-case, so the dictionaries must hold upper-case names.
	// An unknown name leaves the sprite null.
	if (showShading) {
	    if (forceShadingSprite != null) {
		shadingSprite = forceShadingSprite;
	    } else if (shadingSpriteName == null) {
		shadingSprite = GetShadingSprite(level, baseRenderer);
	    } else if (level.gm.spriteManager.monsterShadingSpritesByName.ContainsKey(shadingSpriteName.ToUpper())) {
		shadingSprite = level.gm.spriteManager.monsterShadingSpritesByName[shadingSpriteName.ToUpper()];
	    }
	}

	if (shadingSprite != null) {
	    UpdateShadingTexture(baseRenderer, shadingSprite);
	} else {
	    // Clearing the texture and resetting the rect to the full 0..1 range stops an earlier
	    // shading sprite from staying on this material.
	    baseRenderer.material.SetTexture("_ShadingTex", null);
	    baseRenderer.material.SetVector("_ShadingRect", new Vector4(0, 0, 1, 1));
	}

	// Repeat for highlight sprite.
	Sprite highlightSprite = null;
	if (showHighlights) {
	    if (forceHighlightSprite != null) {
		highlightSprite = forceHighlightSprite;
	    } else if (highlightSpriteName == null) {
		highlightSprite = GetHighlightSprite(level, baseRenderer);
	    } else if (level.gm.spriteManager.monsterHighlightSpritesByName.ContainsKey(highlightSpriteName.ToUpper())) {
		highlightSprite = level.gm.spriteManager.monsterHighlightSpritesByName[highlightSpriteName.ToUpper()];
	    }
	}
	
	if (highlightSprite != null) {
	    UpdateHighlightTexture(baseRenderer, highlightSprite);
	} else {
	    baseRenderer.material.SetTexture("_HighlightTex", null);
	    baseRenderer.material.SetVector("_HighlightRect", new Vector4(0, 0, 1, 1));
	}

	Color lightingTint = Color.black;
	
	if (!ignoreLevelLighting) {
	    lightingTint = level.view.GetLightingTint(baseRenderer.bounds.center, baseModel);
	}
	
	// A multiplier of 1 means no change, and black lighting stays black under any multiplier.
	if (forceLightMultiplier != 1) {
	    lightingTint *= forceLightMultiplier;
	}
	
	// The .a in new Color is intentionally zero, because the shader uses the alpha channel of "tint" for blend amount, not displayed alpha
	Color tint = new Color(forceTint.r, forceTint.g, forceTint.b, 0);

	// A null model counts as shaded.
	if (baseModel == null || baseModel.shade) {
	    Color ambientColor = level.chrisAmbientLightColor + tint;
	    // noAmbientLight drops both the level's ambient color and forceTint.
	    if (baseModel != null && baseModel.noAmbientLight) {
		ambientColor = Color.black;
	    }
	    
	    if (forceLightMultiplier != 1) {
		ambientColor *= forceLightMultiplier;
	    }
	    
	    // Renderer.material returns a per-renderer copy, so these values affect only this
	    // renderer.
	    baseRenderer.material.SetColor("_AmbientColor", ambientColor);
	    baseRenderer.material.SetColor("_LightColor", lightingTint);
	    baseRenderer.material.SetColor("_FlashColor", tint);
	    baseRenderer.material.SetFloat("_TintHighlights", tintHighlights ? 1 : 0);
	    baseRenderer.material.SetFloat("_ForceHighlightAlpha", forceHighlightAlpha);
	} else {
	    // unshaded
	    baseRenderer.material.SetColor("_AmbientColor", Color.white);
	    // Unshaded models ignore level lighting, forceTint and the highlight parameters.
	    baseRenderer.material.SetColor("_LightColor", Color.black);
	    baseRenderer.material.SetColor("_FlashColor", new Color(0, 0, 0, 0));
	    baseRenderer.material.SetFloat("_TintHighlights", 0);
	    baseRenderer.material.SetFloat("_ForceHighlightAlpha", 0);
	}
    }

    /// <summary>
    /// Updates the coordinates on the texture, given the current frame of the sprite. Executed
    /// when the sprite renderer's sprite changes.
    /// </summary>
    public static void UpdateMainTextureRect(SpriteRenderer baseRenderer) {
	// Subtracting textureRectOffset goes from the packed, possibly trimmed, area back to where the
	// untrimmed rect starts, so the rect spans the full sprite. For example, textureRect.min (110,
	// 20), offset (10, 0), and a 64×64 sprite in a 512×512 texture give about (0.195, 0.039,
	// 0.320, 0.164).
	var tcp = baseRenderer.sprite.textureRect.min - baseRenderer.sprite.textureRectOffset;
	
	baseRenderer.material.SetVector("_MainRect", new Vector4(tcp.x / baseRenderer.sprite.texture.width, tcp.y / baseRenderer.sprite.texture.height, (tcp.x + baseRenderer.sprite.rect.width) / baseRenderer.sprite.texture.width, (tcp.y + baseRenderer.sprite.rect.height) / baseRenderer.sprite.texture.height));
    }

    public static void UpdateShadingTexture(SpriteRenderer baseRenderer, Sprite shadingSprite) {
	baseRenderer.material.SetTexture("_ShadingTex", shadingSprite.texture);

	var cp = shadingSprite.textureRect.min - shadingSprite.textureRectOffset;
	
	baseRenderer.material.SetVector("_ShadingRect", new Vector4(cp.x / shadingSprite.texture.width, cp.y / shadingSprite.texture.height, (cp.x + shadingSprite.rect.width) / shadingSprite.texture.width, (cp.y + shadingSprite.rect.height) / shadingSprite.texture.height));
	// _ShadingShowRect covers only the packed textureRect, while _ShadingRect covers the untrimmed
	// extent.
	baseRenderer.material.SetVector("_ShadingShowRect", new Vector4(shadingSprite.textureRect.min.x / shadingSprite.texture.width, shadingSprite.textureRect.min.y / shadingSprite.texture.height, shadingSprite.textureRect.max.x / shadingSprite.texture.width, shadingSprite.textureRect.max.y / shadingSprite.texture.height));
    }
    
    public static void UpdateHighlightTexture(SpriteRenderer baseRenderer, Sprite highlightSprite) {
	baseRenderer.material.SetTexture("_HighlightTex", highlightSprite.texture);
	var hcp = highlightSprite.textureRect.min - highlightSprite.textureRectOffset;
	
	baseRenderer.material.SetVector("_HighlightRect", new Vector4(hcp.x / highlightSprite.texture.width, hcp.y / highlightSprite.texture.height, (hcp.x + highlightSprite.rect.width) / highlightSprite.texture.width, (hcp.y + highlightSprite.rect.height) / highlightSprite.texture.height));
	baseRenderer.material.SetVector("_HighlightShowRect", new Vector4(highlightSprite.textureRect.min.x / highlightSprite.texture.width, highlightSprite.textureRect.min.y / highlightSprite.texture.height, highlightSprite.textureRect.max.x / highlightSprite.texture.width, highlightSprite.textureRect.max.y / highlightSprite.texture.height));
    }

    private static Sprite GetShadingSprite(LevelModel level, SpriteRenderer baseRenderer) {
	string name = baseRenderer.sprite.name.ToUpper();
	if (!level.gm.spriteManager.monsterShadingSpritesByName.ContainsKey(name)) {
	    return null;
	} else {
	    return level.gm.spriteManager.monsterShadingSpritesByName[name];
	}
    }

    private static Sprite GetHighlightSprite(LevelModel level, SpriteRenderer baseRenderer) {
	string name = baseRenderer.sprite.name.ToUpper();
	if (!level.gm.spriteManager.monsterHighlightSpritesByName.ContainsKey(name)) {
	    return null;
	} else {
	    return level.gm.spriteManager.monsterHighlightSpritesByName[name];
	}
    }

    public static Rect Intersect(this Rect a, Rect b) {
    	float leftA = a.xMin;
    	float rightA = a.xMax;
    	float bottomA = a.yMin;
    	float topA = a.yMax;

    	float leftB = b.xMin;
    	float rightB = b.xMax;
    	float bottomB = b.yMin;
    	float topB = b.yMax;

    	float left = System.Math.Max(leftA, leftB);
    	float bottom = System.Math.Max(bottomA, bottomB);
    	float right = System.Math.Min(rightA, rightB);
    	float top = System.Math.Min(topA, topB);

    	// Disjoint rects give a negative width or height, not an empty rect. For example,
    	// (0,0,1,1) and (2,0,1,1) give width −1, so callers must check the sign.
    	return new Rect(left, bottom, right - left, top - bottom);
    }

    /// <summary>
    /// A handy global function. Given a key, retrieves the requested translation from the appropriate active language.
    /// </summary>
    /// <returns>The translation.</returns>
    /// <param name="key">The key to look up.</param>
    public static string Localize(string key) {
        return I2.Loc.LocalizationManager.GetTranslation(key);
    }

    public static void Rumble(float duration, float strength) {
        // Only joystick controllers vibrate. Other controller types return with no effect.
        if (ControlsUtil.GetControllerType(Singleton<GameMaster>.Instance, false) != Rewired.ControllerType.Joystick) return;

        // This drives only motor index 0, at the given strength for the given duration.
        Singleton<GameMaster>.Instance.player.SetVibration(0, strength, duration);
    }
    
    // Parses with the current culture first, then falls back to en-US; returns zero if both fail.
    public static float ParseFloat(string value) {
	float result;
	// The current-culture parse allows thousands separators, so under en-US "1,5" reads as 15 and
	// never reaches the fallback.
	bool parsed = float.TryParse(value, out result);
	if (parsed) {
	    return result;
	}

	var provider = new System.Globalization.CultureInfo("en-US");
	// NumberStyles.Float omits AllowThousands, so grouped input such as "1,000" fails here.
	parsed = float.TryParse(value, System.Globalization.NumberStyles.Float, provider, out result);
	if (!parsed) {
	    Debug.Log("Failed to parse float: " + value);
	    // 0 is also a valid parse result, so only the log marks a failure. Null input ends up here
	    // too.
	    return 0;
	}
	return result;
    }

}
