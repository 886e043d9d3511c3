/*
 * Drives a turret that aims and fires only while shooting is switched on. Each frame its head
 * turns toward the pointer, or toward a point one unit above a target, and pooled bullets leave at
 * a limited rate from one barrel or from two barrels in turn. Muzzle-flash sprites flash on each
 * shot and fade out, and the barrels spin down after firing stops. Awake caches the camera, the
 * head's screen position and each flash's scale and color, and Update reads those values.
 * StartShooting clears the aimed flag, so no shot fires until Aim brings the eased vertical aim
 * close to the pointer.
 */
using UnityEngine;

public class Gun : MonoBehaviour {
	/// <summary>
	/// The aim point's z is pushed forward by its height above the head divided by this value, so
	/// at 1 each unit of height adds one unit of depth.
	/// </summary>
	protected const float tangentOfRotation = 1f;
	public  float        fireRate = 3f;
	public  float        bulletSpeed;
	public  float        damage;
	public  float        push;
	public  float        fatalShotProb;
	protected float         lastTimeShot;
	public Gun_Bullet       bulletPrefab;
	public Transform        gunHead;
	protected Camera        Cam;
	public SpriteRenderer[] muzzleFlash;
	public float            mfFadeSpeed = 0.1f;
	Color[]                 mfColors;
	Vector3[]               muzzleFlashScale;
	public Transform[]      barrel;
	bool                    twoBarrel;
	float                   twoBarrelMult;
	int                     activeBarrel;
	float                   barrelRotSpeed;
	public Transform[]      bulletPos;
	protected Vector3       bulletPos2d;
	protected Vector3       headPos3d;
	protected Vector3       headPosScreen;
	protected Vector3       tapPosScreen;
	protected Vector3       tapPos3d;
	protected bool          isShooting;
	protected bool          aimed;
	public    Transform		target;

	/// <summary>
	/// Refreshes the cached world and screen positions of the head that Aim and Update use, so call
	/// it after the gun has moved.
	/// </summary>
	public void Init() {
		headPos3d = gunHead.position;
		headPosScreen    = Cam.WorldToScreenPoint(headPos3d);
		headPosScreen.z  = 0;
	}

	protected virtual void Awake () {
		// Any barrel array longer than one counts as two barrels: only barrels 0 and 1 alternate,
		// and the shot interval halves, so a fireRate of 3 gives one shot every 1/3/2 ≈ 0.167 s.
		if(barrel.Length > 1) {
			twoBarrel = true;
		} else {
			twoBarrel = false;
		}
		if(twoBarrel) {
			twoBarrelMult = 2;
		} else {
			twoBarrelMult = 1;
		}
		Cam = Camera.main;
		headPos3d = gunHead.position;
		headPosScreen    = Cam.WorldToScreenPoint(headPos3d);
		headPosScreen.z  = 0;
		// The tap point starts at screen centre, so the first eased vertical aim moves from there.
		tapPosScreen     = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		muzzleFlashScale = new Vector3[muzzleFlash.Length];
		mfColors         = new Color[muzzleFlash.Length];
		for(int i=0; i<muzzleFlash.Length; i++) {
			muzzleFlashScale[i] = muzzleFlash[i].transform.localScale;
			mfColors[i]         = muzzleFlash[i].color;
			// Flashes start invisible; Update lowers alpha by mfFadeSpeed per second, so at 0.1 a
			// full flash needs 10 s to vanish.
			mfColors[i].a       = 0;
			muzzleFlash[i].color = mfColors[i];
		}
		activeBarrel     = 0;
	}

	protected void Aim() {
		Vector3 tP = Input.mousePosition;
		if(target != null) {
			tP = Cam.WorldToScreenPoint(target.position + new Vector3(0, 1, 0));
		}
		tapPosScreen.x = tP.x;
		// The x position follows the pointer at once, but y is eased: at 60 fps about 27% of the
		// gap closes each frame.
		tapPosScreen.y = Mathf.Lerp(tapPosScreen.y, tP.y, 16 * Time.deltaTime);
		tapPosScreen.z   = 0;
		tapPos3d         = Cam.ScreenToWorldPoint(tapPosScreen);
		tapPos3d.z       = headPos3d.z;
		tapPos3d.z      += (tapPos3d.y - headPos3d.y)/tangentOfRotation;

		gunHead.LookAt(tapPos3d, transform.up);
		// Once set, aimed stays true until StartShooting clears it, so the tenth-of-screen-height
		// check gates only the first shot.
		if(!aimed && Mathf.Abs(tP.y - tapPosScreen.y) <= Screen.height * 0.1f) {
			aimed = true;
		}
	}

	protected virtual	void Update() {
		for(int i=0; i<muzzleFlash.Length; i++) {
			mfColors[i].a = Mathf.Max(0, mfColors[i].a - mfFadeSpeed*Time.deltaTime);
			muzzleFlash[i].color = mfColors[i];	 
		}
		if(isShooting) {
			Aim();
			if(Time.time - lastTimeShot > 1/fireRate/twoBarrelMult && aimed) {
				AudioTools.PlaySound(GetComponent<AudioSource>(), GetComponent<AudioSource>().clip);
				// The flash is turned in screen space so that its up axis points from the head
				// toward the tap point.
				muzzleFlash[activeBarrel].transform.rotation = Quaternion.LookRotation(Vector3.forward, tapPosScreen - headPosScreen);
				mfColors[activeBarrel].a = 1;
				muzzleFlash[activeBarrel].transform.localScale = muzzleFlashScale[activeBarrel] * Random.Range(0.8f, 1.2f);
				bulletPos2d = bulletPos[activeBarrel].position;
				bulletPos2d.z = 0;
				bulletPos2d.y += Random.Range(-0.2f, 0.2f);
				// The extra 90° about z makes the bullet's right axis, which sets its velocity
				// below, point along the aim direction.
				Quaternion rot = Quaternion.LookRotation(Vector3.forward, tapPosScreen - headPosScreen) * Quaternion.Euler(0, 0, 90f);
				Gun_Bullet b = ObjectPool.InstantiateObjectInPool(bulletPrefab.gameObject, bulletPos2d, rot).GetComponent<Gun_Bullet>();
				b.speed = bulletSpeed;
				b.damage = damage;
				b.push = push;
				// fatalShotProb is a percentage: 25 gives a one-in-four chance.
				b.fatalShot = Random.Range(0f, 100f) < fatalShotProb;
				b.GetComponent<Rigidbody>().velocity = b.transform.right * bulletSpeed;
				lastTimeShot = Time.time;
				if(twoBarrel) {
					if(activeBarrel == 0) {
						activeBarrel = 1;
					} else {
						activeBarrel = 0;
					}
				}
			}
			barrelRotSpeed         = 900;
		}

		if(barrelRotSpeed > 0) {
			for(int i=0; i<barrel.Length; i++)
				barrel[i].Rotate(Vector3.forward, Mathf.Sign(i-1) * -barrelRotSpeed * Time.deltaTime);
			// Easing toward -0.1 rather than 0 lets the speed drop below zero, which ends the
			// spin.
			barrelRotSpeed         = Mathf.Lerp(barrelRotSpeed, -0.1f, 2 * Time.deltaTime);
		}
	}

	public void StartShooting() {
		isShooting = true;
		// A new burst must aim again before the first shot.
		aimed = false;
	}

	public void StopShooting() {
		isShooting = false;
	}
}
