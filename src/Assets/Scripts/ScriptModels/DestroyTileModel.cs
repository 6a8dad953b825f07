/*
 * Clears one tile cell at integer grid coordinates x, y: its obstacle flag becomes false and its
 * tile name empty, and the tile layer is undrawn and redrawn around the change. Unless noParticles
 * is true, it also plays a crumble sound and spawns four debris pieces plus six smoke puffs around
 * the tile's centre. The step completes inside start and hands on to the next script immediately.
 */
using System;
using System.Xml;
using UnityEngine;

public class DestroyTileModel : ScriptModel
{
    int x;
    int y;
    /// <summary>
    /// Defaults to false, and toXML writes the attribute only when it is true.
    /// </summary>
    bool noParticles = false;

    public DestroyTileModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        x = int.Parse(elem.GetAttribute("x"));
        y = int.Parse(elem.GetAttribute("y"));
        if (elem.HasAttribute("noParticles"))
        {
            noParticles = bool.Parse(elem.GetAttribute("noParticles"));
        }
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("destroyTile");
        writer.WriteAttributeString("x", x.ToString());
        writer.WriteAttributeString("y", y.ToString());
        if (noParticles)
        {
            writer.WriteAttributeString("noParticles", noParticles.ToString());
        }
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        level.view.UndrawTiles();
        // Both grids are indexed [x][y], and coordinates outside them throw before DrawTiles runs.
        level.tiles.obstacles[x][y] = false;
        level.tiles.tiles[x][y] = string.Empty;
        level.view.DrawTiles();
        if (!noParticles)
        {
            level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.crumbleSound, 1f, 1f, 0.6f, 0.7f, true);
            // Tile centre in world space, where the row index is negated so that grid rows map to
            // negative y. With 1-unit tiles, cell (2, 3) gives (2.5, -3.5).
            Vector2 position = new Vector2((x + 0.5f) * level.tiles.tileWidth, -(y + 0.5f) * level.tiles.tileHeight);
            ParticleModel particle1 = new ParticleModel("Skull Pillar Piece3", level, position.x - 0.3f, position.y + 0.25f);
            ParticleModel particle2 = new ParticleModel("Skull Pillar Piece2", level, position.x + 0.2f, position.y - 0.4f);
            ParticleModel particle3 = new ParticleModel("Skull Pillar Piece3", level, position.x - 0.1f, position.y + 0.4f);
            ParticleModel particle4 = new ParticleModel("Skull Pillar Piece4", level, position.x + 0.4f, position.y - 0.3f);

            // Every debris piece gets timeToLive 40 and ay -0.75, while the different offsets and
            // velocities spread the pieces apart.
            particle1.timeToLive = 40;
            particle2.timeToLive = 40;
            particle3.timeToLive = 40;
            particle4.timeToLive = 40;

            particle1.ay = -0.75f;
            particle2.ay = -0.75f;
            particle3.ay = -0.75f;
            particle4.ay = -0.75f;

            particle1.velocity = new Vector2(-6f, -6f);
            particle2.velocity = new Vector2(-2f, -8f);
            particle3.velocity = new Vector2(2f, -7f);
            particle4.velocity = new Vector2(-7f, -4f);

            level.AddParticle(particle1);
            level.AddParticle(particle2);
            level.AddParticle(particle3);
            level.AddParticle(particle4);

            // Six separate calls give six independently randomised smoke puffs.
            EmitSmoke(position, level);
            EmitSmoke(position, level);
            EmitSmoke(position, level);
            EmitSmoke(position, level);
            EmitSmoke(position, level);
            EmitSmoke(position, level);
        }

        nextScriptable.nextScript(this);
    }

    /// <summary>
    /// Spawns one smoke puff at a random point inside the tile. On each axis this is the centre
    /// minus half a tile plus Random.Range(0, tile size); for example, width 1 and centre x 2.5
    /// give x in [2, 3]. The velocity x is random in [-2, 2] and y in [1, 1.6], with fadeOut, alpha
    /// 0.4, scale 0.4, multiplyScale 1.1 and timeToLive 24.
    /// </summary>
    void EmitSmoke(Vector2 position, LevelModel level)
    {
        ParticleModel particle = new ParticleModel("Smoke", level, position.x - level.tiles.tileWidth / 2f + UnityEngine.Random.Range(0f, level.tiles.tileWidth), position.y - level.tiles.tileHeight / 2f + UnityEngine.Random.Range(0f, level.tiles.tileHeight));
        particle.velocity.x = UnityEngine.Random.Range(-2f, 2f);
        particle.velocity.y = UnityEngine.Random.Range(1f, 1.6f);
        particle.fadeOut = true;
        particle.ay = 0;
        particle.alpha = 0.4f;
        particle.multiplyScale = 1.1f;
        particle.timeToLive = 24;
        particle.scale = 0.4f;
        level.AddParticle(particle);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
