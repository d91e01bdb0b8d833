/*
 * Displays one inventory item's short name, image and price as a button, and reports selection,
 * hover and clicks back to the owning UI_Inventory. InitIcon must run before the other methods: it
 * stores the inventory reference and records the button's normal color, which SetMyColor restores
 * later. Selecting an icon first deselects the inventory's current selectedIcon. Every change of
 * selection, hover or availability goes through SetMyColor, which recolors the button, image and
 * text together.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_InvIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler{
	public Text myTextObj;
	public RawImage myImageObj;
	public Button myButtonObj;
	private UI_Inventory myInventoryUI;

	[HideInInspector] public Item_Data myLinkedItem;
	public RectTransform thisRect;
	public RectTransform parentRect;
	public Image mySelectFrame;
	public int myItemCost;

	private Color originalColor;
	private ButtonActive myActive;

	public enum ButtonActive {
		Available,
		Unavailable,
	}

	public void InitIcon(UI_Inventory inInventoryUI, Item_Data inItem, RenderTexture inImg){
		myInventoryUI = inInventoryUI;
		myTextObj.text = inItem.myNameShort;
		myImageObj.texture = inImg;
		myItemCost = inItem.myPrice;

		myLinkedItem =inItem;
		// Recorded before any SetMyColor call rewrites the block, so an Available icon can return
		// to the button's configured color.
		originalColor = myButtonObj.colors.normalColor;
	}
    private void Start () {
	}
    public void SelectMe(){
        // If this icon is already the selected one, it is deselected and then selected again in
        // the same call.
        if(myInventoryUI.selectedIcon){ myInventoryUI.selectedIcon.DeselectMe(); }
        mySelectFrame.enabled = true;
        SetMyColor();
        myInventoryUI.IconSelected(this);
    }
    public void DeselectMe(){
        mySelectFrame.enabled = false;
        SetMyColor();
        myInventoryUI.IconDeselected(this);
    }
    public void ClickIcon(){
        SelectMe();
        UI_ButtonEvents.MenuSound( Audio_Manager.ButtonSounds.Icon);
        ApplyMyGhosting();
    }
    public void OnPointerEnter(PointerEventData eventData){
        // The hover tint is skipped while the frame is shown, so a selected icon keeps its
        // frame-colored text.
        if(!mySelectFrame.enabled){ myTextObj.color = myButtonObj.colors.highlightedColor; }
        myInventoryUI.DisplayItemStats(myLinkedItem);
    }
    public void OnPointerExit(PointerEventData eventData){
        SetMyColor();
        myInventoryUI.CloseAllStatWindows();
    }
    public void ApplyMyGhosting(){
        // Outside the Equipped tab the inventory ghosts the item; on the Equipped tab it
        // highlights it instead.
        if(UI_Inventory.InvTab.currentTab.myType != UI_Inventory.InvTab.TabType.Equipped){
            myInventoryUI.ApplyGhosting(myLinkedItem);
        }else{
            myInventoryUI.ApplyHighlighting(myLinkedItem);
        }
    }
    public void SetMyActive( ButtonActive inActive ){
        myActive = inActive;
        SetMyColor();
    }
    public void SetMyColor( ){
        ColorBlock block = myButtonObj.colors;
        // Unavailable icons use grey plus half red as their normal color, and their image is
        // lerped 75% of the way from that color toward white scaled by 0.75.
        block.normalColor = (myActive == ButtonActive.Available) ? originalColor : (Color.grey + Color.red * 0.5f) ;
        this.myImageObj.color = (myActive == ButtonActive.Available) ? Color.white : Color.Lerp(block.normalColor, Color.white * 0.75f, 0.75f) ;
        this.myTextObj.color = (!mySelectFrame.enabled) ? Color.Lerp( block.normalColor,Color.white, 0.5f) : mySelectFrame.color;
        // ColorBlock is a struct, so the edited copy must be assigned back for the new normal
        // color to take effect.
        myButtonObj.colors = block;
    }
}
