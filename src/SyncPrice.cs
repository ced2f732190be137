/*
 * Shows a product's localized price from Products.priceConverter. With simple set it shows the
 * price alone; otherwise the translated baseText followed by the price in parentheses. Update
 * polls every frame and leaves the text untouched until a price exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class SyncPrice : MonoBehaviour
{
    public string baseText;
    public string product;
    public bool simple;
    private string baseTextLocalized;
    private string price;
    private Text textPrice;

    void Awake() {
        textPrice = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update() {
        if (Products.priceConverter.ContainsKey(product)) {
            string newValue = Products.priceConverter[product];
            // Rebuilds the text only when the price changes. Literal backslash-n sequences in the
            // translation become line breaks.
            if (price != newValue) {
                baseTextLocalized = Localization.translate(baseText).Replace("\\n", "\n");
                price = newValue;
                textPrice.text = simple ? price : (baseTextLocalized + " (" + price + ")");
            }
        }
    }
}
