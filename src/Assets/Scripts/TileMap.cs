/*
 * Builds a grid of tiles row by row, starting from the top. setSize allocates the arrays, then
 * each appendTiles call fills the next count cells in index order with an instance of the prefab,
 * placed at the cell's world position plus a per-name offset and given a z chosen by layer.
 * Bird-tagged prefabs are not instantiated but recorded as spawn definitions. simplify then strips
 * colliders from fully surrounded tiles and copies bird positions into an array, and the getTile
 * overloads map world points, cells or indices back to the stored Tile.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileMap : MonoBehaviour
{
	public int width;
	public int height;
	
	public float tileWidth = 0.16f;
	public float tileHeight = 0.16f;
	
	public Vector2 exitPosition;
	public Vector2 entrancePosition;
	private int currentTileIndex; //index of current tile to write
	private Tile[] tileList; //list of the tiles written
	private GameObject[] tileObjectList; //game objects of the tiles written

	public List<BirdController.BirdDef> birds = new List<BirdController.BirdDef>();
	public Vector3[] birdsPosition;
	
	public int difficulty;

	public float zOffset;
	
	//called before writing tiles
	public void setSize(int width,int height)
	{
		this.width = width;
		this.height = height;
		// Each array gets one slot beyond width*height; currentTileIndex is left as it is here.
		tileList = new Tile[width * height + 1];
		tileObjectList = new GameObject[width * height + 1];
	}
	
	//writes a tile in the next free position
	public void appendTiles(GameObject tile,int count)
	{
		this.appendTiles(tile, count, 0);
	}
	
	public void appendTiles(GameObject tile, int count, int rotation)
	{
		Tile.TileType type = Tile.TileType.Normal;

		for (int i = 0; i < count; i++) {
			
			// A null prefab leaves an empty cell but still uses an index, so gaps keep later tiles
			// aligned to the grid.
			if(tile == null) {
				tileList[currentTileIndex] = null;
				tileObjectList[currentTileIndex] = null;
			} else {
				// For bird cells only the object slot is cleared; the Tile slot is not written.
				tileObjectList[currentTileIndex] = null;
				
				if(tile.tag == "Bird") {
					Vector2 offset = Vector3.zero;
					
					if(tile.name == "bird_slope_left") offset += new Vector2(-0.04f,-0.1f);
					if(tile.name == "bird_slope_right") offset += new Vector2(0.04f,-0.1f);
					
					// Birds take the cell's position, shifted down and sideways for the two slope
					// variants.
					birds.Add(new BirdController.BirdDef() { position = getCurrentTilePosition() + offset });
				}
				else {
					GameObject newTile = Instantiate(tile) as GameObject;
					newTile.transform.Rotate(new Vector3(0,0,rotation));

					Vector3 pos = getCurrentTilePosition() + getOffsetForTile(tile);
					// z defaults to 1, is overridden for layers 11, 12, 14 and 15, then shifted by
					// zOffset; a layer 12 tile with zOffset 5 ends at z 5.1.
					pos.z = 1;
					
					if(tile.layer == 11) pos.z = 4.0f;
					if(tile.layer == 12) pos.z = 0.1f;
					if(tile.layer == 14) pos.z = 1.95f;
					if(tile.layer == 15) pos.z = 2.00f;

					pos.z += zOffset;

					newTile.transform.position = pos;
					newTile.transform.parent = gameObject.transform;
					
					tileObjectList[currentTileIndex] = newTile;
					tileList[currentTileIndex] = new Tile(newTile);
				}
			}
			
			currentTileIndex++;
		}
	}
	
	public void simplify()
	{
		// Border cells are skipped so that all four neighbour lookups stay inside the grid. A
		// layer 9 tile whose four neighbours are also layer 9 loses its Collider2D, so in a 3x3
		// block only the centre loses it.
		for(int x = 1; x < width-1; x++)
		{
			for(int y = 1; y < height-1;y++)
			{
				GameObject tile = tileObjectList[x + y*width];
				
				if(tile == null || tile.layer != 9) continue;
				
				GameObject left = tileObjectList[x-1 + y*width];
				GameObject right = tileObjectList[x+1 + y*width];
				// Row index grows downward in world space, so y+1 is the cell below.
				GameObject bottom = tileObjectList[x + (y+1)*width];
				GameObject top = tileObjectList[x + (y-1)*width];
				
				if(left && left.layer == 9 && right && right.layer == 9 && bottom && bottom.layer == 9 && top && top.layer == 9)
				{
					Destroy(tile.GetComponent<Collider2D>());
				}
			}
		}
		
		// Snapshots the bird definitions gathered by appendTiles into a plain array.
		birdsPosition = new Vector3[birds.Count];
		
		for(int i = 0; i < birds.Count; i++)
		{
			birdsPosition[i] = birds[i].position;
		}
	}
	
	/// <summary>
	/// Converts currentTileIndex to a column and row, then to world units with row 0 at the top.
	/// With width 10, height 5 and 0.16 tiles, index 23 gives column 3, row 2, which is (0.48, 0.8
	/// - 0.32 = 0.48).
	/// </summary>
	public Vector2 getCurrentTilePosition()
	{
		Vector2 position = new Vector2();
		position.x = currentTileIndex%width;
		position.y = (currentTileIndex - position.x)/width;
		position.x *= tileWidth;
		position.y *= tileHeight;
		position.y = height*tileHeight - position.y;
		return position;
	}
	
	public Vector2 getSizeInPixel()
	{
		return new Vector2(width*tileWidth,height*tileHeight);
	}
	
	/// <summary>
	/// Returns a per-prefab shift from the cell position, chosen by exact name lists or name
	/// fragments. The checks run in order so the first match wins, and unknown names get no shift.
	/// </summary>
	Vector2 getOffsetForTile(GameObject tile)
	{
		string name = tile.name;
		
		//single tiles
		List<string> singleTiles = new List<string> { 	"furniture1", "furniture2", "furniture3", "furniture4", "furniture5",
														"furniture7", "furniture8", "bush", "dove_bush_flying", "dove_bush",
														"flower_pot", "flowers", "fountain", "moon", "grass", "lamp_top", "stars_1",
														"stars_2", "stars_3", "stars_4", "stone_thing", "thing", "tree_1",
														"tree_2", "tree_3", "tree_4", "wake_up", "wall_lamp", "start_endless"
													  };
		
		//rainbow tiles
		List<string> rainbowTiles = new List<string> { "rainbow_1", "rainbow_2", "rainbow_3", "rainbow_4", "rainbow_5",
														"rainbow_6", "rainbow_7", "rainbow_8", "rainbow_9"
													  };
		//back cloud tiles
		List<string> backCloudTiles = new List<string> { "background_clouds_1", "background_clouds_2", "background_clouds_3", "background_clouds_4",
														"background_clouds_5", "background_clouds_6", "background_clouds_7",
														"background_clouds_8", "foregrounds_clouds_1", "foregrounds_clouds_2",
														"foregrounds_clouds_3"
													  };
		
		// Tested first, because the pack1_deco_ fragment check below would otherwise give it
		// (-0.08, 0.08).
		if(name == "pack1_deco_14") return new Vector2(0,0.08f);

		if(name.Contains("pack3_") || name.Contains("p3_main_") ||
			name.Contains("pack1_deco_") || name.Contains("bush_") || 
			name.Contains("pillarshadow") || name.Contains("branch_") ||
			name.Contains("pack2_cloud_") || name.Contains("background_pillar_") ||
			name.Contains("new_pillar") || name.Contains("pack2_foreground_tiles_")) {

			return new Vector2(-0.08f,0.08f);
		}

		if(singleTiles.Contains(name)) return new Vector2(-0.08f,0.08f);
		if(rainbowTiles.Contains(name)) return new Vector2(0.08f,-0.08f);
		if(backCloudTiles.Contains(name)) return new Vector2(-0.08f,0.08f);

		if(name == "rainbow_12" || name == "rainbow_13") return new Vector2(0.08f,0);
		if(name == "furniture6") return new Vector2(-0.08f,0.24f);
		if(name == "rainbow_10" || name == "rainbow_11" || name == "rainbow_14") return new Vector2(0,-0.08f);
		if(name == "rainbow_15") return new Vector2(0.48f,-0.32f);
		// These four are matched before the general new_clouds rule below.
		if(name == "new_clouds_17" || name == "new_clouds_18" ||
		   name == "new_clouds_19" || name == "new_clouds_20") return new Vector2(0.24f,-0.24f);
		// Other new_clouds tiles shift by half their rendered size less 0.08, so a 0.48 by 0.32
		// cloud moves by (0.16, -0.08).
		if(name.Contains("new_clouds")) return new Vector2(tile.renderer.bounds.size.x/2f-0.08f,-tile.renderer.bounds.size.y/2f+0.08f);

		if(name == "pillar_1") return new Vector2(-0.08f,0.24f);
		if(name == "pillar_2") return new Vector2(-0.08f,0.24f);
		if(name == "pillar_3") return new Vector2(-0.08f,0.08f);
		if(name == "pillar_4") return new Vector2(-0.24f,0.08f);
		if(name == "pillar_5") return new Vector2(-0.24f,0.08f);
		if(name == "pillar_6") return new Vector2(-0.08f,0.08f);
		if(name == "tile21") return new Vector2(-0.005f,0);
		if(name == "start_right") return new Vector2(-0.08f,0.08f); //right start platform
		if(name == "start_left") return new Vector2(-0.08f,0.08f); //left start platform
		
		return Vector2.zero;
	}
	
	/// <summary>
	/// Works as the inverse of getPosition: the column is truncated and the row is counted down
	/// from the top. With height 5, y 0.7 gives 5 - (int)4.375 = row 1.
	/// </summary>
	public Tile getTile(Vector2 p)
	{
		int x = (int)(p.x/tileWidth);
		int y = height-(int)(p.y/tileHeight);
		return getTile(x,y);
	}
	
	public Tile getTile(int x,int y)
	{
		// Negative coordinates and columns past the width return null; rows beyond the height are
		// left to the index check below.
		if(x < 0 || x >= width || y < 0) return null;
		return getTile(x + y * width);
	}
	
	public Tile getTile(int index)
	{
		if(index < tileList.Length && tileList[index] != null) return tileList[index];
		return null;
	}
	
	public Vector2 getPosition(int x,int y)
	{
		int index = x + y * width;
		return getPosition(index);
	}
	
	/// <summary>
	/// Uses the same column, row and top-down conversion as getCurrentTilePosition, but for any
	/// index.
	/// </summary>
	public Vector2 getPosition(int index)
	{
		Vector2 ret = new Vector2();
		ret.x = index%width;
		ret.y = (index - ret.x)/width;
		ret.x *= tileWidth;
		ret.y *= tileHeight;
		ret.y = height*tileHeight - ret.y;
		return ret;
	}
	
	/// <summary>
	/// Only cells holding a Tile with a live object are moved; empty and bird cells are skipped.
	/// </summary>
	public void setPositionZ(float z)
	{
		foreach(Tile tile in tileList) {
			if(tile != null && tile.tileObject != null) {
				tile.setPositionZ(z);
			}
		}
	}
}
