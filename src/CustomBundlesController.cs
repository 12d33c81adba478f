/*
 * Keeps one child row per custom bundle id from BundleManager, laid out in a centred line. The
 * next slot holds an add button, a purchase button or a loading spinner. A rebuild is flagged on
 * enable, when the row count differs from the id list and when the language changes. Purchase
 * fetches product details, asks the user to confirm the price, and opens the create dialog after a
 * successful purchase.
 */
using UnityEngine;

public class CustomBundlesController : MonoBehaviour {
	
	public CustomBundleController customBundlePrefab;
	public Tiny.UIComponent addButton;
	public Tiny.UIComponent purchaseButton;
	public SpriteRenderer loading;
	
	public float spacing = 1f;
	private int maxItems = BundleManager.MAX_CUSTOM_BUNDLES;
	
	private CustomBundleController[] customBundles { get { return GetComponentsInChildren<CustomBundleController>(); } }
	
	private int count {
		get {
			return BundleManager.customBundleIds.Count;
		}
	}
	
	private string lastLanguage;
	private bool dirty;
	private bool activity;

	private bool showAddButton { get { return customBundles.Length < maxItems; } }
	/// <summary>
	/// Purchase replaces add once the rows reach the number of purchased bundle slots while room is
	/// still left.
	/// </summary>
	private bool showPurchaseButton { get { return showAddButton && customBundles.Length >= PurchaseManager.purchasedCustomBundles; } }
	
	void OnEnable() {
		dirty = true;
		activity = false;
	}

	void Update () {
		if (count != customBundles.Length) {
			dirty = true;
		}
		
		if (lastLanguage != BundleManager.language) {
			dirty = true;
		}

		if (dirty) {
			UpdateCustomBundles();
		}
		
		loading.gameObject.SetActive (activity);
		addButton.gameObject.SetActive (!activity && showAddButton && !showPurchaseButton);
		purchaseButton.gameObject.SetActive (!activity && showPurchaseButton);
		
		// The purchase button pulses until any purchase has been made.
		if (PurchaseManager.didPurchaseSomething) {
			purchaseButton.GetComponent<Pulser>().pulsing = false;
			purchaseButton.GetComponent<Pulser>().on = false;
		} else {
			purchaseButton.GetComponent<Pulser>().pulsing = true;
		}
	}
	
	private void UpdateCustomBundles() {
		while (count < customBundles.Length) {
			// DestroyImmediate removes the child at once, so the next GetComponentsInChildren call
			// sees the shorter list and the loop can end.
			DestroyImmediate(customBundles[0].gameObject);
		}
		
		while (count > customBundles.Length) {
			var bundle = Instantiate(customBundlePrefab);
			// Parenting the new row here makes it count in the next loop check.
			bundle.gameObject.transform.parent = transform;
		}

		var i = 0;
		// Ids are assigned in child order, so each row takes the id at its own position in
		// customBundleIds.
		foreach (var bundle in customBundles) {
			bundle.bundleId = BundleManager.customBundleIds[i];
			bundle.name = customBundlePrefab.name + " #" + i;
			bundle.tooltipText = BundleManager.LoadBundle(BundleManager.customBundleIds[i]).name;
			bundle.transform.localPosition = PositionForIndex(i);
			
			i++;
		}
		
		addButton.transform.localPosition = PositionForIndex(i);
		purchaseButton.transform.localPosition = PositionForIndex(i);
		loading.transform.localPosition = PositionForIndex(i);

		lastLanguage = BundleManager.language;
		
		dirty = false;
	}
	
	/// <summary>
	/// Centres the line of items and counts the add slot as one more item while it is shown. With
	/// spacing 1 and 2 rows, the rows sit at -1 and 0 and the button at 1; with a full list of 3,
	/// the rows sit at -1, 0 and 1.
	/// </summary>
	private Vector3 PositionForIndex(int index) {
		if (showAddButton) {
			return new Vector3(index * spacing - (customBundles.Length) * spacing * 0.5f, 0, 0);
		} else {
			return new Vector3(index * spacing - (customBundles.Length - 1) * spacing * 0.5f, 0, 0);
		}
	}
	
	private void Create() {
		CreateBundleController.Instance.Show ();
	}
	
	private void Purchase() {
		// The spinner hides the buttons until the product request answers.
		this.activity = true;
		
		PurchaseManager.RequestNextCustomBundleProduct(product => {
			this.activity = false;
			var amount = product.currency + " " + product.price;
			
			MessageBoxController.Show(Localize.Text("BUY_CUSTOM_TITLE"), product.description, amount, Localize.Text("CANCEL"), () => {
				// Create runs only after a successful purchase and opens the create dialog.
				PurchaseManager.PurchaseCustomBundle((success, error) => {
					if (success) {
						Create();
					}
				});
			});
		}, () => {
			// The failure callback also clears the spinner, so the buttons come back.
			this.activity = false;
			
			MessageBoxController.Show(Localize.Text("ERROR"), Localize.Text("BUY_PRODUCT_FAILED"));
			Analytics.LogWarning("couldn't receive product information for: " + PurchaseManager.nextCustomBundleProductId);
		});
	}
}
