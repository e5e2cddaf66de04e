/*
 * Merges meshes at startup in one of two modes. Global mode folds this object's and its children's
 * meshes, plus any mesh already built under the same name, into a group object below a scene-level
 * root and disables the source renderers. Local mode merges the child meshes into a new child
 * object and deactivates sources that carry no collider. Both build one submesh per material and
 * undo their source changes if an exception is thrown.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class RuntimeMeshOptimizer : MonoBehaviour
{
    public enum OptimizerMode
    {
        Global,
        Local,
    }

    public OptimizerMode mode;
    public bool isEnabled;
    
    void Start()
    {
        // Runs once, from Start; with isEnabled false no mesh is touched.
        if (!isEnabled) return;
        
        switch (mode)
        {
            case OptimizerMode.Global:
                CombineToGlobal();
                break;
            case OptimizerMode.Local:
                CombineToLocal();
                break;
        }
    }

    void CombineToGlobal()
    {
        List<MeshRenderer> disabledRenderers = new List<MeshRenderer>();
        List<GameObject> disabledObjects = new List<GameObject>();

        try
        {
            
            string groupName = gameObject.name;

            // All Global-mode optimizers share this root, and each object name gets one group
            // child, so objects with the same name accumulate into one mesh. GameObject.Find
            // returns only active objects, so an inactive root leads to a second one being
            // created.
            GameObject combinedRoot = GameObject.Find("CombinedMeshes");
            if (combinedRoot == null) combinedRoot = new GameObject("CombinedMeshes");

            Transform groupTransform = combinedRoot.transform.Find(groupName);
            GameObject groupGO;
            if (groupTransform != null)
            {
                groupGO = groupTransform.gameObject;
            }
            else
            {
                // The new group sits at the world origin with identity rotation and unit local
                // scale; the matrices built below map source vertices into this space.
                groupGO = new GameObject(groupName);
                groupGO.transform.SetParent(combinedRoot.transform, false);
                groupGO.transform.position = Vector3.zero;
                groupGO.transform.rotation = Quaternion.identity;
                groupGO.transform.localScale = Vector3.one;
                groupGO.AddComponent<MeshFilter>();
                groupGO.AddComponent<MeshRenderer>();
            }

            var meshFilter = groupGO.GetComponent<MeshFilter>();
            var meshRenderer = groupGO.GetComponent<MeshRenderer>();

            // "Кэшируем" все уникальные материалы и инстансы по ним
            var materialInstances = new Dictionary<string, List<CombineInstance>>();
            var materialCache = new Dictionary<string, Material>();

            // Собираем mesh и материалы с группового объекта (если у него уже есть mesh и материалы)
            if (meshFilter.sharedMesh != null && meshRenderer.materials.Length > 0)
            {
                // Takes the smaller of the submesh and material counts, so extra submeshes or
                // materials are dropped; each old submesh rejoins the bucket of its material's
                // name.
                int subCount = Mathf.Min(meshFilter.sharedMesh.subMeshCount, meshRenderer.materials.Length);
                for (int i = 0; i < subCount; i++)
                {
                    var ci = new CombineInstance();
                    ci.mesh = meshFilter.sharedMesh;
                    ci.subMeshIndex = i;
                    ci.transform = Matrix4x4.identity; // трансформ объекта не применяется, т.к. он и так в локальных координатах
                    string matName = meshRenderer.materials[i].name;
                    if (!materialInstances.ContainsKey(matName))
                        materialInstances[matName] = new List<CombineInstance>();
                    materialInstances[matName].Add(ci);
                    if (!materialCache.ContainsKey(matName))
                        materialCache[matName] = meshRenderer.materials[i];
                }
            }

            // Собираем с текущего и дочерних объектов
            var meshFilters = new List<MeshFilter>();
            // The object's own filter goes first; GetComponentsInChildren also returns it, hence
            // the skip below. Inactive children are listed but then dropped by the
            // activeInHierarchy check.
            var rootMeshFilter = GetComponent<MeshFilter>();
            if (rootMeshFilter != null) meshFilters.Add(rootMeshFilter);
            foreach (var mf in GetComponentsInChildren<MeshFilter>(true))
            {
                if (mf != rootMeshFilter)
                    meshFilters.Add(mf);
            }
            foreach (var mf in meshFilters)
            {
                if (mf == null || mf.sharedMesh == null) continue;

                var mr = mf.GetComponent<MeshRenderer>();
                if (mr == null || mr.sharedMaterial == null) continue;
                if (!mf.gameObject.activeInHierarchy || !mr.enabled) continue;

                // Buckets are keyed by material name, so two distinct materials with the same name
                // share one submesh using whichever was cached first.
                string matName = mr.sharedMaterial.name;
                if (!materialInstances.ContainsKey(matName))
                    materialInstances[matName] = new List<CombineInstance>();

                if (!materialCache.ContainsKey(matName))
                    materialCache[matName] = mr.sharedMaterial;

                var ci = new CombineInstance();
                ci.mesh = mf.sharedMesh;
                // Maps the source's local vertices to world space and then into the group's local
                // space, so the merged mesh lines up when drawn by the group object.
                ci.transform = groupGO.transform.worldToLocalMatrix * mf.transform.localToWorldMatrix;
                materialInstances[matName].Add(ci);
                disabledObjects.Add(mf.gameObject);
                disabledRenderers.Add(mr);
            }

            // Если нечего объединять — выходим
            if (materialInstances.Count == 0) return;

            Mesh combinedMesh = new Mesh();
            // 32-bit indices let the merged mesh exceed 65,535 vertices.
            combinedMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            List<Vector3> allVertices = new List<Vector3>();
            List<Vector3> allNormals = new List<Vector3>();
            List<Vector2> allUVs = new List<Vector2>();
            List<int[]> subMeshTriangles = new List<int[]>();
            List<Material> subMeshMaterials = new List<Material>();
            
            // Each material bucket becomes one submesh: its meshes are merged with their matrices
            // applied, then appended to the shared vertex lists. Triangle indices are shifted by
            // the vertices already collected; if the first material produced 100 vertices, the
            // second's index 0 becomes 100.
            foreach (var kvp in materialInstances)
            {
                Material mat = materialCache[kvp.Key];
                List<CombineInstance> combineList = kvp.Value;

                Mesh subMesh = new Mesh();
                subMesh.CombineMeshes(combineList.ToArray(), true, true);

                int vertexOffset = allVertices.Count;
                allVertices.AddRange(subMesh.vertices);
                allNormals.AddRange(subMesh.normals);
                allUVs.AddRange(subMesh.uv);

                int[] tris = subMesh.triangles;
                for (int i = 0; i < tris.Length; i++) tris[i] += vertexOffset;

                subMeshTriangles.Add(tris);
                // Materials and triangles are added in the same loop, so material i always matches
                // submesh i.
                subMeshMaterials.Add(mat);
            }

            combinedMesh.subMeshCount = subMeshTriangles.Count;
            combinedMesh.SetVertices(allVertices);
            combinedMesh.SetNormals(allNormals);
            combinedMesh.SetUVs(0, allUVs);
            
            for (int i = 0; i < subMeshTriangles.Count; i++)
                combinedMesh.SetTriangles(subMeshTriangles[i], i);

            combinedMesh.RecalculateBounds();

            // Replaces whatever the group showed before, which was already folded back in above.
            meshFilter.mesh = combinedMesh;
            meshRenderer.materials = subMeshMaterials.ToArray();

            // Sources are hidden only after the merged mesh is assigned, so an earlier failure
            // leaves them visible; their GameObjects stay active.
            foreach (var mr in disabledRenderers)
            {
                if (mr != null) mr.enabled = false;
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"[RuntimeMeshOptimizer] Exception: {e}");
            // Re-enables every renderer collected so far, which also covers a failure partway
            // through the disable loop.
            foreach (var mr in disabledRenderers)
            {
                if (mr != null) mr.enabled = true;
            }
        }
    }

    public void CombineToLocal()
    {
        Transform parent = transform;
        // Includes inactive children and the parent itself; the parent's filter is skipped below,
        // so only descendants are merged.
        MeshFilter[] meshFilters = parent.GetComponentsInChildren<MeshFilter>(true);
        Dictionary<Material, List<CombineInstance>> meshesByMaterial = new Dictionary<Material, List<CombineInstance>>();
        List<GameObject> originalObjects = new List<GameObject>();

        try
        {
            foreach (MeshFilter mf in meshFilters)
            {
                if (mf == null || mf.gameObject == null || mf.gameObject == parent.gameObject) continue;

                Mesh currentMesh = mf.sharedMesh;
                // Text objects get their generated mesh rebuilt first, and that mesh is used in
                // place of the filter's shared mesh.
                TMP_Text tmpText = mf.GetComponent<TMP_Text>();
                if (tmpText != null)
                {
                    tmpText.ForceMeshUpdate();
                    currentMesh = tmpText.mesh;
                }
                if (currentMesh == null)
                    continue;
                MeshRenderer mr = mf.GetComponent<MeshRenderer>();
                if (mr == null || mr.sharedMaterial == null) continue;
                if (!mf.gameObject.activeInHierarchy || !mr.enabled) continue;
                Material mat = mr.sharedMaterial;

                // Unlike Global mode, buckets are keyed by material reference, so same-named
                // materials stay separate.
                if (!meshesByMaterial.ContainsKey(mat))
                    meshesByMaterial[mat] = new List<CombineInstance>();

                CombineInstance ci = new CombineInstance();
                ci.mesh = currentMesh;
                // Brings vertices into the parent's local space, matching the new child created
                // below with an identity local transform.
                ci.transform = parent.worldToLocalMatrix * mf.transform.localToWorldMatrix;
                meshesByMaterial[mat].Add(ci);
                originalObjects.Add(mf.gameObject);
            }

            if (meshesByMaterial.Count == 0) return;

            Mesh combinedMesh = new Mesh();
            combinedMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32; // поддержка больших меш
            List<Vector3> allVertices = new List<Vector3>();
            List<Vector3> allNormals = new List<Vector3>();
            List<Vector2> allUVs = new List<Vector2>();
            List<int[]> subMeshTriangles = new List<int[]>();
            // Sized to the bucket count and filled in submesh order, so slot i holds the material
            // of submesh i.
            Material[] materials = new Material[meshesByMaterial.Count];
            int matIndex = 0;

            foreach (var kvp in meshesByMaterial)
            {
                Material mat = kvp.Key;
                List<CombineInstance> combineList = kvp.Value;

                Mesh subMesh = new Mesh();
                subMesh.CombineMeshes(combineList.ToArray(), true, true);

                int vertexOffset = allVertices.Count;

                allVertices.AddRange(subMesh.vertices);
                allNormals.AddRange(subMesh.normals);
                allUVs.AddRange(subMesh.uv);

                int[] tris = subMesh.triangles;
                for (int i = 0; i < tris.Length; i++)
                    tris[i] += vertexOffset;

                subMeshTriangles.Add(tris);
                materials[matIndex] = mat;
                matIndex++;
            }

            combinedMesh.subMeshCount = subMeshTriangles.Count;
            combinedMesh.SetVertices(allVertices);
            combinedMesh.SetNormals(allNormals);
            combinedMesh.SetUVs(0, allUVs);
            
            for (int i = 0; i < subMeshTriangles.Count; i++)
                combinedMesh.SetTriangles(subMeshTriangles[i], i);
            
            combinedMesh.RecalculateBounds();

            GameObject combinedGO = new GameObject("CombinedMesh");
            // Passing false keeps the identity local transform that the vertex matrices assume;
            // each call adds another CombinedMesh child.
            combinedGO.transform.SetParent(parent, false);
            MeshFilter combinedFilter = combinedGO.AddComponent<MeshFilter>();
            combinedFilter.mesh = combinedMesh;
            MeshRenderer combinedRenderer = combinedGO.AddComponent<MeshRenderer>();
            combinedRenderer.materials = materials;

            foreach (var obj in originalObjects)
            {
                if (obj == null) continue;
                // Sources with a 3D or 2D collider stay active so their collision still applies;
                // only the others are deactivated.
                var collider = obj.GetComponent<Collider>();
                var colider2d = obj.GetComponent<Collider2D>();
                if (collider != null || colider2d != null) continue;
                obj.SetActive(false);
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"[RuntimeMeshCombine] Exception: {e}");
            // On failure, every collected object is reactivated.
            foreach (var go in originalObjects)
            {
                if (go != null)
                    go.SetActive(true);
            }
        }
    }
}
