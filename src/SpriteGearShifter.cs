/*
 * Draws the injected PlayerGearShifter's shift pattern on a Tilemap and moves a lever sprite to
 * follow it. Construct stores the shifter and subscribes UpdateShifter to its OnCurrentCellChanged
 * event. Start builds a tile for every combination of up, down, left and right links. It then
 * paints each cell in the graph's adjacency with the tile for its links, places a number over each
 * gear cell, and sets the sprite on the current cell. After that, each change the shifter reports
 * only moves the sprite; the tiles and numbers are not redrawn.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using Zenject;

public class SpriteGearShifter : MonoBehaviour
{
    [SerializeField]
    private Tilemap shifterTilemap;

    [Header("No Connections")]
    [SerializeField] private Sprite _pipeNone;

    [Header("Dead Ends")]
    [SerializeField] private Sprite _pipeUp;
    [SerializeField] private Sprite _pipeDown;
    [SerializeField] private Sprite _pipeLeft;
    [SerializeField] private Sprite _pipeRight;

    [Header("Straight")]
    [SerializeField] private Sprite _pipeVertical;
    [SerializeField] private Sprite _pipeHorizontal;

    [Header("Corners")]
    [SerializeField] private Sprite _pipeCornerUL;
    [SerializeField] private Sprite _pipeCornerUR;
    [SerializeField] private Sprite _pipeCornerDL;
    [SerializeField] private Sprite _pipeCornerDR;

    [Header("T-Junctions")]
    [SerializeField] private Sprite _pipeTUp;
    [SerializeField] private Sprite _pipeTDown;
    [SerializeField] private Sprite _pipeTLeft;
    [SerializeField] private Sprite _pipeTRight;

    [Header("Cross")]
    [SerializeField] private Sprite _pipeCross;

    [SerializeField]
    private GameObject NumberTemplate;

    [SerializeField]
    private GameObject shifterSprite;
    
    private Dictionary<(bool up, bool down, bool left, bool right), Tile>
        _pipeTiles = new();

    private void Start()
    {

        _pipeTiles[(false, false, false, false)] = CreateTile(_pipeNone);
        _pipeTiles[(true, false, false, false)] = CreateTile(_pipeUp);
        _pipeTiles[(false, true, false, false)] = CreateTile(_pipeDown);
        _pipeTiles[(false, false, true, false)] = CreateTile(_pipeLeft);
        _pipeTiles[(false, false, false, true)] = CreateTile(_pipeRight);
        _pipeTiles[(true, true, false, false)] = CreateTile(_pipeVertical);
        _pipeTiles[(false, false, true, true)] = CreateTile(_pipeHorizontal);
        _pipeTiles[(true, false, true, false)] = CreateTile(_pipeCornerUL);
        _pipeTiles[(true, false, false, true)] = CreateTile(_pipeCornerUR);
        _pipeTiles[(false, true, true, false)] = CreateTile(_pipeCornerDL);
        _pipeTiles[(false, true, false, true)] = CreateTile(_pipeCornerDR);
        _pipeTiles[(true, true, true, false)] = CreateTile(_pipeTLeft);
        _pipeTiles[(true, true, false, true)] = CreateTile(_pipeTRight);
        _pipeTiles[(true, false, true, true)] = CreateTile(_pipeTUp);
        _pipeTiles[(false, true, true, true)] = CreateTile(_pipeTDown);
        _pipeTiles[(true, true, true, true)] = CreateTile(_pipeCross);

        // Start runs after the Awake of objects active at scene load, so the shifter's graph and
        // current cell are already set here.
        var graph = _playerGearShifter.CurrentGraph;

        shifterTilemap.ClearAllTiles();
        foreach (var (cell, neighbors) in graph.adjacency)
        {
            // adjacency for each tile
            var adj = (up: false, down: false, left: false, right: false);

            foreach (var neighbor in neighbors)
            {
                // Row plus one counts as up, matching MoveShifter, where an up input adds 1 to the
                // row. For example, a cell at row 3, column 4 linked to (4, 4) and (3, 5) gets up
                // and right, giving the upper-right corner tile; links that are not one orthogonal
                // step away set no flag.
                if (neighbor.row == cell.row + 1 && neighbor.col == cell.col)
                    adj.up = true;
                else if (neighbor.row == cell.row - 1 && neighbor.col == cell.col)
                    adj.down = true;
                else if (neighbor.row == cell.row && neighbor.col == cell.col - 1)
                    adj.left = true;
                else if (neighbor.row == cell.row && neighbor.col == cell.col + 1)
                    adj.right = true;
            }
            
            shifterTilemap.SetTile(new Vector3Int(cell.col, cell.row),
                _pipeTiles[adj]);
        }

        // add gear numbers
        foreach (var numberedTile in graph.GetGearPositions())
        {
            // CellToWorld gives the cell's corner; the half-unit offset centers the number when
            // cells are one unit wide.
            var numberPos = shifterTilemap.CellToWorld(
                new Vector3Int(numberedTile.col, numberedTile.row)) + 
                                        new Vector3(.5f, .5f);
                
            // Each copy of the template is placed under the tilemap, and SetActive(true) shows the
            // copy even if the template itself is kept inactive.
            var numberObj = Instantiate(NumberTemplate, numberPos, Quaternion.identity,
                shifterTilemap.transform);
            numberObj.GetComponent<TextMeshPro>().text = 
                graph.labels[numberedTile].ToString();
            numberObj.SetActive(true);
        }

        // place shifter at the current cell
        var currentCell = _playerGearShifter.CurrentCell;
        shifterSprite.transform.position =
            shifterTilemap.CellToWorld(
                new Vector3Int(currentCell.col, currentCell.row)) +
            new Vector3(.5f, .5f);
    }

    private PlayerGearShifter _playerGearShifter;

    [Inject]
    private void Construct(PlayerGearShifter playerGearShifter)
    {
        _playerGearShifter = playerGearShifter;
        _playerGearShifter.OnCurrentCellChanged.AddListener(UpdateShifter);
    }

    private Tile CreateTile(Sprite sprite)
    {
        var tile = ScriptableObject.CreateInstance<Tile>();
        tile.sprite = sprite;
        return tile;
    }

    /// <summary>
    /// oldCell is unused; since the event also fires when the lever stays put, the sprite is then
    /// simply set to the same place.
    /// </summary>
    private void UpdateShifter(ShiftPattern.Cell oldCell, ShiftPattern.Cell newCell)
    {
        shifterSprite.transform.position =
            shifterTilemap.CellToWorld(
                new Vector3Int(newCell.col, newCell.row)) +
            new Vector3(.5f, .5f);
    }
}
