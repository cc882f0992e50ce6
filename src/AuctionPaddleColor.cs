/*
 * Tints the paddle's mesh with a player color by setting its "_Tint" shader property.
 */
using UnityEngine;

public class AuctionPaddleColor : GalvoNor.BaseGameObject
{
	[SerializeField] private MeshRenderer m_PlayerColorMaterial;

	protected override void Start()
	{
		base.Start();
	}

	public void ChangeMaterialColor(Color color)
	{
		MaterialPropertyChanger.Instance.SetColor(m_PlayerColorMaterial, "_Tint", color);
	}
}
