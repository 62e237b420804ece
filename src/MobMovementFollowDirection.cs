/*
 * Linear movement that takes the player detector's look direction as its heading on each physics
 * step.
 */
using UnityEngine;

public class MobMovementFollowDirection : MobMovementLinear, IFixedUpdatable {

	public override void DoFixedUpdate() {

		direction = (Vector2)mob.mobPlayerDetector.lookDirection;
		
		base.DoFixedUpdate();
	}
}
