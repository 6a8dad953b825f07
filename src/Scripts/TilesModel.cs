/*
 * Stores a level's tile grid as parallel column-major lists, one per cell property, all indexed
 * [col][row], and answers world-position queries against it. Each query turns x into a column with
 * floor(x / tileWidth) and y into a row with floor(-y / tileHeight), so rows grow downward as y
 * becomes more negative. setTile and removeTile keep the obstacle and light flags in step, and the
 * getters decide how solid platforms, traps and light are for the movement, collision, lighting
 * and footstep-sound code. Two ray-march methods use getObstacle and getAllowsLight to test line
 * of sight between two points.
 */
using System.Collections.Generic;
using UnityEngine;

public class TilesModel
{
    public int tileCols;
    public int tileRows;
    public float tileWidth;
    public float tileHeight;
    /// <summary>
    /// Tile names by cell; an empty string marks an empty cell, which getSoundClass maps to NONE.
    /// </summary>
    public List<List<string>> tiles;

    public List<List<bool>> obstacles;
    public List<List<bool>> flatPlatforms;
    public List<List<bool>> shortPlatforms;
    public List<List<bool>> traps;
    public List<List<bool>> allowsLight;

    /// <summary>
    /// Cells that redirect a trap test sideways in getTrap; setTile and removeTile leave these two
    /// grids untouched.
    /// </summary>
    public List<List<bool>> leftTraps;
    public List<List<bool>> rightTraps;

    /// <summary>
    /// Compared against the fractional position inside a tile (0 at the top edge of the row, 1 at
    /// its bottom) in getObstacle, and used as world heights in getTileHitbox.
    /// </summary>
    public float flatPlatformHeight = 0.2f;
    public float shortPlatformHeight = 0.5f;

    public TilesModel(int tileCols, int tileRows, float tileWidth, float tileHeight)
    {
        this.tileCols = tileCols;
        this.tileRows = tileRows;
        this.tileWidth = tileWidth;
        this.tileHeight = tileHeight;
        initializeTileArray();
    }

    /// <summary>
    /// Builds tileCols columns of tileRows entries each: cells start empty, non-solid and not
    /// traps, with light allowed.
    /// </summary>
    private void initializeTileArray()
    {
        this.tiles = new List<List<string>>();
        this.obstacles = new List<List<bool>>();
        this.flatPlatforms = new List<List<bool>>();
        this.shortPlatforms = new List<List<bool>>();
        this.traps = new List<List<bool>>();
        this.allowsLight = new List<List<bool>>();
        this.leftTraps = new List<List<bool>>();
        this.rightTraps = new List<List<bool>>();
        for (int col = 0; col < this.tileCols; col++)
        {
            List<string> columnTiles = new List<string>();
            List<bool> columnObstacles = new List<bool>();
            List<bool> columnFlatPlatforms = new List<bool>();
            List<bool> columnShortPlatforms = new List<bool>();
            List<bool> columnTraps = new List<bool>();
            List<bool> columnAllowsLight = new List<bool>();
            List<bool> columnLeftTraps = new List<bool>();
            List<bool> columnRightTraps = new List<bool>();
            for (int row = 0; row < this.tileRows; row++)
            {
                columnTiles.Add(string.Empty);
                columnObstacles.Add(false);
                columnFlatPlatforms.Add(false);
                columnShortPlatforms.Add(false);
                columnTraps.Add(false);
                columnAllowsLight.Add(true);
                columnLeftTraps.Add(false);
                columnRightTraps.Add(false);
            }
            this.tiles.Add(columnTiles);
            this.obstacles.Add(columnObstacles);
            this.flatPlatforms.Add(columnFlatPlatforms);
            this.shortPlatforms.Add(columnShortPlatforms);
            this.traps.Add(columnTraps);
            this.allowsLight.Add(columnAllowsLight);
            this.leftTraps.Add(columnLeftTraps);
            this.rightTraps.Add(columnRightTraps);
        }
    }

