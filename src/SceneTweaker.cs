/*
 * Switches ambient occlusion and screen-space reflections on the main camera's post-processing
 * profile, and shows or hides every object tagged "Background". Each property looks up its camera,
 * profile or objects again on every get or set, so no state is kept between calls. When the lookup
 * finds nothing, getters return false and setters do nothing.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using TMPro;
using Frantics;
using LansaRex.Build;

public class SceneTweaker
{
    public bool AmbientOcclusion
    {
        get
        {
            PostProcessingProfile profile = GetPostProcess();

            if (profile == null)
                return false;

            return profile.ambientOcclusion.enabled;
        }
        set
        {
            PostProcessingProfile profile = GetPostProcess();

            if (profile == null)
                return;

            profile.ambientOcclusion.enabled = value;
        }
    }

    public bool Reflections
    {
        get
        {
            PostProcessingProfile profile = GetPostProcess();

            if (profile == null)
                return false;

            return profile.screenSpaceReflection.enabled;
        }
        set
        {
            PostProcessingProfile profile = GetPostProcess();

            if (profile == null)
                return;

            profile.screenSpaceReflection.enabled = value;
        }
    }

    public bool BackgroundVisible
    {
        get
        {
            var objects = GetBackgroundObjects();
            if (objects == null || objects.Length == 0) return false;

            // Only the first object's active flag is read, so this reports correctly only while
            // all background objects share one state, as the setter keeps them.
            return objects[0].activeSelf;
        }
        set
        {
            var objects = GetBackgroundObjects();
            if (objects == null || objects.Length == 0) return;

            foreach (var obj in objects)
            {
                obj.SetActive(value);
            }            
        }
    }

    private GameObject[] GetBackgroundObjects()
    {
        GameObject[] objects = GameObjectExtensions.FindAllGameObjectsWithTag("Background");
        return objects;
    }

    private PostProcessingProfile GetPostProcess()
    {
        // Camera.main is the first enabled camera tagged "MainCamera", and it is null when no such
        // camera exists.
        if (Camera.main == null) return null;

        var ppbInstance = Camera.main.GetComponent<PostProcessingBehaviour>();
        // Unity's bool conversion also treats a destroyed component as missing.
        if (!ppbInstance)
            return null;

        return ppbInstance.profile;
    }
}
