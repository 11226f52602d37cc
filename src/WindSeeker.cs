/*
 * A Seeker that, on hitting an entity, releases a wind burst, a vortex effect and a sound at its
 * position before the base collision handling; empowered seekers also leave a TumbleFist.
 */
using UnityEngine;

public class WindSeeker : Seeker {
	private static GameObject prefab;
	private bool audioPlayed;
	public WindSeeker() {
	}
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WindSeeker.prefab"));
		}
	}
	public override void HandleCollision(Entity givenEnt) {
		CreateBurst(base.transform.position);
		base.HandleCollision(givenEnt);
	}
	private void CreateBurst(Vector2 givenPosition) {
		if (isEmpowered) {
			TumbleFist tumbleFist = Globals.ChaosInst<TumbleFist>(TumbleFist.Prefab, null, givenPosition);
			tumbleFist.attack.SetAttackInfo(attack.GetAtkInfoAtLevel(4));
			tumbleFist.hitCount = 5;
			tumbleFist.hitInterval = 0.2f;
		}
		// The burst uses level 3 attack info when empowered and level 2 otherwise, at scale 2.5;
		// the empowered TumbleFist takes level 4 and hits 5 times, 0.2 apart.
		WindBurst.CreateBurst(givenPosition, attack.GetAtkInfoAtLevel(isEmpowered ? 3 : 2), 2.5f);
		PoolManager.GetPoolItem<ParticleEffect>("AirVortex").Emit(1, givenPosition, avOverride);
		SoundManager.PlayAudioWithDistance("TornadoEnd", givenPosition);
	}
	public override void OnDead() {
		SoundManager.PlayAudioWithDistance("TornadoEnd", base.transform.position);
		PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(5, base.transform.position);
		base.OnDead();
	}
	public override void PlaySeekerAudio() {
		// The flag flips on each call and the sound plays only when it flips back to false, so
		// every second call plays it, starting with the second.
		audioPlayed = !audioPlayed;
		if (audioPlayed) {
			return;
		}
		SoundManager.PlayWithDistAndSPR("WindCircle", base.transform.position, 1f);
	}
	private static ParticleSystemOverride avOverride = new ParticleSystemOverride {
		radius = 1.5f
	};
}
