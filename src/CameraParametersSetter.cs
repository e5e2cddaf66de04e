/*
 * Copies the shared field-of-view value onto the environment, weapon and mask cameras whenever Set
 * is called, so all three stay matched.
 */
using ScriptableObjectArchitecture;
using UnityEngine;

public class CameraParametersSetter : MonoBehaviour
{
   [SerializeField] private Camera _envCamera;
   [SerializeField] private Camera _weaponCamera;
   [SerializeField] private Camera _maskCamera;
   [SerializeField] private IntVariable fovVariable;

   public void Set()
   {
      _envCamera.fieldOfView = fovVariable.Value;
      _weaponCamera.fieldOfView = fovVariable.Value;
      _maskCamera.fieldOfView = fovVariable.Value;
   }
}
