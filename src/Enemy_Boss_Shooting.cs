using UnityEngine;

public class Enemy_Boss_Shooting : Enemy_Boss {

	public 	Transform 		shootBall;
	public	Transform		shootFromPoint;

	public	float			shootingBallSpeed = 5;
	public	float			shootingHeight = 3;

	// Нанесение урона базе
	protected override void HitBase() {
		// Bullet flies from shootFromPoint at its own height down to basePosition on x; the end is
		// set last because its setter uses startPosition and height.
		Enemy_ShootingBall ball = ObjectPool.InstantiateObjectInPool(shootBall.gameObject, shootFromPoint.position, Quaternion.identity).GetComponent<Enemy_ShootingBall> ();
		Vector3 endPos = shootFromPoint.position;
		// Only x changes, so the arc starts and ends at the same y.
		endPos.x = game.basePosition;		// Устанавливаем конец по x таким образом, чтобы выстрелы ложились
		// Устанавливаем все параметры снаряда
		ball.collisionSprite = attackHitEffect;
		ball.game = game;
		ball.speed = shootingBallSpeed;
		ball.height = shootingHeight;
		ball.damge = attackPower;
		ball.startPosition = shootFromPoint.position;
		ball.endPosition = endPos;
	}
}
