/*
 * A lobbed projectile that, on each unpaused frame, moves toward smaller x at speed, takes its y
 * from a parabola and turns to face its motion. When x reaches the end x it damages the base,
 * spawns collisionSprite if one is set and returns itself to the pool.
 */
using UnityEngine;

public class Enemy_ShootingBall : MonoBehaviour {

	[HideInInspector]
	public Vector3 startPosition;		
	[HideInInspector]
	private Vector3 _endPosition;
	[HideInInspector]
	public Vector3 curPosition;
	[HideInInspector]
	public Vector3 prevPosition;
	[HideInInspector]
	public GameOnLevel game;

	public float						speed;
	public float 						height;

	[HideInInspector]
	public float						damge;

	public	float						a;		// Коэффицент квадратичной функции
	public float						b;		// Коэффицент квадратичной функции
	public float						c;		// Коэффицент квадратичной функции

	public Transform					collisionSprite;

	private ParticleSystem				ps;

	public Vector3 endPosition {
		// The curve is f(x) = a(x - x1)^2 + y1, peaking at the horizontal midpoint at height above
		// the start and passing through the end point. For example, start 10,2, end 0,2 and height
		// 3 give a = -0.12, b = 1.2, c = 2, so f(10) = 2 and f(5) = 5.
		set {
			_endPosition = value;
			
			// Вычисляем коэффиценты параболической траектории
			float x1 = (startPosition.x - _endPosition.x) / 2 + _endPosition.x;
			float y1 = startPosition.y + height;
			float x3 = _endPosition.x;
			float y3 = _endPosition.y;
			
			
			
			a = (y3 - y1) / ((x1 - x3) * (x1 - x3));
			b = -2 * a * x1;
			c = y1 + a * x1 * x1; 
		}
	}

	private float f(float x) {
		return a*x*x + b * x + c;
	}

	private void OnEnable() {
		curPosition = prevPosition = startPosition = transform.position;
		
		// Facing comes from looking at the curve point half a unit ahead in the direction of
		// travel, then turning 90 degrees about y.
		Vector3 v = curPosition;
		v.x 	-= (0.5f);
		v.y 	= f(v.x);
		transform.rotation = Quaternion.LookRotation(v - curPosition);
		transform.Rotate(new Vector3(0,1,0), 90);
	}

	private void OnDisable() {
		if (GetComponent<ParticleSystem> ()) {
			GetComponent<ParticleSystem> ().Stop ();
			GetComponent<ParticleSystem> ().Clear ();
		}
	}

	private void Start () {
		curPosition = prevPosition = startPosition = transform.position;
		
		Vector3 v = curPosition;
		v.x 	-= (0.5f);
		v.y 	= f(v.x);
		transform.rotation = Quaternion.LookRotation( v - curPosition);
		transform.Rotate(new Vector3(0,1,0), 90);

		game = GameOnLevel.FindObjectOfType<GameOnLevel>();
	}

	private void Update () {
		if (game.gamePaused)
			return;
		prevPosition = curPosition;
		curPosition.x -= speed * Time.deltaTime;
		curPosition.y 	= f(curPosition.x);
		transform.position = curPosition;
		if(curPosition - prevPosition != Vector3.zero) {
			transform.rotation = Quaternion.LookRotation( curPosition - prevPosition);
			transform.Rotate(new Vector3(0,1,0), 90);
		}
		prevPosition = curPosition;
		// Если пуля перелетела цель, наносим урон базе, запускаем коллизию, уничтожаем пулю
		if (curPosition.x <= _endPosition.x ) {
			game.HitBase (damge);
			if (collisionSprite != null) 
				ObjectPool.InstantiateObjectInPool (collisionSprite.gameObject, transform.position, Quaternion.identity);
			ObjectPool.DestroyObjectInPool(this.gameObject);
		}
	}
}
