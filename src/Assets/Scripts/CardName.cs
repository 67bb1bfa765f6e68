/*
 * Holds a card's name string and a linked sprite object.
 */
using UnityEngine;

public class CardName : MonoBehaviour
{
    public string cardName;
    public GameObject cardSprite;
}
