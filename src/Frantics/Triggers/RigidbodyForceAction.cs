/*
 * Pushes rigidbodies when fired: optionally the one on the triggering collider, plus each listed
 * body, each through ApplyForce. ApplyForce picks one force vector by a fixed priority: the
 * opposite of the current velocity, then the direction away from this action, then a per-axis
 * random scale, then the plain force. It applies that vector with the chosen ForceMode, in world
 * axes or the body's local axes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Triggers
{
	public class RigidbodyForceAction : BaseAction
	{
        #region Public

         public static string path { get { return "Rigidbody/"; } }

        #endregion Public
        #region Inspector Variables

        [Header("'Rigidbody Force' Specific Settings")]
		[Tooltip("If true, force will be applied to the object that triggered this action.")]
		public bool applyToCollidingObject					= false;
		
		[Tooltip("List of rigidbodies to apply force to.")]
		public Rigidbody[] targetRigidbodies				= null;
		
		[Tooltip("If true, the rigidbody will be completely stopped before applying force.")]
		public bool stopBeforeApplying						= false;
		
		[HideInInspector]
		public bool applyOppositeVelocity					= false;
		
		[HideInInspector]
		public bool applyInHitDirection						= false;
		
		[HideInInspector]
		public float forceMultiplier						= default;
		
		[HideInInspector]
		public Vector3 force								= default;
		
		[HideInInspector]
		public Vector3 minRandomMultipliers					= default;
		
		[HideInInspector]
		public Vector3 maxRandomMultipliers					= default;
		
		[HideInInspector]
		public ForceMode forceMode							= default;
		
		[HideInInspector]
		public bool useRigidbodyLocalSpace					= default;
		
		#endregion Inspector Variables
		
		
		
		
		
		#region Events
		
		protected override void PerformAction(Collider other)
		{
			base.PerformAction(other);
			
			if (applyToCollidingObject)
			{
				// Only the collider's own GameObject is searched, not its parents.
				Rigidbody otherRB = other.GetComponent<Rigidbody>();
				if (otherRB != null)
				{
					ApplyForce(otherRB, other);
				}
			}
			
			for (int i = 0; i < targetRigidbodies.Length; i ++)
			{
				if (targetRigidbodies[i] != null)
				{
					ApplyForce(targetRigidbodies[i], other);
				}
			}
		}
		
		#endregion Events
		
		
		
		
		
		#region Functions
		
		private void ApplyForce(Rigidbody rb, Collider other)
		{
			// This is read before any stop, so the opposite-velocity branch still uses the
			// velocity the body arrived with.
			Vector3 oppositeVelocity = -rb.velocity;
			if (stopBeforeApplying)
			{
				rb.velocity = Vector3.zero;
			}
			
			Vector3 appliedForce = Vector3.zero;
			if (applyOppositeVelocity)
			{
				appliedForce = oppositeVelocity * forceMultiplier;
			}
			else if (applyInHitDirection)
			{
				// The vector points from this action's position toward the body; if the two
				// positions coincide, normalized gives zero and no force is applied.
				appliedForce = (rb.position - cachedTransform.position).normalized * forceMultiplier;
			}
			else if (minRandomMultipliers != Vector3.zero || maxRandomMultipliers != Vector3.zero)
			{
				// Each axis is scaled by its own Random.Range, for example force (0,10,0) with
				// multipliers 1 to 2 gives a y between 10 and 20 and zero x and z.
				appliedForce = new Vector3(force.x * Random.Range(minRandomMultipliers.x, maxRandomMultipliers.x), force.y * Random.Range(minRandomMultipliers.y, maxRandomMultipliers.y), force.z * Random.Range(minRandomMultipliers.z, maxRandomMultipliers.z));
			}
			else
			{
				appliedForce = force;
			}
			
			if (!useRigidbodyLocalSpace)
			{
				rb.AddForce(appliedForce, forceMode);
			}
			else
			{
				// The vector is read in the body's local axes, whichever branch produced it.
				rb.AddRelativeForce(appliedForce, forceMode);
			}
		}
		
		#endregion Functions
		
		
	}
}
