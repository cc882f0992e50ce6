using UnityEngine;

namespace LansaRex
{
	/// <summary>
	/// Helpers on animators.
	/// </summary>
	public static class AnimatorExtensions
	{
		/// <summary>
		/// True when the animator's controller has a parameter with the name.
		/// </summary>
		public static bool ContainsParam(this Animator animator, string paramName)
		{
			AnimatorControllerParameter[] parameters = animator.parameters;
			for (int i = 0; i < parameters.Length; i++)
			{
				if (parameters[i].name == paramName)
				{
					return true;
				}
			}
			return false;
		}
	}
}
