/*
 * Holds the game's art assets as serialized fields filled in the inspector, reached as a
 * singleton, and builds name-keyed lookup tables over some of them. Nested serializable classes
 * group related assets: shared materials, one full animation set per player palette, and the place
 * labels of a world map. BuildShadingSpritesByNameDictionary clears and refills six dictionaries
 * from the shading, highlight, sword-glow and particle-shading arrays. The dictionaries start
 * empty, so it must run before any lookup, and again after those arrays change. TetherUtil reads
 * the bouncy and particleAlphaPremultiply materials through GameMaster's spriteManager when it
 * builds a tether.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains all the Sprite art in the game.
/// </summary>
public class SpriteManager : Singleton<SpriteManager>
{
    // Materials
    
    public SpriteManagerMaterials materials;

    /// <summary>
    /// Serializable so the nested fields appear in the inspector; each field stays null until
    /// assigned there.
    /// </summary>
    [Serializable]
    public class SpriteManagerMaterials
    {
        public Material mask;
        public Material masked;
        public Material nonTransparent;
        public Material lit;
        public Material horizontalWipe;
        public Material horizontalWipeLeft;
        public Material litWarp;
        public Material litWipeDown;
        public Material litWipeUp;
        /// <summary>
        /// TetherUtil uses this as the LineRenderer material for tether ropes.
        /// </summary>
        public Material particleAlphaPremultiply;
        public Material mask2WipeUp;
        public Material masked2;
        public Material defaultSprite;
        public Material shading;
        /// <summary>
        /// A PhysicsMaterial2D, not a render material; TetherUtil sets it as the sharedMaterial of
        /// each tether's CircleCollider2D.
        /// </summary>
        public PhysicsMaterial2D bouncy;
    }

    // Player Character artwork

    [Header("Chris")]
    public ChrisSprites blueChris;

    /// <summary>
    /// Each palette variant is a separate ChrisSprites instance with the same set of animation
    /// arrays, so code can swap palettes by swapping which instance it reads.
    /// </summary>
    public ChrisSprites greenChris;

    public ChrisSprites goldChris;

    public ChrisSprites redChris;

    public ChrisSprites retroChris;

    /// <summary>
    /// Indexed by sprite name into swordGlowSpritesByName; names must be unique, or building the
    /// dictionary throws.
    /// </summary>
    public Sprite[] chrisSwordGlow; // The glow frames in Chris's sword swing effect. Not glowing frames.

    /// <summary>
    /// Indexed by exact sprite name into shadingSpritesByName; a null entry here makes the build
    /// throw, because this loop has no null check.
    /// </summary>
    public Sprite[] chrisShading; // The shading overlays over Chris's normal palette (body, clothes, etc.)

    public Sprite[] chrisHighlight; // Extra emphasis on Chris for easier visibility.

    public Sprite[] shadow; // Round shadow cast when walking in the air

    /// <summary>
    /// Serializable so every palette instance can be filled in the inspector; it has no logic of
    /// its own.
    /// </summary>
    [Serializable]
    public class ChrisSprites
    {
        // Overworld artwork

        public Sprite[] chrisIdle;

        public Sprite[] chrisWalk;

        public Sprite[] chrisSkid;

        public Sprite[] chrisCrouchIdle;

        public Sprite[] chrisPunch;

        public Sprite[] chrisJump;

        public Sprite[] chrisInflate;

        public Sprite[] chrisFloating;

        public Sprite[] chrisPop;

        public Sprite[] chrisCeiling;

        public Sprite[] chrisCeilingJump;

        public Sprite[] chrisFlipAttack;

        public Sprite[] chrisInjured;

        public Sprite[] chrisDead;

        public Sprite[] chrisWalkPunch1;

        public Sprite[] chrisWalkPunch2;

        public Sprite[] chrisWalkPunch3;

        public Sprite[] chrisJumpPunch1;

        public Sprite[] chrisJumpPunch2;

        public Sprite[] chrisCrouchPunch;

        public Sprite[] chrisCrouchTransition;

        public Sprite[] chrisCrouchTransitionPunch;

        public Sprite[] chrisFloatFall;

        public Sprite[] chrisPropulsionKick;

        public Sprite[] chrisSonicBurstPunch;

        public Sprite[] chrisSuperBounce;

        public Sprite[] chrisWarp;

        public Sprite[] chrisAirbagFist;

        public Sprite[] chrisHealthPortrait;

        // Portraits

        public Sprite[] chrisPortrait;

        /// <summary>
        /// Per-palette portraits; SpriteManager also declares top-level chrisPortrait and
        /// floatingChrisPortrait fields, which are separate arrays with the same names.
        /// </summary>
        public Sprite[] floatingChrisPortrait;

        // Other

        public Sprite[] poppedParticles;

        public Sprite[] chrisSword;

        public Sprite[] chrisBlock;

        public Sprite[] chrisJumpSword1;

        public Sprite[] chrisJumpSword2;

        public Sprite[] chrisJumpSword3;

        public Sprite[] chrisFlipSword;

        public Sprite[] chrisHanging;

        public Sprite[] chrisSpecial;
    }

    // Collectables
    
    [Header("Collectables")]
    public Sprite[] blueBalloon;

    public Sprite[] chocolateShake;

    public Sprite[] cookie;

    public Sprite[] magicCrystal;

    // Particles

    [Header("Particles")]
    public Sprite[] fireballSpark;

    public Sprite[] fireballForming;

    public Sprite[] fireballBurst;

    public Sprite[] glasses;

    public Sprite[] chargeMagic;

    public Sprite[] cigarSmoke;

    public Sprite[] sparkle;

    public Sprite[] impact;

    public Sprite[] spellFormation;

    public Sprite[] miscParticles;

    /// <summary>
    /// Keyed into particleShadingSpritesByName by exact, case-sensitive name.
    /// </summary>
    public Sprite[] particleShading;

    // Spells

    [Header("Spells")]
    public Sprite[] fireball;

    public Sprite[] crystal;

    public Sprite[] defense;

    public Sprite[] thunder;

    public Sprite[] masterSwordShot;

    //Monsters

    [Header("Monsters")]
    public Sprite[] spider;

    public Sprite[] bat;

    public Sprite[] portal;

    public Sprite[] skullPillar;

    public Sprite[] countJunior;

    public Sprite[] woe;

    public Sprite[] purpleSpell;

    public Sprite[] candelabra;

    public Sprite[] pokerbill;

    public Sprite[] kids;

    public Sprite[] smogMonster;

    public Sprite[] elDoctorPinguino;

    public Sprite[] buzzkill;

    public Sprite[] yuki;

    public Sprite[] largeUrchin;

    public Sprite[] redBalloon;

    public Sprite[] balloonVillager;

    public Sprite[] treeFrog;

    public Sprite[] templeTraps;

    public Sprite[] mayanIdol;

    public Sprite[] mosquito;

    public Sprite[] flyingFish;

    public Sprite[] bouncingBall;

    public Sprite[] jackInTheBox;

    public Sprite[] tailpipeSmog;

    public Sprite[] slime;

    public Sprite[] turbine;

    public Sprite[] powerboard;

    public Sprite[] snowman;

    public Sprite[] iceCreature;

    public Sprite[] penguin;

    public Sprite[] turret;

    public Sprite[] gasTank;

    public Sprite[] ninjaCat;

    public Sprite[] blue32;

    public Sprite[] memoryCharacters;

    public Sprite[] lancetFish;

    public Sprite[] jellyfish;

    public Sprite[] smallUrchin;

    public Sprite[] crab;

    public Sprite[] seaCucumber;

    public Sprite[] laser;

    public Sprite[] mummy;

    public Sprite[] selqet;

    public Sprite[] susan;

    public Sprite[] countJrBoss;

    public Sprite[] lich;

    public Sprite[] miscellaneousMonsters;
    
    /// <summary>
    /// Unlike the Chris arrays, null slots are allowed here and are skipped; names are stored
    /// upper-cased.
    /// </summary>
    public Sprite[] monsterShading;

    public Sprite[] monsterHighlight;

    // Portraits

    [Header("Portraits")]
    public Sprite[] spellIcon;

    /// <summary>
    /// Separate from ChrisSprites.chrisPortrait; a reference to chrisPortrait on SpriteManager
    /// reads this array, not a palette's.
    /// </summary>
    public Sprite[] chrisPortrait;

    public Sprite[] floatingChrisPortrait;

    public Sprite[] injuredChrisPortrait;

    public Sprite[] countJrPortrait;

    public Sprite[] countJrScaryPortrait;

    public Sprite[] countJrDyingPortrait;

    public Sprite[] woePortrait;

    public Sprite[] ganarajPortrait;

    public Sprite[] joshPortrait;

    public Sprite[] kimPortrait;

    public Sprite[] utePortrait;

    public Sprite[] suntahPortrait;

    public Sprite[] guillermoPortrait;

    public Sprite[] largeUrchinPortrait;

    public Sprite[] yukiPortrait;

    public Sprite[] yukiSquashedPortrait;

    public Sprite[] balloonVillagerPortrait;

    public Sprite[] helioPortrait;

    public Sprite[] senseiPortrait;

    public Sprite[] ganarajToyPortrait;

    public Sprite[] buzzkillPortrait;

    public Sprite[] guillermoToyPortrait;

    public Sprite[] smogMonsterPortrait;

    public Sprite[] suntahToyPortrait;

    public Sprite[] pinguinoPortait;

    public Sprite[] joshToyPortrait;

    public Sprite[] kimToyPortrait;

    public Sprite[] peCoachPortrait;

    public Sprite[] basketballPrepPortrait;

    public Sprite[] blue32Portrait;

    public Sprite[] uteToyPortrait;

    public Sprite[] cartographerPortrait;

    public Sprite[] kylePortrait;

    public Sprite[] selqetPortrait;

    public Sprite[] aerialPortrait;

    public Sprite[] lichPortrait;

    public Sprite[] bossPortraits;

    // Other

    [Header("Other")]
    public Sprite[] worldMap;

    public Sprite[] titleScreen;

    /// <summary>
    /// Six WorldMapSprites instances share one layout, so code reading a map label can choose an
    /// instance and then use the same field name.
    /// </summary>
    public WorldMapSprites worldMapEn;

    public WorldMapSprites worldMapEs;

    public WorldMapSprites worldMapDe;

    public WorldMapSprites worldMapFr;

    public WorldMapSprites worldMapRu;

    public WorldMapSprites worldMapPt;

    // Helper variables

    public Dictionary<string, Sprite> shadingSpritesByName = new Dictionary<string, Sprite>();

    /// <summary>
    /// Filled only by BuildShadingSpritesByNameDictionary; reading before that call finds no keys.
    /// </summary>
    public Dictionary<string, Sprite> highlightSpritesByName = new Dictionary<string, Sprite>();

    public Dictionary<string, Sprite> swordGlowSpritesByName = new Dictionary<string, Sprite>();

    public Dictionary<string, Sprite> particleShadingSpritesByName = new Dictionary<string, Sprite>();

    public Dictionary<string, Sprite> monsterShadingSpritesByName = new Dictionary<string, Sprite>();

    public Dictionary<string, Sprite> monsterHighlightSpritesByName = new Dictionary<string, Sprite>();

    /// <summary>
    /// Filler dictionaries for world map.
    /// </summary>
    [Serializable]
    public class WorldMapSprites
    {
        /// <summary>
        /// Each place has a Text sprite and a Line sprite, kept as adjacent pairs.
        /// </summary>
        public Sprite alabamaText;
        public Sprite alabamaLine;
        public Sprite kolbText;
        public Sprite kolbLine;
        public Sprite laText;
        public Sprite laLine;
        public Sprite mexicoText;
        public Sprite mexicoLine;
        public Sprite chileText;
        public Sprite chileLine;
        public Sprite egyptText;
        public Sprite egyptLine;
        public Sprite transylvaniaText;
        public Sprite transylvaniaLine;
        public Sprite siberiaText;
        public Sprite siberiaLine;
        public Sprite malaysiaText;
        public Sprite malaysiaLine;
        public Sprite gbrText;
        public Sprite gbrLine;
        public Sprite japanText;
        public Sprite japanLine;
    }

    /// <summary>
    /// Call this whenever new shading sprites are added.
    /// </summary>
    public void BuildShadingSpritesByNameDictionary()
    {
        // Clearing first makes the method safe to call again; without it, Add would throw
        // ArgumentException on keys left from the previous build.
        shadingSpritesByName.Clear();
        highlightSpritesByName.Clear();
        swordGlowSpritesByName.Clear();
        particleShadingSpritesByName.Clear();
        monsterShadingSpritesByName.Clear();
        monsterHighlightSpritesByName.Clear();

        // Order matters for failure: a null entry (NullReferenceException) or a duplicate name
        // (ArgumentException) stops the method, and every dictionary filled by a later loop stays
        // empty because all six were already cleared.
        for (int i = 0; i < chrisShading.Length; i += 1)
        {
            shadingSpritesByName.Add(chrisShading[i].name, chrisShading[i]);
        }

        for (int i = 0; i < chrisHighlight.Length; i += 1)
        {
            highlightSpritesByName.Add(chrisHighlight[i].name, chrisHighlight[i]);
        }

        for (int i = 0; i < chrisSwordGlow.Length; i += 1)
        {
            swordGlowSpritesByName.Add(chrisSwordGlow[i].name, chrisSwordGlow[i]);
        }

        for (int i = 0; i < particleShading.Length; i += 1)
        {
            particleShadingSpritesByName.Add(particleShading[i].name, particleShading[i]);
        }

        for (int i = 0; i < monsterShading.Length; i += 1)
        {
            // Null slots are skipped so gaps in the inspector array don't break the build.
            if (monsterShading[i] == null)
            {
                continue;
            }

            // Keys are upper-cased, so a sprite named "Bat_Shade" is stored as "BAT_SHADE" and
            // callers must upper-case their lookup key; two names that differ only in case collide
            // and throw.
            monsterShadingSpritesByName.Add(monsterShading[i].name.ToUpper(), monsterShading[i]);
        }

        for (int i = 0; i < monsterHighlight.Length; i += 1)
        {
            if (monsterHighlight[i] == null)
            {
                continue;
            }

            // Same upper-casing and collision rule as the monster shading loop, kept in a separate
            // dictionary so a shading sprite and a highlight sprite can share a name.
            monsterHighlightSpritesByName.Add(monsterHighlight[i].name.ToUpper(), monsterHighlight[i]);
        }
    }
}
