/*
 * Models a wide set of static or hovering scenery objects, all sharing one class and told apart by
 * objectType. The model holds state that PlayAnimation changes (fade, portal, sign digit), plus
 * hover and fudgesicle-angle values. Its private view reads that state on every Update to choose
 * the sprite, transparency and any extra shine layer. Several checks use contiguous ranges of the
 * ObjectTypes enum, so the order of its members is part of the behaviour. Orb types also pulse as
 * light sources, and GetLightRange reads the view's frame counter, so the view must be drawn
 * before light is queried.
 */
using System;
using UnityEngine;

public class RandomObjectModel : MonsterModel
{
    private class RandomObjectView : MonsterView
    {
        /// <summary>
        /// Counts elapsed fixed-step equivalents since the view was made. It drives the fudgesicle
        /// animation and the orb pulse, and GetLightRange reads it too.
        /// </summary>
        public float frame = 0;

        /// <summary>
        /// Second sprite object drawn over the main one. It is created only for flag and orb types
        /// and stays null for every other type.
        /// </summary>
        private Component shinePrefab;
        private SpriteRenderer shineRenderer;

        public RandomObjectView(RandomObjectModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            RandomObjectModel.ObjectTypes objectType = monsterModel.objectType;
            if ((objectType >= RandomObjectModel.ObjectTypes.FlagAustralia && objectType <= RandomObjectModel.ObjectTypes.FlagWhite) ||
                (objectType >= RandomObjectModel.ObjectTypes.FullOrb && objectType <= RandomObjectModel.ObjectTypes.LowerOrb))
            {
                // A separate instance of the monster prefab, put in the main sprite's sorting
                // layer one order higher, so the shine draws on top of it.
                shinePrefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
                shineRenderer = shinePrefab.GetComponent<SpriteRenderer>();
                shineRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
                shineRenderer.sortingOrder = spriteRenderer.sortingOrder + 1;
                ++maxMonsterId;
            }
            if (objectType == RandomObjectModel.ObjectTypes.Blue32Crane)
            {
                // Puts the crane in the BackgroundDecorations sorting layer instead of the layer
                // the base view chose.
                spriteRenderer.sortingLayerName = "BackgroundDecorations";
            }
        }

