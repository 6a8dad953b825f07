/*
 * Draws two blob shadows under a target sprite, one probed below each side of it, and keeps them
 * on the ground beneath it. The owner constructs the view, calls Draw once to create the decals,
 * then calls Update every frame, and Undraw destroys them. Each Update walks down from the
 * target's feet in half-unit steps until the tile grid reports an obstacle, then places, shrinks
 * and hides each shadow from where that search stopped. If the target has been destroyed, Update
 * hands this view back to the level view's UndrawShadow instead of drawing.
 */
using UnityEngine;

public class ShadowView
{
    public Component leftFootShadowView;
    public SpriteRenderer leftFootShadowViewRenderer;
    public Component rightFootShadowView;
    public SpriteRenderer rightFootShadowViewRenderer;

    GameMaster gm;
    LevelView levelView;
    LevelModel levelModel;
    SpriteRenderer targetRenderer;

    public Component target;
    public MonsterModel monsterTarget;
    /// <summary>
    /// Horizontal stretch multiplied into both shadows' x scale; Update refreshes it from a monster
    /// target or from Chris's view, and otherwise keeps the value given to the constructor.
    /// </summary>
    public float xScale;
    
	public ShadowView(LevelView levelView, LevelModel levelModel, Component target, float xScale, MonsterModel monsterTarget)
    {
        this.levelView = levelView;
        this.levelModel = levelModel;
        this.gm = levelModel.gm;
        this.target = target;
        this.monsterTarget = monsterTarget;
        // Cached once; its enabled flag and bounds decide each frame whether the shadows may show.
        targetRenderer = target.GetComponent<SpriteRenderer>();
        this.xScale = xScale;
	}

    public void Draw()
    {
        // Both decals start at the origin; the first Update moves and sizes them, so Draw must be
        // called before Update.
        leftFootShadowView = levelView.DrawDecal(0, 0, false, gm.spriteManager.shadow[0], "Shadow", 1, 1.0f, false, false, 0, 1, 1);
        leftFootShadowViewRenderer = leftFootShadowView.GetComponent<SpriteRenderer>();
        leftFootShadowViewRenderer.material = gm.spriteManager.materials.masked;

        rightFootShadowView = levelView.DrawDecal(0, 0, false, gm.spriteManager.shadow[0], "Shadow", 1, 1.0f, false, false, 0, 1, 1);
        rightFootShadowViewRenderer = rightFootShadowView.GetComponent<SpriteRenderer>();
        rightFootShadowViewRenderer.material = gm.spriteManager.materials.masked;
    }

	public void Undraw()
    {
        GameObject.Destroy(leftFootShadowView.gameObject);
        GameObject.Destroy(rightFootShadowView.gameObject);
    }

