/*
 * Shows generated output either as a flat plane scaled to the texture's pixel size or as a mesh
 * with the texture applied.
 */
using UnityEngine;

public class NoiseMapDisplayer : MonoBehaviour
{
    public Renderer textureRender;
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;

    public void drawTexture(Texture2D texture){
        // Assigning to sharedMaterial changes the material for every renderer that uses it.
        textureRender.sharedMaterial.mainTexture = texture;
        textureRender.transform.localScale = new Vector3(texture.width,1,texture.height);
    }

    public void drawMesh(QuadrantMesh meshData, Texture2D texture){
        meshFilter.sharedMesh = meshData.createMesh();
        meshRenderer.sharedMaterial.mainTexture = texture;
    }
}
