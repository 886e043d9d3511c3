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
		Transform temp = ObjectPool.InstantiateObjectInPool(shootBall.gameObject, shootFromPoint.position, Quaternion.identity).transform;
		var temp2 = temp.GetComponent<Enemy_ShootingBall> ();
		Vector3 endPos = shootFromPoint.position;
		// Only x changes, so the arc starts and ends at the same y.
		endPos.x = game.basePosition;		// Устанавливаем конец по x таким образом, чтобы выстрелы ложились
		// Устанавливаем все параметры снаряда
		temp2.collisionSprite = attackHitEffect;
		temp2.game = game;
		temp2.speed = shootingBallSpeed;
		temp2.height = shootingHeight;
		temp2.damge = attackPower;
		temp2.startPosition = shootFromPoint.position;
		temp2.endPosition = endPos;
	}
}
