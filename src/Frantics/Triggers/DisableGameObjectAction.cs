/*
 * Deactivates a list of GameObjects when fired, and on revert gives each one back its own active
 * flag as it was just before deactivation. Awake records a first snapshot, so a revert that comes
 * before any firing still has states to use. PerformAction replaces that snapshot on every firing.
 */
using UnityEngine;

namespace Frantics.Triggers
{
	public class DisableGameObjectAction : BaseAction
	{
		
		#region Public
		
		public static string path { get { return "Basic/"; } }
		
		[Header("'Disable Game Object' Specific Settings")]
		public GameObject[] targetObjects					= null;
		
		#endregion Public
		
		
		#region Private
		
		private bool[] statesWhenDeactivated				= null;

        #endregion Private
		
		
		
		
		
		#region Events
		
        protected override void Awake()
        {
            base.Awake();

            this.statesWhenDeactivated = new bool[this.targetObjects.Length];
            for (int i = 0; i < this.targetObjects.Length; i ++)
            {
                if (this.targetObjects[i] == null)
                {
                    continue;
                }

                this.statesWhenDeactivated[i] = this.targetObjects[i].activeSelf;
            }
        }
        
		protected override void PerformAction(Collider other)
		{
			base.PerformAction(other);

			// The snapshot is taken again here so a revert restores the state at firing time, for
			// example A active and B inactive record [true,false] and come back that way.
			this.statesWhenDeactivated = new bool[this.targetObjects.Length];
			for (int i = 0; i < this.targetObjects.Length; i ++)
			{
				if (this.targetObjects[i] == null)
				{
					continue;
				}

				this.statesWhenDeactivated[i] = this.targetObjects[i].activeSelf;
				this.targetObjects[i].SetActive(false);
			}
		}
		
		#endregion Events
		
		
		
		
		
		#region Functions
		
		protected override void Revert(Collider other)
		{
			base.Revert(other);
			
			for (int i = 0; i < this.targetObjects.Length; i ++)
			{
				if (this.targetObjects[i] == null)
				{
					continue;
				}

				// Targets past the end of the recorded array have no snapshot and are simply
				// activated.
				if (this.statesWhenDeactivated.Length <= i)
				{
					this.targetObjects[i].SetActive(true);
				}
				else
				{
					this.targetObjects[i].SetActive(this.statesWhenDeactivated[i]);
				}
			}
		}
		
		#endregion Functions
		
		
	}
}
