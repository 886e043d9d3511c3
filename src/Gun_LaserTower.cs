/*
 * An automatic Gun subclass that targets the nearest enemy in the game's list and turns its head
 * smoothly toward it. Once the head is within two degrees and the fire interval has passed, it
 * damages the enemy directly, with no push, and shows a laser beam that fades out. It does not
 * call base.Update, so it fires no bullets, while base.Awake still caches the camera and head
 * positions.
 */
using UnityEngine;

public class Gun_LaserTower: Gun {
	public float       beamFadeSpeed = 5;
	public GameOnLevel game;
	[HideInInspector]
	public Enemy       targetEnemy;
	Vector3            lbStartPos;
	Vector3            lbEndPos;
	public Gun_LaserBeam laserBeam;
	public SpriteRenderer lbStart;
	public SpriteRenderer lbEnd;
	public SpriteRenderer[] LaserBeamSprites;
	float              lbAlfa;
	Color[]            Colors;
	Color[]            InitColors;

	protected override void Awake () {
		base.Awake();
		Colors     = new Color[LaserBeamSprites.Length];
		InitColors = new Color[LaserBeamSprites.Length];
		for(int i=0; i<LaserBeamSprites.Length; i++) {
			Colors[i] = InitColors[i] = LaserBeamSprites[i].color;
			Colors[i].a    = 0;
			LaserBeamSprites[i].color = Colors[i];
		}
	}
	
	protected override void Update () {
		if(lbAlfa > 0) {
			// Starting from 1, lbAlfa falls by beamFadeSpeed per second, so at 5 the beam fades in
			// 0.2 s, and each sprite's alpha is scaled from its initial alpha.
			lbAlfa = Mathf.Max(0, lbAlfa - beamFadeSpeed*Time.deltaTime);
			for(int i=0; i<Colors.Length; i++) {
				Colors[i].a = Mathf.Lerp(0, InitColors[i].a, lbAlfa);
				LaserBeamSprites[i].color = Colors[i];
			}
		}
		// A new target is chosen when there is none or when the current one has left the game's
		// list.
		if(targetEnemy == null || !game.Enemies.Contains(targetEnemy)) {
			targetEnemy = null;
			if(game.Enemies.Count > 0) {
				// Only enemies closer than 100 units can be chosen; if none are, targetEnemy stays
				// null.
				float minDist = 100;
				foreach(Enemy e in game.Enemies) {
					if((transform.position - e.transform.position).magnitude < minDist) {
						minDist = (transform.position - e.transform.position).magnitude;
						targetEnemy = e;
					}
				}
			} else {
				targetEnemy = null;
			}
		}
		if(targetEnemy != null) {
			// The tower engages only while the enemy's x is less than the x of ScreenPositions[2].
			if(targetEnemy.transform.position.x < game.ScreenPositions[2].x) {
				// Aims 1.5 units above the enemy, with the same depth offset that Gun.Aim uses.
				tapPos3d         = targetEnemy.transform.position + new Vector3(0, 1.5f, 0);
				tapPos3d.z       = headPos3d.z;
				tapPos3d.z      += (tapPos3d.y - headPos3d.y)/tangentOfRotation;
				
				Quaternion targetRotation = Quaternion.LookRotation(tapPos3d - headPos3d, transform.up);
				gunHead.rotation = Quaternion.Lerp(gunHead.rotation, targetRotation, 8 * Time.deltaTime);
				if(Quaternion.Angle(targetRotation, gunHead.rotation) < 2) {
					aimed = true;
				}
				if(Time.time - lastTimeShot > 1/fireRate && aimed) {
					// The beam stops 95% of the way to the aim point.
					lbEndPos = Vector3.Lerp(bulletPos[0].position, tapPos3d, 0.95f);
					lbEndPos.z = bulletPos[0].position.z;
					laserBeam.SetPosition(0, bulletPos[0].position);
					laserBeam.SetPosition(1, lbEndPos);
					lbStart.transform.position = bulletPos[0].position;
					lbEnd.transform.position = lbEndPos;
					lbAlfa = 1;
					targetEnemy.Hit(damage, 0);
					lastTimeShot = Time.time;
					GetComponent<AudioSource>().Play();						
				}
				// Reset every frame, so a shot needs the head within 2° on the same frame.
				aimed = false;
			}
		}
	}
}
