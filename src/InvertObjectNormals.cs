/*
 * Turns the assigned sphere inside out once in Awake so it renders from inside. Normals are
 * negated, and each triangle's first and third indices are swapped to reverse its winding. The
 * edit applies to the shared mesh, so every object using that mesh changes, and a second run
 * restores it.
 */
using UnityEngine;

public class InvertObjectNormals : MonoBehaviour
{
  public GameObject SferaPanoramica;

  private void Awake() => this.InvertSphere();

  private void InvertSphere()
  {
    Vector3[] normals = this.SferaPanoramica.GetComponent<MeshFilter>().sharedMesh.normals;
    for (int index = 0; index < normals.Length; ++index)
      normals[index] = -normals[index];
    this.SferaPanoramica.GetComponent<MeshFilter>().sharedMesh.normals = normals;
    int[] triangles = this.SferaPanoramica.GetComponent<MeshFilter>().sharedMesh.triangles;
    for (int index = 0; index < triangles.Length; index += 3)
    {
      int num = triangles[index];
      triangles[index] = triangles[index + 2];
      triangles[index + 2] = num;
    }
    this.SferaPanoramica.GetComponent<MeshFilter>().sharedMesh.triangles = triangles;
  }
}