    /// <summary>
    /// Indexes [x][y] directly with no bounds check, so out-of-range cells throw. Light passes
    /// exactly where there is no obstacle.
    /// </summary>
    public void setTile(int x, int y, string value, bool obstacle, bool trap = false, bool flatPlatform = false, bool shortPlatform = false)
    {
        this.tiles[x][y] = value;
        this.obstacles[x][y] = obstacle;
        this.allowsLight[x][y] = !obstacle;
        this.traps[x][y] = trap;
        this.flatPlatforms[x][y] = flatPlatform;
        this.shortPlatforms[x][y] = shortPlatform;
    }

    public void removeTile(int x, int y)
    {
        this.tiles[x][y] = string.Empty;
        this.obstacles[x][y] = false;
        this.traps[x][y] = false;
        this.flatPlatforms[x][y] = false;
        this.shortPlatforms[x][y] = false;
        this.allowsLight[x][y] = true;
    }

    /// <summary>
    /// Columns outside the grid return checkOutOfBounds, so the side edges count as walls by
    /// default, while rows are clamped to the nearest edge row, making positions above or below the
    /// grid read that edge row.
    /// </summary>
    public bool getObstacle(float x, float y, bool fromBelow = false, bool checkOutOfBounds = true, bool fromAbove = false)
    {
        int col = (int)System.Math.Floor(x / tileWidth);
        int row = (int)System.Math.Floor(-y / tileHeight);
        if (col >= this.tileCols || col < 0)
        {
            return checkOutOfBounds;
        }

        if (row < 0)
        {
            row = 0;
        }
        if (row >= this.tileRows)
        {
            row = this.tileRows - 1;
        }

        if (fromBelow)
        {
            bool isFlatPlatform = this.flatPlatforms[col][row];
            // Fraction of the way down the tile: with tileHeight 1 and y -2.1, row is 2 and
            // posInTile is 0.1, which is within the 0.2 band, so a flat platform still blocks.
            float posInTile = (-y / tileHeight) - row;
            if (isFlatPlatform && posInTile > flatPlatformHeight)
            {
                return false;
            }
        }
        if (fromAbove)
        {
            bool isShortPlatform = this.shortPlatforms[col][row];
            // A short platform is passable from above through the upper half of its tile and solid
            // below it; for example posInTile 0.3 returns false.
            float posInTile = (-y / tileHeight) - row;
            if (isShortPlatform && posInTile < shortPlatformHeight)
            {
                return false;
            }
        }

        return this.obstacles[col][row];
    }

    /// <summary>
    /// Cells outside the grid count as neither platform kind and get the full-tile rect. When both
    /// flags are set, the flat-platform branch wins.
    /// </summary>
    public Rect getTileHitbox(float x, float y)
    {
        int col = (int)System.Math.Floor(x / tileWidth);
        int row = (int)System.Math.Floor(-y / tileHeight);

        bool isFlatPlatform = false;
        if (col < this.tileCols && col >= 0 && row < this.tileRows && row >= 0)
        {
            isFlatPlatform = this.flatPlatforms[col][row];
        }
        bool isShortPlatform = false;
        if (col < this.tileCols && col >= 0 && row < this.tileRows && row >= 0)
        {
            isShortPlatform = this.shortPlatforms[col][row];
        }
        float posInTile;
        if (!isFlatPlatform && !isShortPlatform)
        {
            // Full tile: x from the column's left edge, and the rect's bottom placed one unit
            // below the row's top boundary at -row * tileHeight.
            return new Rect(col * this.tileWidth, (-row * this.tileHeight) - 1, this.tileWidth, this.tileHeight);
        }
        else if (isFlatPlatform)
        {
            posInTile = (-y / tileHeight) - row;
            if (isFlatPlatform && posInTile > flatPlatformHeight)
            {
                // Past the flat band the tile reports a zero rect, matching getObstacle with
                // fromBelow.
                return new Rect(0, 0, 0, 0);
            }
            else
            {
                return new Rect(col * this.tileWidth, (-row * this.tileHeight) - 1 + flatPlatformHeight, this.tileWidth, flatPlatformHeight);
            }
        }
        else
        {
            posInTile = (-y / tileHeight) - row;
            if (isShortPlatform && posInTile < shortPlatformHeight)
            {
                return new Rect(0, 0, 0, 0);
            }
            else
            {
                // Outside the passable top half, the short platform's rect starts at the row's top
                // boundary and is shortPlatformHeight tall.
                return new Rect(col * this.tileWidth, (-row * this.tileHeight), this.tileWidth, shortPlatformHeight);
            }
        }
    }

