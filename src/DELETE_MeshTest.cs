/*
 * Each click cuts a small patch out of the skinned mesh around one randomly picked vertex and
 * spawns it as a new skinned child of myParentObject. The patch gets its own projected UVs and a
 * randomly loaded material, and it deforms with the same bones. OnMouseDown first gathers every
 * triangle that touches that vertex position. It then rebuilds a compact vertex list with matching
 * bone weights, projects the vertices onto a plane to get UVs, and builds the mesh and renderer.
 * Separately, FixedUpdate spins the parent object on every physics step.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class DELETE_MeshTest : MonoBehaviour
{
    public Transform myParentObject;
    public SkinnedMeshRenderer myMesh;
    public Transform myRootBone;


    void Start()
    {
        Texture texLoaded = Resources.Load("Textures/SplatTest") as Texture;
        Graphics.DrawTexture(new Rect(10, 10, 100, 100), texLoaded);
    }

    void Update()
    {
        
    }

    #region animation

    void FixedUpdate()
    {
        // Transform.Rotate works in local space by default, so this turns the parent one degree
        // about its own up axis per physics step.
        myParentObject.Rotate(Vector3.up);
    }




    void OnMouseDown()
    {
        #region Mesh Deformation

        #region setup
        int randomResult = PriteVan.randNum(0, myMesh.sharedMesh.vertices.Length - 1);
        Vector3 vertexVector = myMesh.sharedMesh.vertices[randomResult];

        Debug.Log("Core Vert: " + vertexVector);

        List<int> inTriangles = new List<int>();


        for (int i = 0; i < myMesh.sharedMesh.triangles.Length; i++)
        {
            // Vertices are matched by position, not by index. If the mesh splits a corner into
            // several vertices for seams or normals, triangles from every copy at that point are
            // included.
            if (myMesh.sharedMesh.vertices[myMesh.sharedMesh.triangles[i]] == vertexVector)
            {
                // i indexes the flat triangle array, which holds three entries per triangle.
                // Integer division maps entry 7 to triangle 2.
                int triNum = Mathf.FloorToInt(i / 3);
                inTriangles.Add(triNum);
            }
        }
        #endregion


        #region triangles, verticies, UVs, and Bone Weight

        List<Vector3> verticies = new List<Vector3>();
        List<BoneWeight> weights = new List<BoneWeight>();
        int[] triangles = new int[inTriangles.Count * 3];

        for (int i = 0; i < inTriangles.Count; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                //IF any vert that's NEW isnt already in of course, OTHERWISE we use the value of the already-there vert
                //this is VERY important for the bone mapping!
                Vector3 newVert = myMesh.sharedMesh.vertices[myMesh.sharedMesh.triangles[inTriangles[i] * 3 + j]];
                BoneWeight newWeights = myMesh.sharedMesh.boneWeights[myMesh.sharedMesh.triangles[inTriangles[i] * 3 + j]];
                // Deduplicating by position merges every copy of a shared corner into one new
                // vertex and keeps the bone weight of the first copy found. Adjacent triangles
                // therefore share that vertex in the new mesh.
                int idx = verticies.IndexOf(newVert);

                //if never found
                if (idx == -1)
                {
                    verticies.Add(newVert);
                    weights.Add(newWeights);
                    //now set to last vertice
                    idx = verticies.Count - 1;
                }

                // The stored index points into the new compact vertex list, not into the source
                // mesh.
                triangles[i * 3 + j] = idx;
            }
        }
        #endregion


        #region UVs
        Vector3 right = vertexVector.normalized;
        Vector3 forward = transform.up; // or random tangent in the tangent plane

        // OrthoNormalize makes forward perpendicular to the direction of the chosen vertex, and
        // the cross product supplies a third axis. As a result, u and v are coordinates in the
        // plane perpendicular to that direction.
        Vector3.OrthoNormalize(ref right, ref forward);
        Vector3 up = Vector3.Cross(right, forward);
        Vector2[] uvs = new Vector2[verticies.Count];
        for (int i = 0; i < verticies.Count; i++)
        {
            Vector3 diff = (verticies[i] - vertexVector);
            float u = (diff.x * up.x) + (diff.y * up.y) + (diff.z * up.z);
            float v = (diff.x * forward.x) + (diff.y * forward.y) + (diff.z * forward.z);
            // Scaling by 5 and adding 0.5 puts the chosen vertex at UV (0.5, 0.5). A vertex 0.1
            // units along up lands at u = 0.1 * 5 + 0.5 = 1.0, so one texture width covers about
            // 0.2 units.
            uvs[i] = new Vector2(((u * 5) + 0.5f), ((v * 5) + 0.5f));
        }
        #endregion
       
        GameObject temp = new GameObject() { name = "newWound", transform = { parent = myParentObject, localPosition = Vector3.zero } };
        temp.transform.localRotation = new Quaternion();
        temp.AddComponent<SkinnedMeshRenderer>();
        Mesh msh = new Mesh();
        msh.vertices = verticies.ToArray();
        msh.triangles = triangles;
        msh.boneWeights = weights.ToArray();
        msh.uv = uvs;
        msh.RecalculateNormals();
        temp.GetComponent<SkinnedMeshRenderer>().sharedMesh = msh;
        temp.GetComponent<SkinnedMeshRenderer>().rootBone = myRootBone;
        // The bind poses and bones are reused together with the copied bone weights, so the patch
        // is skinned by the same skeleton as the original.
        msh.bindposes = myMesh.sharedMesh.bindposes;
        temp.GetComponent<SkinnedMeshRenderer>().bones = myMesh.bones;
        // The material path is built by appending a random number from PriteVan.randNum to the
        // base name.
        temp.GetComponent<SkinnedMeshRenderer>().GetComponent<Renderer>().material = Resources.Load("Materials/Wound" + PriteVan.randNum(1, 2)) as Material;

        Debug.Log("Enjoy your new wound!");

        #endregion
    }
    #endregion
}
