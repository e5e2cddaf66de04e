/*
 * Runs a pipe-routing puzzle on a grid of PowerSingleCircuit cells. Interacting from the menu
 * scatters random locked obstacle cells, shows the grid and starts PipePowerUpdateCoroutine. That
 * coroutine waits for the first click, fills the start node, then walks the flow cell by cell by
 * each cell's shape. On success it fills the end node; on failure it locks the grid. CurrentState
 * drives the display: ShowScreen stops the running coroutines, fires the state's event and
 * restarts ScreenUpdateCoroutine, which cycles that state's screen materials. A failed run starts
 * a ten-second countdown, after which ResetScreen returns every cell and node to the menu.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static TalnoDex.Scripts.Collectable;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class PowerCircuit : MonoBehaviour, IObjectInteractable, ISaveLoadObject
{
    /// <summary>
    /// Written in ShowScreen's Done branch with the configured collection type, unless
    /// _disableCollectionCheck is set.
    /// </summary>
    [SerializeField] private IntCollection _ItemCollection;
    [SerializeField] private CollectionType _collectionType;
    [SerializeField] private CollectionTypeEvent ItemCollectionEvent;
    [SerializeField] private bool _disableCollectionCheck;
    [SerializeField] private DifficultyLevelVariable _difficultyLevelVariable;
    /// <summary>
    /// Set by Interact to block repeated interaction. ScreenUpdateCoroutine clears it after every
    /// screen delay, so the console can be used again once the current screen has shown.
    /// </summary>
    [field: SerializeField] public bool WasInteracted { get; set; }
    [field: SerializeField] public string ActionText { get; set; }
    [field: SerializeField] public int RequiredPlayerLevel { get; set; }
    [field: SerializeField] public bool IsDone { get; set; }

    [SerializeField] public UnityEvent onStart;
    [SerializeField] public UnityEvent onInteract;
    [SerializeField] public UnityEvent onMenuShow;
    [SerializeField] public UnityEvent onGamePlayShow;
    [SerializeField] public UnityEvent onClick;
    [SerializeField] public UnityEvent onAccessGranted;
    [SerializeField] public UnityEvent onAccessDenied;
    
    [SerializeField] public BoxCollider currentCollider;

    [SerializeField] public MeshRenderer renderer;
    [SerializeField] public GameObject accessGrantedObject;
    [SerializeField] public GameObject accessDeniedObject;

    [SerializeField] public GameObject powerGridText;
    [SerializeField] public PowerSingleCircuit startNode;
    [SerializeField] public PowerSingleCircuit endNode;
    [SerializeField] public List<Transform> startPivots;
    [SerializeField] public List<Transform> endPivots;
    [SerializeField] public List<PowerSingleCircuit> circuits;
    /// <summary>
    /// Extra objects shown with the grid in gameplay and during lockout, and hidden by ResetScreen.
    /// </summary>
    [SerializeField] public List<GameObject> otherCircuits;
    [SerializeField] public List<PowerSingleCircuit.CircuisModeMaterial> materials;
    [SerializeField] public Material emptyMaterial;

    /// <summary>
    /// GetCurrentScreen picks the first entry whose state matches, so later entries for the same
    /// state are never used.
    /// </summary>
    [SerializeField] public List<PowerCircuitScreen> Screens;
    /// <summary>
    /// Grid width in x (columns from the start side to the end side) and height in y (rows). Awake
    /// reads size.x * size.y entries from circuits in order.
    /// </summary>
    [SerializeField] private Vector2 size;
    /// <summary>
    /// Row of the left column where flow enters; it also picks the startPivots entry. endPosindex
    /// likewise selects the exit row in the right column and the endPivots entry.
    /// </summary>
    [SerializeField] private int startPosIndex;
    [SerializeField] private int endPosindex;

    [SerializeField] private TMPro.TextMeshPro text;
    [SerializeField] private Vector2 currentPos;
    /// <summary>
    /// Number of obstacle cells chosen at random each time gameplay starts; zero disables
    /// obstacles.
    /// </summary>
    [SerializeField] private int maxObstacleAmount;
    /// <summary>
    /// Cells far enough from both ends to hold an obstacle, filled once in Awake.
    /// </summary>
    private List<Vector2> availableObstaclePos = new List<Vector2>();

    private bool isInRange;
    /// <summary>
    /// Index into the current screen's materials. ScreenUpdateCoroutine wraps it, and state changes
    /// set it back to 0.
    /// </summary>
    private int CurrentScreen;
    private PowerCircutState CurrentState;
    private Coroutine showScreen;
    private Coroutine pipeCoroutine;
    private Coroutine startSystemCoroutine;

    /// <summary>
    /// Grid indexed [x, y], where x runs from 0 at the start side to size.x - 1 at the end side.
    /// </summary>
    private PowerSingleCircuit[,] array;
    /// <summary>
    /// Cell the flow is in; null once the flow has stopped.
    /// </summary>
    private PowerSingleCircuit current;

    /// <summary>
    /// Set by any cell's click callback; PipePowerUpdateCoroutine does nothing until it is true.
    /// </summary>
    private bool HasAnySelected;

    /// <summary>
    /// One display state: its materials cycle while CurrentState equals state, each shown for delay
    /// seconds. The screen's collider is activated and its action text shown meanwhile.
    /// </summary>
    [System.Serializable]
    public class PowerCircuitScreen
    {
        public PowerCircutState state;
        public float delay;
        public BoxCollider collider;
        public string actionText;
        public Material[] materials;
    }

    [System.Serializable]
    public class PowerCircuitSaveData : BaseSaveData
    {
        [SerializeField] public bool isDone;
        [SerializeField] public bool wasInteracted;
        [SerializeField] public PowerCircutState currentState;
    }

    private PowerCircuitSaveData saveData;

    /// <summary>
    /// Menu becomes InProgress on Interact, and a run ends in Done or Locked. Locked returns to
    /// Menu after its countdown.
    /// </summary>
    public enum PowerCircutState
    {
        Menu,
        InProgress,
        Done,
        Locked
    }

    public void Awake()
    {
        CurrentScreen = 0;
        CurrentState = PowerCircutState.Menu;
        int index = 0;

        array = new PowerSingleCircuit[(int)size.x, (int)size.y];
        Vector2 startPosition = new Vector2(0, startPosIndex);
        Vector2 endPosition = new Vector2(size.x - 1, endPosindex);

        // circuits is read row by row: index = i * size.y + j, and that cell gets position (j, i).
        // With a 5×5 grid, circuits[7] becomes cell (2, 1).
        for (int i = 0; i < (int)size.x; i++)
        {
            for (int j = 0; j < (int)size.y; j++)
            {
                array[j, i] = circuits[index];
                array[j, i].currentPosition = new Vector2(j, i);
                index++;

                Vector2 currentPor = new Vector2(j, i);
                // Only cells farther than 2 (Euclidean) from both the entry and exit cells can
                // become obstacles. With entry at (0, 2), cell (2, 2) is exactly 2 away and is
                // excluded, keeping the area next to each end free.
                if (Vector2.Distance(currentPor, startPosition) > 2 &&
                    Vector2.Distance(currentPor, endPosition) > 2)
                {
                    availableObstaclePos.Add(currentPor);
                }
            }
        }


        // The start node is a fixed horizontal pipe feeding rightward, so the first grid cell is
        // entered moving right.
        startNode.mode = (int)PowerSingleCircuit.CircuitMode.Horizontal;
        startNode.previousDirection = Vector2.right;
        endNode.mode = (int)PowerSingleCircuit.CircuitMode.Horizontal;
        current = array[0, startPosIndex];

        // Created here so InitSaveID and GetSaveData always have an object to write to.
        saveData = new PowerCircuitSaveData()
        {
            isDone = IsDone,
            wasInteracted = WasInteracted,
            currentState = CurrentState,
        };
    }

    private void Start()
    {
        InitSaveID();
        ShowScreen();
    }

    public void SetIsInRange(bool inRange) => isInRange = inRange;

    public bool IsInRange() => isInRange;

    /// <summary>
    /// Only acts while in range and while WasInteracted is clear. From the menu it starts gameplay.
    /// The pipe coroutine must start after SetGameplay, because SetGameplay's ShowScreen stops any
    /// running pipe coroutine.
    /// </summary>
    public void Interact()
    {
        if (isInRange && !WasInteracted)
        {
            CurrentScreen = 0;

            if (CurrentState == PowerCircutState.Menu)
            {
                SetGameplay();
                pipeCoroutine = StartCoroutine(PipePowerUpdateCoroutine());
            }

            onInteract?.Invoke();
            WasInteracted = true;
        }
    }

    private void SetGameplay()
    {
        CurrentState = PowerCircutState.InProgress;
        onStart?.Invoke();
        ShowScreen();

        List<Vector2> chosenPositions = new List<Vector2>();
        List<Vector2> possibleVectors = availableObstaclePos.ToList();
        // Each pick is removed from the copy, so chosen positions are distinct; the loop needs at
        // least maxObstacleAmount candidates.
        if (availableObstaclePos.Count > 0 && maxObstacleAmount > 0)
        {
            for (int i = 0; i < maxObstacleAmount; i++)
            {
                var next = Random.Range(0, possibleVectors.Count);
                var chosen = possibleVectors[next];
                possibleVectors.RemoveAt(next);
                chosenPositions.Add(chosen);
            }
        }

        for (int i = 0; i < circuits.Count; i++)
        {
            bool containObstacleVector = chosenPositions.Contains(circuits[i].currentPosition);
            // Copy of i, so each callback refers to its own cell rather than the loop variable
            // shared by all iterations.
            int index = i;
            // Runs when a cell's shape changes. The click event fires only for unlocked cells, but
            // HasAnySelected is set either way, which releases PipePowerUpdateCoroutine's wait.
            circuits[i].Init(this, containObstacleVector, () =>
            {
                if (!circuits[index].IsLocked)
                {
                    onClick?.Invoke();
                }
                
                HasAnySelected = true;
            });
            circuits[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < otherCircuits.Count; i++)
        {
            otherCircuits[i].gameObject.SetActive(true);
        }

        // Both nodes move to the pivots matching the chosen entry and exit rows.
        startNode.transform.position = startPivots[startPosIndex].position;
        endNode.transform.position = endPivots[endPosindex].position;
    }


    /// <summary>
    /// Returns to the menu: stops the flow coroutines, hides the grid, resets every cell and both
    /// nodes, and points current back at the entry cell. Reset clears mode and direction, so the
    /// nodes' horizontal mode and the start node's rightward direction are set again afterwards.
    /// </summary>
    private void ResetScreen()
    {
        if (pipeCoroutine != null)
        {
            StopCoroutine(pipeCoroutine);
            pipeCoroutine = null;
        }

        if (startSystemCoroutine != null)
        {
            StopCoroutine(startSystemCoroutine);
            startSystemCoroutine = null;
        }

        CurrentScreen = 0;
        CurrentState = PowerCircutState.Menu;

        for (int i = 0; i < otherCircuits.Count; i++)
        {
            otherCircuits[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < circuits.Count; i++)
        {
            circuits[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < (int)size.x; i++)
        {
            for (int j = 0; j < (int)size.y; j++)
            {
                array[j, i].Reset();
            }
        }

        HasAnySelected = false;
        startNode.Reset();
        startNode.mode = (int)PowerSingleCircuit.CircuitMode.Horizontal;
        startNode.previousDirection = Vector2.right;
        endNode.Reset();
        endNode.mode = (int)PowerSingleCircuit.CircuitMode.Horizontal;
        current = array[0, startPosIndex];

        ShowScreen();
    }

    /// <summary>
    /// Shows the screen for CurrentState. The running screen and pipe coroutines stop first, so
    /// only one ScreenUpdateCoroutine runs at a time; it is restarted at the end for every state.
    /// </summary>
    private void ShowScreen()
    {
        if (currentCollider != null)
        {
            currentCollider.gameObject.SetActive(false);
        }

        if (showScreen != null)
        {
            StopCoroutine(showScreen);
            showScreen = null;
        }

        if (pipeCoroutine != null)
        {
            StopCoroutine(pipeCoroutine);
            pipeCoroutine = null;
        }

        switch (CurrentState)
        {
            case PowerCircutState.Menu:
                onMenuShow?.Invoke();
                break;
            case PowerCircutState.Done:
                // Solved: the collection entry is added only if absent, but the event is raised
                // each time the Done screen is shown, including after a load.
                accessGrantedObject.SetActive(true);

                if (!_disableCollectionCheck)
                {
                    if (!_ItemCollection.Contains((int)_collectionType))
                    {
                        _ItemCollection.Add((int)_collectionType, true);
                    }

                    ItemCollectionEvent?.Raise(_collectionType);
                }

                IsDone = true;
                break;
            case PowerCircutState.Locked:

                // Lockout: every cell is shown and locked. Cells that are inactive, as after
                // ResetScreen, are initialised first so their material and callback are set.
                for (int i = 0; i < otherCircuits.Count; i++)
                {
                    otherCircuits[i].gameObject.SetActive(true);
                }

                for (int i = 0; i < circuits.Count; i++)
                {
                    if (!circuits[i].gameObject.activeSelf)
                    {
                        int index = i;
                        circuits[i].Init(this, circuits[i].isObstacle, () =>
                        {
                            if (!circuits[index].IsLocked)
                            {
                                onClick?.Invoke();
                            }

                            onClick?.Invoke();
                            HasAnySelected = true;
                        });
                        circuits[i].gameObject.SetActive(true);
                    }

                    circuits[i].IsLocked = true;
                }

                accessDeniedObject.SetActive(true);

                // Ten real-time seconds of countdown. After that IsDone is cleared, the denied
                // object hides and ResetScreen returns to the menu.
                int time = 10;

                StartCoroutine(Timer(() =>
                {
                    IsDone = false;
                    accessDeniedObject.SetActive(false);
                    ResetScreen();
                }, time));
                break;
            default:
                onGamePlayShow?.Invoke();
                break;
        }

        showScreen = StartCoroutine(ScreenUpdateCoroutine());
    }

    private void OnDestroy()
    {
        if (showScreen != null)
        {
            StopCoroutine(showScreen);
            showScreen = null;
        }

        if (pipeCoroutine != null)
        {
            StopCoroutine(pipeCoroutine);
            pipeCoroutine = null;
        }

        if (startSystemCoroutine != null)
        {
            StopCoroutine(startSystemCoroutine);
            startSystemCoroutine = null;
        }
    }

    /// <summary>
    /// Returns the material of the first entry matching mode, or null when none does.
    /// </summary>
    public Material GetCircuisModeMaterial(PowerSingleCircuit.CircuitMode mode)
    {
        for (int i = 0; i < materials.Count; i++)
        {
            if (mode == materials[i].mode)
            {
                return materials[i].material;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first matching entry's selected material, falling back to emptyMaterial when no
    /// entry matches.
    /// </summary>
    public Material GetCircuisSelectedModeMaterial(PowerSingleCircuit.CircuitMode mode)
    {
        for (int i = 0; i < materials.Count; i++)
        {
            if (mode == materials[i].mode)
            {
                return materials[i].material_selected;
            }
        }

        return emptyMaterial;
    }


    /// <summary>
    /// Moves the flow at most one step per frame. After the first click, the start node fills by
    /// unscaled delta time times the difficulty speed multiplier until its IsDone.
    /// </summary>
    public IEnumerator PipePowerUpdateCoroutine()
    {
        PowerSingleCircuit last = null;
        while (!HasAnySelected)
        {
            yield return null;
        }

        while (!startNode.IsDone)
        {
            startNode.SetFullfil(Time.unscaledDeltaTime *
                                 AlgorithmsHolder.GetRiddleMultiplierSpeed(_difficultyLevelVariable.Value));
            yield return null;
        }

        // The entry cell receives flow moving right. Vertical, L2 and L3 have no left opening, so
        // such a cell is only locked with SetFullfil(0) and becomes last. An Empty entry cell
        // stops the loop below at once, with last still null.
        current.previousDirection = startNode.previousDirection;
        if (current != null && (current.mode == (int)PowerSingleCircuit.CircuitMode.Vertical ||
                                current.mode == (int)PowerSingleCircuit.CircuitMode.L2 ||
                                current.mode == (int)PowerSingleCircuit.CircuitMode.L3))
        {
            current.SetFullfil(0);
            if (current != null)
            {
                last = current;
            }

            current = null;
        }

        // Each frame either adds fill to current or, once current is done, moves to the next cell.
        // When the loop ends, last is the cell where the flow stopped.
        while (current != null && current.mode != (int)PowerSingleCircuit.CircuitMode.Empty)
        {
            if (!current.IsDone)
            {
                current.SetFullfil(Time.unscaledDeltaTime *
                                   AlgorithmsHolder.GetRiddleMultiplierSpeed(_difficultyLevelVariable.Value));
            }
            else
            {
                Vector2 newDirection =
                    GetNextNodeDirection(current.previousDirection, (PowerSingleCircuit.CircuitMode)current.mode);
                if (newDirection != Vector2.zero)
                {
                    // Vector2 directions have y up while grid rows grow downward, hence the -y.
                    // Leaving (2, 3) upward, (0, 1), leads to (2, 2).
                    Vector2 directionPosition = current.currentPosition + new Vector2(newDirection.x, -newDirection.y);
                    // Leaving the grid ends the flow; leaving through the right edge of the exit
                    // row is the success case checked after the loop.
                    if ((directionPosition.x < 0) || (directionPosition.x >= size.x) ||
                        (directionPosition.y < 0 || directionPosition.y >= size.y))
                    {
                        if (current != null)
                        {
                            last = current;
                        }
                        current = null;
                    }
                    else
                    {
                        PowerSingleCircuit newCurrent = array[(int)directionPosition.x, (int)directionPosition.y];
                        current = newCurrent;
                        current.previousDirection = newDirection;

                        // The next cell stops the flow if it is locked or has no opening facing
                        // the incoming flow. Locked means an obstacle or a cell already filled,
                        // which also stops loops. The cell is locked with SetFullfil(0) and
                        // recorded as last.
                        if (current.IsLocked || !newCurrent.HasConnection())
                        {
                            current.SetFullfil(0);
                            if (current != null)
                            {
                                last = current;
                            }

                            current = null;
                        }
                    }
                }
                else
                {
                    // A zero direction means the cell's shape has no opening on the side the flow
                    // came from, which also ends the flow.
                    if (current != null)
                    {
                        last = current;
                    }
                    current = null;
                }
            }

            yield return null;
        }

        // Success requires that the flow ended on the exit cell after filling it and left it
        // rightward toward the end node.
        PowerSingleCircuit exitCell = array[(int)size.x - 1, endPosindex];
        if (exitCell.IsDone && last == exitCell &&
            GetNextNodeDirection(exitCell.previousDirection, (PowerSingleCircuit.CircuitMode)exitCell.mode) == Vector2.right)
        {
            // Every cell is locked so no shape can change while the end node fills.
            for (int i = 0; i < circuits.Count; i++)
            {
                circuits[i].IsLocked = true;
            }

            while (!endNode.IsDone)
            {
                endNode.SetFullfil(Time.unscaledDeltaTime *
                                   AlgorithmsHolder.GetRiddleMultiplierSpeed(_difficultyLevelVariable.Value));
                yield return null;
            }

            CurrentState = PowerCircutState.Done;
            onAccessGranted?.Invoke();
            ShowScreen();
        }
        else
        {
            // Failure: the mark of the cell where the flow stopped is hidden before the lockout
            // screen.
            if (last != null)
            {
                last.mark.gameObject.SetActive(false);
            }

            CurrentState = PowerCircutState.Locked;
            onAccessDenied?.Invoke();
            ShowScreen();
        }
    }

    /// <summary>
    /// Maps the direction flow travels into a cell to the direction it leaves, per shape, with up
    /// as positive y. Returns zero when the shape has no opening on the entering side. Examples: L3
    /// entered moving left leaves moving down; Horizontal entered moving up returns zero.
    /// </summary>
    private Vector2 GetNextNodeDirection(Vector2 previousDirection, PowerSingleCircuit.CircuitMode mode)
    {
        switch (mode)
        {
            case PowerSingleCircuit.CircuitMode.Horizontal:
                if (previousDirection == Vector2.right)
                {
                    return Vector2.right;
                }

                if (previousDirection == Vector2.left)
                {
                    return Vector2.left;
                }

                break;
            case PowerSingleCircuit.CircuitMode.Vertical:
                if (previousDirection == Vector2.down)
                {
                    return Vector2.down;
                }

                if (previousDirection == Vector2.up)
                {
                    return Vector2.up;
                }

                break;
            case PowerSingleCircuit.CircuitMode.L1:
                if (previousDirection == Vector2.right)
                {
                    return Vector2.up;
                }

                if (previousDirection == Vector2.down)
                {
                    return Vector2.left;
                }

                break;
            case PowerSingleCircuit.CircuitMode.L2:
                if (previousDirection == Vector2.down)
                {
                    return Vector2.right;
                }

                if (previousDirection == Vector2.left)
                {
                    return Vector2.up;
                }

                break;
            case PowerSingleCircuit.CircuitMode.L3:
                if (previousDirection == Vector2.up)
                {
                    return Vector2.right;
                }

                if (previousDirection == Vector2.left)
                {
                    return Vector2.down;
                }

                break;
            case PowerSingleCircuit.CircuitMode.L4:
                if (previousDirection == Vector2.right)
                {
                    return Vector2.down;
                }

                if (previousDirection == Vector2.up)
                {
                    return Vector2.left;
                }

                break;
        }

        return Vector2.zero;
    }


    /// <summary>
    /// Shows the remaining seconds once per real-time second, counting from time down to 1, then
    /// runs onEnd; with time 10, onEnd runs after about ten seconds. WaitForSecondsRealtime keeps
    /// counting when timeScale is zero.
    /// </summary>
    IEnumerator Timer(UnityAction onEnd, int time)
    {
        while (time > 0)
        {
            text.text = time.ToString();
            time--;
            if (time < 0)
            {
                time = 0;
            }

            yield return new WaitForSecondsRealtime(1f);
        }

        onEnd?.Invoke();
    }

    /// <summary>
    /// Cycles forever through the current state's screen materials, each held for the screen's
    /// delay in real time. Each step also takes that screen's collider and action text and clears
    /// WasInteracted. The index wraps to 0 past the material count. With no screen for the state,
    /// it just waits a frame.
    /// </summary>
    IEnumerator ScreenUpdateCoroutine()
    {
        while (true)
        {
            var screen = GetCurrentScreen();
            if (screen != null)
            {
                if (CurrentScreen >= screen.materials.Length)
                {
                    CurrentScreen = 0;
                }

                renderer.sharedMaterial = screen.materials[CurrentScreen];
                currentCollider = screen.collider;
                ActionText = screen.actionText;

                if (currentCollider != null)
                {
                    currentCollider.gameObject.SetActive(true);
                }

                yield return new WaitForSecondsRealtime(screen.delay);

                CurrentScreen += 1;
                WasInteracted = false;
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// First screen whose state equals CurrentState, or null.
    /// </summary>
    private PowerCircuitScreen GetCurrentScreen()
    {
        for (int i = 0; i < Screens.Count; i++)
        {
            if (Screens[i].state == CurrentState)
            {
                return Screens[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Copies the save ID from a SaveIDComponent on the same object when one exists. LoadFromString
    /// calls it too, so the ID is set before entries are matched.
    /// </summary>
    private void InitSaveID()
    {
        var saveIDComponent = GetComponent<SaveIDComponent>();

        if (saveIDComponent != null)
        {
            saveData.saveID = saveIDComponent.saveID;
        }
    }

    /// <summary>
    /// Refreshes and returns the same saveData instance on every call.
    /// </summary>
    public BaseSaveData GetSaveData()
    {
        saveData.currentState = CurrentState;
        saveData.isDone = IsDone;
        saveData.wasInteracted = WasInteracted;
        return saveData;
    }

    /// <summary>
    /// Finds the entry whose saveID matches, adopts it as saveData and restores state. The flow
    /// coroutines stop before redrawing. Done and Locked are shown again, with Locked restarting
    /// its ten-second lockout. Any other state, InProgress included, goes through ResetScreen,
    /// which sets the state back to Menu.
    /// </summary>
    public void LoadFromString(GameData data)
    {
        InitSaveID();

        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                foreach (var levelObject in data.levelSaveData.levelObjects)
                {
                    if (levelObject.saveID == saveData.saveID)
                    {
                        saveData = (PowerCircuitSaveData)levelObject;
                        IsDone = saveData.isDone;
                        CurrentState = saveData.currentState;
                        WasInteracted = saveData.wasInteracted;

                        if (pipeCoroutine != null)
                        {
                            StopCoroutine(pipeCoroutine);
                            pipeCoroutine = null;
                        }

                        if (startSystemCoroutine != null)
                        {
                            StopCoroutine(startSystemCoroutine);
                            startSystemCoroutine = null;
                        }
                        
                        if (CurrentState == PowerCircutState.Done || CurrentState == PowerCircutState.Locked)
                        {
                            ShowScreen();
                        }
                        else
                        {
                            ResetScreen();
                        }

                        break;
                    }
                }
            }
        }
    }

    public void TriggerChallengeEvent()
    {
    }
}
