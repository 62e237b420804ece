/*
 * Edit-mode component whose only member is an empty OnDrawGizmos callback.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ForceEditorUpdate : MonoBehaviour
{
    void OnDrawGizmos()
    {
        
    }
}
