/*
 * Disables a list of behaviours when fired, and on revert either re-enables them all or gives each
 * the enabled flag it had just before firing. Awake takes a first snapshot and each PerformAction
 * overwrites it, so only the most recent firing is remembered.
 */
using UnityEngine;

namespace Frantics.Triggers
{
	public class DisableMonoBehaviourAction : BaseAction
	{
		
		#region Public
		
		public static string path { get { return "Basic/"; } }
		
		[Header("'Disable Mono Behaviour' Specific Settings")]
		public MonoBehaviour[] targetBehaviours				= null;
		/// <summary>
		/// When set, Revert ignores the snapshot and enables every non-null target.
		/// </summary>
		public bool forceRevertToEnabled					= false;
		
		#endregion Public
		
		
		#region Private
		
		private bool[] statesWhenDeactivated				= null;

        #endregion Private
		
		
		
		
		
		#region Events
		
        protected override void Awake()
        {
            base.Awake();

            this.statesWhenDeactivated = new bool[this.targetBehaviours.Length];
            for (int i = 0; i < this.targetBehaviours.Length; i ++)
            {
                if (this.targetBehaviours[i] == null)
                {
                    continue;
                }

                this.statesWhenDeactivated[i] = this.targetBehaviours[i].enabled;
            }
        }
        
		protected override void PerformAction(Collider other)
		{
			base.PerformAction(other);

			this.statesWhenDeactivated = new bool[this.targetBehaviours.Length];
			for (int i = 0; i < this.targetBehaviours.Length; i ++)
			{
				if (this.targetBehaviours[i] == null)
				{
					continue;
				}

				this.statesWhenDeactivated[i] = this.targetBehaviours[i].enabled;
				this.targetBehaviours[i].enabled = false;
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

				// Either condition sends a target to enabled: it has no recorded slot, or the
				// revert is forced. For example, a behaviour that was already disabled before
				// firing records false and stays disabled on revert unless forceRevertToEnabled is
				// set.
				if (this.statesWhenDeactivated.Length <= i || this.forceRevertToEnabled)
				{
					this.targetBehaviours[i].enabled = true;
				}
				else
				{
					this.targetBehaviours[i].enabled = this.statesWhenDeactivated[i];
				}
			}
		}
		
		#endregion Functions
		
		
	}
}
