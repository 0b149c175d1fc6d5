/*
 * Wraps a scene object as a tile with a shadow, linked tiles and a path, and can set its z
 * position alone.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tile {
	public enum TileType {
		Normal,
	}

	public GameObject tileObject;
	public GameObject shadow;
	public List<Tile> connection = new List<Tile>();
	public Path path;

	public Tile(GameObject tileObject) {
		this.tileObject = tileObject;
	}

	public void setPositionZ(float z) {
		Vector3 position = tileObject.transform.position;
		position.z = z;
		tileObject.transform.position = position;
	}

	/// <summary>
	/// A plain null test, because Tile is not a Unity object.
	/// </summary>
	public static implicit operator bool(Tile tile) {
		return (object)tile != null;
	}
}
