/*
 * Enables a list of behaviours when fired, and on revert either gives each the enabled flag it had
 * just before firing or disables it outright. Awake records a starting snapshot, which each
 * PerformAction replaces.
 */
using UnityEngine;

namespace Frantics.Triggers
{
	public class EnableMonoBehaviourAction : BaseAction
	{
		
		#region Public
		
		public static string path { get { return "Basic/"; } }
		
		[Header("'Enable Mono Behaviour' Specific Settings")]
		public MonoBehaviour[] targetBehaviours				= null;
		/// <summary>
		/// When set, Revert disables every non-null target regardless of the snapshot.
		/// </summary>
		public bool forceRevertToDisabled					= false;
		#endregion Public
		
		
		#region Private
		
		private bool[] statesWhenActivated					= null;

        #endregion Private
		
		
		
		
		
		#region Events
		
        protected override void Awake()
        {
            base.Awake();

            this.statesWhenActivated = new bool[this.targetBehaviours.Length];
            for (int i = 0; i < this.targetBehaviours.Length; i ++)
            {
                if (this.targetBehaviours[i] == null)
                {
                    continue;
                }

                this.statesWhenActivated[i] = this.targetBehaviours[i].enabled;
            }
        }
        
		protected override void PerformAction(Collider other)
		{
			base.PerformAction(other);

			// The snapshot is taken right before enabling, so a behaviour that was already on
			// stays on after revert unless forceRevertToDisabled is set.
			this.statesWhenActivated = new bool[this.targetBehaviours.Length];
			for (int i = 0; i < this.targetBehaviours.Length; i ++)
			{
				if (this.targetBehaviours[i] == null)
				{
					continue;
				}

				this.statesWhenActivated[i] = this.targetBehaviours[i].enabled;
				this.targetBehaviours[i].enabled = true;
			}
		}
		
		#endregion Events
		
		
		
		
		
		#region Functions
		
		protected override void Revert(Collider other)
		{
			base.Revert(other);
			
			for (int i = 0; i < this.targetBehaviours.Length; i ++)
			{
				if (this.targetBehaviours[i] == null)
				{
					continue;
				}

				// Slots past the snapshot length, such as targets added after it was taken, fall
				// back to disabled.
				if (this.statesWhenActivated.Length <= i || this.forceRevertToDisabled)
				{
					this.targetBehaviours[i].enabled = false;
				}
				else
				{
					this.targetBehaviours[i].enabled = this.statesWhenActivated[i];
				}
			}
		}
		
		#endregion Functions
		
		
	}
}