    /// <summary>
    /// Out-of-range cells are never traps.
    /// </summary>
    public bool getTrap(float x, float y, bool checkLeftRight = true)
    {
        int col = (int)System.Math.Floor(x / this.tileWidth);
        int row = (int)System.Math.Floor(-y / this.tileHeight);
        if (col >= this.tileCols || col < 0 || row >= this.tileRows || row < 0)
        {
            return false;
        }

        // A left-side cell re-tests 0.2 to the right, and a right-side cell 0.2 to the left;
        // passing false stops a second redirect, so at most two cells are read. When both flags
        // are set, the left one wins.
        if (checkLeftRight && this.leftTraps[col][row])
        {
            return getTrap(x + 0.2f, y, false);
        }

        if (checkLeftRight && this.rightTraps[col][row])
        {
            return getTrap(x - 0.2f, y, false);
        }

        return this.traps[col][row];
    }

    public bool getFlatPlatform(float x, float y)
    {
        int col = (int)System.Math.Floor(x / this.tileWidth);
        int row = (int)System.Math.Floor(-y / this.tileHeight);
        if (col >= this.tileCols || col < 0 || row >= this.tileRows || row < 0)
        {
            return false;
        }
        return this.flatPlatforms[col][row];
    }

    public bool getShortPlatform(float x, float y)
    {
        int col = (int)System.Math.Floor(x / this.tileWidth);
        int row = (int)System.Math.Floor(-y / this.tileHeight);
        if (col >= this.tileCols || col < 0 || row >= this.tileRows || row < 0)
        {
            return false;
        }
        return this.shortPlatforms[col][row];
    }

    public bool getAllowsLight(float x, float y)
    {
        int col = (int)System.Math.Floor(x / this.tileWidth);
        int row = (int)System.Math.Floor(-y / this.tileHeight);
        if (col >= this.tileCols || col < 0 || row >= this.tileRows || row < 0)
        {
            // Unlike getObstacle, anything outside the grid lets light through.
            return true;
        }
        return this.allowsLight[col][row];
    }

    /// <summary>
    /// Matches the exact tile name to a footstep class; unknown names, empty cells and positions
    /// off the grid all give NONE.
    /// </summary>
    public TileSoundClass getSoundClass(float x, float y)
    {
        int col = (int)System.Math.Floor(x / this.tileWidth);
        int row = (int)System.Math.Floor(-y / this.tileHeight);
        if (col >= this.tileCols || col < 0 || row >= this.tileRows || row < 0)
        {
            return TileSoundClass.NONE;
        }

        string tile = this.tiles[col][row];
        if (tile == "Mexico/RockTile")
        {
            return TileSoundClass.GRASS;
        }

        if (tile == "Malaysia/BridgeTile" || tile == "Australia/BridgeTile")
        {
            return TileSoundClass.WOOD;
        }

        if (tile == "Alabama/RockTile")
        {
            return TileSoundClass.GRASS;
        }

        if (tile == "Transylvania/RockTile")
        {
            return TileSoundClass.DIRT;
        }

        if (tile == "Transylvania/TableTile" || tile == "Transylvania/TableClothTile")
        {
            return TileSoundClass.WOOD;
        }

        if (tile == "Transylvania/StoneTile")
        {
            return TileSoundClass.STONE;
        }

        if (tile == "Egypt/WallTile" || tile == "Egypt/BrickTile")
        {
            return TileSoundClass.STONE;
        }

        if (tile == "Cloud Wastelands/Cloud" || tile == "Kingdom of Lost Balloons/Cloud")
        {
            return TileSoundClass.SNOW;
        }

        if (tile == "Los Angeles/PinkSquare" || tile == "Los Angeles/PinkHalfSquare" || tile == "Los Angeles/RedCar" || tile == "Los Angeles/Bus"
            || tile == "Los Angeles/PickupTruck" || tile == "Los Angeles/WhiteCar" || tile == "Los Angeles/BlackCar" || tile == "Los Angeles/BlueCar")
        {
            return TileSoundClass.CAR;
        }

        if (tile == "Los Angeles/Scaffolding" || tile == "Los Angeles/Smokestack")
        {
            return TileSoundClass.METAL;
        }

        if (tile == "Siberia/RockTile")
        {
            return TileSoundClass.SNOW;
        }

        if (tile == "Siberia/PinkSquare" || tile == "Siberia/PinkHalfSquare")
        {
            return TileSoundClass.SNOW;
        }

        if (tile == "Chile/RockTile")
        {
            return TileSoundClass.GRASS;
        }

        if (tile == "Japan/RockTile")
        {
            return TileSoundClass.GRASS;
        }

        if (tile == "Japan/Roof")
        {
            return TileSoundClass.WOOD;
        }

        if (tile == "Australia/RockTile")
        {
            return TileSoundClass.DIRT;
        }

        return TileSoundClass.NONE;
    }

