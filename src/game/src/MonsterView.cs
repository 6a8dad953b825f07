/*
 * Base for monster visuals: the constructor instantiates the game manager's monster prefab at the
 * start position, names it after the model type, and picks a front or back sorting layer from the
 * model. A shared static counter gives each new monster a higher sorting order, and the prefab's
 * first three audio sources are routed to reverb when the level asks for it. Subclasses implement
 * Update and can call UpdateShadingAndLighting with the view's tint and highlight fields. Undraw
 * destroys the instance.
 */
using UnityEngine;
using UnityEngine.Audio;

public abstract class MonsterView
{
    public Component monsterPrefab;
    public SpriteRenderer spriteRenderer;
    public MonsterModel monsterModel;

    public AudioSource audioSource;
    public AudioSource audioSource2;
    public AudioSource audioSource3;

    public bool tintHighlights = true;
    public Color forceTint = Color.black;
    public float forceHighlightAlpha = 0;
    public bool showShading = true;
    public bool showHighlights = true;
    
    /// <summary>
    /// Shared by all views and starting at 1: each constructor takes the current value as its
    /// sorting order, then increments it, so later monsters draw over earlier ones in the same
    /// layer.
    /// </summary>
    public static int maxMonsterId = 1;

    public MonsterView (MonsterModel monsterModel, float startX, float startY)
    {
        this.monsterModel = monsterModel;
        var gm = monsterModel.level.gm;
        
        this.monsterPrefab = MonoBehaviour.Instantiate (gm.monsterPrefab, new Vector3 (startX, startY), Quaternion.identity);
        monsterPrefab.name = monsterModel.type;
        
        // choose sorting layer
        
        string sortingLayerName = "Monsters";
        if (monsterModel.IsInFront()) {
            sortingLayerName = "Monsters Front";
        }
        
        spriteRenderer = monsterPrefab.GetComponent<SpriteRenderer>();
        spriteRenderer.sortingLayerName = sortingLayerName;
        spriteRenderer.sortingOrder = maxMonsterId;
        maxMonsterId++;
        
        // The prefab needs at least three AudioSource components, or the indexing throws;
        // GetComponents order decides which source is which.
        audioSource = monsterPrefab.GetComponents<AudioSource>()[0];
        audioSource2 = monsterPrefab.GetComponents<AudioSource>()[1];
        audioSource3 = monsterPrefab.GetComponents<AudioSource>()[2];
        
        // Reverb is read from the game manager's level, not from monsterModel.level.
        if (gm.level.reverbOn) {
            audioSource.outputAudioMixerGroup = gm.reverbMixerGroup;
            audioSource2.outputAudioMixerGroup = gm.reverbMixerGroup;
            audioSource3.outputAudioMixerGroup = gm.reverbMixerGroup;
        }
    }

    public virtual void Undraw ()
    {
        // Destroys the whole GameObject; this view's fields still reference it afterwards.
        MonoBehaviour.Destroy (this.monsterPrefab.gameObject);
    }

    public abstract void Update ();

    protected void UpdateShadingAndLighting (string highlightSpriteName = null, string shadingSpriteName = null, bool lockRotation = false, bool ignoreLevelLighting = false, float forceLightingMultiplier = 1)
    {
        Util.UpdateShadingAndLighting (
            monsterModel.level, monsterModel,
            monsterPrefab, spriteRenderer,
            forceTint, tintHighlights, forceHighlightAlpha, showHighlights, highlightSpriteName,
            showShading, shadingSpriteName,
            lockRotation, ignoreLevelLighting, null, null, forceLightingMultiplier);
    }
}
