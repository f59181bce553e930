/*
 * StartBanking stores the current local rotation, which is read back through startRotation.
 */
using UnityEngine;

public class ShipInstanceRender : MonoBehaviour {

	public Quaternion startRotation { get; private set; }

	public void StartBanking() {
		startRotation = transform.localRotation;
	}
	
}
