using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelSpriteManager : MonoBehaviour {	
	// Set these in the Editor.
	public Sprite[] sprites;

	// Set these in code.
	public Dictionary<String, Sprite> spritesByName = new Dictionary<String, Sprite> ();

	public void BuildSpritesByNameDictionary () {
		spritesByName.Clear ();
		for (int i = 0; i < sprites.Length; i++) {
			// Dictionary.Add throws on a duplicate key, so every sprite name must be unique.
			spritesByName.Add (sprites [i].name, sprites [i]);
		}
	}
}