        public override void Update()
        {
            // frame advances by elapsed time in fixed-step units; for example, 1/60 s frames with
            // a 1/50 s fixed step add 0.833 each.
            float frameFactor = Time.deltaTime / Time.fixedDeltaTime;
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
            RandomObjectModel.ObjectTypes objectType = ((RandomObjectModel)monsterModel).objectType;
            frame += frameFactor;
            string overlaySpriteName = null;
            string particleType = null;
            // Sets this frame's sprite. Flag types also set an overlay name and a particle type,
            // and fabric bolts set a particle type; both are passed to UpdateShadingAndLighting at
            // the end.
            switch (objectType)
            {
                case ObjectTypes.RedFabricBolt:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[0];
                    particleType = "FabricBolt";
                    break;
                case ObjectTypes.YellowFabricBolt:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[1];
                    particleType = "FabricBolt";
                    break;
                case ObjectTypes.GreenFabricBolt:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[2];
                    particleType = "FabricBolt";
                    break;
                case ObjectTypes.BlueFabricBolt:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[3];
                    particleType = "FabricBolt";
                    break;
                case ObjectTypes.StrawberryShortcake:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[4];
                    break;
                case ObjectTypes.KeyLimePie:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[5];
                    break;
                case ObjectTypes.ColaFloat:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[6];
                    break;
                case ObjectTypes.FlagAustralia:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[7];
                    overlaySpriteName = "Flag";
                    particleType = "Flag";
                    break;
                case ObjectTypes.FlagBlue:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[8];
                    overlaySpriteName = "Flag";
                    particleType = "Flag";
                    // Some flags are mirrored. flipX is set on every frame for these, while the
                    // other types keep whatever flip they already had.
                    spriteRenderer.flipX = true;
                    break;
                case ObjectTypes.FlagChile:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[9];
                    overlaySpriteName = "Flag";
                    particleType = "Flag";
                    break;
                case ObjectTypes.FlagGreen:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[10];
                    overlaySpriteName = "Flag";
                    particleType = "Flag";
                    spriteRenderer.flipX = true;
                    break;
                case ObjectTypes.FlagJapan:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[11];
                    overlaySpriteName = "Flag";
                    particleType = "Flag";
                    spriteRenderer.flipX = true;
                    break;
                case ObjectTypes.FlagMalaysia:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[12];
                    overlaySpriteName = "Flag";
                    particleType = "Flag";
                    break;
                case ObjectTypes.FlagMexico:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[13];
                    overlaySpriteName = "Flag";
                    particleType = "Flag";
                    break;
                case ObjectTypes.FlagRed:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[14];
                    overlaySpriteName = "Flag";
                    particleType = "Flag";
                    break;
                case ObjectTypes.FlagRomania:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[15];
                    overlaySpriteName = "Flag";
                    particleType = "Flag";
                    spriteRenderer.flipX = true;
                    break;
                case ObjectTypes.FlagRussia:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[16];
                    overlaySpriteName = "Flag";
                    particleType = "Flag";
                    spriteRenderer.flipX = true;
                    break;
                case ObjectTypes.FlagUSA:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[17];
                    overlaySpriteName = "Flag";
                    particleType = "Flag";
                    break;
                case ObjectTypes.FlagWhite:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[18];
                    overlaySpriteName = "Flag";
                    particleType = "Flag";
                    break;
                case ObjectTypes.EncyclopediaFat:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[19];
                    break;
                case ObjectTypes.EncyclopediaMedium:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[20];
                    break;
                case ObjectTypes.EncyclopediaSingle:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[21];
                    break;
                case ObjectTypes.EncyclopediaThin:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[22];
                    break;
                case ObjectTypes.GuillermoPart1:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[43];
                    break;
                case ObjectTypes.GuillermoPart2:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[44];
                    break;
                case ObjectTypes.GuillermoPart3:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[45];
                    break;
                case ObjectTypes.GuillermoPart4:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.kids[46];
                    break;
                case ObjectTypes.SenseiHat:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscParticles[64];
                    break;
                case ObjectTypes.Masabarune:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[28];
                    break;
                case ObjectTypes.JapanDoor:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[29];
                    break;
                case ObjectTypes.CheckeredFlag:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[30];
                    break;
                case ObjectTypes.Blue32Crane:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[31];
                    break;
                case ObjectTypes.Chair:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[24];
                    break;
                case ObjectTypes.LowerOrb:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[38];
                    break;
                case ObjectTypes.UpperOrb:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[40];
                    break;
                case ObjectTypes.FullOrb:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[36];
                    break;
                case ObjectTypes.MasterBarune:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[43];
                    break;
                case ObjectTypes.PenguinFudgesicle:
                    // A 16-frame loop of three images, with one image reused: frames 0-4 and 8-12
                    // show the first, 4-8 the second and 12-16 the third. For example, frame 29.5
                    // gives 29.5 % 16 = 13.5, the third image.
                    if (frame % 16 < 4)
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.penguin[52];
                    else if (frame % 16 < 8)
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.penguin[53];
                    else if (frame % 16 < 12)
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.penguin[52];
                    else
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.penguin[54];
                    // Turns the fudgesicle to face chris: the sprite is flipped when chris is to
                    // its right.
                    spriteRenderer.flipX = monsterModel.level.chris.position.x > monsterModel.position.x;
                    Quaternion localRotation = spriteRenderer.transform.localRotation;
                    // Applies the tilt chosen at construction, between -5 and 5 degrees around z.
                    localRotation.eulerAngles = new Vector3(0f, 0f, ((RandomObjectModel)monsterModel).fudgesicleAngle);
                    spriteRenderer.transform.localRotation = localRotation;
                    break;
                case ObjectTypes.EarthCake:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[50];
                    break;
                case ObjectTypes.SlotMachine:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[51];
                    break;
                case ObjectTypes.BalloonPatchKit:
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[52];
                    break;
                case ObjectTypes.Sign:
                    // signCount 0 to 8 each map to their own sprite; any other value, including
                    // the 9 set by PlayAnimation, uses the default sprite.
                    switch (((RandomObjectModel)monsterModel).signCount)
                    {
                        case 0:
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[53];
                            break;
                        case 1:
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[54];
                            break;
                        case 2:
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[55];
                            break;
                        case 3:
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[56];
                            break;
                        case 4:
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[57];
                            break;
                        case 5:
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[58];
                            break;
                        case 6:
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[59];
                            break;
                        case 7:
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[60];
                            break;
                        case 8:
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[61];
                            break;
                        default:
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[62];
                            break;
                    }
                    break;
            }
            Color spriteColor = this.spriteRenderer.color;
            // Fade sets opacity to half. Alpha is written on every frame, so Unfade restores full
            // opacity on the next Update.
            if (((RandomObjectModel)this.monsterModel).faded)
            {
                spriteColor.a = 0.5f;
            }
            else
            {
                spriteColor.a = 1f;
            }
            this.spriteRenderer.color = spriteColor;

            if ((objectType >= RandomObjectModel.ObjectTypes.FlagAustralia && objectType <= RandomObjectModel.ObjectTypes.FlagWhite))
            {
                // All flags share one shine sprite, which follows the main sprite's position,
                // scale and flip.
                shineRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[23];
                shinePrefab.transform.position = monsterPrefab.transform.position;
                shinePrefab.transform.localScale = monsterPrefab.transform.localScale;
                shineRenderer.flipX = spriteRenderer.flipX;
            }

            if (objectType >= RandomObjectModel.ObjectTypes.FullOrb && objectType <= RandomObjectModel.ObjectTypes.LowerOrb)
            {
                switch (objectType)
                {
                    case ObjectTypes.FullOrb:
                        shineRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[37];
                        break;
                    case ObjectTypes.LowerOrb:
                        shineRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[39];
                        break;
                    case ObjectTypes.UpperOrb:
                        shineRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[41];
                        break;
                }
                shinePrefab.transform.position = monsterPrefab.transform.position;
                shinePrefab.transform.localScale = monsterPrefab.transform.localScale;
                shineRenderer.flipX = spriteRenderer.flipX;
                // Triangle wave over 60 frames: alpha rises from 0 to 1 over frames 0-30 and falls
                // back over 30-60. For example, frame 75 gives 75 % 60 = 15 and alpha 0.5, and
                // frame 100 gives 40 and alpha 1 - 10/30 ≈ 0.67.
                float alpha = 0f;
                if (frame % 60 < 30)
                    alpha = (frame % 60) / 30;
                else
                    alpha = 1 - ((frame % 60) - 30) / 30;
                shineRenderer.color = new Color(1f, 1f, 1f, alpha);
            }

            // Portal state overrides the orb sprite chosen in the switch and hides the shine.
            // shineRenderer exists here because only orb types reach these branches. Nothing in
            // this class clears isPortal, so the shine stays hidden from then on.
            if (((RandomObjectModel)monsterModel).isPortal && objectType == RandomObjectModel.ObjectTypes.LowerOrb)
            {
                shineRenderer.enabled = false;
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[42];
            }
            else if (((RandomObjectModel)monsterModel).isPortal && objectType == RandomObjectModel.ObjectTypes.UpperOrb)
            {
                shineRenderer.enabled = false;
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[44];
            }
            else if (((RandomObjectModel)monsterModel).isPortal && objectType == RandomObjectModel.ObjectTypes.FullOrb)
            {
                shineRenderer.enabled = false;
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[45];
            }

            // Orbs and MasterBarune skip the shared shading and lighting update. Every other type
            // passes the overlay and particle names chosen in the switch.
            if (!(objectType >= RandomObjectModel.ObjectTypes.FullOrb && objectType <= RandomObjectModel.ObjectTypes.LowerOrb) &&
                objectType != RandomObjectModel.ObjectTypes.MasterBarune)
            {
                UpdateShadingAndLighting(overlaySpriteName, particleType);
            }
        }

