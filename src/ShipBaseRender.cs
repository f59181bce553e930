/*
 * Tags a ship base with its entity type and movement effects; both move hooks are empty.
 */
using UnityEngine;

public class ShipBaseRender : MonoBehaviour {

	public BoardEntity.Type type;
	public ParticleSystem[] movementEffects;

	public void StartMove() {
	}

	public void StopMove() {
	}

}
