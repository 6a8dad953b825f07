/*
 * Creates and drives the on-screen object for a single spell from its SpellModel. The constructor
 * instantiates the game master's spell prefab at the start position and applies per-type setup: a
 * random rotation for crystals, a lit material for torpedoes, and reverb routing when the level
 * has it on. Update is then called each rendered frame. It copies the model's interpolated
 * position and tracks the facing direction. It also picks the sprite for the spell type, but only
 * while game data is loaded, and in dark levels it cuts a visible circle around the spell.
 */
using UnityEngine;

public class SpellView
{
    public Component spellPrefab;
    public SpellModel spellModel;
    public SpriteRenderer spriteRenderer;
    public AudioSource audioSource;

    /// <summary>
    /// Starts true, so the first leftward velocity counts as a turn.
    /// </summary>
    private bool facingRight = true;
    /// <summary>
    /// Animation clock measured in fixed-step units; UpdateAnimation advances and wraps it.
    /// </summary>
    private float frame;

    public SpellView(SpellModel spellModel, float startX, float startY)
    {
        this.spellModel = spellModel;
        GameMaster gm = spellModel.level.gm;

        spellPrefab = GameObject.Instantiate(gm.spellPrefab, new Vector3(startX, startY), Quaternion.identity);
        spriteRenderer = spellPrefab.GetComponent<SpriteRenderer>();
        audioSource = spellPrefab.GetComponent<AudioSource>();

        if (spellModel.type == "Crystal")
        {
            // The crystal's rotation is set only here; later frames change its sprite but never
            // its rotation.
            spellPrefab.transform.Rotate(new Vector3(0, 0, UnityEngine.Random.Range(0, 360)));
        }

        if (gm.level.reverbOn)
        {
            audioSource.outputAudioMixerGroup = gm.reverbMixerGroup;
        }

        if (spellModel.type == "Torpedo")
        {
            // Torpedoes use the lit material, which pairs with the shading call at the end of
            // UpdateAnimation.
            spriteRenderer.material = gm.spriteManager.materials.lit;
        }
    }

    public void Update()
    {
        // Uses the model's interpolated position so the sprite moves smoothly between physics
        // steps.
        spellPrefab.transform.position = spellModel.GetInterpolatedUpdatePosition();

        bool turnedAround = false;
        // A velocity.x of exactly zero matches neither test, so facing stays unchanged while the
        // spell is stopped.
        if (facingRight && spellModel.velocity.x < 0)
        {
            turnedAround = true;
            facingRight = false;
        }
        if (!facingRight && spellModel.velocity.x > 0)
        {
            turnedAround = true;
            facingRight = true;
        }
        // Torpedoes are excluded because UpdateAnimation orients them by rotation instead.
        if (turnedAround && spellModel.type != "Torpedo")
        {
            spriteRenderer.flipX = true;
        }

        if (spellModel.level.gm.gameData != null)
        {
            UpdateAnimation();
        }

        if (spellModel.level.dark)
        {
            float radius = 5 - 1f;
            // A negative timeToLive keeps the full radius; otherwise it scales by timeToLive / 8,
            // so 4 halves it and 8 leaves it unchanged.
            if (spellModel.timeToLive >= 0)
                radius *= spellModel.timeToLive / 8;
            spellModel.level.gm.darknessPunchOutEffect.AddPunchOutCircle(spriteRenderer.bounds.center, radius);
        }
    }

