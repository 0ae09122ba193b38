using UnityEngine;
using DigitalOpus.MB.Core;

namespace DigitalOpus.MB.Core {
    /// <summary>
    /// Per-shader hooks used while baking atlases. DoesShaderNameMatch decides whether this blender
    /// handles a material.
    /// </summary>
    public interface TextureBlender {
        bool DoesShaderNameMatch(string shaderName);
        /// <summary>
        /// Enables a TextureBlender class to do any preprocessing necessary BEFORE the textures are sampled and the final
        /// atlas is created. 
        /// </summary>
        /// <param name="sourceMat"> The source material being processed</param>
        /// <param name="shaderTexturePropertyName"> The name of the property being blended ex. _MainTex, _BumpMap</param>
        void OnBeforeTintTexture(Material sourceMat, string shaderTexturePropertyName);
        /// <summary>
        /// Called for each sampled pixel of the named property. The returned color is what gets
        /// written.
        /// </summary>
        Color OnBlendTexturePixel(string shaderPropertyName, Color pixelColor);
        /// <summary>
        /// Compares the two materials only on settings that are not textures.
        /// </summary>
        bool NonTexturePropertiesAreEqual(Material a, Material b);
        void SetNonTexturePropertyValuesOnResultMaterial(Material resultMaterial);
        /// <summary>
        /// Supplies the color used for a property when the material has no texture for it.
        /// </summary>
        Color GetColorIfNoTexture(Material m, ShaderTextureProperty texPropertyName);
    }

    /// <summary>
    /// Specifies that the renderer is a SkinnedMeshRenderer or MeshRenderer
    /// </summary>
    public enum MB_RenderType {
        meshRenderer,
        skinnedMeshRenderer
    }
}
