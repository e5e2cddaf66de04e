/*
 * Runs a card-matching mini game on an interactable machine. Interact moves a small state machine
 * from Menu to Gameplay, and from Win, Loss or Draw back to Menu. A coroutine cycles the screen
 * material, action text and active collider for the current state. Slot cards report picks through
 * AddToCheckPool; on a second pick every slot locks, and half a second later the pair is compared
 * and score and shots are updated. The game is won once every slot is selected.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class MemoryMachine : MonoBehaviour, IObjectInteractable
{
    [SerializeField] public UnityEvent onStartMiniGame;
    [SerializeField] public UnityEvent onWonMiniGame;
    [SerializeField] public UnityEvent onFinalWonGame;
    [SerializeField] public UnityEvent onLossMiniGame;
    [SerializeField] public UnityEvent onInteract;
    [SerializeField] public List<MemoryScreen> Screens;
    [SerializeField] public List<Memory> MemoryCards;
    [SerializeField] public List<SingleMemoryCard> MemorySlots;
    [SerializeField] public MeshRenderer renderer;
    [SerializeField] public BoxCollider currentCollider;
    [SerializeField] public List<SingleMemoryCard> CheckPool;
    [SerializeField] public List<GameObject> toHideOnWon;
    [SerializeField] public TextMeshPro playerScore;
    [SerializeField] public TextMeshPro playerShoots;
    [SerializeField] public TextMeshPro finalScore;
    /// <summary>
    /// Set from outside through SetIsInRange; Interact does nothing while this is false.
    /// </summary>
    private bool isInRange;
    private int score;
    /// <summary>
    /// Misses left before a failed pair starts costing score; a match resets it to 3.
    /// </summary>
    private int shoots = 3;
    private Coroutine showScreen;
    private Coroutine deselectCoroutine;
    /// <summary>
    /// Index into the current screen's materials, reset to 0 on each interaction and wrapped by the
    /// screen coroutine.
    /// </summary>
    private int currentScreen;
    private MemoryState currentState;
    public bool WasInteracted { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }

    /// <summary>
    /// The values are explicit numbers, and Unity serializes the state field of each MemoryScreen
    /// by those numbers.
    /// </summary>
    public enum MemoryState
    {
        Menu = 0,
        Gameplay = 1,
        Win = 4,
        Loss = 5,
        Draw = 6
    }

    public void Awake()
    {
        currentScreen = 0;
        currentState = MemoryState.Menu;
    }

    private void Start()
    {
        score = 0;
        playerScore.text = "SCORE : " + score.ToString();
        playerScore.gameObject.SetActive(false);
        shoots = 3;
        playerShoots.text = "SHOTS : " + shoots.ToString();
        playerShoots.gameObject.SetActive(false);
        finalScore.gameObject.SetActive(false);
        ShowScreen();
    }

    public void SetIsInRange(bool inRange)
    {
        isInRange = inRange;
    }

    public bool IsInRange()
    {
        return isInRange;
    }

    public void Interact()
    {
        // Both checks gate every branch, including the reset after a finished game.
        if (isInRange && !WasInteracted)
        {
            // Restarts the material cycle at the first material of whichever screen becomes
            // current.
            currentScreen = 0;
            switch (currentState)
            {
                case MemoryState.Win:
                case MemoryState.Loss:
                case MemoryState.Draw:
                    score = 0;
                    playerScore.text = "SCORE : " + score.ToString();
                    playerScore.gameObject.SetActive(false);
                    shoots = 3;
                    playerShoots.text = "SHOTS : " + shoots.ToString();
                    playerShoots.gameObject.SetActive(false);
                    for (int i = 0; i < MemorySlots.Count; i++)
                        MemorySlots[i].gameObject.SetActive(false);
                    finalScore.gameObject.SetActive(false);
                    // Going back to Menu here means a finished game takes one interaction to reset
                    // and another to start a new round.
                    currentState = MemoryState.Menu;
                    ShowScreen();
                    onStartMiniGame?.Invoke();
                    break;

                case MemoryState.Menu:
                    currentState = MemoryState.Gameplay;
                    playerScore.gameObject.SetActive(true);
                    playerShoots.gameObject.SetActive(true);
                    // Cards are dealt before ShowScreen, so the slots are already filled when the
                    // gameplay screen appears.
                    RandomizeMemoryInSlots();
                    ShowScreen();
                    break;

                case MemoryState.Gameplay:
                    ShowScreen();
                    break;
            }

            onInteract?.Invoke();
            WasInteracted = true;
        }
    }

    /// <summary>
    /// Returns the first screen whose state matches, or null, in which case the coroutine waits
    /// frame by frame.
    /// </summary>
    private MemoryScreen GetCurrentScreen()
    {
        for (int i = 0; i < Screens.Count; i++)
        {
            if (Screens[i].state == currentState)
            {
                return Screens[i];
            }
        }

        return null;
    }

    public System.Collections.IEnumerator ScreenUpdateCoroutine()
    {
        while (true)
        {
            MemoryScreen currentScreenObject = GetCurrentScreen();
            if (currentScreenObject != null)
            {
                // Wraps the index, so a screen with 3 materials shows 0, 1, 2, 0 and so on.
                if (currentScreen >= currentScreenObject.materials.Length)
                {
                    currentScreen = 0;
                }

                renderer.sharedMaterial = currentScreenObject.materials[currentScreen];
                // Overwrites the stored collider, so ShowScreen later disables whichever collider
                // belonged to the last screen shown.
                currentCollider = currentScreenObject.collider;
                ActionText = currentScreenObject.actionText;
                if (currentCollider != null)
                {
                    currentCollider.gameObject.SetActive(true);
                }

                yield return new WaitForSeconds(currentScreenObject.delay);
                currentScreen++;
                // Interaction is allowed again only after a material's delay has passed, so delay
                // acts as the cooldown between presses.
                WasInteracted = false;
            }
            else
            {
                // With no matching screen, it waits one frame and checks again.
                yield return null;
            }
        }
    }

    public System.Collections.IEnumerator DeselectCoroutine(UnityAction onDelay, float delay)
    {
        yield return new WaitForSeconds(delay);
        onDelay?.Invoke();
    }

    private void RandomizeMemoryInSlots()
    {
        // Each card is added twice so every dealt card has a partner. Slots draw without
        // replacement, so MemorySlots.Count must not exceed twice MemoryCards.Count.
        List<Memory> tempCards = new List<Memory>();
        tempCards.AddRange(MemoryCards);
        tempCards.AddRange(MemoryCards);
        for (int i = 0; i < MemorySlots.Count; i++)
        {
            int random = UnityEngine.Random.Range(0, tempCards.Count);
            var currentCard = tempCards[random];
            MemorySlots[i].renderer.sharedMaterial = currentCard.material;
            MemorySlots[i].gameObject.SetActive(true);
            MemorySlots[i].Init(this);
            MemorySlots[i].rank = currentCard.rank;
            tempCards.RemoveAt(random);
        }
    }

    private void ShowScreen()
    {
        if (currentCollider != null)
        {
            currentCollider.gameObject.SetActive(false);
        }

        // Restarting the coroutine resets its timing, so the new screen's material shows at once
        // instead of after the old delay.
        if (showScreen != null)
        {
            StopCoroutine(showScreen);
            showScreen = null;
        }

        showScreen = StartCoroutine(ScreenUpdateCoroutine());
    }

    /// <summary>
    /// The first pick is only stored. The second pick locks every slot and schedules the
    /// comparison, and the pool is cleared only when that comparison runs.
    /// </summary>
    public void AddToCheckPool(SingleMemoryCard card)
    {
        if (CheckPool.Count == 0)
        {
            CheckPool.Add(card);
        }
        else
        {
            LockState(true);
            CheckPool.Add(card);
            if (deselectCoroutine != null)
            {
                StopCoroutine(deselectCoroutine);
                deselectCoroutine = null;
            }

            deselectCoroutine = StartCoroutine(DeselectCoroutine(delegate
            {
                // Only the first two pool entries are compared; two cards match when their ranks
                // are equal.
                if (CheckPool[0].rank != CheckPool[1].rank)
                {
                    foreach (var pooledCard in CheckPool)
                    {
                        pooledCard.Deselect();
                    }

                    // Example: with shots at 1, a miss brings shots to 0; each later miss takes a
                    // point from score, which never goes below 0.
                    if (shoots <= 0)
                    {
                        score = Mathf.Clamp(score - 1, 0, int.MaxValue);
                    }
                    else
                    {
                        shoots = Mathf.Clamp(shoots - 1, 0, int.MaxValue);
                    }

                    onLossMiniGame?.Invoke();
                }
                else
                {
                    // Each matched pair is worth 2 points and restores the shot count.
                    score += 2;
                    shoots = 3;
                    int completedMemores = 0;
                    // Matched cards stay selected while mismatched ones were deselected, so the
                    // count reaches MemorySlots.Count only when every pair is found.
                    for (int i = 0; i < MemorySlots.Count; i++)
                    {
                        if (MemorySlots[i].isSelected)
                            completedMemores++;
                    }

                    if (completedMemores == MemorySlots.Count)
                    {
                        currentState = MemoryState.Win;
                        finalScore.text = "SCORE : " + score.ToString();
                        finalScore.gameObject.SetActive(true);
                        for (int i = 0; i < toHideOnWon.Count; i++)
                            toHideOnWon[i].SetActive(false);
                        onFinalWonGame?.Invoke();
                    }
                    else
                    {
                        onWonMiniGame?.Invoke();
                    }
                }

                playerShoots.text = "SHOTS : " + shoots.ToString();
                playerScore.text = "SCORE : " + score.ToString();
                CheckPool.Clear();
                // Clearing the pool and unlocking the slots here ends the locked window opened by
                // the second pick.
                LockState(false);
            }, 0.5f));
        }
    }

    private void LockState(bool state)
    {
        for (int i = 0; i < MemorySlots.Count; i++)
        {
            MemorySlots[i].LockState(state);
        }
    }

    private void OnDestroy()
    {
        if (showScreen != null)
        {
            StopCoroutine(showScreen);
            showScreen = null;
        }

        if (deselectCoroutine != null)
        {
            StopCoroutine(deselectCoroutine);
        }
    }

    public void TriggerChallengeEvent()
    {
    }

    /// <summary>
    /// One screen per state: delay is how many seconds each material stays up, collider is enabled
    /// while the screen shows, and actionText becomes the interaction prompt.
    /// </summary>
    [Serializable]
    public class MemoryScreen
    {
        public MemoryState state;
        public float delay;
        public BoxCollider collider;
        public string actionText;
        public Material[] materials;
    }

    /// <summary>
    /// A card face; equal rank is the match test, so different cards need different ranks.
    /// </summary>
    [Serializable]
    public class Memory
    {
        public int rank;
        public Material material;
    }
}
