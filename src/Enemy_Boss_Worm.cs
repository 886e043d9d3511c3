/*
 * Gives a boss a surging walk: speed eases toward a target speed that drops back to zero once
 * reached, and walking-particle emission follows that speed and the enemy state.
 */
using UnityEngine;

public class Enemy_Boss_Worm : Enemy_Boss {

	public ParticleSystem		walkingParticles;
	public ParticleSystem		attackParticles;
	public ParticleSystem		dieParticles;

	private	float				wormTargetSpeed;
	private float				wormCurSpeed;
	private float				accel;

	private ParticleSystem.EmissionModule walkingParticlesEM;

	protected override void Awake() {
		base.Awake ();
		walkingParticlesEM = walkingParticles.emission;
	}

	protected override void Update() {
		base.Update ();
		if (eState != EnemyState.walking) {
			walkingParticlesEM.enabled = false;
		}
		// Emission comes back on during attack substate 3 even though the state is not walking.
		if (eState == EnemyState.attacking && attackSubstate == 3) {
			walkingParticlesEM.enabled = true;
		}
	}

	// Начать двигаться в определённую точку
	protected override void Walk() {
		base.Walk ();
		walkingParticles.Play ();
		wormTargetSpeed = 0;
		wormCurSpeed = 0;
		accel = 10;
	}

	// Состояние движения
	protected override void StateWalking() {
		// Lerp by accel times deltaTime: with accel 10 and a 0.02 s frame it closes a fifth of the
		// gap, so going from 0 toward 5 it reaches 1 on the first frame.
		wormCurSpeed = Mathf.Lerp (wormCurSpeed, wormTargetSpeed, accel * Time.deltaTime);
		// Once the target is reached it drops to 0 and the worm slows again; only WalkReset sets
		// it back to moveSpeed, and Walk starts from a standstill.
		if (Mathf.Abs (wormCurSpeed - wormTargetSpeed) < 0.01 && wormTargetSpeed != 0) {
			wormTargetSpeed = 0;
			accel = 10;
		}
		if (wormTargetSpeed != 0) {
			wormTargetSpeed = moveSpeed;
		}
		curMoveSpeed = wormCurSpeed;
		base.StateWalking ();
		if (curMoveSpeed > 0.4f) {
			walkingParticlesEM.enabled = true;
		}
		else {
			walkingParticlesEM.enabled = false;
		}
	}
	
	// Меняет скорость движения и т.д.
	public override void ChangeMoveSpeed(float speedMult) {
		base.ChangeMoveSpeed (speedMult);
		wormTargetSpeed *= speedMult;
	}

	protected override void HitBase() {
		base.HitBase ();
		attackParticles.Play ();
	}

	// Сбрасываем движение
	private void WalkReset() {
		wormTargetSpeed = moveSpeed;
		accel = 10;
	}

	// Имитируем трясучку камеры
	private void PlayDieParticles() {
		dieParticles.Play ();
		game.Cam.GetComponent<ShakeCamera> ().ShakeCameraNow (15f);
	}
}
