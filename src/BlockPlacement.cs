/*
 * Turns pointer input into edits of the tile world. On desktop a held mouse button places blocks
 * or torches directly and mines with item "20", while on touch devices touches only position marks
 * and a cursor that ActPlacement later acts on. The selected item string in i picks the action by
 * its first character, and its second character indexes the tile and prefab arrays. Cells come
 * from flooring world coordinates, rounding them down to a chunk origin with GetChunkMainPos and
 * finding that chunk among _chunkRoot's children with GetChunk. Update runs every frame to choose
 * the input path and keep the marker objects in step with the selected item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class BlockPlacement : MonoBehaviour
{
    public Generation g;
    public TileInformation ti;
    public Player pm;
    public Inventory i;
    public PauseMenu psm;
    public ItemRegistry ir;
    public PlayerAnims pa;

    /// <summary>
    /// While true, Update skips both input paths; the release handling and marker upkeep below
    /// still run.
    /// </summary>
    public bool _playMenu;
    /// <summary>
    /// Parent of spawned drops and torches; torch placement scans these children to find an
    /// existing torch at the same spot.
    /// </summary>
    public GameObject _itemsRoot;
    /// <summary>
    /// Each child is read as a Chunk by GetChunk.
    /// </summary>
    public GameObject _chunkRoot;
    public GameObject _player;
    /// <summary>
    /// Single cursor object for item "20" and '4' items; ActPlacement reads its position as the
    /// target for those items.
    /// </summary>
    public GameObject _markedBlock;
    /// <summary>
    /// Holds the per-cell marks made by touch for '1' items; a mark with z 0 was made during the
    /// current press, and one with z 1 belongs to a press that has ended.
    /// </summary>
    public GameObject _markedBlockRoot;
    [HideInInspector] public Vector3 _playerPos;

    /// <summary>
    /// Cells whose mark a touch just removed; each stays listed for half a second so the same
    /// ongoing touch does not recreate the mark.
    /// </summary>
    private List<Vector3> _markedPositions = new List<Vector3>();
    /// <summary>
    /// Counts mining hits in frames or calls, not seconds; a tile breaks once it passes 2.
    /// </summary>
    private float _timer;

    private void Update()
    {
        _playerPos = _player.transform.position;
        _playerPos.y -= 1;
        
        // No placement or mining happens while i._follow is true.
        if (!_playMenu && i._follow == false)
        {
            if (pm._pc)
            {
                blockPlacementPc();
            }
            else
            {
                blockPlacementMobile();
            }
        }

        // When the press ends, marks made during it (z 0) move to z 1, leaving x and y unchanged,
        // so the next tap on that cell removes them instead of being treated as part of the same
        // press.
        if (Input.GetMouseButtonUp(0))
        {
            foreach (Transform markedBlock in _markedBlockRoot.transform)
            {
                if (markedBlock.position.z == 0f)
                {
                    Vector3 releasedPos = markedBlock.position;
                    releasedPos.z = 1f;
                    markedBlock.position = releasedPos;
                }
            }
        }

        // Markers follow the selected item: '1' items hide the cursor and keep the marks, "20" and
        // '4' items hide (but keep) the marks and show the cursor, and any other item hides the
        // cursor and destroys every mark.
        if (i._currentItem[0] == '1')
        {
            _markedBlock.SetActive(false);
        }
        else if (i._currentItem == "20" || i._currentItem[0] == '4' )
        {
            foreach (Transform markedBlock in _markedBlockRoot.transform)
            {
                markedBlock.gameObject.SetActive(false);
            }
            _markedBlock.SetActive(true);
            return;
        }
        else
        {
            _markedBlock.SetActive(false);
            foreach (Transform markedBlock in _markedBlockRoot.transform)
            {
                Destroy(markedBlock.gameObject);
            }
        }
    }

    /// <summary>
    /// Runs only while there are no touches. The world point under the mouse is floored to a cell,
    /// e.g. (3.7, -0.2) becomes cell (3, -1).
    /// </summary>
    public void blockPlacementPc()
    {
        if (Input.touchCount < 1) 
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
     
            if (Input.GetMouseButton(0))
            {
                // '1' items place a tile and '4' items place a torch-like prefab; both need at
                // least one in the selected slot, no pause and no UI under the pointer.
                if (i._currentItem[0] == '1' || i._currentItem[0] == '4')
                {
                    if (i._itemNumber[i._currentPosition] > 0 && psm._isPaused == false && !IsPointerOverUIObject())
                    {
                        mousePos.z = 0;
                        int mousePosX = (int)Math.Floor(mousePos.x);
                        int mousePosY = (int)Math.Floor(mousePos.y);
                        int mousePosZ = 0;
                        Vector3Int pos = new Vector3Int(mousePosX, mousePosY, mousePosZ);

                        
                        // Chunks are looked up by the multiple of g._size at or below each
                        // coordinate, so both axes are rounded down first.
                        int chunkMainPosX = GetChunkMainPos(mousePosX);
                        int chunkMainPosY = GetChunkMainPos(mousePosY);
                        Chunk ch = GetChunk(chunkMainPosX, chunkMainPosY);
                
                        // -1 marks an empty cell; placing only ever happens into one, and only in a
                        // loaded chunk.
                        if (ch != null && ch.GetChunkTile(new Vector3Int(pos.x, pos.y, 0)) == -1)
                        {
                            // The second character is a digit index: for "13", '3' - '0' gives 3,
                            // selecting ti._tile[3] or ir._itemBlocks[3].
                            int tilePosition = i._currentItem[1] - '0';

                            if (i._currentItem[0] == '1')
                            {
                                ch.SetChunkTile(pos, ti._tile[tilePosition],false);
                                i._itemNumber[i._currentPosition] -= 1;
                            }
                            else
                            {
                                // The prefab sits at offset (0.4, 0.5) inside the cell; an
                                // existing torch is matched by that exact position and the
                                // TorchLight tag, so only one is placed per cell.
                                Vector3 itemPos = pos;
                                itemPos.y += 0.5f;
                                itemPos.x += 0.4f;
                                bool spawnTorch = true;
                                foreach (Transform item in _itemsRoot.transform)
                                {
                                    if (item.position == itemPos)
                                    {
                                        if (item.tag == "TorchLight")
                                        {
                                            spawnTorch = false;
                                        }
                                    }
                                }
                                Vector3Int blockPosBot = pos;
                                blockPosBot.y -= 1;
                                Vector3Int blockPosRight = pos;
                                blockPosRight.x += 1;
                                Vector3Int blockPosLeft = pos;
                                blockPosLeft.x -= 1;
                                // A torch needs an occupied cell directly below, to the right or
                                // to the left, read through the target cell's chunk.
                                if (ch.GetChunkTile(blockPosBot) != -1 || ch.GetChunkTile(blockPosRight) != -1 || ch.GetChunkTile(blockPosLeft) != -1)
                                {
                                    if (spawnTorch)
                                    {
                                        Instantiate(ir._itemBlocks[tilePosition], itemPos, transform.rotation, _itemsRoot.transform);
                                        // The new instance is found again by position and tag,
                                        // marked not collectable and made kinematic so it stays in
                                        // place; the count drops only when something was spawned.
                                        foreach (Transform item in _itemsRoot.transform)
                                        {
                                            if (item.position == itemPos)
                                            {
                                                if (item.tag == "TorchLight")
                                                {
                                                    item.gameObject.GetComponent<ItemHandler>()._collectable = false;
                                                    item.gameObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
                                                }
                                            }
                                        }
                                        i._itemNumber[i._currentPosition] -= 1;
                                    }
                                }
                                
                            }
                            // Slots refresh whenever the target cell was empty, even if no torch
                            // was spawned.
                            i.UpdateSlots();
                        }
                    }
                }
            }
            
            // Item "20" mines the tile under the mouse; "22" and "23" only start their animations,
            // and only while pa's _tree or _sword flag is clear.
            if (Input.GetMouseButton(0))
            {
                if (i._currentItem[0] == '2' && psm._isPaused == false)
                {
                    if (i._currentItem == "20")
                    {
                        mousePos.z = 0;
                        int mousePosX = (int)Math.Floor(mousePos.x);
                        int mousePosY = (int)Math.Floor(mousePos.y);
                        int mousePosZ = 0;
                        Vector3Int pos = new Vector3Int(mousePosX, mousePosY, mousePosZ);

                        
                        int chunkMainPosX = GetChunkMainPos(mousePosX);
                        int chunkMainPosY = GetChunkMainPos(mousePosY);
                        Chunk ch = GetChunk(chunkMainPosX, chunkMainPosY);
                        // The loop finds which tile index the cell holds; an empty cell (-1)
                        // matches none, and a hit counts only while pa._block is false.
                        for (int tilePosition = 0; tilePosition < ti._tile.Length; tilePosition++)
                        {
                            if (ch != null && ch.GetChunkTile(new Vector3Int(pos.x, pos.y, 0)) == tilePosition && !pa._block)
                            {
                                // _timer rises by one per counted frame, so holding the button
                                // breaks the tile on the third (1, 2, 3 > 2): one is taken from
                                // the selected slot, the cell is cleared and ir._blocks for that
                                // index drops at the mouse point.
                                _timer += 1;
                                pa.PickAxeAnim();
                                if (_timer > 2)
                                {
                                    _timer = 0;
                                    i._itemNumber[i._currentPosition] -= 1;
                                    i.UpdateSlots();
                                    ch.SetChunkTile(pos, null,false);
                                    Instantiate(ir._blocks[tilePosition], mousePos, transform.rotation, _itemsRoot.transform);
                                }
                            }
                        }
                    }
                    else if (i._currentItem == "22")
                    {
                        if (!pa._tree)
                        {
                            pa.AxeAnim();
                        }
                    }
                    else if (i._currentItem == "23")
                    {
                        if (!pa._sword)
                        {
                            pa.SwordAnim();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Started when a touch removes a mark; after 0.5 s the first equal entry leaves
    /// _markedPositions and the cell can be marked again.
    /// </summary>
    private IEnumerator DeletedMarkedPosition(Vector3 pos)
    {
        yield return new WaitForSeconds(.5f);
        _markedPositions.Remove(pos);
    }

    /// <summary>
    /// Only the first touch is read. Positions here are cell centres, e.g. cell (3, -1) becomes
    /// (3.5, -0.5, 0), which is where marks and the cursor are drawn.
    /// </summary>
    private void blockPlacementMobile()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            Vector3 touchPos = Camera.main.ScreenToWorldPoint(touch.position);
            
            // For '1' items a touch on an empty cell toggles a mark: a new mark is made if none is
            // there, a mark from an ended press (z 1) is destroyed and the cell blocked for 0.5 s,
            // and a mark from the current press (z 0) is left alone.
            if (i._currentItem[0] == '1' && i._itemNumber[i._currentPosition] > 0 && psm._isPaused == false && !IsPointerOverUIObject())
            {
                // Marks hidden by Update while another item was selected become visible again
                // here.
                foreach (Transform markedBlock in _markedBlockRoot.transform)
                {
                    markedBlock.gameObject.SetActive(true);
                }
                
                touchPos.z = 0;
                int touchPosX = (int)Math.Floor(touchPos.x);
                int touchPosY = (int)Math.Floor(touchPos.y);
                int touchPosZ = 0;
                Vector3 pos = new Vector3Int(touchPosX, touchPosY, touchPosZ);
                pos.x += 0.5f;
                pos.y += 0.5f;
                
                // posKey is the same cell with z 1, the form a mark takes after its press ended.
                Vector3 posKey = pos;
                posKey.z = 1f;
                bool sameMarkedPos = false;
                
                int chunkMainPosX = GetChunkMainPos(touchPosX);
                int chunkMainPosY = GetChunkMainPos(touchPosY);
                Chunk ch = GetChunk(chunkMainPosX, chunkMainPosY);
                
                if (ch.GetChunkTile(new Vector3Int(touchPosX, touchPosY, 0)) == -1)
                {
                    foreach (Transform markedBlock in _markedBlockRoot.transform)
                    {
                        if (markedBlock.position == pos || markedBlock.position == posKey)
                        {
                            if (markedBlock.position.z == 1f)
                            {
                                _markedPositions.Add(pos);
                                Destroy(markedBlock.gameObject);
                                StartCoroutine(DeletedMarkedPosition(pos));
                            }
                            sameMarkedPos = true;
                        }
                    }

                    // Recently removed cells also count as marked, so a finger held in place does
                    // not bring a mark straight back.
                    for (int i = 0; i < _markedPositions.Count; i++)
                    {
                        if (_markedPositions[i] == pos)
                        {
                            sameMarkedPos = true;
                        }
                    }
                    if (!sameMarkedPos)
                    {
                        Instantiate(_markedBlock, pos, transform.rotation, _markedBlockRoot.transform);
                    }
                }
            }
            else if (i._currentItem == "20" || i._currentItem[0] == '4')
            {
                if (i._itemNumber[i._currentPosition] > 0 && psm._isPaused == false && !IsPointerOverUIObject())
                {
                    touchPos.z = 0;
                    int touchPosX = (int)Math.Floor(touchPos.x);
                    int touchPosY = (int)Math.Floor(touchPos.y);
                    int touchPosZ = 0;
                    Vector3 pos = new Vector3Int(touchPosX, touchPosY, touchPosZ);

                    pos.x += 0.5f;
                    pos.y += 0.5f;
                    
                    int chunkMainPosX = GetChunkMainPos(touchPosX);
                    int chunkMainPosY = GetChunkMainPos(touchPosY);
                    Chunk ch = GetChunk(chunkMainPosX, chunkMainPosY);
                
                    if (ch.GetChunkTile(new Vector3Int(touchPosX, touchPosY, 0)) != -1 && i._currentItem == "20")
                    {
                        _markedBlock.transform.position = pos;
                        return;
                    }

                    if (ch.GetChunkTile(new Vector3Int(touchPosX, touchPosY, 0)) == -1 && i._currentItem[0] == '4')
                    {
                        _markedBlock.transform.position = pos;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Acts on what touch input selected: '1' items fill every marked empty cell while the slot
    /// lasts, "20" counts one hit on the tile under the cursor, and '4' places a torch at the
    /// cursor cell. No UI-hit test is made here.
    /// </summary>
    public void ActPlacement()
    {
        if (i._currentItem[0] == '1')
        {
           if (i._itemNumber[i._currentPosition] > 0 && psm._isPaused == false)
           {
                // Marks in unloaded chunks or on filled cells are kept. Destroy takes effect at
                // the end of the frame, so destroying marks inside this loop does not disturb it.
                foreach (Transform markedBlock in _markedBlockRoot.transform)
                {
                    Vector3Int pos = new Vector3Int(0, 0, 0);
                    // Marks are centred, so flooring gives back the cell: 3.5 gives 3 and -0.5
                    // gives -1.
                    pos.x = (int)Math.Floor(markedBlock.position.x);
                    pos.y = (int)Math.Floor(markedBlock.position.y);
            
                    int chunkMainPosX = GetChunkMainPos(pos.x);
                    int chunkMainPosY = GetChunkMainPos(pos.y);
                    Chunk ch = GetChunk(chunkMainPosX, chunkMainPosY);
            
                    if (ch != null && ch.GetChunkTile(new Vector3Int(pos.x, pos.y, 0)) == -1)
                    {
                        if (i._itemNumber[i._currentPosition] > 0)
                        {
                            // Same digit index as in blockPlacementPc, read through Convert rather
                            // than character arithmetic.
                            int nr = Convert.ToInt32(new string(i._currentItem[1],1));
                            ch.SetChunkTile(pos, ti._tile[nr],false);
                            i._itemNumber[i._currentPosition] -= 1;
                            i.UpdateSlots();
                            Destroy(markedBlock.gameObject);
                        }
                    }
                } 
           }
           
        }
        else if (i._currentItem[0] == '2')
        {
            if (i._itemNumber[i._currentPosition] > 0 && psm._isPaused == false)
            {
                if (i._currentItem == "20")
                {
                    Vector3Int pos = new Vector3Int(0, 0, 0);
                    pos.x = (int)Math.Floor(_markedBlock.transform.position.x);
                    pos.y = (int)Math.Floor(_markedBlock.transform.position.y);
                
                    int chunkMainPosX = GetChunkMainPos(pos.x);
                    int chunkMainPosY = GetChunkMainPos(pos.y);
                    Chunk ch = GetChunk(chunkMainPosX, chunkMainPosY);
        
                    // One hit per call, so the third call breaks the tile; the drop spawns at the
                    // cell's integer corner, not at a pointer point.
                    for (int tilePosition = 0; tilePosition < ti._tile.Length; tilePosition++)
                    {
                        if (ch != null && ch.GetChunkTile(new Vector3Int(pos.x, pos.y, 0)) == tilePosition && !pa._block)
                        {
                            _timer += 1;
                            pa.PickAxeAnim();
                            if (_timer > 2)
                            {
                                _timer = 0;
                                i._itemNumber[i._currentPosition] -= 1;
                                i.UpdateSlots();
                                ch.SetChunkTile(pos, null,false);
                                Instantiate(ir._blocks[tilePosition], pos, transform.rotation, _itemsRoot.transform);
                            }
                        }
                    }
                }
                else if (i._currentItem == "22")
                {
                    if (!pa._tree)
                    {
                        pa.AxeAnim();
                    }
                }
                else if (i._currentItem == "23")
                {
                    if (!pa._sword)
                    {
                        pa.SwordAnim();
                        return;
                    }
                }
            }
           
        }
        else if (i._currentItem[0] == '4')
        {
            if (i._itemNumber[i._currentPosition] > 0 && psm._isPaused == false)
            {
                Vector3Int pos = new Vector3Int(0, 0, 0);
                pos.x = (int)Math.Floor(_markedBlock.transform.position.x);
                pos.y = (int)Math.Floor(_markedBlock.transform.position.y);

                bool spawnTorch = true;
                foreach (Transform item in _itemsRoot.transform)
                {
                    // Same one-torch-per-cell test as on desktop, with the offset added to the
                    // floored cursor cell.
                    if (item.position == (Vector3)pos + new Vector3(0.4f, 0.5f, 0f))
                    {
                        if (item.tag == "TorchLight")
                        {
                            spawnTorch = false;
                        }
                    }
                }
                
                Vector3Int blockPosBot = pos;
                blockPosBot.y -= 1;
                Vector3Int blockPosRight = pos;
                blockPosRight.x += 1;
                Vector3Int blockPosLeft = pos;
                blockPosLeft.x -= 1;
                
                int chunkMainPosX = GetChunkMainPos(pos.x);
                int chunkMainPosY = GetChunkMainPos(pos.y);
                Chunk ch = GetChunk(chunkMainPosX, chunkMainPosY);
                
                int tilePosition = i._currentItem[1] - '0';

                // A missing chunk stops placement before the neighbour test; the torch spawns at
                // the same (0.4, 0.5) offset and is fixed in place as on desktop.
                if (ch != null && (ch.GetChunkTile(blockPosBot) != -1 || ch.GetChunkTile(blockPosRight) != -1 ||
                    ch.GetChunkTile(blockPosLeft) != -1))
                {
                    if (spawnTorch)
                    {
                        
                        Vector3 itemPos = pos;
                        itemPos.y += 0.5f;
                        itemPos.x += 0.4f;
                        Instantiate(ir._itemBlocks[tilePosition], itemPos, transform.rotation, _itemsRoot.transform);
            
                        foreach (Transform item in _itemsRoot.transform)
                        {
                            if (item.position == itemPos)
                            {
                                if (item.tag == "TorchLight")
                                {
                                    item.gameObject.GetComponent<ItemHandler>()._collectable = false;
                                    item.gameObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
                                }
                            }
                        }
                        
                        i._itemNumber[i._currentPosition] -= 1;
                        i.UpdateSlots();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rounds a coordinate down to a multiple of g._size by stepping down at most g._size times;
    /// setting i to g._size ends the loop once a multiple is reached. C#'s % keeps the sign, so
    /// negatives keep stepping down: with a _size of 16, 37 gives 32, 0 stays 0 and -3 gives -16.
    /// </summary>
    private int GetChunkMainPos(int start)
    {
        for (int i = 0; i < g._size; i++)
        {
            if (start % g._size == 0)
            {
                i = g._size;
            }
            else
            {
                start--;
            }
        }
        return start;
    }

    /// <summary>
    /// Searches _chunkRoot's children one by one for the chunk whose _position equals the given
    /// origin, and returns null when none is loaded.
    /// </summary>
    private Chunk GetChunk(int chunkX, int chunkY)
    {
        foreach (Transform chunk in _chunkRoot.transform)
        {
            Chunk ch = chunk.GetComponent<Chunk>();

            int x = ch._position.x;
            int y = ch._position.y;
            if (x == chunkX && y == chunkY)
            {
                return ch;
            }
        }
        return null;
    }

    private bool IsPointerOverUIObject() //true if pointer is over a UI element
    {
        // Raycasts the mouse position through every raycaster the current EventSystem knows; any
        // hit counts, not only buttons.
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
        pointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerEventData, results);
        return results.Count > 0;
    }
}
