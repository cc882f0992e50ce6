/*
 * Makes one renderer visible when fired and hides it on revert. Its earlier enabled state is not
 * recorded, so revert always leaves it hidden.
 */
using UnityEngine;

namespace Frantics.Triggers
{
	public class EnableRendererAction : BaseAction
	{
		
		#region Public
		
		public static string path { get { return "Basic/"; } }
		
		[Header("'Enable Renderer' Specific Settings")]
		public Renderer targetRenderer						= null;
		
		#endregion Public
		
		
		
		
		
		#region Events
		
		protected override void PerformAction(Collider other)
		{
			base.PerformAction(other);
			
			targetRenderer.enabled = true;
		}
		
		#endregion Events
		
		
		
		
		
		#region Functions
		
		protected override void Revert(Collider other)
		{
			base.Revert(other);
			
			targetRenderer.enabled = false;
		}
		
		#endregion Functions
		
		
	}
}
