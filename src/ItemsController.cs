/*
 * Keeps an editable list of up to maxItems text rows as child objects, stacked vertically by
 * spacing. Each change sets dirty, and the next Update renumbers the rows from child order, moves
 * the add button under the last row, hides it when the list is full and clears the selection.
 * Add() with no text also opens the answer editor on the new row. Preview saves the bundle before
 * previewing the row at that index.
 */
using System.Collections.Generic;
using Tiny;
using UnityEngine;
public class ItemsController : Singelton<ItemsController> {
    public ItemController itemPrefab;
    public UIComponent addButton;
    public int maxItems = 10;
    public float spacing = -1;
    Bundle bundle {get {return EditBundleController.Instance.bundle;}}
    /// <summary>
    /// Static and shared with ItemController rows; -1 means no row is selected.
    /// </summary>
    public static int selectedIndex = -1;
    bool dirty;

    /// <summary>
    /// Each access queries the current children, inactive ones included, so counts follow the live
    /// hierarchy.
    /// </summary>
    public ItemController[] items {get {return GetComponentsInChildren<ItemController>(true);}}
    public int itemCount {get {return items.Length;}}
    /// <summary>
    /// Indexes the live children; a stale index past the count throws.
    /// </summary>
    public ItemController selected {get {return selectedIndex > -1 ? items[selectedIndex] : null;}}

    void OnEnable() {
        dirty = true;
        selectedIndex = -1;
    }

    /// <summary>
    /// Relayout is deferred to Update after changes, so removed rows are already out of the list
    /// when indices are renumbered; the selection is cleared.
    /// </summary>
    void Update() {
        if (dirty) {
            selectedIndex = -1;
            addButton.gameObject.SetActive(itemCount < maxItems);
            // Example: spacing -1 and 3 rows put the add button at y offset -3.2 from this object.
            addButton.transform.position = transform.position + new Vector3(0, itemCount * spacing - 0.2F, 0);
            for (int i = 0; i < itemCount; i++) SetupItem(items[i], i, items[i].text);
            dirty = false;
        }
    }

    public void SetupItems(List<string> answers) {
        // DestroyImmediate removes the old rows at once, so Add numbers the new rows from zero.
        foreach (var item in items) DestroyImmediate(item.gameObject);
        foreach (var answer in answers) Add(answer);
    }

    public ItemController Add() {
        var item = Add(null);
        EditAnswerController.Instance.item = item;
        EditAnswerController.Instance.dialog.Show();
        return item;
    }

    public ItemController Add(string text) {
        var item = Instantiate(itemPrefab);
        // itemCount is read before the new row is parented, so it is the next index; with 3 rows
        // the new one gets index 3 at y 3 * spacing.
        SetupItem(item, itemCount, text);
        dirty = true;
        return item;
    }

    public void Edit(int index) {
        Debug.Log("edit " + index);
        EditAnswerController.Instance.item = items[index];
        EditAnswerController.Instance.dialog.Show();
        dirty = true;
    }

    public void Remove(int index) {
        Debug.Log("remove " + index);
        Destroy(items[index].gameObject);
        // Destroy waits for the end of the frame; detached now, the row is left out of a relayout
        // later in this frame.
        items[index].transform.parent = null;
        dirty = true;
    }

    public void Preview(int index) {
        EditBundleController.Instance.Save();
        BundleManager.Preview(bundle, index);
    }

    void SetupItem(ItemController item, int index, string text) {
        item.gameObject.transform.parent = transform;
        item.name = itemPrefab.name + " #" + index;
        item.index = index;
        item.text = text;
        item.transform.localPosition = new Vector2(0, index * spacing);
        index++;
    }
}
