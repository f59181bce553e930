/*
 * Picks the mesh material by owner and visibility: player id 0 gets the P1 materials and any other
 * id gets P2, with hidden entities using GameRender's hidden materials.
 */
using UnityEngine;

public class ShipMeshRender : MonoBehaviour {

	public Material p1Material;
	public Material p2Material;

	public void UpdateTexture(Player p, bool isHidden) {
		GetComponent<MeshRenderer>().sharedMaterial = isHidden ? ( p.id == 0 ? GameRender.instance.hiddenP1Material : GameRender.instance.hiddenP2Material ) : ( p.id == 0 ? p1Material : p2Material );
	}
}
