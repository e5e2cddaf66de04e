/*
 * Relays a dinosaur's hit, extra hit, quake, respawn and landing moments to UnityEvents. Hit and
 * ExtraHit also send a BITE notification to the non-player controller. Every method returns early
 * while the level-end cutscene is playing. Quake passes the horizontal distance to the player as
 * the event argument.
 */
using TalnoDex.Scripts;
using TalnoDex.Scripts.NonPlayer;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class HitAnimation : MonoBehaviour
{
    [SerializeField] private GameObjectVariable _player;
    [SerializeField] private NonPlayerController _nonPlayerController;

    [SerializeField]
    private UnityEvent onHit;    
    
    [SerializeField]
    private UnityEvent onExtraHit;
    
    [SerializeField]
    private UnityEvent onRespawn;
    
    [SerializeField]
    private UnityEvent onLand;    

    [SerializeField]
    private FloatUnityEvent onGroundQuake;

    public void Hit() 
    {
        if(StartLevelEndCutscene.isPlaying)
            return;
        
        // Hit and ExtraHit both send the same BITE notification to the controller; only the
        // UnityEvent they raise differs.
        _nonPlayerController?.Notify((int)NPC_AI.StateNotifications.BITE, null);
        onHit?.Invoke();

    }

    public void ExtraHit()
    {
        if(StartLevelEndCutscene.isPlaying)
            return;
        
        _nonPlayerController?.Notify((int)NPC_AI.StateNotifications.BITE, null);
        onExtraHit?.Invoke();
    }

    public void Quake()
    {
        if(StartLevelEndCutscene.isPlaying)
            return;
        
        // The distance lets listeners scale the quake effect by how far away the player is.
        onGroundQuake?.Invoke(CalcDist());
    }

    public void Respawn()
    {
        if(StartLevelEndCutscene.isPlaying)
            return;
        
        onRespawn?.Invoke();
    }

    public void Land()
    {        
        if(StartLevelEndCutscene.isPlaying)
            return;
        
        onLand?.Invoke();
    }

    /// <summary>
    /// Ignores height, so the points (0,5,0) and (3,0,4) are 5 apart. A missing player gives 0.
    /// </summary>
    private float CalcDist()
    {
        var pos1 = transform.position;
        var pos2 = _player.Value != null ? _player.Value.transform.position : transform.position;

        return Vector3.Distance(new Vector3(pos1.x, 0f, pos1.z), new Vector3(pos2.x, 0f, pos2.z));
    }
}
