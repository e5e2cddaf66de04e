/*
 * Plays the level's end cutscene. It hands the MainCamera tag to the cutscene camera, applies the
 * level's default fog and spawns the level's cutscene prefab. The spawned timeline is rebound to
 * the Cinemachine brain on this object. The static isPlaying flag then stays set, which makes
 * HitAnimation ignore its events, and the skybox follows this object each frame.
 */
using TalnoDex.Scripts;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

public class StartLevelEndCutscene : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared across all instances; Awake clears it on scene load.
    /// </summary>
    public static bool isPlaying = false;
    [SerializeField] private Camera cutsceneCam;
    [SerializeField] private PlayerInputActionsVariable _PlayerInputActionsVariable;
    [SerializeField] private BoolVariable isDynamicLODEnabled;
    [SerializeField] private UnityEvent onCutscenePlay;
    [SerializeField] private LevelInfoVariable currentLevel;
    [SerializeField] private GameObject skybox;
    private GameObject _cachedCutscene;

    public void Awake()
    {
        isPlaying = false;
    }

    public void Play()
    {
        Camera.main.tag = "Untagged";
        cutsceneCam.tag = "MainCamera";
        // A previous cutscene instance is destroyed first, so replaying never leaves two running.
        if (_cachedCutscene != null)
        {
            DestroyImmediate(_cachedCutscene);
            _cachedCutscene = null;
        }
       
        // Assumes currentLevel holds a level; with no cutscene prefab, the tag swap and the
        // isPlaying flag below still apply.
        if (currentLevel.Value.endLevelCutscenePrefab != null)
        {
            var fogInfo = currentLevel.Value.fogInfo.GetFogParameters(global::FogDataInfo.FogType.Default);
            if (fogInfo != null)
            {
                RenderSettings.fogStartDistance = fogInfo.MinDist;
                RenderSettings.fogEndDistance = fogInfo.MaxDist;
                RenderSettings.fogColor = fogInfo._Color;
            }
            
            _cachedCutscene = Instantiate(currentLevel.Value.endLevelCutscenePrefab, Vector3.zero, Quaternion.identity);
            // Parented beside this object, then moved back to the world origin.
            _cachedCutscene.transform.parent = transform.parent;
            _cachedCutscene.transform.position = Vector3.zero;
            var playableDirector = _cachedCutscene.GetComponent<PlayableDirector>();
            
            // Any timeline track that drives a Cinemachine brain is rebound to the brain on this
            // object, because the prefab cannot hold a reference to it.
            foreach (var output in playableDirector.playableAsset.outputs)
            {
                if(output.outputTargetType == typeof(Cinemachine.CinemachineBrain))
                {
                    playableDirector.ClearGenericBinding(output.sourceObject);
                    playableDirector.SetGenericBinding(output.sourceObject, GetComponent<Cinemachine.CinemachineBrain>());
                }
            }
            
            _cachedCutscene.SetActive(true);
        }
       
        // Set even when no prefab was spawned.
        isPlaying = true;
        TalnoDex.Scripts.CursorManager.ReportCursorLockingAuthorisation(this, false);
        onCutscenePlay?.Invoke();
    }

    private void Update()
    {
        if (isPlaying)
        {
            // Keeps the skybox centred on the cutscene camera while it moves.
            skybox.transform.position = transform.position;
        }
        
        // Manual trigger, only when gizmos are enabled: the ACTION action replays the cutscene.
        if (!Popcron.Gizmos.Enabled)
            return;

        // Input is read only once Rewired reports it is ready.
        if (Rewired.ReInput.isReady)
        {
            if (_PlayerInputActionsVariable.Value != null &&
                _PlayerInputActionsVariable.Value.GetButtonDown((int)InputHelper.ActionID.ACTION))
            {
                Play();
            }
        }
    }
}
