/*
 * One numbered row in the answer list. Tapping it stores its index in the shared static selection.
 * Each frame the selected row shows its child buttons in bold instead of its number. Its Remove,
 * Edit and Preview actions pass the selected index to ItemsController.
 */
using Tiny;
using TMPro;
using UnityEngine;
public class ItemController : UIAction {
    public int index {get; set;}
    public string text {
        get {return textMesh.text;}
        set {textMesh.text = value;}
    }
    TextMeshPro numberTextMesh;
    TextMeshPro textMesh;
    EditBundleController editBundleController {get {return Toolkit.FindObjectOfType<EditBundleController>(false);}}

    void Awake() {
        var textMeshes = GetComponentsInChildren<TextMeshPro>();
        // Relies on child order: the first TextMeshPro is the number, the second the text; with
        // fewer than two, this throws.
        numberTextMesh = textMeshes[0];
        textMesh = textMeshes[1];
    }

    void OnAction() {
        Debug.Log("select " + index);
        ItemsController.selectedIndex = index;
    }

    void Update() {
        // The label is 1-based, so index 0 shows "1".
        numberTextMesh.text = "" + (index + 1);
        var active = index == ItemsController.selectedIndex;
        // Inactive buttons are included so that hidden buttons can be shown again.
        var buttons = GetComponentsInChildren<UIButton>(true);
        foreach (var button in buttons) button.gameObject.SetActive(active);
        numberTextMesh.gameObject.SetActive(!active);
        textMesh.fontStyle = active ? FontStyles.Bold : FontStyles.Normal;
    }

    void Remove() {ItemsController.Instance.Remove(ItemsController.selectedIndex);}

    void Edit() {ItemsController.Instance.Edit(ItemsController.selectedIndex);}

    void Preview() {ItemsController.Instance.Preview(ItemsController.selectedIndex);}
}
