/*
 * On wake, sets the mesh's material to hitchMaterials[hitchIndex] and copies the main camera's
 * rotation onto this object.
 */
using UnityEngine;

[System.Serializable]
public class HitchHiker : MonoBehaviour
{
    public Material[] hitchMaterials;
    public Renderer hitchMesh;
    public int hitchIndex;

    public virtual void Awake()
    {
        transform.rotation = Camera.main.transform.rotation;
        hitchMesh.material = hitchMaterials[hitchIndex];
    }
}
