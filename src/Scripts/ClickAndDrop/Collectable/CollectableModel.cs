/*
 * Models one pickup item of four known types. The constructor sizes it from a per-type pixel size.
 * setX and setY rebuild a hitbox centred on the position. collect() marks it taken, spawns
 * particles, plays the view's audio clip and changes the shared gm.gameData totals. The view must
 * be assigned before collect() runs for any of the four types, since each plays its clip.
 * CookieCrunchCounter is static and shared by all cookies: a crunch plays only when it is at or
 * below zero, and this class only ever sets it to 2.
 */
using UnityEngine;
using System.Collections.Generic;
using Galaxy.Api;

public class CollectableModel {

	public const string TYPE_BALLOON = "balloon";
	public const string TYPE_CHOCOLATE_SHAKE = "chocolate shake";
	public const string TYPE_CRYSTAL = "crystal";
	public const string TYPE_COOKIE = "cookie";

	public float x;
	public float y;
	public string type;
	public bool collected;
	public Rect hitbox;
	public float width;
	public float height;
	public CollectableView view;

	public GameMaster gm;

	public static float CookieCrunchCounter = 0;

	public CollectableModel (GameMaster gm, string type) {
		this.gm = gm;
		this.type = type;
		collected = false;

		width = 0;
		height = 0;
		if (type == TYPE_BALLOON) {
			width = 60;
			height = 60;
		} else if (type == TYPE_CHOCOLATE_SHAKE) {
			width = 30;
			height = 48;
		} else if (type == TYPE_CRYSTAL) {
			width = 48;
			height = 48;
		} else if (type == TYPE_COOKIE) {
			width = 15;
			height = 18;
		}
		// Sizes are pixels scaled to world units by 48, and widths are widened by 1.15. For
		// example, a balloon is 60/48*1.15 = 1.4375 wide and 60/48 = 1.25 high. An unknown type
		// keeps a zero size.
		width = (width / 48f) * 1.15f;
		height = (height / 48f) * 1f;
	}

	public void setX(float x) {
		this.x = x;
		// The rect is centred on (x, y) using whichever y is current, so the hitbox is right only
		// after both setters have run, in either order.
		hitbox = new Rect(x - width / 2, y - height / 2, width, height);
	}

	public void setY(float y) {
		this.y = y;
		hitbox = new Rect(x - width / 2, y - height / 2, width, height);
	}

	public Rect getHitbox() {
		return hitbox;
	}

	public bool isCollected() {
		return collected;
	}

	/// <summary>
	/// Non-cookie types get a faint square plus a star. Cookies get only the star, shrunk and
	/// tinted. Random.Range(0, 4) is the integer overload, so the rotation is 0, 90, 180 or 270.
	/// </summary>
	private void ThrowOffParticles() {
		if (type != TYPE_COOKIE) {
			ParticleModel square = new ParticleModel("Collected1", gm.level, x, y);
			square.fadeOut = true;
			square.addToScale = 0.05f;
			square.timeToLive = 15;
			square.ay = 0;
			square.inFront = false;
			square.scale = 0.95f;
			square.alpha = 0.55f;
			square.behind = true;
			gm.level.AddParticle(square);
		}

		ParticleModel star = new ParticleModel("Collected2", gm.level, x, y);
		star.fadeIn = true;
		star.fadeOut = true;
		star.fadeOutImmediately = true;
		star.velocity = new Vector2(0, 0.2f);
		star.timeToLive = 9;
		star.addToScale = 0.2f;
		star.inFront = false;
		star.ay = 0;
		star.rotation = Random.Range(0, 4) * 90;
		star.scale = 1.5f;
		star.behind = true;
		// make it smaller for cookies
		if (type == TYPE_COOKIE) {
			star.scale = 0.65f;
			star.addToScale = 0.2f;
			star.tint = new Color(246f / 255, 224f / 255, 147f / 255);
		}
		gm.level.AddParticle(star);
	}

