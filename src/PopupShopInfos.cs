/*
 * Maps the popup shop XML: the _RefPopupShop root holds repeated Node elements, and each is
 * deserialized into one PopupShopData whose fields come from the child elements named in their
 * attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

// 팝업샵 리스트
[XmlRootAttribute("_RefPopupShop")]
public class PopupShopInfos
{
	/// <summary>
	/// Every Node child of the root is added to this list in document order.
	/// </summary>
	[XmlElementAttribute("Node")]
	public List<PopupShopData> list { get; set; }
}

// 팝업샵 데이터
[XmlRootAttribute("Node")]
public class PopupShopData
{
    // 스토어 타입
    [XmlElementAttribute("StoreType")]
    public byte store_type;

    // 팝업타입
    [XmlElementAttribute("PopupType")]
    public byte popup_type;

    // 가격타입
    [XmlElementAttribute("PaymentType")]
    public byte payment_type;

    // 상품 아이템아이디
    [XmlElementAttribute("ItemID")]
    public int item_id;

    // 갯수
    [XmlElementAttribute("ItemCount")]
    public int item_count;

    // 가격
    [XmlElementAttribute("ItemPrice")]
    public int item_price;
}
