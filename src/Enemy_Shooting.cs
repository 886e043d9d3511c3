using UnityEngine;

public class Enemy_Shooting : Enemy {
	
	public 	Transform 		shootBall;
	public	Transform		shootFromPoint;

	public	float			shootingBallSpeed = 5;
	public	float			shootingHeight = 3;
	
	// Base hit
	protected override void HitBase() {
		// Same setup as the shooting boss; endPosition must be assigned after startPosition and
		// height.
		Transform temp = ObjectPool.InstantiateObjectInPool(shootBall.gameObject, shootFromPoint.position, Quaternion.identity).transform;
		var temp2 = temp.GetComponent<Enemy_ShootingBall> ();
		Vector3 endPos = shootFromPoint.position;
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
