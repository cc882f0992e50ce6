/*
 * Debug overlay that shows a smoothed frame time and frame rate and, for each listed fancy text
 * effect, offers a size slider and an active toggle, marking the effect's graphic vertices dirty
 * so its mesh is rebuilt when a change affects it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PE_FancyTextTest : MonoBehaviour
{

    [SerializeField]
    private List<PE_FancyTextEffect> m_fancyTexts = null;

    private float deltaTime = 0.0f;

    // Update is called once per frame
    private void Update()
    {
        // Exponential moving average: each frame moves the stored time 10% toward the latest frame
        // time, so a steady 0.016 s frame gives 0.0016 after the first frame and approaches 0.016
        // over time.
        this.deltaTime += (Time.deltaTime - this.deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        GUI.color = Color.white;
        // Control sizes scale with screen height using integer division; at a height of 1080 the
        // slider is 43 pixels tall and its thumb 21.
        GUI.skin.horizontalSlider.fixedHeight = h * 4 / 100;
        GUI.skin.horizontalSliderThumb.fixedHeight = h * 2 / 100;
        GUI.skin.horizontalSliderThumb.fixedWidth = h * 2 / 100;
        GUI.skin.toggle.fixedHeight = h * 4 / 100;
        GUI.skin.toggle.fixedWidth = h * 4 / 100;

        style.alignment = TextAnchor.MiddleLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = Color.white;
        float msec = this.deltaTime * 1000.0f;
        float fps = 1.0f / this.deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUILayout.Label(text, style);

        foreach (PE_FancyTextEffect fancyText in this.m_fancyTexts)
        {

            GUILayout.Label("Effect size:", style);
            float previousSize = fancyText.m_size;
            fancyText.m_size = GUILayout.HorizontalSlider(fancyText.m_size, 0.0f, 100f);
            // The vertices are dirtied only when the slider actually changed the size, avoiding a
            // mesh rebuild every GUI pass.
            if (previousSize != fancyText.m_size)
            {
                fancyText.Gfx.SetVerticesDirty();
            }

            bool toggleValue = GUILayout.Toggle(fancyText.gameObject.activeSelf, "Toggle", style);

            if (fancyText.gameObject.activeSelf != toggleValue)
            {
                fancyText.gameObject.SetActive(toggleValue);
                // Only a newly activated effect is dirtied, since a deactivated object is not
                // drawn.
                if (fancyText.gameObject.activeSelf)
                {
                    fancyText.Gfx.SetVerticesDirty();
                }
            }

        }

    }

}
