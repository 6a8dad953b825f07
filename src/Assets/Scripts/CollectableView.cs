/*
 * Spawns a collectable's scene object from the game master's prefab at a given point and picks its
 * pickup sound from the model's type string. Each Update animates the sprite and a vertical bob
 * until the model reports it collected. Both animation counters start at random offsets, so items
 * don't move in step.
 */
using UnityEngine;

public class CollectableView{
	public Component collectablePrefab;
	public CollectableModel collectableModel;
	public SpriteRenderer spriteRenderer;
	public AudioSource audioSource;
	float frame = 0f;
	float floatFrame = 0f;
	/// <summary>
	/// Base height for the bob; each frame sets y to startY plus the offset instead of adding to
	/// the current y, so the bob cannot drift.
	/// </summary>
	public float startY = 0f;

	public CollectableView (CollectableModel collectableModel, float startX, float startY) {
		this.collectableModel = collectableModel;
		this.startY = startY;
        GameMaster gameMaster = collectableModel.gm;
		collectablePrefab = GameObject.Instantiate(gameMaster.collectablePrefab, new Vector3(startX, startY), Quaternion.identity);
		spriteRenderer = collectablePrefab.GetComponent<SpriteRenderer>();
		spriteRenderer.sortingLayerName = "Actors";
		audioSource = collectablePrefab.GetComponent<AudioSource>();

		if( collectableModel.type == "cookie") {
			audioSource.clip = gameMaster.soundManager.cookieSound;
			// Only cookies get randomized volume and pitch, so repeated pickups sound slightly
			// different.
			audioSource.volume = Random.Range(0.75f, 0.85f);
			audioSource.pitch = Random.Range(0.8f, 1.2f);
		} else if (collectableModel.type == "chocolate shake") {
			audioSource.clip = gameMaster.soundManager.slurpSound;
		} else if (collectableModel.type == "crystal") {
			audioSource.clip = gameMaster.soundManager.magicSound;
		} else if (collectableModel.type == "balloon") {
			audioSource.clip = gameMaster.soundManager.balloonCollectSound;
		}

		frame = (float) Random.Range(0, 20);
		floatFrame = (float) Random.Range(0, 45);

        if(gameMaster.level.reverbOn){
			audioSource.outputAudioMixerGroup = gameMaster.reverbMixerGroup;
        }
	}

	public void Update () {
		if(collectableModel.isCollected()){
			return;
		}

		UpdateAnimation();
	}

	void UpdateAnimation() {
        SpriteManager spriteManager = collectableModel.gm.spriteManager;

		// Counters advance in fixed-step units. For example, with a 0.02 s fixed step at 30 fps,
		// 0.0333/0.02 gives about 1.67 per rendered frame.
		float deltaTimeRate = Time.deltaTime/Time.fixedDeltaTime;

		// Any type not matched below shows the cookie sprite.
		Sprite sprite = spriteManager.cookie[0];
		float floatOffset = 0f;

		frame += deltaTimeRate;
		floatFrame += deltaTimeRate;

		if(collectableModel.type == "chocolate shake" ) {
			if(frame > 128f) {
				frame -= 128f;
			}

			// The shake loops every 128 units. Units 0–19 step through sprites 0–4, four units
			// each, and it rests on sprite 5 for the rest. For example, frame 13.7 gives 13 and
			// sprite 3.
			int roundFrame = ((int)frame) % 128;

			if(roundFrame < 4){
				sprite = spriteManager.chocolateShake[0];
			} else if(roundFrame < 8){
				sprite = spriteManager.chocolateShake[1];
			} else if(roundFrame < 12){
				sprite = spriteManager.chocolateShake[2];
			} else if(roundFrame < 16){
				sprite = spriteManager.chocolateShake[3];
			} else if(roundFrame < 20){
				sprite = spriteManager.chocolateShake[4];
			} else {
				sprite = spriteManager.chocolateShake[5];
			}
		} else if (collectableModel.type == "crystal") {
			if(frame > 100f) {
				frame -= 100f;
			}

			// The crystal flashes through sprites 1–4 during units 0–15 of each 100-unit cycle,
			// then shows sprite 0.
			int roundFrame = ((int)frame) % 100;

			if(roundFrame < 4){
				sprite = spriteManager.magicCrystal[1];
			} else if(roundFrame < 8) {
				sprite = spriteManager.magicCrystal[2];
			} else if(roundFrame < 12) {
				sprite = spriteManager.magicCrystal[3];
			} else if(roundFrame < 16) {
				sprite = spriteManager.magicCrystal[4];
			} else {
				sprite = spriteManager.magicCrystal[0];
			}
		}else if (collectableModel.type == "balloon") {
			sprite = spriteManager.blueBalloon[0];
		} else if (collectableModel.type == "cookie") {
			sprite = spriteManager.cookie[0];
		}

		if(floatFrame > 360f) {
			floatFrame -= 360;
		}

		// Doubling the degrees gives a 180-unit bob period with amplitude 1/16. For example,
		// floatFrame 45 gives sin 90° = 1, so y = startY + 0.0625.
		floatOffset = Mathf.Sin(floatFrame*Mathf.Deg2Rad*2f)/16f;

		if( floatOffset != 0f) {
			Vector3 position = collectablePrefab.transform.position;
			position.y = startY + floatOffset;
			collectablePrefab.transform.position = position;
		}

		spriteRenderer.sprite = sprite;

        // The material's shader inputs are set every frame. The lighting tint follows the current
        // position, while the flash and highlight values are held at zero.
        Color lightingTint = collectableModel.gm.level.view.GetLightingTint(collectablePrefab.transform.position, null);
        spriteRenderer.material.SetColor("_AmbientColor", collectableModel.gm.level.chrisAmbientLightColor);
		spriteRenderer.material.SetColor("_LightColor", lightingTint);
		spriteRenderer.material.SetColor("_FlashColor", new Color(0f,0f,0f,0f));
		spriteRenderer.material.SetFloat("_TintHighlights", 0f);
		spriteRenderer.material.SetFloat("_ForceHighlightAlpha", 0f);
	}

}
