/*
 * KillPlayerCapsuleTrigger is a capsule trigger, working on behalf of an owner, that hits any
 * living player who enters it. It skips players when shouldKill is off or the owner forgives them,
 * and when it does hit, it flings the player's chunks away. Removal is scheduled through one of
 * two delayed actions. Remove stops that action, tells the owner, and returns the instance to its
 * pool, so the owner and the removal action must be set first.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
    public class KillPlayerCapsuleTrigger : Enemy
	{
		public CapsuleCollider c_capsuleCollider;
		
		private Action m_removeDelayedAction;
		
		private KillPlayerCapsuleInterface m_owner;

		/// <summary>
		/// When false, the trigger stays in place but hits nobody.
		/// </summary>
		public bool shouldKill = true;
		
		public KillPlayerCapsuleTrigger()
		{
		}
		
		public void SetOwner(KillPlayerCapsuleInterface owner)
		{
			m_owner = owner;
		}
		
		public KillPlayerCapsuleInterface GetOwner()
		{
			return m_owner;
		}

		public void SetOwner(KillPlayerCapsuleInterface owner, LayerMask layer)
		{
			m_owner = owner;
			gameObject.layer = layer;
		}
		
		/// <summary>
		/// Only one scheduled removal is expected. A second call logs an error and replaces the
		/// stored action.
		/// </summary>
		public Action RemoveDelayedAction(float delay)
		{
			if(m_removeDelayedAction != null)
			{
				Debug.LogError("KillPlayerCapsuleTrigger : NOOOO");
			}
			m_removeDelayedAction = new DelayedAction(RemoveAction(), delay);
			return m_removeDelayedAction;
		}
		
		public Action ScaleDownAndRemoveDelayedAction(float delay, float scaleDownTime, CapsuleColliderHeightInterpolation.ScalePivot scalePivot)
		{
			if(m_removeDelayedAction != null)
			{
				Debug.LogError("KillPlayerCapsuleTrigger : NOOOO");
			}

			ActionList al = new ActionList();
			CapsuleColliderHeightInterpolation cchi = new CapsuleColliderHeightInterpolation(c_capsuleCollider, 0.01f, scaleDownTime);
			cchi.scalePivot = scalePivot;
			al.Add(cchi);
			al.Add(RemoveAction());

			// The shrink is subtracted from the delay so removal still finishes at delay. For
			// delay 2 and shrink 0.5, it waits 1.5 s, then shrinks the height to 0.01 over 0.5 s.
			m_removeDelayedAction = new DelayedAction(al, delay-scaleDownTime);
			return m_removeDelayedAction;
		}
		
		protected override Action GetAppearSoundAction()
		{
			return Action.dummy;
		}
		
		void OnTriggerEnter(Collider collider)
		{
			if(shouldKill && collider.CompareTag(PlayerStats.playerTag))
			{
				PlayerStats p = collider.GetComponent(typeof(PlayerStats)) as PlayerStats;
				// A player who is already dead, or one the owner chooses to forgive, is left
				// alone.
				if(p.IsAlive() && !m_owner.ShouldForgivePlayer(p) )
				{
					p.Hit(PlayerStats.KillCause.Attack);

					Rigidbody pb = p.GetComponent<Rigidbody>();
					GameObject[] chunks = p.c_dieAndRespawn.chunks;
					Vector3 dir = (p.transform.position - transform.position).normalized;
					// A squared speed above 1 means the player is moving faster than 1 unit per
					// second. In that case the push is opposite to their velocity rather than away
					// from the capsule centre.
					if(pb.velocity.sqrMagnitude > 1f)
					{
						dir = - pb.velocity;
					}
					// Chooses the side of the capsule's right axis that the push points toward and
					// fixes it to 10 units, so chunks always fly clearly sideways.
					Vector3 dirFix = transform.right * Mathf.Sign(Vector3.Dot(dir.normalized, transform.right)) * 10f;
					for(int i=0; i<chunks.Length; i++)
					{
						Rigidbody cb = chunks[i].GetComponent<Rigidbody>();
						// Each chunk is pushed away from the capsule centre, five times its
						// offset, plus the sideways kick.
						cb.velocity += (cb.transform.position - transform.position) * 5f + dirFix;
					}
				}
			}
		}
		
		/// <summary>
		/// Empty, so the trigger cannot be killed. It leaves only through Remove.
		/// </summary>
		public override void Die (PlayerStats player, int attackId, DieCause dieCause)
		{
			
		}
		
		public override void Remove()
		{
			// Stops any pending removal and clears it, so the next use can schedule a new one
			// without the error log.
			m_removeDelayedAction.Stop();
			m_removeDelayedAction = null;
			
			m_owner.ColliderHasBeenRemoved(this);
			m_owner = null;
			
			InstancePoolManager<KillPlayerCapsuleTrigger>.Get().AddInstanceToPool(this);
		}
	}
}
