using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GamePlayerShipsPanel : MonoBehaviour {

	public Color p1Col;
	public Color p2Col;

	public RawImage mainImg;

	public TMP_Text titleLbl;

	public GameObject p1QuantityGrp;
	public GameObject p2QuantityGrp;
	public TMP_Text p1QuantityLbl;
	public TMP_Text p2QuantityLbl;

	/// <summary>
	/// Only player id 0 gets the P1 quantity group and colour. Any other id, including a negative
	/// one, takes the P2 group and colour.
	/// </summary>
	public void Init(Player player, BoardEntityCollection boardEntityCollection) {
		titleLbl.text = BoardEntity.GetName(boardEntityCollection.boardEntityType);
		if(player.id == 0) { // P1
			p1QuantityGrp.SetActive(true);
			p2QuantityGrp.SetActive(false);
			p1QuantityLbl.text = "x" + boardEntityCollection.quantity;
			titleLbl.color = p1Col;
		} else {
			p1QuantityGrp.SetActive(false);
			p2QuantityGrp.SetActive(true);
			p2QuantityLbl.text = "x" + boardEntityCollection.quantity;
			titleLbl.color = p2Col;
		}
	}
}
