/*
 * A grid tile that knows its row and column and links to the tile ahead of it on each side.
 * GeneratePath grows the path forward one row at a time by recursion, registering each new tile
 * with the generator. AddNoiseBlocks then walks that path and adds random side tiles. Going left
 * moves one column down and going right one column up. WalkOn is the hook subclasses override for
 * stepping effects; here it only celebrates a high-score tile, once.
 */
using UnityEngine;

public class LevelBlock : MonoBehaviour {
    public BlockType BlockType;
    public bool IsOnPath = false;
    public bool IsUp = false;
    public bool IsHighScore = false;
    public LevelBlock LeftBlock;
    public LevelBlock RightBlock;
    public int RowIndex;
    public int ColIndex;
    public AudioClip HighScoreBeatenSound;

    LevelGenerator _generator;
    Transform _sign;


    /// <summary>
    /// Left neighbours sit one unit along -x and right neighbours one unit along +z, both raised by
    /// 0.5 when the next tile is up.
    /// </summary>
    public Vector3 GetLeftBlockOffset(bool up)
    {
        return new Vector3(-1f, up ? 0.5f : 0f, 0f);
    }

    public Vector3 GetRightBlockOffset(bool up)
    {
        return new Vector3(0f, up ? 0.5f : 0f, 1f);
    }

    public void Awake()
    {
        _generator = GameObject.FindGameObjectWithTag("Generator").GetComponent<LevelGenerator>();
    }

    /// <summary>
    /// Appends maxDepth path tiles by recursion and returns the last one; at depth 0 the tile
    /// itself is returned. Left is chosen when the roll is 0 to 4 (half the time), and up when it
    /// is 4 to 9 (sixty percent).
    /// </summary>
    public LevelBlock GeneratePath(int maxDepth)
    {
        if (maxDepth > 0)
        {
            bool randomLeftDirection = Random.Range(0, 10) <= 4;
            bool randomUpDirection = Random.Range(0, 10) > 3;

            if (randomLeftDirection)
            {
                var block = _generator.InstantiateBlock(RowIndex + 1, ColIndex - 1, transform.position + GetLeftBlockOffset(randomUpDirection), BlockType.Walkable);
                block.IsOnPath = true;
                block.IsUp = randomUpDirection;
                LeftBlock = block;

                return block.GeneratePath(--maxDepth);
            }
            else
            {
                var block = _generator.InstantiateBlock(RowIndex + 1, ColIndex + 1, transform.position + GetRightBlockOffset(randomUpDirection), BlockType.Walkable);
                block.IsOnPath = true;
                block.IsUp = randomUpDirection;
                RightBlock = block;

                return block.GeneratePath(--maxDepth);
            }
        }

        return this;
    }