        /// <summary>
        /// The shine object is created by this view, so it is destroyed here after the base
        /// cleanup; types without a shine skip this step.
        /// </summary>
        public override void Undraw()
        {
            base.Undraw();
            if (shinePrefab != null)
                UnityEngine.Object.Destroy(shinePrefab.gameObject);
        }
    }

    /// <summary>
    /// Member order matters. The constructor, Move, the view and the lighting code test contiguous
    /// ranges (FlagAustralia..FlagWhite, FlagAustralia..EncyclopediaFat,
    /// GuillermoPart1..GuillermoPart4, FullOrb..LowerOrb), so inserting or moving a member changes
    /// which types fall in them.
    /// </summary>
    public enum ObjectTypes
    {
        RedFabricBolt,
        YellowFabricBolt,
        GreenFabricBolt,
        BlueFabricBolt,
        StrawberryShortcake,
        KeyLimePie,
        ColaFloat,
        FlagAustralia,
        FlagBlue,
        FlagChile,
        FlagGreen,
        FlagJapan,
        FlagMalaysia,
        FlagMexico,
        FlagRed,
        FlagRomania,
        FlagRussia,
        FlagUSA,
        FlagWhite,
        EncyclopediaSingle,
        EncyclopediaThin,
        EncyclopediaMedium,
        EncyclopediaFat,
        GuillermoPart1,
        GuillermoPart2,
        GuillermoPart3,
        GuillermoPart4,
        SenseiHat,
        Masabarune,
        JapanDoor,
        CheckeredFlag,
        Blue32Crane,
        Chair,
        FullOrb,
        UpperOrb,
        LowerOrb,
        MasterBarune,
        PenguinFudgesicle,
        EarthCake,
        SlotMachine,
        BalloonPatchKit,
        Sign
    }

