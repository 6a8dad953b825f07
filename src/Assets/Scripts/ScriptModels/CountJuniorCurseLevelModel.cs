/*
 * Rewrites the level's monsters in one pass when the script starts. Each monster of the three
 * penguin types is removed, and unless "clear" is true it is replaced by a PenguinFudgesicle
 * random object at its start position. Turrets stay in place but play their Destroyed animation.
 * Control then moves on to the next script.
 */
using System.Xml;
using UnityEngine;

public class CountJuniorCurseLevelModel : ScriptModel
{
    private bool clear;

    public CountJuniorCurseLevelModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        // "clear" defaults to false when the attribute is absent, and toXML writes it only when
        // true, so a read and write round trip keeps the same meaning.
        if (elem.HasAttribute("clear"))
        {
            clear = bool.Parse(elem.GetAttribute("clear"));
        }
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("countJuniorCurseLevel");
        if (clear) {
            writer.WriteAttributeString("clear", clear.ToString());
        }
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        for (int i = 0; i < level.monsters.Count; i++)
        {
            MonsterModel monster = level.monsters[i];

            if (monster.type == "penguin_gunner_generator" || monster.type == "penguin_grenadier" || monster.type == "penguin_slider")
            {
                level.RemoveMonster(monster);
                float startY = monster.startY;
                if (monster.type == "penguin_gunner_generator") {
                    // Only the generator's replacement is shifted: for example, a startY of 3.0
                    // becomes 3.08, while grenadiers and sliders keep their startY unchanged.
                    startY += 0.08f;
                }
                if (!clear)
                {
                    RandomObjectModel newRandomObject = new RandomObjectModel(level, monster.startX, startY, RandomObjectModel.ObjectTypes.PenguinFudgesicle);
                    level.AddMonster(newRandomObject);
                }
            }

            if (monster.type == "turret")
            {
                monster.PlayAnimation("Destroyed");
            }
        }

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
