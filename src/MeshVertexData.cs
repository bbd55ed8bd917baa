using UnityEngine;

/// <summary>
/// Component with no per-frame work; Start only declares an unused local mesh.
/// </summary>
public class MeshVertexData : MonoBehaviour
{
    void Start ()
    {
        Mesh mesh;
    }

    // Update is called once per frame
    void Update () {
    
    }   
}
