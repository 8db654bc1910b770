/*
 * Spawns particle effects from animation events. Each of the three startFx methods creates its own
 * prefab at the position of its paired locator and parents it there.
 */
using UnityEngine;

namespace LostInBardo
{
public class PlayFxbyAnimationEvent : MonoBehaviour
{

	public ParticleSystem partsysPrefab;
	public GameObject _Fxlocator;

	public ParticleSystem partsysPrefab2;
	public GameObject _Fxlocator2;

	public ParticleSystem partsysPrefab3;
	public GameObject _Fxlocator3;

	public void startFx()
	{
		// The rotation comes from the prefab's own local rotation, so the locator's rotation is
		// not applied.
		ParticleSystem fx = Instantiate(partsysPrefab, _Fxlocator.transform.position, Quaternion.Euler(partsysPrefab.transform.localRotation.eulerAngles));
		// Parenting after spawning keeps the effect's world position, and the effect then follows
		// the locator as it moves.
		fx.transform.SetParent(_Fxlocator.transform);
	}
	
	
	public void startFx2()
	{
        ParticleSystem fx = Instantiate(partsysPrefab2, _Fxlocator2.transform.position, Quaternion.Euler(partsysPrefab2.transform.localRotation.eulerAngles));
        fx.transform.SetParent(_Fxlocator2.transform);
	}

	public void startFx3()
	{
        ParticleSystem fx = Instantiate(partsysPrefab3, _Fxlocator3.transform.position, Quaternion.Euler(partsysPrefab3.transform.localRotation.eulerAngles));
        fx.transform.SetParent(_Fxlocator3.transform);
	}
}
}
