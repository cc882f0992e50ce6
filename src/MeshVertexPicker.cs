/*
 * Runs in edit mode too; its Start and Update bodies are empty.
 */
using GalvoNor;
using UnityEngine;

[ExecuteInEditMode]
public class MeshVertexPicker : MonoBehaviour {
    void Start() {
        
    }
    
    void Update() {
	    
    }
}
