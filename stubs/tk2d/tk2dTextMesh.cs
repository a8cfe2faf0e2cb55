// Replacement for 2D Toolkit's text mesh: it keeps its text. Nothing is drawn, so Commit, which
// rebuilds the mesh in 2D Toolkit, has nothing to do.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";

    public void Commit() { }
}
