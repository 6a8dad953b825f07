/*
 * Script step that spawns a stationary, fading "Explosion" particle near fixed coordinates, plays
 * a global sound and rumbles the gamepad, then advances immediately.
 */
using System.Xml;
using UnityEngine;

public class StartExplosionModel : ScriptModel
{
	public float x;
	public float y;

	public StartExplosionModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem)
	{
		x = Util.ParseFloat(elem.GetAttribute("x"));
		y = Util.ParseFloat(elem.GetAttribute("y"));
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("startExplosion");
		writer.WriteAttributeString ("x", x.ToString());
		writer.WriteAttributeString ("y", y.ToString());
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		// Each coordinate gets a random offset within ±0.1, so x 5 places the explosion between
		// 4.9 and 5.1.
		ParticleModel explosion = new ParticleModel("Explosion", level, x+Random.Range(-0.1f, 0.1f), y+Random.Range(-0.1f, 0.1f));
		explosion.velocity.x = 0f;
		explosion.velocity.y = 0f;
		// Zero velocity and zero ay keep the particle where it spawned until its timeToLive runs
		// out.
		explosion.ay = 0f;
		explosion.timeToLive = 16f;
		explosion.fadeOut = true;
		level.AddParticle (explosion);

		// sound
		level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.fireballLandBigSound, 0.9f, 1f, 0.8f, 1.2f, false);

		// gamepad feedback
		Util.Rumble (0.5f, 1f);
		
		nextScriptable.nextScript (this);
	}

	public override void onFrame(LevelModel level)
	{
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
