/*
 * Lets the player reposition the on-screen d-pad and the A, B and C buttons. Opening restores each
 * item from its saved TouchMapping ratio, and closing saves each item's current ratio. The reset
 * button moves all four items back to their defaults, which are saved only when the dialog closes.
 */
using UnityEngine;
using InControl;

public class DialogButtonCustomizeGG : BaseGameDialog
{
    public CustomControlItem itemDpad;
    public CustomControlItem itemBtnA;
    public CustomControlItem itemBtnB;
    public CustomControlItem itemBtnC;
    public override void OnOpen(string data)
    {
        base.OnOpen(data);
        SetBtnPositions();
    }
    public override void OnClose(string data)
    {
        base.OnClose(data);
        saveBtnsCustomize();
    }
    private void saveBtnsCustomize()
    {
        Vector2 itemDpadRatio = itemDpad.CalculateRatio();
        Vector2 itemBtnARatio = itemBtnA.CalculateRatio();
        Vector2 itemBtnBRatio = itemBtnB.CalculateRatio();
        Vector2 itemBtnCRatio = itemBtnC.CalculateRatio();

        TouchMapping.SaveTouchMap(TouchMapping.TOUCH_MAP.DPAD, itemDpadRatio);
        TouchMapping.SaveTouchMap(TouchMapping.TOUCH_MAP.BUTTON_A, itemBtnARatio);
        TouchMapping.SaveTouchMap(TouchMapping.TOUCH_MAP.BUTTON_B, itemBtnBRatio);
        TouchMapping.SaveTouchMap(TouchMapping.TOUCH_MAP.BUTTON_C, itemBtnCRatio);
    }
    /// <summary>
    /// The local names are crossed but the pairing is not: itemBtnA gets BUTTON_A's ratio, itemBtnB
    /// gets BUTTON_B's and itemBtnC gets BUTTON_C's, matching what saveBtnsCustomize writes.
    /// </summary>
    private void SetBtnPositions()
    {

        Vector2 itemDpadRatio = TouchMapping.LoadTouchMap(TouchMapping.TOUCH_MAP.DPAD);
        Vector2 itemBtnARatio = TouchMapping.LoadTouchMap(TouchMapping.TOUCH_MAP.BUTTON_C);
        Vector2 itemBtnBRatio = TouchMapping.LoadTouchMap(TouchMapping.TOUCH_MAP.BUTTON_A);
        Vector2 itemBtnCRatio = TouchMapping.LoadTouchMap(TouchMapping.TOUCH_MAP.BUTTON_B);
        itemDpad.InitPosition(itemDpadRatio);
        itemBtnA.InitPosition(itemBtnBRatio);
        itemBtnB.InitPosition(itemBtnCRatio);
        itemBtnC.InitPosition(itemBtnARatio);
    }
    #region button Handle
    /// <summary>
    /// Defaults are applied to the items only; they reach TouchMapping when OnClose saves.
    /// </summary>
    public void OnResetMappingBtnClick()
    {
        Vector2 itemDpadRatio = itemDpad.GetDefaultRatio();
        Vector2 itemBtnARatio = itemBtnA.GetDefaultRatio();
        Vector2 itemBtnBRatio = itemBtnB.GetDefaultRatio();
        Vector2 itemBtnCRatio = itemBtnC.GetDefaultRatio();
        itemDpad.InitPosition(itemDpadRatio);
        itemBtnA.InitPosition(itemBtnARatio);
        itemBtnB.InitPosition(itemBtnBRatio);
        itemBtnC.InitPosition(itemBtnCRatio);
    }
    #endregion
}
