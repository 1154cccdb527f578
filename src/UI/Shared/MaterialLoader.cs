/*
 * Loads a material by name through AssetManager and hands it to a callback, optionally assigning
 * it to a MeshRenderer. The static entry points attach a MaterialLoader to the target GameObject
 * and run the load as a coroutine on it, so the load lasts only while that object stays active.
 */
using UnityEngine;
using System.Collections;

namespace Belsavel.Core
{
    public class MaterialLoader : MonoBehaviour
    {
        private static Material _defaultClearMaterial;

        public static void LoadMaterialOnObjectWithRenderer(GameObject onObject, string materialName, MeshRenderer meshRenderer, System.Action<Material> callback = null)
        {
            if (meshRenderer == null) {
                return;
            }

            if (onObject == null) {
                return;
            }

            // While the named material loads, a renderer with no material gets a shared default,
            // loaded from Resources once and kept in a static field.
            if (meshRenderer.material == null)
            {
                if (_defaultClearMaterial == null) {
                    _defaultClearMaterial = Resources.Load("default_material") as Material;
                }
                meshRenderer.material = _defaultClearMaterial;
            }

            LoadMaterialOnObject(onObject, materialName, (material) =>
                                                         {
                                                             // A failed load leaves the renderer's current
                                                             // material in place, but the caller's callback still
                                                             // runs and receives null.
                                                             if (material != null) {
                                                                 meshRenderer.material = material;
                                                             }
                                                             if (callback != null) {
                                                                 callback(material);
                                                             }
                                                         });
        }

        public static void LoadMaterialOnObject(GameObject onObject, string materialName, System.Action<Material> callback)
        {
            var loader = onObject.GetOrAddComponent<MaterialLoader>();
            loader.LoadMaterial(materialName, callback);
        }

        private void LoadMaterial(string materialName, System.Action<Material> callback)
        {
            StartCoroutine(LoadMaterialAsync(materialName, callback));
        }

        private IEnumerator LoadMaterialAsync(string materialName, System.Action<Material> callback)
        {
            var request = AssetManager.Instance.LoadAsset(materialName + ".mat");
            yield return StartCoroutine(request);

            Material material = null;
            // A null or empty Error counts as success; otherwise the callback gets null.
            if (string.IsNullOrEmpty(request.Error)) {
                material = request.Asset<Material>();
            }

            if (callback != null) {
                callback(material);
            }
        }
    }
}
