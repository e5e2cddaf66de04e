/*
 * Switches to a dedicated death camera when the player dies. Start makes every collider under the
 * camera's parent ignore every collider under the player. SetUnlocked moves the MainCamera tag to
 * the death camera, plays the death sound, raises onDeath and releases this object's cursor-lock
 * request.
 */
using TalnoDex.Scripts;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class DeathCameraController : MonoBehaviour
{
    [SerializeField]private GameObject player;
    [SerializeField] private GameObject parent;
    [SerializeField] private Camera deathCam;
    [SerializeField] private IntVariable X_AxisSensitivityLevel;
    [SerializeField] private IntVariable Y_AxisSensitivityLevel;
    [SerializeField] private GameObject DeathSound;
    [SerializeField] private UnityEvent onDeath;
    private Vector2 MouseDifference = Vector2.zero;
    private bool isLocked = true;

    private void Awake()
    {
        isLocked = true;
    }

    private void Start()
    {
        Collider[] collParent = parent?.GetComponentsInChildren<Collider>();
        Collider[] collPlayer = player?.GetComponentsInChildren<Collider>();
        
        // Nothing is ignored unless both objects are set and each has at least one collider.
        if (collParent != null && collParent.Length > 0 && collPlayer != null && collPlayer.Length > 0)
        {
            foreach (var collParent1 in collParent)
            {
                foreach (var collPlayer1 in collPlayer)
                {
                    Physics.IgnoreCollision(collParent1, collPlayer1);
                }
            }
        }
    }

    private void Update()
    {
    }

    public void SetUnlocked()
    {
        // The current main camera is untagged first, so afterwards only the death camera carries
        // MainCamera and Camera.main resolves to it.
        Camera.main.tag = "Untagged";
        deathCam.tag = "MainCamera";
        MouseDifference = Vector2.zero;
        isLocked = false;
        DeathSound.SetActive(true);
        onDeath?.Invoke();
        // Withdraws this object's permission to lock the cursor, letting it be freed on the death
        // screen.
        TalnoDex.Scripts.CursorManager.ReportCursorLockingAuthorisation(this, false);   
    }
}