	public void collect() {
		// This flag is set before any effects run.
		collected = true;
		ThrowOffParticles();
		if (type == TYPE_COOKIE) {
			// The crunch is throttled: once it plays, further cookies stay silent until the
			// counter is brought back to zero or below.
			if (CookieCrunchCounter <= 0) {
				SoundManager.PlaySound(view.audioSource.clip, view.audioSource, 0.8f, 0.9f, 0.8f, 1.2f, true, new Vector2(x, y));
				CookieCrunchCounter = 2;
			}
			gm.gameData.showCookiesCount = true;
			gm.gameData.provisionalCookies++;
			// If provisional plus banked cookies pass the cap, the provisional count is trimmed so
			// the sum equals MAX_COOKIES. The achievement is attempted each time this happens, and
			// a Galaxy error is only logged.
			if (gm.gameData.provisionalCookies + gm.gameData.cookies > GameData.MAX_COOKIES) {
				gm.gameData.provisionalCookies = GameData.MAX_COOKIES - gm.gameData.cookies;
				if (GogGalaxyManager.IsInitialized()) {
					try {
						GalaxyInstance.Stats().SetAchievement("ACH_COOKIE_COLLECTOR");
						GalaxyInstance.Stats().StoreStatsAndAchievements();
					} catch (GalaxyInstance.Error e) {
						Debug.LogWarning("Achievement failed for reason " + e);
					}
				}
			}

			// mark as collected on the screen they were collected from
			if (!gm.gameData.provisionalCookiesFound.ContainsKey(gm.level.levelName))
				gm.gameData.provisionalCookiesFound[gm.level.levelName] = new List<int>();
			List<int> cookies = gm.gameData.provisionalCookiesFound[gm.level.levelName];
			// The cookie's id is its index in the level's collectables list, so it depends on list
			// order. It is -1 if the item is absent. The Contains check stops the same id being
			// recorded twice.
			int cookieNum = gm.level.collectables.IndexOf(this);
			if (!cookies.Contains(cookieNum)) {
				cookies.Add(cookieNum);
			}

			// particles
			ParticleModel square = new ParticleModel("CookieFlash", gm.level, x, y);

			square.fadeOutImmediately = true;
			square.fadeOut = true;
			square.velocity = new Vector2(0, 0);
			square.ay = 0;
			square.timeToLive = 6;
			square.alpha = 0.45f;
			square.behind = true;
			square.scale = 0.8f;
			square.addToScale = 0.05f;
			square.tint = new Color(246f / 255, 224f / 255, 147f / 255);

			gm.level.AddParticle(square);
		} else if (type == TYPE_CHOCOLATE_SHAKE) {
			SoundManager.PlaySound(view.audioSource.clip, view.audioSource, 1, 1, 1, 1, true, new Vector2(x, y));
			// Health rises by 1 and mana by 25, each capped at its maximum. A crystal fills mana
			// completely, and a balloon adds 1 up to maxBalloons.
			gm.gameData.health++;
			if (gm.gameData.health > gm.gameData.maxHealth) {
				gm.gameData.health = gm.gameData.maxHealth;
			}

			gm.gameData.mp += 25;
			if (gm.gameData.mp > gm.gameData.maxMp) {
				gm.gameData.mp = gm.gameData.maxMp;
			}
		} else if (type == TYPE_CRYSTAL) {
			SoundManager.PlaySound(view.audioSource.clip, view.audioSource, 1, 1, 1, 1, true, new Vector2(x, y));
			gm.gameData.mp = gm.gameData.maxMp;
		} else if (type == TYPE_BALLOON) {
			SoundManager.PlaySound(view.audioSource.clip, view.audioSource, 1, 1, 1, 1, true, new Vector2(x, y));
			gm.gameData.balloons++;
			if (gm.gameData.balloons > gm.gameData.maxBalloons) {
				gm.gameData.balloons = gm.gameData.maxBalloons;
			}
		}
	}

	public CollectableView GetView() {
		return view;
	}

}