    private void UpdateAnimation()
    {
        SpriteManager sm = spellModel.level.gm.spriteManager;

        // Converts render time into fixed steps: at 60 fps with a 0.02 s fixed step, this adds
        // about 0.83 per frame.
        float frameAdvance = Time.deltaTime / Time.fixedDeltaTime;

        // Fallback sprite for any type not matched below, including the hidden explosion types.
        Sprite sprite = sm.fireball[0];
        frame += frameAdvance;
        // Wrapping keeps the float from growing without limit.
        if (frame > 600) frame -= 600;
        if (spellModel.type == "Fireball")
        {
            // Each of the four sprites is held for two fixed steps; for example, frame 5.3
            // truncates to 5, mod 8 gives 5, which selects fireball[2].
            int frameMod = ((int)frame) % 8;
            if (frameMod < 2)
                sprite = sm.fireball[0];
            else if (frameMod < 4)
                sprite = sm.fireball[1];
            else if (frameMod < 6)
                sprite = sm.fireball[2];
            else
                sprite = sm.fireball[3];
        }
        else if (spellModel.type == "SuperFireball")
        {
            int frameMod = ((int)frame) % 8;
            if (frameMod < 2)
                sprite = sm.fireball[4];
            else if (frameMod < 4)
                sprite = sm.fireball[5];
            else if (frameMod < 6)
                sprite = sm.fireball[6];
            else
                sprite = sm.fireball[7];
        }
        else if (spellModel.type == "SuperFireball2")
        {
            // Slower cycle: each sprite is held for four steps out of 16.
            int frameMod = ((int)frame) % 16;
            if (frameMod < 4)
                sprite = sm.fireball[8];
            else if (frameMod < 8)
                sprite = sm.fireball[9];
            else if (frameMod < 12)
                sprite = sm.fireball[10];
            else
                sprite = sm.fireball[11];
        }
        else if (spellModel.type == "Crystal")
        {
            sprite = sm.crystal[0];
        }
        else if (spellModel.type == "Defense")
        {
            int frameMod = ((int)frame) % 16;
            if (frameMod < 4)
                sprite = sm.defense[0];
            else if (frameMod < 8)
                sprite = sm.defense[1];
            else if (frameMod < 12)
                sprite = sm.defense[2];
            else
                sprite = sm.defense[3];

            // The angle decides whether the shield is drawn on the layer behind or in front.
            if (spellModel.defenseAngle < 180)
                spriteRenderer.sortingLayerName = "Spells Behind";
            else
                spriteRenderer.sortingLayerName = "Spells";
        }
        else if (spellModel.type == "Lightning")
        {
            // Picks a random sprite each frame; the integer Range excludes its upper bound.
            int frameMod = UnityEngine.Random.Range(0, sm.thunder.Length - 1);
            sprite = sm.thunder[frameMod];
            spriteRenderer.transform.eulerAngles = new Vector3(0, 0, spellModel.thunderAngle);
            Vector3 scale = spriteRenderer.transform.localScale;
            scale.x = spellModel.thunderScale;
            spriteRenderer.transform.localScale = scale;
        } else if (spellModel.type == "FireballExplosion" || spellModel.type == "CrystalExplosion")
        {
            spriteRenderer.enabled = false;
        }
        else if (spellModel.type == "Torpedo")
        {
            sprite = sm.blue32[6];
            // The angle comes from the change in velocity since launch, and subtracting 180 turns
            // the sprite to point along that direction.
            Vector2 diff = spellModel.velocity - spellModel.initialVelocity;
            float angle = (float)System.Math.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
            spriteRenderer.transform.eulerAngles = new Vector3(0, 0, angle - 180);
        } else if (spellModel.type == "MasterSwordShot")
        {
            // Six sprites cycle over 12 steps, each held for two.
            int frameMod = ((int)frame) % 12;
            if (frameMod < 2)
                sprite = sm.masterSwordShot[0];
            else if (frameMod < 4)
                sprite = sm.masterSwordShot[1];
            else if (frameMod < 6)
                sprite = sm.masterSwordShot[2];
            else if (frameMod < 8)
                sprite = sm.masterSwordShot[3];
            else if (frameMod < 10)
                sprite = sm.masterSwordShot[4];
            else
                sprite = sm.masterSwordShot[5];
        }

        spriteRenderer.sprite = sprite;

        if (spellModel.type == "Torpedo")
        {
            // Only torpedoes get this shading pass, matching the lit material set in the
            // constructor.
            Util.UpdateShadingAndLighting(spellModel.level, spellModel, spellPrefab, spriteRenderer, Color.black, false, 0, true, null, true, null, false, false, null, null, 1);
        }
    }
}
