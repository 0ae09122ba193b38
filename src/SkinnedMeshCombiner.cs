/*
 * On start, merges every child skinned mesh renderer into one skinned renderer on this object with
 * a single packed texture. For each child it appends bone weights shifted past the bones already
 * gathered, its bones, its main texture and a world-space CombineInstance, then destroys the
 * child's object. After combining, the UVs are remapped into the atlas rectangles, with per-part
 * vertex counts locating where each part starts. Bones, weights and bind poses are then assigned
 * in the order they were gathered.
 */
using UnityEngine;
using System.Collections.Generic;


public class SkinnedMeshCombiner : MonoBehaviour
{
    void Start()
    {
        SkinnedMeshRenderer[] skinnedMeshRenderer = GetComponentsInChildren<SkinnedMeshRenderer>();

        List<Transform> bones = new List<Transform>();
        List<BoneWeight> boneWeights = new List<BoneWeight>();
        List<CombineInstance> combineInstances = new List<CombineInstance>();
        List<Texture2D> textures = new List<Texture2D>();

        int numSubMeshes = 0;
        
        foreach(SkinnedMeshRenderer smr in skinnedMeshRenderer) {

            numSubMeshes += smr.sharedMesh.subMeshCount;

        }

        int[] partVertexCounts = new int[numSubMeshes];
        // Index in the merged bone list where the current renderer's bones begin. With a first
        // renderer of 20 bones, its weights keep indices 0 to 19, and the second renderer's index
        // 3 becomes 23.
        int boneOffset = 0;
        for (int i = 0; i < skinnedMeshRenderer.Length; i++)
        {
            SkinnedMeshRenderer smr = skinnedMeshRenderer[i];

            BoneWeight[] meshBoneweight = smr.sharedMesh.boneWeights;

            foreach (BoneWeight bw in meshBoneweight)
            {
                BoneWeight meshBoneweight2 = bw;

                meshBoneweight2.boneIndex0 += boneOffset;
                meshBoneweight2.boneIndex1 += boneOffset;
                meshBoneweight2.boneIndex2 += boneOffset;
                meshBoneweight2.boneIndex3 += boneOffset;

                boneWeights.Add(meshBoneweight2);
            }

            // Advanced only after this renderer's weights are shifted, and in step with the bones
            // appended just below, so shifted indices land on the right transforms.
            boneOffset += smr.bones.Length;

            Transform[] meshBones = smr.bones;

            foreach (Transform bone in meshBones)
            {
                bones.Add(bone);
            }

            if (smr.material.mainTexture != null)
            {
                textures.Add(smr.material.mainTexture as Texture2D);
            }


            CombineInstance ci = new CombineInstance();

            ci.mesh = smr.sharedMesh;
            partVertexCounts[i] = ci.mesh.vertexCount;
            // Bakes each part into world space so parts from differently placed children share one
            // coordinate frame.
            ci.transform = smr.transform.localToWorldMatrix;

            combineInstances.Add(ci);

            Destroy(smr.gameObject);

        }

        List<Matrix4x4> bindPoses = new List<Matrix4x4>();

        for (int i = 0; i < bones.Count; i++)
        {
            // The merged vertices are in world space (each part's localToWorldMatrix above).
            bindPoses.Add(bones[i].worldToLocalMatrix);
        }


        SkinnedMeshRenderer rend = gameObject.AddComponent<SkinnedMeshRenderer>();
        rend.sharedMesh = new Mesh();
        // Merges everything into one submesh and applies each instance matrix. Vertices are
        // concatenated in combineInstances order, which the UV walk below depends on.
        rend.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);

        Texture2D newTex = new Texture2D(128, 128);
        // Returns one normalized 0 to 1 rectangle per input texture, in input order, and may
        // enlarge the texture beyond 128 to fit them.
        Rect[] packingResult = newTex.PackTextures(textures.ToArray(), 0);

        Vector2[] originalUVs = rend.sharedMesh.uv;
        Vector2[] newUVs = new Vector2[originalUVs.Length];

        print(textures.Count);
        // sum is the index of the first vertex of part y. With part counts 100 and 50, vertex 100
        // moves sum to 100 and y to 1.
        int sum = 0;
        int y = 0;
        for (int j = 0; j < newUVs.Length; j++)
        {
            if (j >= partVertexCounts[y] + sum)
            {
                sum += partVertexCounts[y];
                y++;
            }

            // Lerp maps each original UV into its part's atlas rectangle. Mathf.Lerp clamps its
            // third argument, so UVs outside 0 to 1 are pinned to the rectangle edge.
            newUVs[j].x = Mathf.Lerp(packingResult[y].xMin, packingResult[y].xMax, originalUVs[j].x);
            newUVs[j].y = Mathf.Lerp(packingResult[y].yMin, packingResult[y].yMax, originalUVs[j].y);
        }


        Material combinedMat = new Material(Shader.Find("Standard"));

        combinedMat.mainTexture = newTex;

        rend.sharedMesh.uv = newUVs;
        rend.sharedMaterial = combinedMat;
        // Bone order matches the offset indices written into boneWeights and the bind pose order.
        rend.bones = bones.ToArray();
        rend.sharedMesh.boneWeights = boneWeights.ToArray();
        rend.sharedMesh.bindposes = bindPoses.ToArray();

        // Bounds are recomputed after all vertex data is set.
        rend.sharedMesh.RecalculateBounds();
    }
}
