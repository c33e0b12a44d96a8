/*
 * Waypoint-following spider that also jumps when a live turret bullet is about to hit it. Each
 * physics step it accelerates toward the target as SimpleSpiderAI does, then accelerates again
 * with the vertical input set by the danger check.
 */
using UnityEngine;

[RequireComponent(typeof(SpiderControl))]
public class DodgingSpiderAI : SimpleSpiderAI {

	private const float dangerousBulletDistance = 6.0f;

	protected override void FixedUpdate()
	{
		if( _targetNum >= _target.Length ) return;
		
		moveToTarget();
		_controlledSpider.Accelerate( _directionX, _directionY );

		// The vertical input for the second call comes only from the danger check, dropping the
		// waypoint's jump choice.
		_directionY = underAttack() ? 1 : 0;
		_controlledSpider.Accelerate( _directionX, _directionY );
	}

	private bool underAttack()
	{
		Turret[] chunkTurrets = LevelLogic.instance.turrets;
		if (chunkTurrets != null){
			foreach (Turret turret in chunkTurrets) {
				foreach (TurretBullet bullet in turret.bulletsArray) {
					if (bullet != null && bullet.gameObject.activeSelf) {
						float distanceToBullet = 0.0f;
						Ray bulletRay = bullet.GetRay();
						// The ray is moved to the collider's depth so a z offset cannot miss the
						// bounds. A hit only counts when it is less than 6 units along the
						// bullet's ray.
						bulletRay.origin = new Vector3( bulletRay.origin.x, bulletRay.origin.y, rigidbody2D.collider2D.bounds.center.z);
						if (rigidbody2D.collider2D.bounds.IntersectRay( bulletRay, out distanceToBullet ))
						{
							if (distanceToBullet < dangerousBulletDistance ) {
								return true;
							}
						}

					}
				}
			}
		}

		return false;
	}
}
