/*
 * Menu button type that adds nothing beyond SelMenuButton's scroll-on-select behavior and event.
 */
using UnityEngine;
using DG.Tweening;
 

namespace Frantics
{
	public class SelPreviewButton : SelMenuButton
	{

	}

}
