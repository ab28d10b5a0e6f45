/*
 * Builds and destroys the inactive card objects for a bag's products. Build always clears the list
 * first, so calling it again replaces the cards rather than adding to them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hidden cards a bag's reveal pages show one by one: a card per product, with its quantity.
/// </summary>
public static class BagCards
{
    public static void Build(List<GameObject> cards, List<BagsProduct> products, GameObject cardPrefab, Transform container)
    {
        Clear(cards);
        foreach (BagsProduct product in products)
        {
            // Without a prefab, an empty object is created and parented by hand.
            GameObject card = cardPrefab != null ? Object.Instantiate(cardPrefab, container, false) : new GameObject("Card");
            if (cardPrefab == null)
            {
                card.transform.SetParent(container, false);
            }
            card.name = "Card_" + product.id;
            Text quantity = card.GetComponentInChildren<Text>();
            if (quantity != null)
            {
                // The first Text found on the card or its children shows the quantity, for example
                // "x3".
                quantity.text = "x" + product.quantity;
            }
            card.SetActive(false);
            cards.Add(card);
        }
    }

    public static void Clear(List<GameObject> cards)
    {
        foreach (GameObject card in cards)
        {
            if (card != null)
            {
                Object.Destroy(card);
            }
        }
        cards.Clear();
    }
}
