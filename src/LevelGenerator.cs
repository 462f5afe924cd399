/*
 * Builds and maintains an endless diagonal level of tiles keyed by row and column. Awake places
 * the origin tile. Start then either lays out a fixed tutorial or runs a loop every 0.1 s. While
 * the player is within 30 rows of the path end, the loop adds 20 more path rows with noise,
 * threats and decorations, and it deletes rows 15 or more behind the player. Difficulty rises
 * every 10 seconds, which raises the chance of threats and of rotating or collapsing tiles.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    public LevelBlock[] WalkableBlocks;
    public LevelBlock[] RotatingBlocks;
    public LevelBlock[] CollapsingBlocks;
    public LevelBlock[] NonWalkableBlocks;
    public LevelBlock[] DeadlyBlocks;

    public DeadlyBird Bird;
    public DeadlyWolf Wolf;
    public DeadlyHunter Hunter;

	[HideInInspector]
	public LevelBlock LastBlockOnPath;

    MovePlayer _player;
    UIManager _manager;
    public Transform CascadePrefab;
    public Transform HighScoreSignPrefab;
    /// <summary>
    /// Difficulty rises by 0.07 per step and stops once it reaches 1.2 or more; starting at 0,
    /// eighteen steps bring it to 1.26.
    /// </summary>
    public float Difficulty = 0f;
	float _lastUpdateDifficultyTime = 0f;
	public static bool IsTutorialScene = false;
    //Key : row index, value = Dico < row index, col index, LevelBlock>
    public Dictionary<int, Dictionary<int, LevelBlock>> Blocks = new Dictionary<int, Dictionary<int, LevelBlock>>();
    /// <summary>
    /// Time of the last GenerateNextBlocks run; zero means none has run yet, and that forces a
    /// generation attempt in the loop.
    /// </summary>
    float _lastGenTime = 0f;

    void Awake()
    {

        Application.targetFrameRate = 60;
		// The tutorial layout is used until the tutorial has been marked as seen in PlayerPrefs.
		IsTutorialScene = !PlayerPrefsManager.HasSeenTuto;

        //strategie: start from middle and branch either left or right until desired depth. 
        InstantiateBlock(0, 0, Vector3.zero, BlockType.Walkable);
        // The origin must exist before Start, because both the tutorial and GeneratePath build
        // from it.
        LastBlockOnPath = Blocks[0][0];

        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<MovePlayer>();
        _manager = GameObject.FindGameObjectWithTag("GameController").GetComponent<UIManager>();
    }

    void Start()
    {
		if (IsTutorialScene)
		{
			GenerateTutorial();
		}
		else
		{
			StartCoroutine(GenerateLevel());
		}
	}



    IEnumerator GenerateLevel()
    {
        // Waiting first makes the initial generation run after this frame's other Start calls.
        yield return new WaitForSeconds(0.01f);
        GenerateNextBlocks();

        //after first spwan, start generate loop
        while (true)
        {
			if (_lastUpdateDifficultyTime + 10f < Time.time)
			{
				if (Difficulty < 1.2f)
					Difficulty += 0.07f;
				_lastUpdateDifficultyTime = Time.time;

			}

            // Generation runs when nothing has been generated yet or the player is within 30 rows
            // of the path end; for example, a path ending at row 60 triggers it once the player
            // reaches row 31.
            if (_lastGenTime == 0 || (_player.CurrentBlock != null && _player.CurrentBlock.RowIndex > LastBlockOnPath.RowIndex - 30))
            {
                GenerateNextBlocks();
                RemoveOldBlocks();
            }

            yield return new WaitForSeconds(0.1f);
        }
    }


    //generate path
    void GenerateNextBlocks()
    {
        // Skips when the player has no current tile or the path already reaches more than 30 rows
        // past it. _lastGenTime then stays unchanged, so the loop keeps retrying.
        if (_player == null || _player.CurrentBlock == null
            || LastBlockOnPath.RowIndex > _player.CurrentBlock.RowIndex + 30)
            return;


        _lastGenTime = Time.time;

        var previousPathBlock = LastBlockOnPath;

		// The path is grown first because AddNoiseBlocks reads the path tile of each next row;
		// noise then covers the same 20 rows, up to the new path end.
		LastBlockOnPath = previousPathBlock.GeneratePath(20);
        previousPathBlock.AddNoiseBlocks(3, previousPathBlock.RowIndex + 20);

        // Threats and decorations read rows previousPathBlock.RowIndex to +19, and all of these
        // exist once the path is built.
        AddThreats(previousPathBlock);
        AddDecorations(previousPathBlock);
    }

    void RemoveOldBlocks()
    {
        if (_player == null || _player.CurrentBlock == null || Blocks == null || Blocks.Count == 0)
            return;

        // Deletes rows downward from 15 behind the player until it meets a missing row, so only
        // newly passed rows are cleared; for example, a player at row 40 removes row 25, then 24,
        // and stops at the first row already gone.
        var rowStart = _player.CurrentBlock.RowIndex - 15;
        for (var row = rowStart; Blocks.ContainsKey(row); row--)
        {
            foreach (var col in Blocks[row].Values)
            {
                Destroy(col.gameObject);
            }

            Blocks.Remove(row);
        }
    }

    void AddDecorations(LevelBlock currentBlock)
    {
        for(var row = currentBlock.RowIndex; row < currentBlock.RowIndex + 20; row ++)
        {
            foreach(var block in Blocks[row])
            {
                if(block.Value is WaterLevelBlock)
                {
                    // A water tile with no tile at its left cell in the previous row gets a
                    // cascade 60% of the time; otherwise an empty right cell in the previous row
                    // gets one turned -90 degrees about the tile.
                    if(GetBlockAtIndex(block.Value.RowIndex - 1, block.Value.ColIndex - 1) == null)
                    {
                        if (UnityEngine.Random.Range(0f, 1f) < 0.6f)
                        {
                            var gen = Instantiate(CascadePrefab);
                            gen.transform.position = block.Value.transform.position;
                            gen.Translate(0f, 0.008f, 0.456f);
                        }
                    }
                    else if(GetBlockAtIndex(block.Value.RowIndex - 1, block.Value.ColIndex + 1) == null)
                    {
                        if (UnityEngine.Random.Range(0f, 1f) < 0.6f)
                        {
                            var gen = Instantiate(CascadePrefab);
                            gen.transform.position = block.Value.transform.position;
                            gen.Translate(0f, 0.008f, 0.456f);
                            gen.RotateAround(block.Value.transform.position, Vector3.up, -90);
                        }
                    }
                }

                // The path tile on the row equal to the current high score gets the sign, but only
                // when that score is above 9.
                if(block.Value.IsOnPath && block.Value.RowIndex == _manager.CurrentHighScore && _manager.CurrentHighScore > 9)
                {
                    block.Value.SetAsHighScoreBlock(HighScoreSignPrefab);
                }
            }
        }
    }

    void AddThreats(LevelBlock currentBlock)
    {
        // No threats are placed before row 15. Each of the three threats appears with probability
        // Difficulty and gets up to five tries on a random path row within the next 20. A row
        // within 2 of an already placed threat is skipped, and a false result from Initialize
        // counts as a failed try.
        if (currentBlock.RowIndex > 15)
        {
            int[] pastRow = new int[3];
            var i = 0;
            foreach (var threat in new DeadlyThreat[] { Wolf, Bird, Hunter })
            {
                if (UnityEngine.Random.Range(0f, 1f) < Difficulty)
                {
                    var added = false;
                    var attempts = 0;
                    do
                    {
                        var rowDiff = UnityEngine.Random.Range(0, 20);
                        var block = GetPathBlockAtRow(currentBlock.RowIndex + rowDiff);
                        var skip = false;
                        for (var j = 0; j < i; j++)
                        {
                            if (Mathf.Abs(block.RowIndex - pastRow[j]) < 3)
                                skip = true;
                        }
                        if (!skip)
                        {
                            var instant = Instantiate(threat, block.transform.position, Quaternion.identity);
                            added = instant.Initialize(block);
                            if (added)
                            {
                                pastRow[i] = block.RowIndex;
                                i++;
                            }
                        }
                        attempts++;
                    } while (!added && attempts < 5);
                }
            }
        }
    }

    /// <summary>
    /// Creates the row map on demand; a second call for the same cell replaces its dictionary
    /// entry.
    /// </summary>
    public LevelBlock InstantiateBlock(int rowIndex, int colIndex, Vector3 position, BlockType blockType)
    {
        if (!Blocks.ContainsKey(rowIndex))
        {
            Blocks.Add(rowIndex, new Dictionary<int, LevelBlock>());
        }

        LevelBlock instant;
        switch (blockType)
        {
            case BlockType.NonWalkable:
                instant = Instantiate(NonWalkableBlocks[UnityEngine.Random.Range(0, NonWalkableBlocks.Length)], position, Quaternion.identity);
                break;
            case BlockType.Deadly:
                instant = Instantiate(DeadlyBlocks[UnityEngine.Random.Range(0, DeadlyBlocks.Length)], position, Quaternion.identity);
                break;
            default:
                // Walkable requests after row 7 become special tiles with chance 0.11 ×
                // Difficulty, split 70/30 between rotating and collapsing; at Difficulty 1.0 that
                // is 7.7% rotating and 3.3% collapsing.
                if (rowIndex > 7 && UnityEngine.Random.Range(0f, 1f) < 0.11f * Difficulty)
                {
                    if (UnityEngine.Random.Range(0f, 1f) < 0.7f)
                    {
                        instant = Instantiate(RotatingBlocks[UnityEngine.Random.Range(0, RotatingBlocks.Length)], position, Quaternion.identity);
                    }
                    else
                    {
                        instant = Instantiate(CollapsingBlocks[UnityEngine.Random.Range(0, CollapsingBlocks.Length)], position, Quaternion.identity);
                    }
                }
                else
                {
                    instant = Instantiate(WalkableBlocks[UnityEngine.Random.Range(0, WalkableBlocks.Length)], position, Quaternion.identity);
                }
                break;
        }
        
        // Random mirroring on x and z varies the look of identical prefabs.
        instant.transform.localScale = new Vector3(UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1, 1, UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1);
        // The requested type is set here after instantiation; subclass Start methods may still
        // overwrite it later, as the spike trap does.
        instant.BlockType = blockType;
        instant.RowIndex = rowIndex;
        instant.ColIndex = colIndex;

        Blocks[rowIndex][colIndex] = instant;

        return instant;
    }


    /// <summary>
    /// Lays out a fixed path from the origin, two tiles left and then three right, all raised, with
    /// non-walkable tiles along both sides.
    /// </summary>
    void GenerateTutorial()
    {
        var currentBlock = Blocks[0][0];
        var block = currentBlock.AddLeftBlock(BlockType.Walkable);
        var block2 = block.AddLeftBlock(BlockType.Walkable);
        var block3 = block2.AddRightBlock(BlockType.Walkable);
        var block4 = block3.AddRightBlock(BlockType.Walkable);
        var block5 = block4.AddRightBlock(BlockType.Walkable);

        currentBlock.IsOnPath = block.IsOnPath = block2.IsOnPath = block3.IsOnPath = block4.IsOnPath = block5.IsOnPath = true;

        currentBlock.AddRightBlock(BlockType.NonWalkable).AddRightBlock(BlockType.NonWalkable).AddRightBlock(BlockType.NonWalkable);
        block.AddRightBlock(BlockType.NonWalkable).AddRightBlock(BlockType.NonWalkable).AddRightBlock(BlockType.NonWalkable).AddRightBlock(BlockType.NonWalkable).AddRightBlock(BlockType.NonWalkable);
        block2.AddLeftBlock(BlockType.NonWalkable).AddLeftBlock(BlockType.NonWalkable);
        block3.AddLeftBlock(BlockType.NonWalkable).AddLeftBlock(BlockType.NonWalkable);
        block4.AddLeftBlock(BlockType.NonWalkable).AddLeftBlock(BlockType.NonWalkable);
        block5.AddLeftBlock(BlockType.NonWalkable).AddLeftBlock(BlockType.NonWalkable);
        block5.AddRightBlock(BlockType.NonWalkable).AddRightBlock(BlockType.NonWalkable);
    }

    public LevelBlock GetBlockAtIndex(LevelBlock block)
    {
        return GetBlockAtIndex(block.RowIndex, block.ColIndex);
    }
    public LevelBlock GetBlockAtIndex(int rowIndex, int colIndex)
    {
        if (Blocks.ContainsKey(rowIndex) && Blocks[rowIndex].ContainsKey(colIndex))
            return Blocks[rowIndex][colIndex];

        return null;
    }

    /// <summary>
    /// Returns the tile with the smallest column key, or null for a row that is not in the map.
    /// </summary>
    public LevelBlock GetFirstBlockAtRow(int rowIndex)
    {
        var minColIdx = int.MaxValue;

        if (Blocks.ContainsKey(rowIndex))
        {
            foreach (var col in Blocks[rowIndex])
            {
                if (col.Key < minColIdx)
                {
                    minColIdx = col.Key;
                }
            }
            return Blocks[rowIndex][minColIdx];
        }

        return null;
    }

    public LevelBlock GetLastBlockAtRow(int rowIndex)
    {
        var maxColIdx = int.MinValue;

        if (Blocks.ContainsKey(rowIndex))
        {
            foreach (var col in Blocks[rowIndex])
            {
                if (col.Key > maxColIdx)
                {
                    maxColIdx = col.Key;
                }
            }
            return Blocks[rowIndex][maxColIdx];
        }

        return null;
    }

    /// <summary>
    /// Returns the first tile marked as on the path while enumerating the row, or null if the row
    /// is missing or has none.
    /// </summary>
    public LevelBlock GetPathBlockAtRow(int rowIndex)
    {
        if (Blocks.ContainsKey(rowIndex))
        {
            foreach (var col in Blocks[rowIndex].Values)
            {
                if (col.IsOnPath)
                {
                    return col;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null when nothing is stored at the block's own indices; otherwise it returns every
    /// stored tile in the square, the block itself included.
    /// </summary>
    public LevelBlock[] GetBlocksInRadius(LevelBlock block, int radius)
    {
        if (GetBlockAtIndex(block) != null)
        {
            List<LevelBlock> blocks = new List<LevelBlock>();
            // The square spans radius cells on each side of the block.
            for (int row = block.RowIndex - radius; row <= block.RowIndex + radius; row++)
            {
                for (int col = block.ColIndex - radius; col <= block.ColIndex + radius; col++)
                {
                    if (Blocks.ContainsKey(row) && Blocks[row].ContainsKey(col))
                    {
                        blocks.Add(Blocks[row][col]);
                    }
                }
            }
            return blocks.ToArray();
        }
        return null;
    }

    /// <summary>
    /// Rotating tiles are excluded even while walkable, because their type keeps switching.
    /// </summary>
    private static bool IsWalkable(LevelBlock block)
    {
        return block != null && block.BlockType == BlockType.Walkable && !(block is RotatingLevelBlock);
    }
    /// <summary>
    /// Returns the block plus three walkable tiles that form a diamond with it on its left, bottom,
    /// right or top side, tried in that order, or null if none fits; for example, the left diamond
    /// uses cells (r, c-2), (r+1, c-1) and (r-1, c-1).
    /// </summary>
    internal LevelBlock[] Get4ContiguousBlocksAround(LevelBlock block)
    {
        if (!IsWalkable(block))
            return null;

        var leftleft = GetBlockAtIndex(block.RowIndex, block.ColIndex - 2);
        var bottomLeft = GetBlockAtIndex(block.RowIndex + 1, block.ColIndex - 1);
        var bottomBottom = GetBlockAtIndex(block.RowIndex + 2, block.ColIndex);
        var bottomRight = GetBlockAtIndex(block.RowIndex + 1, block.ColIndex + 1);
        var rightRight = GetBlockAtIndex(block.RowIndex, block.ColIndex + 2);
        var topRight = GetBlockAtIndex(block.RowIndex - 1, block.ColIndex + 1);
        var topTop = GetBlockAtIndex(block.RowIndex - 2, block.ColIndex);
        var topLeft = GetBlockAtIndex(block.RowIndex - 1, block.ColIndex - 1);

        if(IsWalkable(leftleft) && IsWalkable(bottomLeft) && IsWalkable(topLeft))
        {
            return new LevelBlock[] { block, topLeft, leftleft, bottomLeft };
        }
        else if (IsWalkable(bottomLeft) && IsWalkable(bottomBottom) && IsWalkable(bottomRight))
        {
            return new LevelBlock[] { block, bottomLeft, bottomBottom, bottomRight };
        }
        else if (IsWalkable(bottomRight) && IsWalkable(rightRight) && IsWalkable(topRight))
        {
            return new LevelBlock[] { block, bottomRight, rightRight, topRight };
        }
        else if (IsWalkable(topRight) && IsWalkable(topTop) && IsWalkable(topLeft))
        {
            return new LevelBlock[] { block, topRight, topTop, topLeft };
        }

        return null;
    }

}
