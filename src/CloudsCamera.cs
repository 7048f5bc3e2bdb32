/*
 * Draws the camera image through shaderMaterial, in edit mode too, to apply a full-screen effect.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CloudsCamera : MonoBehaviour
{
    public Material shaderMaterial;

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, shaderMaterial);
    }
}