    public const float OBJECT_WIDTH = 1f;

    public const float OBJECT_HEIGHT = 1f;

    public RandomObjectModel.ObjectTypes objectType;

    public bool faded;

    /// <summary>
    /// Seconds into a 4-second hover cycle, wrapped by subtracting 4.
    /// </summary>
    public float hoverFrame;

    /// <summary>
    /// The vertical offset added to position.y on the latest hovering step.
    /// </summary>
    public float hoverYAdjust;

    public bool isPortal;

    public float fudgesicleAngle;

    /// <summary>
    /// Index of the sprite shown by Sign objects; set through PlayAnimation.
    /// </summary>
    public int signCount;

    public RandomObjectModel(LevelModel level, float startX, float startY, RandomObjectModel.ObjectTypes objectType) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "random_object";
        this.shadowScale = 0.5f;
        this.objectType = objectType;
        // The enum name becomes the tag; for example, FlagJapan gets the tag "FlagJapan".
        this.tag = objectType.ToString();
        // The range covers every flag and all four encyclopedias, which are drawn in front.
        if (objectType >= RandomObjectModel.ObjectTypes.FlagAustralia && objectType <= RandomObjectModel.ObjectTypes.EncyclopediaFat)
        {
            this.infront = true;
        }
        if (objectType == RandomObjectModel.ObjectTypes.CheckeredFlag || objectType == RandomObjectModel.ObjectTypes.Chair)
        {
            this.shadowScale = 0f;
        }
        if (objectType == RandomObjectModel.ObjectTypes.PenguinFudgesicle)
        {
            // A random tilt fixed for the object's lifetime; the view applies it as a z rotation.
            this.fudgesicleAngle = UnityEngine.Random.Range(-5f, 5f);
        }
    }

    public override void Damage(Pow pow)
    {
        // No action needed
    }

    public override void Draw()
    {
        this.view = new RandomObjectModel.RandomObjectView(this, this.position.x, this.position.y);
    }

    public override Rect GetHitbox()
    {
        // A fixed 1 by 1 box centred on position.
        Rect rect = new Rect(this.position.x - 0.5f, this.position.y - 0.5f, 1f, 1f);
        return rect;
    }

    public override void Move(bool blockControls)
    {
        if (objectType == ObjectTypes.CheckeredFlag ||
            (objectType >= ObjectTypes.FullOrb && objectType <= ObjectTypes.LowerOrb) ||
            objectType == ObjectTypes.MasterBarune || objectType == ObjectTypes.BalloonPatchKit)
        {
            // Hover uses real seconds rather than the frame factor, so the length of its cycle
            // does not depend on the fixed step.
            hoverFrame += Time.deltaTime;
            if (hoverFrame > 4f)
            {
                hoverFrame -= 4f;
            }
            // Adds a sine offset on each step rather than setting a position, so y drifts up in
            // the first half of the cycle and down in the second. At hoverFrame 1 the step adds
            // sin(pi/2)/312 ≈ 0.0032, and at hoverFrame 3 it subtracts the same amount.
            hoverYAdjust = Mathf.Sin((hoverFrame / 2f) * Mathf.PI) / 312f;
            position.y += hoverYAdjust;
        }
        if ((objectType == RandomObjectModel.ObjectTypes.CheckeredFlag && this.faded) ||
            (this.objectType >= RandomObjectModel.ObjectTypes.GuillermoPart1 && this.objectType <= RandomObjectModel.ObjectTypes.GuillermoPart4))
        {
            // Exact float comparison: a sparkle is added only on steps where globalFrame is a
            // whole multiple of 20.
            if (this.level.globalFrame % 20f == 0f)
            {
                this.AddSparkle();
            }
        }
        // Runs for every type, hovering or not.
        this.FixedUpdateMovement();
    }

    private void AddSparkle()
    {
        // Checkered flags sparkle around the sprite's rendered bounds, which needs the view to
        // exist; other types use a point 0.4 above position.
        Vector2 sparkleCenter = this.view.spriteRenderer.bounds.center;
        if (objectType != RandomObjectModel.ObjectTypes.CheckeredFlag)
        {
            sparkleCenter = (Vector2)this.position + new Vector2(0f, 0.4f);
        }
        // The sparkle lands anywhere in a 0.8 by 0.8 square around that centre.
        Vector2 sparklePosition = new Vector2(UnityEngine.Random.Range(sparkleCenter.x - 0.4f, sparkleCenter.x + 0.4f), UnityEngine.Random.Range(sparkleCenter.y - 0.4f, sparkleCenter.y + 0.4f));
        string particleType = "Sparkle";
        ParticleModel particleModel = new ParticleModel(particleType, this.level, sparklePosition.x, sparklePosition.y);
        particleModel.checkCollisions = false;
        particleModel.velocity.x = 0f;
        // Sparkles rise at a steady 4 with no acceleration, ignore collisions and vanish after a
        // lifetime of 10 without fading.
        particleModel.velocity.y = 4f;
        particleModel.ay = 0f;
        particleModel.timeToLive = 10f;
        particleModel.fadeOut = false;
        this.level.AddParticle(particleModel);
    }

    public override void OnDamageChris()
    {
        // No action needed
    }

    public override bool CanHurtChris()
    {
        // These objects never harm chris on contact.
        return false;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override void PlayAnimation(string animationName)
    {
        // Unknown names are ignored. Fade and Unfade toggle the half-transparent look, Portal
        // switches orbs to their portal sprite, and the digit names set the sign sprite index.
        if (animationName == "Fade")
        {
            this.faded = true;
        }
        else if (animationName == "Unfade")
        {
            this.faded = false;
        }
        else if (animationName == "Portal")
        {
            this.isPortal = true;
        }
        else if (animationName == "0")
        {
            this.signCount = 0;
        }
        else if (animationName == "1")
        {
            this.signCount = 1;
        }
        else if (animationName == "2")
        {
            this.signCount = 2;
        }
        else if (animationName == "3")
        {
            this.signCount = 3;
        }
        else if (animationName == "4")
        {
            this.signCount = 4;
        }
        else if (animationName == "5")
        {
            this.signCount = 5;
        }
        else if (animationName == "6")
        {
            this.signCount = 6;
        }
        else if (animationName == "7")
        {
            this.signCount = 7;
        }
        else if (animationName == "8")
        {
            this.signCount = 8;
        }
        else if (animationName == "9")
        {
            this.signCount = 9;
        }
    }

    /// <summary>
    /// Does nothing, so unlike the drops in this set, these objects stay in the level when
    /// deactivated.
    /// </summary>
    public override void Deactivate()
    {
        // No action needed
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.BOUNCY;
    }

    public override bool BlocksSpells()
    {
        return false;
    }

    /// <summary>
    /// Orbs pulse their light range between 4 and 8, using the same triangle wave as the shine
    /// alpha; for example, view frame 30 gives alpha 1 and range 8. Other types return 0. The cast
    /// expects this.view to be the RandomObjectView that Draw creates.
    /// </summary>
    public override float GetLightRange()
    {
        if (objectType >= RandomObjectModel.ObjectTypes.FullOrb && objectType <= RandomObjectModel.ObjectTypes.LowerOrb)
        {
            float alpha = 0f;
            RandomObjectModel.RandomObjectView objectView = (RandomObjectModel.RandomObjectView)this.view;
            if (objectView.frame % 60 < 30)
                alpha = (objectView.frame % 60) / 30;
            else
                alpha = 1 - ((objectView.frame % 60) - 30) / 30;
            return 4f + 4f * alpha;
        }
        return 0f;
    }

    public override Color GetLightColor()
    {
        // Non-orb types return black, alongside their zero light range; orbs parse a fixed HTML
        // colour string into color.
        Color color = Color.black;
        if (objectType >= RandomObjectModel.ObjectTypes.FullOrb && objectType <= ObjectTypes.LowerOrb)
            ColorUtility.TryParseHtmlString("#572a61FF", out color);
        return color;
    }
}