	public void Update()
    {
        // UnityEngine.Object overloads ==, so a destroyed target also counts as null here, and the
        // method returns before anything reads the target.
        if (target == null)
        {
            levelView.UndrawShadow(this);
            return;
        }

        if (monsterTarget != null)
        {
            xScale = monsterTarget.shadowScale;
        } else
        {
            if (target == levelModel.chris.chrisView.chrisPrefab)
            {
                xScale = levelModel.chris.chrisView.GetShadowScale();
            }
        }

        // Centre of the target's sprite bounds; a shadow placed higher than this is hidden below.
        float targetY = targetRenderer.bounds.center.y;
        float leftTestY;

        // left foot
        {
            bool found = false;
            // The probe starts 0.2 under the target's position and steps down 0.5 per miss: from y
            // 3.0 it tests 2.8, 2.3, 1.8 and so on.
            float footY = target.transform.position.y - 0.2f;
            float testY = footY;
            // Stops at the first obstacle, or once testY has reached -tileRows, which means no
            // ground was found and the shadow is hidden further down.
            while (!found && testY > -levelModel.tiles.tileRows)
            {
                found = levelModel.tiles.getObstacle(target.transform.position.x - 0.425f, testY, false, true, true);
                if (!found)
                    testY -= 0.5f;
            }
            leftTestY = testY;
            // Shrinks by a factor of 0.8 per unit of drop: footY 2.8 with a hit at 1.8 gives
            // (int)1.8 = 1 and 0.22 * 0.8^1.8, about 0.147.
            float scale = 0.22f * Mathf.Pow(0.8f, Mathf.Abs((int)testY - footY));
            Vector3 shadowPos = leftFootShadowView.transform.position;
            // Both shadows are placed at the target's own x; only the probe x differs (0.425 left
            // or right), so the two shadows can differ only in height.
            shadowPos.x = target.transform.position.x;
            // The cast truncates toward zero, so a hit at 1.8 gives y 1.15, while a hit at -1.3
            // gives -1 and lands above the hit.
            shadowPos.y = (int)testY + 0.2f - 0.05f;

            bool shortPlatform = levelModel.tiles.getShortPlatform(target.transform.position.x - 0.425f, testY);
            if (shortPlatform) shadowPos.y -= levelModel.tiles.shortPlatformHeight;
            leftFootShadowView.transform.position = shadowPos;
            Vector3 shadowScale = leftFootShadowView.transform.localScale;
            shadowScale.x = scale * xScale;
            shadowScale.y = scale;
            leftFootShadowView.transform.localScale = shadowScale;
            // Re-enabled on every call, then each of the checks below may switch it off again.
            leftFootShadowViewRenderer.enabled = true;

            // if the target is not visible, then the shadow should not be visible
            if (!targetRenderer.enabled)
                leftFootShadowViewRenderer.enabled = false;

            // if the target is above the shadow, then the shadow should not be visible
            if (targetY < leftFootShadowView.transform.position.y)
                leftFootShadowViewRenderer.enabled = false;

            // if the shadow is barely rendering, disable it
            if (testY <= -levelModel.tiles.tileRows)
                leftFootShadowViewRenderer.enabled = false;
        }

        // right foot
        {
            bool found = false;
            float footY = target.transform.position.y - 0.2f;
            float testY = footY;
            while (!found && testY > -levelModel.tiles.tileRows)
            {
                found = levelModel.tiles.getObstacle(target.transform.position.x + 0.425f, testY, false, true, true);
                if (!found)
                    testY -= 0.5f;
            }

            // The shadows share an x, so an equal probe height would draw the right one exactly
            // over the left.
            if (testY == leftTestY) // same height, no need to draw a second shadow
            {
                rightFootShadowViewRenderer.enabled = false;
            } else
            {
                rightFootShadowViewRenderer.enabled = true;

                // if the target is not visible, then the shadow should not be visible
                if (!targetRenderer.enabled)
                    rightFootShadowViewRenderer.enabled = false;

                float scale = 0.22f * Mathf.Pow(0.8f, Mathf.Abs((int)testY - footY));
                Vector3 shadowPos = rightFootShadowView.transform.position;
                shadowPos.x = target.transform.position.x;
                shadowPos.y = (int)testY + 0.2f - 0.05f;
                bool shortPlatform = levelModel.tiles.getShortPlatform(target.transform.position.x + 0.425f, testY);
                if (shortPlatform) shadowPos.y -= levelModel.tiles.shortPlatformHeight;
                rightFootShadowView.transform.position = shadowPos;
                Vector3 shadowScale = rightFootShadowView.transform.localScale;
                shadowScale.x = scale * xScale;
                shadowScale.y = scale;
                rightFootShadowView.transform.localScale = shadowScale;

                // if the shadow is barely rendering, disable it
                if (testY <= -levelModel.tiles.tileRows)
                    rightFootShadowViewRenderer.enabled = false;
            }

            // if the target is above the shadow, then the shadow should not be visible
            if (targetY < rightFootShadowView.transform.position.y)
                rightFootShadowViewRenderer.enabled = false;
        }
    }
}
