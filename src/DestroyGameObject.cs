/*
 * Destroys its game object, or, with hideAsADestroy set, only disables the SkinnedMeshRenderers on
 * it and its active children. A condition variable that reads true blocks both paths.
 */
using ScriptableObjectArchitecture;
using UnityEngine;

public class DestroyGameObject : MonoBehaviour
{
    [SerializeField] public bool hideAsADestroy;
    [SerializeField] public BoolVariable _conditiontalToChecke;

    public void DestroyThisGameObject()
    {
        if (_conditiontalToChecke != null && _conditiontalToChecke.Value) return;

        if (hideAsADestroy)
        {
            var renderers = GetComponentsInChildren<SkinnedMeshRenderer>();

            // When no skinned renderer is found, nothing is changed and the object stays as it is.
            if (renderers != null && renderers.Length != 0)
            {
                for (var i = 0; i < renderers.Length; i++)
                    renderers[i].enabled = false;

                return;
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
