/*
 * Holds an on/off state for a level object and recomputes it from the Commutator instances
 * registered with it, as an OR, an AND, or a plain toggle depending on the activation type passed
 * in. SetInitialStat computes the starting state and Activate recomputes it on later changes;
 * subclasses override both and read currentStat to drive their visuals.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivableBase : MonoBehaviour
{
	[SerializeField]
	protected bool initialStat;
	
	/// <summary>
	/// The value that counts as "on": with or, currentStat becomes onStat if any commutator reports
	/// onStat; with and, it becomes onStat only if none reports the opposite.
	/// </summary>
	public bool onStat;

	[HideInInspector]
	public bool currentStat;

	protected List<Commutator> commutators = new List<Commutator>();

	public virtual void AddCommutator(Commutator commutator)
	{
		// Null is skipped, but duplicates are not checked, so a commutator added twice is counted
		// twice.
		if(commutator != null)
		{
			commutators.Add(commutator);
		}
	}

	public virtual void SetInitialStat(ActivationType activationType)
	{
		if(activationType == ActivationType.or)
		{
			// Example: onStat true and commutators reporting false then true; the second matches,
			// so currentStat ends true. With no commutators it stays !onStat.
			currentStat = !onStat;

			for(int i = 0; i < commutators.Count; i++)
			{
				if(commutators[i].GetCurrentStat() == onStat)
				{
					currentStat = onStat;

					break;
				}
			}
		}
		else if(activationType == ActivationType.and)
		{
			// With no commutators the and case yields onStat, the opposite of the or case.
			currentStat = onStat;

			for(int i = 0; i < commutators.Count; i++)
			{
				if(commutators[i].GetCurrentStat() == !onStat)
				{
					currentStat = !onStat;

					break;
				}
			}
		}
		else
		{
			// Any other activation type ignores commutators and starts from the serialized
			// initialStat.
			currentStat = initialStat;
		}
	}

	public virtual void Activate(ActivationType activationType)
	{
		if(activationType == ActivationType.or)
		{
			currentStat = !onStat;

			for(int i = 0; i < commutators.Count; i++)
			{
				if(commutators[i].GetCurrentStat() == onStat)
				{
					currentStat = onStat;

					break;
				}
			}
		}
		else if(activationType == ActivationType.and)
		{
			currentStat = onStat;

			for(int i = 0; i < commutators.Count; i++)
			{
				if(commutators[i].GetCurrentStat() == !onStat)
				{
					currentStat = !onStat;

					break;
				}
			}
		}
		else
		{
			// Here each call flips the state without reading any commutator, so the result depends
			// on how many times Activate is called.
			currentStat = !currentStat;
		}
	}
}
