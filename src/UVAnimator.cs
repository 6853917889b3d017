using UnityEngine;
/// <summary>
/// Scrolls UV's for texture animation instead of doing frame-by-frame as it is more performant.
/// </summary>
public class UVAnimator : MonoBehaviour
{

    public int matIndex = 0;
    public Vector2 AnimationRate = Vector2.right;
    public string textureName = "_MainTex";

    // Current UV offset
    Vector2 Offset = Vector2.zero;


    void LateUpdate()
    {
        // Rate (1,0) at 60 fps adds about 0.0167 per frame.
        Offset += AnimationRate * Time.deltaTime;

        // matIndex must be below the material count.
        renderer.materials[matIndex].SetTextureOffset(textureName, Offset);
    }
} 
