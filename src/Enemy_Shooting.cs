/*
 * Attacks the base by launching a pooled projectile from shootFromPoint that lands at the base's x
 * at the launch height.
 */
using UnityEngine;

public class Enemy_Shooting : Enemy {
	
	public 	Transform 		shootBall;
	public	Transform		shootFromPoint;

	public	float			shootingBallSpeed = 5;
	public	float			shootingHeight = 3;
	
	// Base hit
	protected override void HitBase() {
		Enemy_ShootingBall ball = ObjectPool.InstantiateObjectInPool(shootBall.gameObject, shootFromPoint.position, Quaternion.identity).GetComponent<Enemy_ShootingBall> ();
		Vector3 endPos = shootFromPoint.position;
		endPos.x = game.basePosition;		// Устанавливаем конец по x таким образом, чтобы выстрелы ложились
		// Устанавливаем все параметры снаряда
		ball.collisionSprite = attackHitEffect;
		ball.game = game;
		ball.speed = shootingBallSpeed;
		ball.height = shootingHeight;
		ball.damge = attackPower;
		ball.startPosition = shootFromPoint.position;
		// Assigned last because the endPosition setter builds the arc from startPosition and
		// height.
		ball.endPosition = endPos;
	}
}
