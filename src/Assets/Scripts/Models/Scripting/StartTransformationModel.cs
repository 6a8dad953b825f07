/*
 * Script step that plays a transformation effect on level.chris or on a named monster over many
 * frames. start plays a sound, throws 20 sparks and may add a glow particle that follows the
 * target. onFrame raises an HSB tint's brightness from zero, then lowers its saturation once
 * brightness reaches full, tinting the target and adding sparks and lightning bolts each frame.
 * When saturation reaches zero, it tints the target black, adds poofs, ends the glow and lowers
 * the move-during-script counters before advancing.
 */
using System.Xml;
using UnityEngine;

public class StartTransformationModel : ScriptModel
{
	public string target;
	private Color rootColor;
	private HSBColor currentColor;
	private ParticleModel glow = null;

	public StartTransformationModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem)
	{
		target = elem.GetAttribute("target");
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("startTransformation");
		writer.WriteAttributeString ("target", target);
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		level.swallowPunchOnScript = true;

		ColorUtility.TryParseHtmlString("#730080FF", out rootColor);
		currentColor = new HSBColor (rootColor);
		// Brightness starts at 0 and rises by 0.02 per frame, so it takes 50 frames to reach full
		// brightness.
		currentColor.b = 0.0f;

		// find location and add sparks
		Vector2 effectLocation;
		string glowId = null;
		bool facingRight = true;
		float glowScale = 1;
		if (target == "Chris") {
			effectLocation = level.chris.position;
			glowId = "Transformation Glow Chris";
			if (level.chris.IsFloating()) {
				// No glow is made while level.chris is floating, and among monsters only the
				// target "Candelabra" gets one.
				glowId = null;
			}
			facingRight = level.chris.FacingRight;
			glowScale = 0.9f;

			SoundManager.PlaySound (level.gm.soundManager.transformSound, level.chris.chrisView.feetAudioSource, 0.6f, 0.6f, 1f, 1f, true, level.chris.position);

		} else {
			MonsterModel targetMonster = level.monsterMap[target];
			effectLocation = targetMonster.position;
			if (target == "Candelabra") {
				glowId = "Transformation Glow Candelabra";
			} 

			SoundManager.PlaySound (level.gm.soundManager.transformSound, targetMonster.view.audioSource, 0.6f, 0.6f, 1f, 1f, true, targetMonster.position);

		}

		for (int i=0;i<20;i++) {
			ThrowOffSpark (level);
		}

		// create the glow
		if (glowId != null) {
			glow = new ParticleModel (glowId, level, effectLocation.x, effectLocation.y);
			glow.ay = 0;
			glow.velocity = new Vector2 (0, 0);
			glow.timeToLive = -1;
			// alpha starts at 0, and onFrame raises it by 0.005 per frame, so it takes 200 frames
			// to reach 1.
			glow.alpha = 0;
			glow.scale = glowScale;
			if (facingRight) {
				glow.forceRight = true;
				glow.forceLeft = false;
			} else {
				glow.forceLeft = true;
				glow.forceRight = false;
			}
			level.AddParticle (glow);
		}

		level.moveChrisDuringScriptCounter++;
		level.moveMonstersDuringScriptCounter++;
	}

	void ThrowOffSpark(LevelModel level) {
		Rect targetHitbox = GetTargetHitbox (level);

		// Points fall between 5% and 95% of the hitbox on each axis, so a hitbox 2 wide starting
		// at x 10 yields x from 10.1 to 11.9.
		Vector2 sparkLoc = new Vector2 (Random.Range (targetHitbox.x + targetHitbox.width * 0.05f, targetHitbox.x + targetHitbox.width * 0.95f),
			Random.Range (targetHitbox.y + targetHitbox.height * 0.05f, targetHitbox.y + targetHitbox.height * 0.95f));
		Util.ThrowOffPurpleSpark (sparkLoc, level);
	}

	Rect GetTargetHitbox(LevelModel level) {
		if (target == "Chris") {
			return level.chris.GetHitbox (false);
		} else {
			MonsterModel targetMonster = level.monsterMap[target];
			return targetMonster.GetHitbox();
		}
	}

	void ThrowOffLightningBolt(LevelModel level) {
		Rect targetHitbox = GetTargetHitbox (level);

		Vector2 sparkLoc = new Vector2 (Random.Range (targetHitbox.x + targetHitbox.width * 0.05f, targetHitbox.x + targetHitbox.width * 0.95f),
			Random.Range (targetHitbox.y + targetHitbox.height * 0.05f, targetHitbox.y + targetHitbox.height * 0.95f));

		string boltModelKey = "Thunder Particle1";
		// Integer Random.Range excludes its upper bound, so this yields 1, 2 or 3.
		int random = Random.Range (1, 4);
		if (random == 1) {
			boltModelKey = "Thunder Particle1";
		} else if (random == 2) {
			boltModelKey = "Thunder Particle2";
		} else if (random == 3) {
			boltModelKey = "Thunder Particle3";
		} else {
			boltModelKey = "Thunder Particle4";
		}

		ParticleModel bolt = new ParticleModel(boltModelKey, level, sparkLoc.x, sparkLoc.y);
		bolt.checkCollisions = false;
		bolt.velocity = new Vector2 (0, 0);
		bolt.ay = 0;
		bolt.timeToLive = 6;
		bolt.scale = 2;
		bolt.fadeOut = true;
		// Points the bolt from its spawn point toward the hitbox centre, converting Atan2's
		// radians to degrees.
		bolt.rotation = (float) (System.Math.Atan2 (targetHitbox.center.y - sparkLoc.y, targetHitbox.center.x - sparkLoc.x) * Mathf.Rad2Deg);

		Color boltColor;
		ColorUtility.TryParseHtmlString("#B152C8FF", out boltColor);
		bolt.tint = boltColor;

		level.AddParticle(bolt);
	}

	public override void onFrame(LevelModel level)
	{
		currentColor.b += 0.02f;
		if (glow != null) {
			glow.alpha += 0.005f;

			if (target == "Chris") {
				// The glow follows the view's transform position rather than the model position.
				glow.position = level.chris.chrisView.chrisPrefab.transform.position;
			} else {
				MonsterModel targetMonster = level.monsterMap[target];
				glow.position = targetMonster.view.monsterPrefab.transform.position;
			}
		}

		// Saturation starts falling only once brightness reaches 1; brightness keeps being
		// incremented past that.
		if (currentColor.b >= 1) {
			currentColor.s -= 0.02f;
		}

		// Integer Random.Range(1, 2) always returns 1, so a spark is thrown every frame.
		// Random.Range(1, 5) gives 1 to 4, so a bolt appears on about one frame in four.
		if (Random.Range (1, 2) <= 1) {
			ThrowOffSpark (level);
		}

		if (Random.Range (1, 5) <= 1) {
			ThrowOffLightningBolt (level);
		}

		if (target == "Chris") {
			level.chris.chrisView.forceTint = currentColor.ToColor ();
		} else {
			MonsterModel targetMonster = level.monsterMap[target];
			targetMonster.view.forceTint = currentColor.ToColor ();
		}

		if (currentColor.s <= 0) {
			if (target == "Chris") {
				level.chris.chrisView.forceTint = Color.black;
			} else {
				MonsterModel targetMonster = level.monsterMap[target];
				targetMonster.view.forceTint = Color.black;
			}

			Util.AddTransformationPoofs (level, GetTargetHitbox (level), false);

			if (glow != null) {
				glow.timeToLive = 0;
			}
			level.moveChrisDuringScriptCounter--;
			level.moveMonstersDuringScriptCounter--;
			nextScriptable.nextScript (this);
		}
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
