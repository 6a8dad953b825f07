/*
 * Holds the world map's floating marker together with a link back to its map.
 */
using UnityEngine;

public class WorldMapChrisModel : MovingModel {

	public WorldMapModel worldMap;

	public WorldMapChrisModel (WorldMapModel worldMap, float startX, float startY) : base (startX, startY) {
		this.worldMap = worldMap;
	}
}
