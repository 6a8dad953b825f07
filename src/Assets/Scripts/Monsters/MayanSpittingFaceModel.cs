/*
 * A trap face that spits a BlowDartModel with velocity (0, 12) every 90 ticks, or every 60 in mean
 * mode. SpitTimer counts down, and on reaching zero it reloads, plays the dart sound and spawns
 * the dart. For six ticks after each spit the face glows with a light that shrinks from range 6 to
 * 0 and switches to a different sprite; the light methods and the view all test the same SpitTimer
 * window. Deactivate also removes the face from the level once it is dead.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class MayanSpittingFaceModel : MonsterModel
{
    public const float FACE_WIDTH = 1;
    public const float FACE_HEIGHT = 0.4f;
    /// <summary>
    /// Starts at zero, so the first dart flies on the first Move.
    /// </summary>
    public float SpitTimer;

    public MayanSpittingFaceModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        dead = false;
        type = "mayan_spitting_face";
        shadowScale = 0;
        isTrap = true;
    }

    public override void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        view = new MayanSpittingFaceView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        Rect rect = new Rect(position.x - FACE_WIDTH *0.5f, position.y, FACE_WIDTH, FACE_HEIGHT);
        return rect;
    }

    private float GetSpitFrameCount()
    {
        // With no game data loaded the normal 90-tick interval is used.
        if (level.gm.gameData != null && level.gm.gameData.IsMeanMode())
            return 60;
        return 90;
    }

    public override void Move(bool blockControls)
    {
        float timeFactor = Time.deltaTime / Time.fixedDeltaTime;

        SpitTimer -= timeFactor;
        if (SpitTimer <= 0)
        {
            // Reloading with the full count drops any overshoot below zero.
            SpitTimer = GetSpitFrameCount();

            SoundManager.PlaySound(level.gm.soundManager.blowDartSound, view.audioSource, 0.65f, 0.75f, 0.9f, 1.1f, true, position);

            BlowDartModel blowDartModel = new BlowDartModel(level, position.x, position.y);
            blowDartModel.velocity = new Vector2(0, 12);
            level.AddMonster(blowDartModel);
        }
    }

    public override void OnDamageChris()
    {
    }

    public override void PlayAnimation(string animationName)
    {
    }

    /// <summary>
    /// The face is removed only if it is dead after the base deactivation runs.
    /// </summary>
    public override void Deactivate()
    {
        base.Deactivate();
        if (dead)
            level.RemoveMonster(this);
    }

    public override Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.SHARP;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override bool CanHurtChris()
    {
        return false;
    }

    public override float GetLightRange()
    {
        // Glow fades over six ticks after a spit, e.g. with 90 ticks a timer of 90 gives range 6
        // and 87 gives 3. From 84 down it is 0.
        if (SpitTimer > GetSpitFrameCount() - 6)
            return 6 - (GetSpitFrameCount() - SpitTimer);
        return 0;
    }

    public override Color GetLightColor()
    {
        // The colour uses the same six-tick window as the range. Black is returned outside it.
        if (SpitTimer > GetSpitFrameCount() - 6)
        {
            Color color;
            ColorUtility.TryParseHtmlString("#3b1100FF", out color);
            return color;
        }

        return Color.black;
    }

    class MayanSpittingFaceView : MonsterView
    {
        MayanSpittingFaceModel mayanSpittingFaceModel;

        public MayanSpittingFaceView(MayanSpittingFaceModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            mayanSpittingFaceModel = monsterModel;
        }

        public override void Update()
        {
            // The spitting sprite templeTraps[9] shows during the six-tick glow, and
            // templeTraps[8] shows otherwise.
            if (mayanSpittingFaceModel.SpitTimer > mayanSpittingFaceModel.GetSpitFrameCount() - 6)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.templeTraps[9];
            else
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.templeTraps[8];

            UpdateShadingAndLighting();
        }
    }
}
