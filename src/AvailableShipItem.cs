/*
 * Shows one row of a ship list with a collection's quantity and name, and raises onChangeAmount
 * with +1 or -1 when its buttons are clicked. The row never changes the quantity or its label
 * itself, so a listener has to do that and call Init again. Reset drops every listener and hides
 * the row, so it can be reused with a later Init.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class AvailableShipItem : MonoBehaviour
{
    public Button decreaseBtn, increaseBtn;
    public TextMeshProUGUI amountLbl;
    public TextMeshProUGUI titleLbl;

    private BoardEntityCollection entityCollection;

    public event Action<BoardEntityCollection, int> onChangeAmount;

    public void Init(BoardEntityCollection entityCollection, bool canChange)
    {
        this.entityCollection = entityCollection;
        decreaseBtn.gameObject.SetActive(canChange);
        increaseBtn.gameObject.SetActive(canChange);
        amountLbl.text = entityCollection.quantity.ToString();
        titleLbl.text = BoardEntity.GetName(entityCollection.boardEntityType);
        gameObject.SetActive(true);
    }

    public void Reset()
    {
        onChangeAmount = null;
        gameObject.SetActive(false);
    }

    public void ClickIncrease()
    {
        onChangeAmount?.Invoke(entityCollection, 1);
    }

    public void ClickDecrease()
    {
        onChangeAmount?.Invoke(entityCollection, -1);
    }
}
