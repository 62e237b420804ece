/*
 * Holds settings for a custom line renderer: width, material, color, normal and sorting order,
 * plus the layers the line hits and the damage it deals.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MyLineRendererData", menuName = "ScriptableObjects/MyLineRenderer", order = 0)]
public class MyLineRendererData : ScriptableObject
{
    public float width;
    public Material material;
    public Color color;
    public Vector3 normal;
    public int sortingOrder;
    public LayerMask hitLayerMask;
    public int damages;
}
