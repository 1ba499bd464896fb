/*
 * Tracks the player's gear lever as a cell of a ShiftGraph and turns Move input into lever moves
 * and gear changes. Construct takes the gear count from the race config and hooks the Move action.
 * Awake builds the graph and the ratio table and puts the lever at the graph's center. OnDestroy
 * unhooks the action. ShifterMoveInput slides the lever through MoveShifter, raises
 * OnCurrentCellChanged and, when the labeled gear differs, OnGearShift, while the clutch methods
 * turn on and off a lock on gear cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ShiftPattern;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Zenject;

public class PlayerGearShifter : MonoBehaviour, IGearShifter
{
    /* Gears here should always have 0 in 0th place.
     */
    [SerializeField]
    [Range(0, 5)]
    private float[] gears;

    [SerializeField]
    private int gearCount = 6;

    public float[] Gears => gears;

    private bool _shiftingLocked = false;

    public Cell CurrentCell { get; private set; }
    
    public ShiftGraph CurrentGraph { get; private set; }

    public Action<int> OnGearShift { get; set; }

    public UnityEvent<Cell, Cell> OnCurrentCellChanged;

    [SerializeField]
    private Animator shifterAnimator;

    private InputActionAsset _inputActionAsset;

    private void Awake()
    {
        // The 10x10 grid is built with the race config's numberOfGears: the scene's context runs
        // the injected Construct, which sets gearCount, before any Awake of the scene.
        CurrentGraph = ShiftPatternGenerator.GenerateComplete(10, 10, gearCount, true);
        // There is one ratio per gear plus index 0, each 0.8 times the one before: with gearCount
        // 6 the entries run 8, 6.4, 5.12, 4.096, 3.277, 2.621, 2.097, and then index 0 is
        // overwritten.
        gears = Enumerable.Range(0, gearCount + 1).Select(i => 8f * Mathf.Pow(0.8f, i)).ToArray();
        gears[0] = 0f;
        CurrentCell = CurrentGraph.center;
    }
    
    [Inject]
    public void Construct(GameManager gameManager, InputActionAsset inputActionAsset)
    {
        gearCount = gameManager.GetCurrentRaceConfig().numberOfGears;
        _inputActionAsset = inputActionAsset;
        inputActionAsset.FindActionMap("Player").FindAction("Move").performed += ShifterMoveInput;
        inputActionAsset.FindActionMap("Player").FindAction("Move").canceled += ShifterMoveInput;
    }

    // The input asset outlives the race scene, so the handler leaves it with this shifter.
    private void OnDestroy()
    {
        _inputActionAsset.FindActionMap("Player").FindAction("Move").performed -= ShifterMoveInput;
        _inputActionAsset.FindActionMap("Player").FindAction("Move").canceled -= ShifterMoveInput;
    }
    
    public void ShifterMoveInput(InputAction.CallbackContext context)
    {
        // While locked, a lever resting on a labeled cell ignores all input; on an unlabeled cell
        // it can still move, but MoveShifter is told to stop short of labeled cells.
        if (_shiftingLocked && CurrentGraph.labels.ContainsKey(CurrentCell))
        {
            return;
        }
        
        var inputVectorV2 = context.ReadValue<Vector2>();
        if (inputVectorV2 == Vector2.zero)
        { 
            return;
        }
        
        // Rotate the shifter's animation to face the movement direction
        if (inputVectorV2 == Vector2.up)
        {
            shifterAnimator.SetTrigger("UP");
        }
        else if (inputVectorV2 == Vector2.down)
        {
            shifterAnimator.SetTrigger("DOWN");
        }
        else if (inputVectorV2 == Vector2.left)
        {
            shifterAnimator.SetTrigger("RIGHT");
        }
        else if (inputVectorV2 == Vector2.right)
        {
            shifterAnimator.SetTrigger("LEFT");
        }
        
        
        var inputVector = Vector3Int.zero;
        // Rounding snaps analogue input to a grid step: (0.71, 0.71) becomes (1, 1), a diagonal
        // target that MoveShifter follows only if the graph links those cells.
        inputVector.x = Mathf.RoundToInt(inputVectorV2.x);
        inputVector.y = Mathf.RoundToInt(inputVectorV2.y);
        
        var newCell = MoveShifter(CurrentGraph, CurrentCell, inputVector, !_shiftingLocked);
        // This is raised even when the lever did not move, so listeners hear of every non-zero
        // input.
        OnCurrentCellChanged?.Invoke(CurrentCell, newCell);
        if (newCell.Equals(CurrentCell)) return;
        
        var oldGear = CurrentGraph.labels.GetValueOrDefault(CurrentCell, 0);
        var newGear = CurrentGraph.labels.GetValueOrDefault(newCell, 0);
        if (newGear != oldGear)
        {
            Debug.Log($"GearShifted: {newGear}");
            OnGearShift?.Invoke(newGear);
        }
        
        // CurrentCell changes only after OnGearShift, so a listener calling GetCurrentGear inside
        // it still reads the previous gear.
        CurrentCell = newCell;
    }

    /// <summary>
    /// Takes one step in the input direction, then keeps stepping while the cell it stands on has
    /// exactly two neighbours. It stops where the next straight step is not a neighbour (a
    /// junction, corner or dead end) or, when canShiftIntoFinal is false, just before a labeled
    /// cell.
    /// </summary>
    private static Cell MoveShifter(ShiftGraph graph, Cell currentCell, Vector3Int inputVector, bool canShiftIntoFinal)
    {
        
        var shiftedYet = false;
        while (graph.adjacency.TryGetValue(currentCell, out var adj) 
               && (!shiftedYet || adj.Count == 2))
        {
            shiftedYet = true;
            var potentialNextCell = new Cell
            {
                col = currentCell.col + inputVector.x,
                row = currentCell.row + inputVector.y
            };
                
            if (!adj.TryGetValue(potentialNextCell, out var con) 
                || !canShiftIntoFinal && graph.labels.ContainsKey(con)) break;

            currentCell = con;
        }

        return currentCell;
    }
    
    public float GetCurrentGearRatio() => gears[CurrentGraph.labels.GetValueOrDefault(CurrentCell, 0)];

    public int GetCurrentGear() => CurrentGraph.labels.GetValueOrDefault(CurrentCell, 0);

    public float GetGearRatio(int gear) => Gears[gear];

    public void ClutchPressed()
    {
        _shiftingLocked = false;
    }

    public void ClutchReleased()
    {
        _shiftingLocked = true;
    }
}