    /// <summary>
    /// Adds random off-path tiles in the next row, then moves one row along the path and repeats
    /// until maxRow. maxNoiseDepth limits how far each side branch grows, and the walk along the
    /// path passes the full depth on.
    /// </summary>
    public void AddNoiseBlocks(int maxNoiseDepth, int maxRow)
    {
        //noise
        if (RowIndex < maxRow)
        {
            if (maxNoiseDepth > 0)
            {
                var randomAdd = Random.Range(0, 10) <= 7;

                var nextPathBlock = _generator.GetPathBlockAtRow(RowIndex + 1);
                bool randomUp;

                // Noise within five columns of the next path tile copies that tile's height, which
                // keeps nearby tiles level with the path.
                if (Mathf.Abs(nextPathBlock.ColIndex - ColIndex) < 5)
                    randomUp = nextPathBlock.IsUp;
                else
                    randomUp = Random.Range(0, 10) > 2;


                var randomWalkable = Random.Range(0, 10) > 4;
                var randomDeadly = Random.Range(0, 10) > 7;
                // Half of the noise tiles are walkable; of the rest, 20% are deadly and 80%
                // non-walkable.
                var type = (randomWalkable ? BlockType.Walkable
                    : (randomDeadly ? BlockType.Deadly : BlockType.NonWalkable));

                var block = LeftBlock != null ? LeftBlock : _generator.GetBlockAtIndex(RowIndex + 1, ColIndex - 1); //check left block
                var blockDepth = maxNoiseDepth;

                // A side is filled only if no tile holds that cell yet, and the single randomAdd
                // roll decides both sides together.
                if (block == null && randomAdd)
                {
                    var noiseBlock = _generator.InstantiateBlock(RowIndex + 1, ColIndex - 1, transform.position + GetLeftBlockOffset(randomUp), type);
                    noiseBlock.IsOnPath = false;
                    noiseBlock.IsUp = randomUp;
                    LeftBlock = noiseBlock;
                    noiseBlock.AddNoiseBlocks(--blockDepth, maxRow);
                }

                block = RightBlock != null ? RightBlock : _generator.GetBlockAtIndex(RowIndex + 1, ColIndex + 1); //check right block
                if (block == null && randomAdd)
                {
                    var noiseBlock = _generator.InstantiateBlock(RowIndex + 1, ColIndex + 1, transform.position + GetRightBlockOffset(randomUp), type);
                    noiseBlock.IsOnPath = false;
                    noiseBlock.IsUp = randomUp;
                    RightBlock = noiseBlock;
                    // blockDepth was already decremented for the left side, so when both sides are
                    // added the right branch gets one less depth.
                    noiseBlock.AddNoiseBlocks(--blockDepth, maxRow);
                }
            }
            // The walk follows the side link that is marked as on the path, checking left first,
            // and ends when neither link is.
            if (LeftBlock != null && LeftBlock.IsOnPath)
            {
                LeftBlock.AddNoiseBlocks(maxNoiseDepth, maxRow);
            }
            else if (RightBlock != null && RightBlock.IsOnPath)
            {
                RightBlock.AddNoiseBlocks(maxNoiseDepth, maxRow);
            }
        }

    }

    public void SetAsHighScoreBlock(Transform signPrefab)
    {
        IsHighScore = true;
        _sign =  Instantiate(signPrefab);
        _sign.transform.position = transform.position;
        _sign.Translate(-0.2f, 0.5f, 0.2f);
        _sign.Rotate(0f, 90f, 0f);
    }

    /// <summary>
    /// Adds a raised tile of the given type on the left and returns it, so calls can be chained to
    /// build fixed layouts.
    /// </summary>
    public LevelBlock AddLeftBlock(BlockType type)
    {
        var block = _generator.InstantiateBlock(RowIndex + 1, ColIndex - 1, transform.position + GetLeftBlockOffset(true), type);
        block.IsOnPath = false;
        block.IsUp = true;
        LeftBlock = block;

        return block;
    }

    public LevelBlock AddRightBlock(BlockType type)
    {
        var block = _generator.InstantiateBlock(RowIndex + 1, ColIndex + 1, transform.position + GetRightBlockOffset(true), type);
        block.IsOnPath = false;
        block.IsUp = true;
        RightBlock = block;

        return block;
    }

    public override string ToString()
    {
        return string.Format("{0} - row:{1}, col:{2}", BlockType, RowIndex, ColIndex);
    }


    /// <summary>
    /// The sound and sign pulse happen only the first time, because IsHighScore is cleared
    /// afterwards.
    /// </summary>
    public virtual void WalkOn()
    {
        if (IsHighScore && _sign != null)
        {
            GameObject.FindGameObjectWithTag("Player").GetComponent<AudioSource>().PlayOneShot(HighScoreBeatenSound);
            
            LeanTween.scaleZ(_sign.gameObject, _sign.transform.localScale.z * 1.3f, 0.4f).setEase(LeanTweenType.easeInBack);
            // This tween waits 0.4 s for the first one to finish, then scales back to the original
            // depth.
            LeanTween.scaleZ(_sign.gameObject, _sign.transform.localScale.z, 0.4f).setEase(LeanTweenType.easeOutElastic).setDelay(0.4f);

            IsHighScore = false;
        }
    }
}