    /// <summary>
    /// Returns true when a sampled point between start and end is solid. The march takes one-unit
    /// steps from start and stops before reaching end: from (0,0) to (3,0) it samples x = 0, 1, 2.
    /// Samples use getObstacle's defaults, so points beside the grid block. A zero length returns
    /// false, which also avoids dividing by zero, and if the 10000-step limit runs out the line
    /// counts as clear.
    /// </summary>
    public bool IsLineObstructed(Vector2 start, Vector2 end)
    {
        float currentX = start.x;
        float currentY = start.y;

        float lengthX = end.x - start.x;
        float lengthY = end.y - start.y;

        float distance = Vector2.Distance(start, end);
        if (distance == 0)
        {
            return false;
        }
        float dirX = lengthX / distance;
        float dirY = lengthY / distance;

        bool unobstructed = true;
        int safetyCounter = 10000;

        while (Vector2.Distance(start, new Vector2(currentX, currentY)) < distance)
        {
            if (getObstacle(currentX, currentY))
            {
                unobstructed = false;
                break;
            }
            currentX += dirX;
            currentY += dirY;
            safetyCounter--;
            if (safetyCounter <= 0)
            {
                break;
            }
        }

        return !unobstructed;
    }

    /// <summary>
    /// Marches the same way as IsLineObstructed but tests getAllowsLight instead, so off-grid
    /// points never block light and only cells set as obstacles through setTile do.
    /// </summary>
    public bool IsLineObstructedToLight(Vector2 start, Vector2 end)
    {
        float currentX = start.x;
        float currentY = start.y;

        float lengthX = end.x - start.x;
        float lengthY = end.y - start.y;

        float distance = Vector2.Distance(start, end);
        if (distance == 0)
        {
            return false;
        }
        float dirX = lengthX / distance;
        float dirY = lengthY / distance;

        bool unobstructed = true;
        int safetyCounter = 10000;

        while (Vector2.Distance(start, new Vector2(currentX, currentY)) < distance)
        {
            if (!getAllowsLight(currentX, currentY))
            {
                unobstructed = false;
                break;
            }
            currentX += dirX;
            currentY += dirY;
            safetyCounter--;
            if (safetyCounter <= 0)
            {
                break;
            }
        }

        return !unobstructed;
    }

    /// <summary>
    /// Footstep surface categories returned by getSoundClass; NONE covers unknown tiles and
    /// positions outside the grid.
    /// </summary>
    public enum TileSoundClass
    {
        NONE,
        GRASS,
        WOOD,
        DIRT,
        STONE,
        SNOW,
        CAR,
        METAL,
    };
}
