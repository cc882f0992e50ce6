/*
 * Scrolls the renderer's main texture offset each frame by scrollRate per second, and removes the
 * component if no material is found.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public partial class ScrollUV : MonoBehaviour
{
	private Material m_Material;

	#region MonoBehaviour

	void Awake()
	{
		// Renderer.material returns a per-renderer material instance, so scrolling leaves other
		// renderers unaffected.
		m_Material = GetComponent<Renderer>().material;
		if (m_Material == null)
		{
			D.CoreWarning("No material found for scroll UV.");
			Destroy(this);
		}
	}

	void Update()
	{
		var offset = m_Material.mainTextureOffset;

		offset += scrollRate * Time.deltaTime;

		m_Material.mainTextureOffset = offset;
	}

	public ScrollUV()
	{
		scrollRate = new Vector2(0f, 0f);
	}
	#endregion
}
